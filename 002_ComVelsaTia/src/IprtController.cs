/*
 * Drives a printer that is queried with a three-character command whose last character selects
 * print state (1) or error state (2). Each query is answered by a single byte. ReadDeviceStatus
 * turns that byte into a DeviceStatus and asks for the error byte only when the print-state byte
 * is 0x11. PrinterReady and CheckPrintJob are retry loops over ReadDeviceStatus that treat
 * STATUS_OFFLINE as retryable.
 */
using System;




using Com.VelsaTia.Printst;

using Com.FenvoTo;



namespace Com.VelsaTia
{
    public class IprtController : PrintController

    {

        public IprtController(BasePrinterClass printer)

            : base(printer)
        {

            state = ControlState.爱印;

        }





        /// <summary>
        /// The numeric values are sent as the third character of the query command.
        /// </summary>
        private enum E_QUERY_TYPE

        {

            打印状态 = 1,

            错误状态 = 2

        };



        /// <summary>

        /// 发送需要查询的打印机状态

        /// </summary>

        /// <param name="type">需要查询的类型，如果是1的话一般返回是 打印机状态，如果是2的话一般返回是硬件错误 </param>

        /// <returns>true 表示发送成功</returns>

        private bool SendQueryState(E_QUERY_TYPE type)
        {

            int enType = (int)type;



            string cmd = ((char)(0x10)).ToString() + ((char)6).ToString() + ((char)enType).ToString();



            bool bState = false;



            try

            {

                // Success means SendCommand returned a positive count; an exception is logged and
                // reported as false.
                bState = SendCommand(cmd) > 0;



            }

            catch (Exception ex)
            {

                Log.WriteLog("IprtController sendQueryState():\r\n" + ex.ToString());



            }



            return bState;


        }



        public override DeviceStatus ReadDeviceStatus()
        {

            DeviceStatus enStatus = DeviceStatus.STATUS_OFFLINE;



            if (!SendQueryState(E_QUERY_TYPE.打印状态))

                return enStatus;



            // Gives the printer 200 ms to answer before reading; the error-state query below reads
            // without such a pause.
            System.Threading.Thread.Sleep(200);





            byte[] pBuffer;



            int nCount = printer.ReadStatus(out pBuffer);



            // Exactly one byte is expected; no answer or extra bytes report STATUS_OFFLINE.
            if (nCount <= 0 || nCount != 1)

                return enStatus;





            if (pBuffer[0] == 0x11) //打印机当前位错误状态
            {



                if (!SendQueryState(E_QUERY_TYPE.错误状态))

                    return enStatus;



                byte[] pErrBuffer;



                nCount = this.printer.ReadStatus(out pErrBuffer);

                if (nCount == 1)

                {



                    // An error byte of 0x01 counts as no error. Otherwise the bits are tested from
                    // 0x04 up to 0x80 and the lowest set bit wins: 0x0C reports paper end rather
                    // than cover open. A byte with none of these bits, such as 0x02, is
                    // STATUS_ABNORMAL.
                    if (pErrBuffer[0] == 0x01)

                        return DeviceStatus.STATUS_OK;



                    byte btError = pErrBuffer[0];



                    if ((btError & 0x04) == 0x04) //缺纸


                        return DeviceStatus.STATUS_PAPEREND;

                    else
                        if ((btError & 0x08) == 0x08)//上盖打开


                        return DeviceStatus.STATUS_COVEROPEN;

                    else
                        if ((btError & 0x10) == 0x10)//切刀错误


                        return DeviceStatus.STATUS_CUTTER_ERROR;

                    else
                        if ((btError & 0x20) == 0x20)//过热


                        return DeviceStatus.STATUS_OVERTEMPERATURE;

                    else
                        if ((btError & 0x40) == 0x40)//纸将尽


                        return DeviceStatus.STATUS_PAPERNEAREND;

                    else
                        if ((btError & 0x80) == 0x80)//卡纸


                        return DeviceStatus.STATUS_PAPERJAM;

                    else //其他硬件错误


                        return DeviceStatus.STATUS_ABNORMAL;

                }

                else

                {


                    // A missing or multi-byte error reply is STATUS_ABNORMAL, not OFFLINE.
                    return DeviceStatus.STATUS_ABNORMAL;

                }

            }

            else
                if (pBuffer[0] == 0x09)
                //打印机状态为结束
                return DeviceStatus.STATUS_PRINT_DONE;

            else
                return DeviceStatus.STATUS_OK;



        }



        /// <summary>
        /// Makes at most three reads. PRINT_DONE counts as ready, and OFFLINE retries at once with
        /// no delay beyond the 200 ms inside ReadDeviceStatus. Any other status is returned
        /// immediately, and three OFFLINE reads return STATUS_OFFLINE.
        /// </summary>
        public override DeviceStatus PrinterReady()

        {



            int stateCount = 1;    //state计数



            DeviceStatus enStatus = DeviceStatus.STATUS_ABNORMAL;



            while (stateCount <= 3)
            {

                enStatus = ReadDeviceStatus();



                stateCount++;



                if (enStatus == DeviceStatus.STATUS_PRINT_DONE)

                    enStatus = DeviceStatus.STATUS_OK;



                switch (enStatus)

                {



                    case DeviceStatus.STATUS_OFFLINE:

                        continue;




                    default:


                        return enStatus;



                }



            }



            return enStatus;



        }





        /// <summary>
        /// Waits up to 8 seconds for the status to leave STATUS_OK. OK keeps polling without
        /// counting, OFFLINE counts toward a limit of three, and any other status, such as
        /// PRINT_DONE or PAPEREND, is returned at once. If OK is still being read at the deadline,
        /// the job is reported as PRINT_DONE.
        /// </summary>
        public override DeviceStatus CheckPrintJob()

        {

            DateTime dt = DateTime.Now.AddSeconds(8);

            int stateCount = 1;    //state计数



            DeviceStatus enStatus = DeviceStatus.STATUS_PRINT_UNDONE;



            while (DateTime.Now.CompareTo(dt) < 0)
            {

                // Checked at the top of the loop, so the pass after the third OFFLINE read returns
                // STATUS_OFFLINE.
                if (stateCount > 3)

                    return enStatus;







                enStatus = this.ReadDeviceStatus();



                switch (enStatus)

                {



                    case DeviceStatus.STATUS_OK:

                        continue;




                    case DeviceStatus.STATUS_OFFLINE:

                        stateCount++;



                        continue;



                    default:


                        return enStatus;



                }



            }



            if (enStatus == DeviceStatus.STATUS_OK)

                enStatus = DeviceStatus.STATUS_PRINT_DONE;



            return enStatus;





        }





    }

}
