/*
 * Declares the size and alignment choices for printed text as two enums with implicit values
 * counting up from zero.
 */
namespace Com.VelsaTia
{
    /// <summary>
    /// 字体大小枚举类
    /// </summary>
    public enum E_PRINT_FONT
    {
        正常大小,
        两倍高 ,
        两倍宽,
        两倍大小,
        三倍高,
        三倍宽,
        三倍大小,
        四倍高,
        四倍宽,
        四倍大小,
        五倍高,
        五倍宽,
        五倍大小
    }
    /// <summary>
    /// 对齐方式枚举类
    /// </summary>
    public enum E_PRINT_ALIGN
    {
        左对齐,
        居中,
        右对齐
    }
}
