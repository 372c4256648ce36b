namespace Com.VelsaTia{
    /// <summary>
    /// 设备状态
    /// </summary>
    public enum DeviceStatus
    {

        /// <summary>
        /// Starts at 1, so a default-initialized DeviceStatus (0) matches no named member and can
        /// mark "not set".
        /// </summary>
        STATUS_OK = 1,// 设备状态正常
        STATUS_STOPPRINT,//设备暂停打印
        STATUS_CLEAR_STOPPRINT_END,//暂停打印已解除
        STATUS_COVEROPEN,                  //上盖(外壳)打开
        STATUS_PAPEREND,                       //打印机缺纸
        STATUS_CUTTER_ERROR,               //设备切刀错误
        STATUS_PAPERNEAREND,               //打印机纸将尽
        STATUS_PAPERJAM,                   //打印机卡纸
        STATUS_OVERTEMPERATURE,            //打印头超温
        STATUS_PRINTING,                   //打印机打印中
        STATUS_PRINT_DONE,                 //打印完成
        STATUS_PRINT_UNDONE,               //设备打印机未知流水
        STATUS_OFFLINE ,               //打印机脱机
        STATUS_ABNORMAL,                   //无法获取打印机状态
        STATUS_DEVTIMEOUT,                 //执行超时
        /// <summary>
        /// These two report the outcome of taking control of the printer, separate from hardware
        /// faults.
        /// </summary>
        STATUS_PRNCTRL,//控制打印机打印中
        STATUS_NOPRNCTRL//控制打印机错误
    }
}
