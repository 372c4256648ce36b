using System;
using System.Collections.Specialized;

namespace Com.VelsaTia {
    /// <summary>
    /// 打印机类 ,定义了
    /// </summary>
    public interface IPrinter
    {
        #region 1、基础打印方法

        /// <summary>
        /// Lets callers branch on connection kind without casting to the concrete printer.
        /// </summary>
        PrintType GetPrinterType();
        /// <summary>
        /// 初始化打印机参数
        /// </summary>
        void InitParameter(NameValueCollection paramJson);
        /// <summary>
        /// 打印机是否写入了参数
        /// </summary>
        bool IsInited();
        /// <summary>
        /// 打开打印机
        /// </summary>
        bool Open();
        /// <summary>
        /// 关闭打印机
        /// </summary>
        void Close();
        /// <summary>
        /// 打印机初始化
        /// </summary>
        void Reset();
        /// <summary>
        /// 一个就一个tab.
        /// </summary>
        void PrintText(string pszString, int nFontAlign, int nFontSize,
            int nFontStyle, int ifzhenda);
        /// <summary>
        /// 直接调用换行.
        /// </summary>
        void PrintEnter();
        /// <summary>
        /// 一张收银条.暂时调用的方法中把Offset和distance写死.
        /// </summary>
        void CutPage(int pagenum);
        /// <summary>
        /// 本来应该与下一个方法连座.
        /// </summary>
        void PrintNewLines(int lines);
        /// <summary>
        /// 移动到一个标签.
        /// </summary>
        void PrintLabel(int count);
        /// <summary>
        /// 标签专用，用于打印标签上的文字
        /// </summary>
        void PrintLabelText(int x, int y, int fontSize, bool isBold,
            string text, string font);
        /// <summary>
        /// 标签专用，用于打印标签上的条形码
        /// </summary>
        void PrintLabelTiaoMa(int x, int y, int height, int narrow, int wide, string code);
        /// <summary>
        /// 打印二维码.
        /// </summary>
        void PrintQrcode(string content, int times, int align, int size = 5);
        /// <summary>
        /// 打印图片.
        /// </summary>
        void PrintPic(string fileName, int align);
        /// <summary>
        /// 打开钱箱.
        /// </summary>
        void OpenQianXiang();

        /// <summary>
        /// 打印条码.
        /// </summary>
        void PrintTiaoMa(String numstr, int height, int width, int numweizi,
          int fontalign, int fontsize);


        /// <summary>
        /// 打印条码.
        /// </summary>
        void PrintTiaoMa(String numstr, int height, int width, int numweizi, int fontalign, int fontsize,E_TIAOMA_CODE code);
        /// <summary>
        /// 打印蜂鸣器.
        /// </summary>
        void PrintBeep(int count, int leap, int printerType);
        #endregion

        /// <summary>
        /// Identity and status are settable so the factory or caller can name and track each
        /// instance.
        /// </summary>
        string PrinterID { get; set; }
        string PrinterName { get; set; }
        string ShowPrinterName { get; set; }
        PrintState PrintState { get; set; }

        /// <summary>
        /// A false return means printing should not proceed; EndPrint pairs with a successful
        /// BeginPrint.
        /// </summary>
        bool BeginPrint();
        void EndPrint();

        /// <summary>
        /// When false, PrintReady and CheckPrintJob are not expected to reflect real hardware
        /// state.
        /// </summary>
        bool UsePrintController { get; }
        DeviceStatus PrintReady();
        DeviceStatus CheckPrintJob();

    }
}
