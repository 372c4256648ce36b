/*
 * Specializes BYController for the ControlState.芯烨 kind. cmdASB ends with 15 instead of 0xFF,
 * which also changes the command sent by the inherited PrinterReady and ReadDeviceStatus.
 * CheckPrintJob keeps the base polling loop, frame walk, 8-second deadline and 50 ms pause but
 * reads the frame bits its own way.
 */
using System;




using Com.VelsaTia.Printst;

using System.Threading;



namespace Com.VelsaTia
{
    public class XPrinterController : BYController

    {

        public XPrinterController(BasePrinterClass printer)

            : base(printer)

        {

            state = ControlState.芯烨;

        }



        public override string cmdASB()

        {

            return (((char)0x1D).ToString() + ((char)97).ToString() + ((char)(15)).ToString());

        }



        /// <summary>
        /// Per frame: byte 0 bit 0x10 clear gives ABNORMAL, byte 0 bit 0x20 gives COVEROPEN, byte 2
        /// bits 0x0C give PAPEREND, and byte 3 bit 0x40 gives STOPPRINT. Byte 2 bit 0x40 marks the
        /// frame as still printing, so the walk moves on; a frame without it returns PRINT_DONE.
        /// </summary>
        public override DeviceStatus CheckPrintJob()

        {

            DeviceStatus enStatus = DeviceStatus.STATUS_PRINT_DONE;

            byte[] pbytStatus = new byte[100];

            int nCount = 0;

            bool bError;                        //Error occurs


            bool bPaperEnd;                     //Not printer paper



            bool bStopPrint;                    //Stop print



            bool bCoverOpen;                    //Top cover is open



            // Declared outside the loops and only ever set to true, so once one frame has byte 2
            // bit 0x40 set it stays true for the rest of the call.
            bool bPrinting = false;             //Under printing



            bool bClearStopPrintEnd;            //Clear stop print automatically end.



            bool bPrintUndone;

            int n;





            DateTime dt = DateTime.Now.AddSeconds(8);

            while (DateTime.Now.CompareTo(dt) < 0)
            {

                try
                {

                    this.enableAutomaticStatusBack();



                    nCount = this.printer.ReadStatus(out pbytStatus);

                }

                catch (Exception) { }



                if (nCount > 0)
                {

                    if ((nCount % 4) != 0)
                    {

                        enStatus = DeviceStatus.STATUS_ABNORMAL;
                        return enStatus;
                    }
                }

                for (n = 0; n < nCount / 4; n++)
                {

                    if ((pbytStatus[n * 4] & 0x10) == 0)


                        bError = true;
                    else
                        bError = false;



                    if ((pbytStatus[n * 4] & 0x20) == 0)


                        bPrintUndone = false;
                    else
                        bPrintUndone = true;



                    if ((pbytStatus[2 + n * 4] & 0x0C) == 0)

                        bPaperEnd = false;
                    else
                        bPaperEnd = true;



                    if ((pbytStatus[2 + n * 4] & 0x40) == 0)


                        bCoverOpen = false;
                    else
                        bCoverOpen = true;



                    if ((pbytStatus[3 + n * 4] & 0x40) == 0)


                        bStopPrint = false;
                    else
                        bStopPrint = true;



                    if ((pbytStatus[2 + n * 4] & 0x20) == 0)


                        bClearStopPrintEnd = false;
                    else
                        bClearStopPrintEnd = true;






                    if (bError)

                    {


                        enStatus = DeviceStatus.STATUS_ABNORMAL;
                        return enStatus;


                    }



                    if (bPrintUndone)

                    {

                        enStatus = DeviceStatus.STATUS_COVEROPEN;
                        return enStatus;


                    }



                    if (bPaperEnd)

                    {

                        enStatus = DeviceStatus.STATUS_PAPEREND;
                        return enStatus;


                    }



                    if (bStopPrint)

                    {


                        enStatus = DeviceStatus.STATUS_STOPPRINT;
                        return enStatus;


                    }



                    if (bCoverOpen)
                    {
                        bPrinting = true;

                    }
                    // While bPrinting is true, byte 2 bit 0x20 returns PRINT_UNDONE, even on a
                    // later frame whose own bit 0x40 is clear. Example: with byte 0 = 0x10, byte 2
                    // = 0x40 in frame one and 0x20 in frame two returns PRINT_UNDONE on frame two.
                    if (bPrinting)

                    {


                        if (bClearStopPrintEnd)

                        {

                            enStatus = DeviceStatus.STATUS_PRINT_UNDONE;

                            return enStatus;



                        }



                        if (!bCoverOpen)

                        {


                            return enStatus;



                        }



                    }





                    // A frame not marked printing ends the check with the initial
                    // STATUS_PRINT_DONE.
                    if (!bCoverOpen)

                    {

                        return enStatus;

                    }



                }

                // All frames are still printing, or nothing was read: pause 50 ms and poll again
                // until the 8-second deadline, which gives STATUS_DEVTIMEOUT.
                Thread.Sleep(50);



            }



            if (!(DateTime.Now.CompareTo(dt) < 0))

                enStatus = DeviceStatus.STATUS_DEVTIMEOUT;





            return enStatus;



        }



    }



}
