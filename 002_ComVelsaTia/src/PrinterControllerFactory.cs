/*
 * Picks the PrintController subclass that matches the printer's ControlState. Each call builds a
 * new controller around the given printer.
 */
namespace Com.VelsaTia
{
    public class PrinterControllerFactory
    {

        public static PrintController getInstance(BasePrinterClass printer)
        {
            PrintController printController = null;
            switch (printer.ControlState)
            {
                case ControlState.新北洋:
                    printController = new BYController(printer);
                    break;
                case ControlState.爱印:
                    printController = new IprtController(printer);
                    break;
                case ControlState.芯烨:
                    printController = new XPrinterController(printer);
                    break;
                case ControlState.通用:
                    printController = new UniversalController(printer);
                    break;
                // Any other state, including 不控制, leaves the result null, and callers must handle
                // that.
                default:
                    break;
            }
            return printController;
        }
    }
}
