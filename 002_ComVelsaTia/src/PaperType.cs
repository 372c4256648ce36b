/*
 * Lists receipt paper widths and label sizes; values are implicit from zero, so inserting members
 * shifts later numbers.
 */
namespace Com.VelsaTia{
    /// <summary>
    /// 纸张枚举类型
    /// </summary>
    public enum PaperType
    {
        //80, 如果加这个，重新定义，映射几率会变大.该值不利于JSON的赋值.
        八十毫米,
        //58
        五十八毫米,
        标签40乘30,
        标签60乘40,
        标签80乘60,
        //76, 如果加这个，重新定义，映射几率会变大. 该值不利于JSON的赋值.
        七十六毫米,
        标签35乘25,
        标签40乘60,
        标签50乘80

    }
}
