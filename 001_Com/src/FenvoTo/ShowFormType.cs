/*
 * Lists three form kinds to show, numbered zero to two in declaration order.
 */
namespace Com.FenvoTo
{
    public enum ShowFormType
    {
        大华价格标签电子秤,
        公告,
        定制公告
    }
}
