/*
 * Maps each PrintType to a new network, serial-port, system or label printer object and supplies
 * the bitmap parser. PrinterFactory holds one instance of this class.
 */
using Com.VelsaTia.Printst;



namespace Com.VelsaTia
{
    public class WindowsPrinterFactory : IPrinterFactory
    {

        public IPrinter GetPrinter(PrintType printType)
        {

            IPrinter printer = null;



            switch (printType)
            {

                case PrintType.网络打印机:

                    printer = new NetPrinter();

                    break;

                case PrintType.串口打印机:

                    printer = new SerialPortPrinter();

                    break;

                case PrintType.系统打印机:

                    printer = new SystemPrinter();

                    break;

                case PrintType.标签打印机:

                    printer = new LabelPrinter();

                    break;

                // Unmatched PrintType values fall back to NetPrinter, so every call creates a
                // printer object.
                default:

                    printer = new NetPrinter();

                    break;

            }





            return printer;

        }



        public IPrintBitmapParser BitmapParser
        {

            get
            {

                // Builds a new WPrintBitmapParser on every access.
                return new WPrintBitmapParser();

            }
        }



    }

}
