/*
 * Static access point that forwards printer creation and the bitmap parser to one
 * WindowsPrinterFactory, created once and shared by every caller.
 */
using Com.FenvoTo;







namespace Com.VelsaTia
{
    public class PrinterFactory
    {
        private static IPrinterFactory _factory = new WindowsPrinterFactory();

        public static IPrinterFactory Factory
        {

            get

            {

                return _factory;

            }

        }



        public static IPrinter GetPrinter(PrintType printType)
        {

            return Factory.GetPrinter(printType);

        }



        public static IPrintBitmapParser BitmapParser
        {

            get { return Factory.BitmapParser; }

        }

    }
}
