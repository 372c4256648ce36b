namespace Com.VelsaTia{
    /// <summary>
    /// 标签条码枚举类
    /// </summary>
    public enum E_TIAOMA_CODE
    {
       /// <summary>
       /// Explicit numbers keep the mapping fixed if members are reordered.
       /// </summary>
       Code39=0,
       Code128B=1
    }

}
