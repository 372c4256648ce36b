using System;






namespace Com.VelsaTia

{
    public class PrintController

    {

        protected ControlState state;

        public ControlState State

        {

            get { return state; }

        }





        protected BasePrinterClass printer;



        /// <summary>

        /// 构造函数

        /// </summary>

        /// <param name="printer">驱动器（如USB口，网口）</param>

        public PrintController(BasePrinterClass printer)

        {

            this.printer = printer;



            byte[] pBuffer;

            int count = this.printer.ReadStatus(out pBuffer);



            SendCommand(new byte[] { 0x1B, 0x40 });



        }



        /// <summary>

        /// 发送命令到打印机

        /// </summary>

        /// <param name="cmd">发送的指令</param>

        /// <returns>发送成功,返回发送成功接受的字节数，否则返回PP.C_OPERATION_ERROR</returns>

        public int SendCommand(string cmd)
        {
            if(printer==null)
            {
                return 0;
            }
            byte[] pBuf;



            pBuf = new byte[cmd.Length + 1];



            try

            {

                for (int n = 0; n < cmd.Length; n++)
                {

                    char c = cmd[n];

                    pBuf[n] = (byte)c;

                }



                return printer.SendCommand(pBuf);



            }

            catch (Exception)
            {

                return PP.C_OPERATION_ERROR;



            }


        }



        /// <summary>

        /// 发送命令到打印机

        /// </summary>

        /// <param name="cmd">发送的指令</param>

        /// <returns>发送成功,返回发送成功接受的字节数，否则返回PP.C_OPERATION_ERROR</returns>

        public int SendCommand(byte[] cmd)
        {



            try
            {

                return printer.SendCommand(cmd);



            }

            catch (Exception)
            {

                return PP.C_OPERATION_ERROR;



            }


        }







        /// <summary>

        /// 打印早已预制好要打印的缓存

        /// </summary>

        public void Print()
        {

            SendCommand(((char)0x1d).ToString() + ((char)(byte)0x2F).ToString() + ((char)00).ToString());



        }





        //二级打印页按

        public virtual void EmulateFormFeedButtonDown()
        {



        }

        //二级打印页放

        public virtual void EmulateFormFeedButtonUp()
        {



        }



        /// <summary>

        /// 加紧进纸

        /// </summary>

        public virtual void AccelerationPaperFeed()

        {







        }



        /// <summary>

        /// 正常进纸

        /// </summary>

        public virtual void NormalPaperFeed()

        {





        }



        /// <summary>

        /// 读取打印机状态

        /// </summary>

        /// <returns>打印机状态</returns>

        public virtual DeviceStatus ReadDeviceStatus()
            {

            return DeviceStatus.STATUS_OK;



        }



        /// <summary>
        ///打印机获取ready状态
        /// </summary>
        /// <returns></returns>
        public virtual DeviceStatus PrinterReady()
            {
            DeviceStatus enStatus = DeviceStatus.STATUS_OFFLINE;



            return enStatus;

        }

        /// <summary>

        /// 检查打印是否完成

        /// </summary>
        /// <returns></returns>
        public virtual DeviceStatus CheckPrintJob()

        {

            return DeviceStatus.STATUS_PRINT_DONE;

        }





        public virtual void Reset()

        {

            //空函数

        }



    }

}
