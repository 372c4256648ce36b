namespace Com.VelsaTia {
    /** 单据类型 */
    public enum DANJU {
        /// <summary>
        /// Numbering starts at 1, so 0 is never a valid document type; members follow sequentially.
        /// </summary>
        制作总单 = 1,
        /** 后厨粗单 */
        制作单,
        /** 通知单 */
        通知单,
        /** 用户单 */
        客用单,
        /** 对账单*/
        对账单,
        结账单,
        /** 会员通知 */
        会员通知,
        加菜单,
        标签制作单,
        微信待确认订单,
        标签通知单
    }
}
