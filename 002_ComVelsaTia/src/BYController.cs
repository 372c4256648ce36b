/*
 * Drives a printer that reports its status in 4-byte frames. Every status read first sends the
 * command from cmdASB, then reads what the printer returned and decodes bit flags into a
 * DeviceStatus. PrinterReady polls ReadDeviceStatus for up to 8 seconds and sends one of three
 * recovery commands when it sees the stop-print, clear-stop-print-end or print-undone state.
 * CheckPrintJob does its own polling and walks every frame read, not only the last. Because cmdASB
 * is virtual, a subclass that overrides it changes the command sent on every status path.
 */
using Com.FenvoTo;
using System;
using System.Threading;

namespace Com.VelsaTia
{
    public class BYController : PrintController

    {

        public BYController(BasePrinterClass printer)

            : base(printer)

        {

            // Marks this controller as the ControlState.新北洋 kind; XPrinterController overwrites
            // the value after this constructor has run.
            state = ControlState.新北洋;

        }



        /// <summary>
        /// Results of the private command helpers: OPERATION_OK when SendCommand returns the full
        /// command length, OPERATION_ERROR otherwise.
        /// </summary>
        public static int OPERATION_OK = 1;

        public static int OPERATION_ERROR = 0;

        public static int OPERATION_TIMEOUT = -1;





        /// <summary>
        /// Returns as soon as the printer is usable or a blocking condition is seen. There is no
        /// pause between reads, so the loop re-reads back to back until the 8-second deadline.
        /// PRINTING counts as ready, and statuses the switch does not list map to STATUS_ABNORMAL.
        /// </summary>
        public override DeviceStatus PrinterReady()

        {

            DeviceStatus enStatus;





            // Counts OFFLINE reads in this call; the third one (3 > 2) ends the wait with
            // STATUS_OFFLINE, so two offline reads in a row are tolerated.
            int stateCount = 0;



            DateTime dt = DateTime.Now.AddSeconds(8);

            while (DateTime.Now.CompareTo(dt) < 0)

            {

                enStatus = this.ReadDeviceStatus();

                switch (enStatus)

                {

                    case DeviceStatus.STATUS_OK:

                        return enStatus;

                    // For STOPPRINT, CLEAR_STOPPRINT_END and PRINT_UNDONE the matching command is
                    // sent and the loop reads again; only a failed send ends the call, as
                    // STATUS_OFFLINE.
                    case DeviceStatus.STATUS_STOPPRINT:

                        if (ClearStopPrint() == OPERATION_ERROR)

                            return DeviceStatus.STATUS_OFFLINE;

                        break;

                    case DeviceStatus.STATUS_CLEAR_STOPPRINT_END:

                        if (ClearStopPrintEnd() == OPERATION_ERROR)

                            return DeviceStatus.STATUS_OFFLINE;

                        break;

                    case DeviceStatus.STATUS_PAPEREND:

                        return enStatus;

                    case DeviceStatus.STATUS_COVEROPEN:

                        return enStatus;

                    case DeviceStatus.STATUS_CUTTER_ERROR:

                        return enStatus;

                    case DeviceStatus.STATUS_PRINTING:

                        return DeviceStatus.STATUS_OK;

                    case DeviceStatus.STATUS_PRINT_UNDONE:

                        if (ResetDevStatus() == OPERATION_ERROR)

                            return DeviceStatus.STATUS_OFFLINE;

                        break;

                    case DeviceStatus.STATUS_OFFLINE:

                        stateCount++;

                        if (stateCount > 2)


                            return enStatus;

                        break;

                    case DeviceStatus.STATUS_ABNORMAL:

                        return enStatus;

                    default:

                        return DeviceStatus.STATUS_ABNORMAL;

                }

            }

            // Reached only after the 8-second deadline, which this check turns into
            // STATUS_DEVTIMEOUT.
            if (!(DateTime.Now.CompareTo(dt) < 0))

                return DeviceStatus.STATUS_DEVTIMEOUT;

            return DeviceStatus.STATUS_OK;

        }



        /// <summary>
        /// Decodes only the last 4-byte frame of the read; earlier frames in the same read are
        /// ignored.
        /// </summary>
        public override DeviceStatus ReadDeviceStatus()

