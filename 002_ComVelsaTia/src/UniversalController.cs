/*
 * Drives a printer through one single-byte status query. ReadDeviceStatus sends the query, waits
 * 200 ms and reads one byte. It maps two bit pairs to PAPEREND or PAPERNEAREND; otherwise it sends
 * ClearStopPrint and reports OK. PrinterReady and CheckPrintJob each make at most three reads and
 * retry only on STATUS_OFFLINE.
 */
using System;




using Com.VelsaTia.Printst;

using Com.FenvoTo;

using System.Threading;



namespace Com.VelsaTia
{
    public class UniversalController : PrintController

    {

        public UniversalController(BasePrinterClass printer)

            : base(printer)

        {

            state = ControlState.通用;

        }



        /// <returns>true 表示发送成功</returns>

        private bool sendQueryState()
        {



            // The query is the three characters 0x1D, 114, 1; success means SendCommand returned a
            // positive count, and an exception is logged and reported as false.
            string cmd = ((char)0x1D).ToString() + ((char)114).ToString() + ((char)1).ToString();



            bool bState = false;



            try

            {

                bState = SendCommand(cmd) > 0;



            }

            catch (Exception ex)
            {

                Log.WriteLog("UniversalController sendQueryState():\r\n" + ex.ToString());



            }



            return bState;





        }



        public override DeviceStatus ReadDeviceStatus()

        {

            DeviceStatus enStatus = DeviceStatus.STATUS_OFFLINE;



            if (!sendQueryState())
                return enStatus;





            System.Threading.Thread.Sleep(200);



            byte[] pBuffer;



            int nCount = printer.ReadStatus(out pBuffer);



            // Exactly one byte is expected; anything else is STATUS_OFFLINE.
            if (nCount <= 0 || nCount != 1)
                return enStatus;



            byte btError = pBuffer[0];





            // Both bits of a pair must be set: 0x0C gives paper end, while 0x04 alone falls
            // through to OK. A byte of 0x0F matches paper end first.
            if ((btError & 0x0C) == 0x0C)
                return DeviceStatus.STATUS_PAPEREND;

            else
                if ((btError & 0x03) == 0x03)
                return DeviceStatus.STATUS_PAPERNEAREND;

            else

            {

                // Every read that finds neither paper condition sends the stop-print clear
                // command; its result is not checked.
                this.ClearStopPrint();
                return DeviceStatus.STATUS_OK;

            }



        }



        /// <summary>
        /// Sends 0x1B, 0x41 and returns 1 only when SendCommand reports both bytes.
        /// </summary>
        private int ClearStopPrint()

        {



            byte[] pbytSendCMD = new byte[2];





            pbytSendCMD[0] = 0x1B;

            pbytSendCMD[1] = 0x41;





            if (SendCommand(pbytSendCMD) != 2)
                return 0;



            return 1;



        }





        /// <summary>
        /// Paper near end counts as ready; three OFFLINE reads return STATUS_OFFLINE.
        /// </summary>
        public override DeviceStatus PrinterReady()

        {



            int stateCount = 1;    //state计数



            DeviceStatus enStatus = DeviceStatus.STATUS_ABNORMAL;



            while (stateCount <= 3)
            {

                enStatus = this.ReadDeviceStatus();



                stateCount++;



                if (enStatus == DeviceStatus.STATUS_PAPERNEAREND)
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
        /// OK is reported as PRINT_DONE, and any status other than OFFLINE is returned as read.
        /// After three OFFLINE reads the loop ends holding OFFLINE, which becomes
        /// STATUS_DEVTIMEOUT.
        /// </summary>
        public override DeviceStatus CheckPrintJob()

        {

            DateTime dt = DateTime.Now.AddSeconds(8);

            int stateCount = 1;    //state计数



            DeviceStatus enStatus = DeviceStatus.STATUS_PRINT_UNDONE;



            while (stateCount <= 3)
            {

                stateCount++;



                enStatus = this.ReadDeviceStatus();



                switch (enStatus)

                {



                    case DeviceStatus.STATUS_OK:

                        return DeviceStatus.STATUS_PRINT_DONE;



                    case DeviceStatus.STATUS_OFFLINE:

                        continue;



                    default:



                        return enStatus;









                }



            }



            if (enStatus == DeviceStatus.STATUS_OK || enStatus == DeviceStatus.STATUS_OFFLINE)

                enStatus = DeviceStatus.STATUS_DEVTIMEOUT;

            else

                enStatus = DeviceStatus.STATUS_PRINT_UNDONE;



            return enStatus;







        }







    }

}
