namespace Com.FenvoTo
{
    /// <summary>
    /// 日志来源
    /// </summary>
    public enum E_LOG_SOURCE
    {
        /// <summary>
        /// Implicit values are PC = 0 and Android接口 = 1, so reordering members changes them.
        /// </summary>
        PC,

        Android接口
    }
}