        {

            bool bError;

            bool bPaperEnd;

            bool bStopPrint;

            bool bCoverOpen;

            bool bCutterError;

            bool bPrinting;

            bool bClearStopPrintEnd;

            bool bPrintUndone;



            byte[] pBuffer;

            int nCount;



            // Any exception from sending the status command is logged and reported as
            // STATUS_OFFLINE without attempting a read.
            try

            {

                //先发送自动回传状态命令



                this.enableAutomaticStatusBack();



            }

            catch (Exception ex)

            {

                Log.WriteLog("BYController enableAutomaticStatusBack():\r\n" + ex.ToString());



                return DeviceStatus.STATUS_OFFLINE;

            }





            nCount =this. printer.ReadStatus(out pBuffer);



            // No bytes read means the printer did not answer.
            if (nCount <= 0)

            {


                return DeviceStatus.STATUS_OFFLINE;



            }



            // Status arrives in 4-byte frames, so a partial frame makes the whole read
            // STATUS_ABNORMAL; 6 bytes, for example, is rejected.
            if (nCount % 4 != 0)

            {




                return DeviceStatus.STATUS_ABNORMAL;



            }





            // (nCount / 4 - 1) * 4 is the offset of the last frame: for nCount = 8 it is 4, so
            // bytes 4 to 7 are decoded. Byte 0 bit 0x10 must be set on a healthy printer; a frame
            // lacking it reports STATUS_ABNORMAL whatever its other bits are.
            if ((pBuffer[(nCount / 4 - 1) * 4] & 0x10) == 0)

            {

                bError = true;



            }

            else

            {

                bError = false;



            }



            // Either bit of 0x0C in byte 2 counts as paper end.
            if ((pBuffer[2 + ((nCount / 4 - 1) * 4)] & 0x0C) == 0)

            {

                bPaperEnd = false;



            }

            else

            {

                bPaperEnd = true;



            }



            if ((pBuffer[(nCount / 4 - 1) * 4] & 0x20) == 0)

            {

                bCoverOpen = false;



            }

            else

            {

                bCoverOpen = true;



            }



            if ((pBuffer[1 + ((nCount / 4 - 1) * 4)] & 0x08) == 0)

            {

                bCutterError = false;



            }

            else

            {

                bCutterError = true;



            }



            if ((pBuffer[3 + ((nCount / 4 - 1) * 4)] & 0x40) == 0)

            {

                bStopPrint = false;



            }

            else

            {

                bStopPrint = true;



            }



            if ((pBuffer[2 + ((nCount / 4 - 1) * 4)] & 0x40) == 0)

            {

                bPrinting = false;

            }
            else
            {

                bPrinting = true;

            }



            if ((pBuffer[3 + ((nCount / 4 - 1) * 4)] & 0x20) == 0)
            {
                bClearStopPrintEnd = false;

            }
            else
            {


                bClearStopPrintEnd = true;
            }


            if ((pBuffer[2 + ((nCount / 4 - 1) * 4)] & 0x20) == 0)
            {

                bPrintUndone = false;

            }
            else
            {


                bPrintUndone = true;
            }






            // The first matching flag wins, in the order error, paper end, cover open, cutter,
            // stop print, clear-stop-print end, print undone, printing. A frame with both paper
            // end and cover open therefore reports STATUS_PAPEREND.
            if (bError)
                return DeviceStatus.STATUS_ABNORMAL;

            else
                if (bPaperEnd)
                return DeviceStatus.STATUS_PAPEREND;
            else
                if (bCoverOpen)


                return DeviceStatus.STATUS_COVEROPEN;
            else
                if (bCutterError)
                return DeviceStatus.STATUS_CUTTER_ERROR;
            else
                if (bStopPrint)
                return DeviceStatus.STATUS_STOPPRINT;
            else
                if (bClearStopPrintEnd)
                return DeviceStatus.STATUS_CLEAR_STOPPRINT_END;
            else
                if (bPrintUndone)
                return DeviceStatus.STATUS_PRINT_UNDONE;
            else
                if (bPrinting)
                return DeviceStatus.STATUS_PRINTING;


            return DeviceStatus.STATUS_OK;



        }



        /// <summary>
        /// Builds the three characters 0x1D, 97, 0xFF that are sent before every status read;
        /// XPrinterController overrides this with 15 as the last character.
        /// </summary>
        public virtual string cmdASB()

        {

            return (((char)0x1D).ToString() + ((char)97).ToString() + ((char)(0xff)).ToString());

        }

        /// <summary>
        /// Exceptions propagate to the caller: ReadDeviceStatus logs them and reports offline,
        /// while CheckPrintJob ignores them.
        /// </summary>
        protected void enableAutomaticStatusBack()

        {

            base.SendCommand(this.cmdASB());

        }



        /// <summary>
        /// Recovery for STATUS_PRINT_UNDONE. It sends a fixed 5-byte command and reports
        /// OPERATION_ERROR unless SendCommand returns 5.
        /// </summary>
        private int ResetDevStatus()

        {



            byte[] resetDevStatus = new byte[5];

            resetDevStatus[0] = (byte)0x10;

            resetDevStatus[1] = (byte)0x06;

            resetDevStatus[2] = (byte)7;

            resetDevStatus[3] = (byte)8;

            resetDevStatus[4] = (byte)8;



            if (SendCommand(resetDevStatus) != 5)


                return OPERATION_ERROR;



            return OPERATION_OK;



        }



        /// <summary>
        /// Recovery for STATUS_CLEAR_STOPPRINT_END. It uses the same bytes as ResetDevStatus except
        /// the last one, 4 instead of 8.
        /// </summary>
        private int ClearStopPrintEnd()

        {

            byte[] printerClearStopPrintEnd = new byte[5];

            printerClearStopPrintEnd[0] = (byte)0x10;

            printerClearStopPrintEnd[1] = (byte)0x06;

            printerClearStopPrintEnd[2] = (byte)7;

            printerClearStopPrintEnd[3] = (byte)8;

            printerClearStopPrintEnd[4] = (byte)4;



            if (SendCommand(printerClearStopPrintEnd) != 5)


                return OPERATION_ERROR;



            return OPERATION_OK;



        }



        /// <summary>
        /// Recovery for STATUS_STOPPRINT: sends the two bytes 27 and 65; Reset sends the same two
        /// values as a string.
        /// </summary>
        private int ClearStopPrint()

        {



            byte[] pbytSendCMD = new byte[2];



            pbytSendCMD[0] = 27;

            pbytSendCMD[1] = (byte)65;

            if (SendCommand(pbytSendCMD) != 2)

                return OPERATION_ERROR;



            return OPERATION_OK;



        }







        /// <summary>
        /// Polls for up to 8 seconds with a 50 ms pause per pass, each pass sending cmdASB and
        /// reading. It inspects every 4-byte frame in order and returns on the first frame that is
        /// not printing. enStatus starts as STATUS_PRINT_DONE, which is what such a frame with no
        /// fault flags returns.
        /// </summary>
        public override DeviceStatus CheckPrintJob()

        {

            DeviceStatus enStatus = DeviceStatus.STATUS_PRINT_DONE;

            byte[] pbytStatus = new byte[100];

            int nCount = 0;

            bool bError;                        //Error occurs


            bool bPaperEnd;                     //Not printer paper



            bool bStopPrint;                    //Stop print



            bool bPrinting;                     //Under printing



            bool bClearStopPrintEnd;            //Clear stop print automatically end.



            bool bPrintUndone;

            int n;





            DateTime dt = DateTime.Now.AddSeconds(8);

            while (DateTime.Now.CompareTo(dt) < 0)
            {

                // Exceptions from sending or reading are swallowed, so a failed pass just moves on
                // to the next poll.
                try
                {

                    this.enableAutomaticStatusBack();



                    nCount = this.printer.ReadStatus(out pbytStatus);

                }

                catch (Exception) { }



                // An empty read is not an error here: no frames are walked, and the loop sleeps
                // and polls again.
                if (nCount > 0)
                {

                    if ((nCount % 4) != 0)
                    {

                        enStatus = DeviceStatus.STATUS_ABNORMAL;
                        return enStatus;
                    }
                }

                // Per frame, fault checks run first in this order: byte 0 bit 0x10 clear gives
                // ABNORMAL, byte 0 bit 0x20 gives COVEROPEN, byte 2 bits 0x0C give PAPEREND, byte
                // 3 bit 0x40 gives STOPPRINT.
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


                        bPrinting = false;
                    else
                        bPrinting = true;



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



                    // A printing frame (byte 2 bit 0x40) that also has byte 2 bit 0x20 set returns
                    // PRINT_UNDONE; otherwise the walk moves to the next frame. Example: with byte
                    // 0 = 0x10 and other bytes zero, frames whose byte 2 is 0x40 and then 0x00
                    // return PRINT_DONE on the second frame.
                    if (bPrinting)

                    {


                        if (bClearStopPrintEnd)

                        {

                            enStatus = DeviceStatus.STATUS_PRINT_UNDONE;

                            return enStatus;



                        }



                        if (!bPrinting)

                        {


                            return enStatus;



                        }



                    }





                    // The first frame without the printing bit ends the check with
                    // STATUS_PRINT_DONE, since enStatus still holds its initial value.
                    if (!bPrinting)

                    {

                        return enStatus;

                    }



                }

                // Every frame was still printing, or nothing was read: wait 50 ms before asking
                // again.
                Thread.Sleep(50);



            }



            // The loop exits only after the deadline passes with the printer still printing or
            // silent, which gives STATUS_DEVTIMEOUT.
            if (!(DateTime.Now.CompareTo(dt) < 0))

                enStatus = DeviceStatus.STATUS_DEVTIMEOUT;





            return enStatus;



        }



        /// <summary>
        /// Sends characters 0x1B and 65 through the string overload of SendCommand; the return
        /// value is not checked.
        /// </summary>
        public override void Reset()
        {

            string cmd = ((char)0x1b).ToString() + ((char)65).ToString();

            base.SendCommand(cmd);

        }

    }

}
