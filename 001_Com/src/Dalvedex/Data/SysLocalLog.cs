using System;

namespace Com.Dalvedex.Data
{
    /// <summary>
    /// 日志
    /// </summary>
    public class SysLocalLog : Entity
    {
        /// <summary>
        /// Uses the base constructor, so the table name is SysLocalLog. UID keys updates, and an
        /// AddTime left at its default is written as null.
        /// </summary>
        public SysLocalLog() : base()
        {
        }

        /// <summary>
        /// 日志编号
        /// </summary>
        public string UID { get; set; }

        /// <summary>
        /// 门店编号
        /// </summary>
        public int StoreID { set; get; }

        /// <summary>
        /// 来源
        /// </summary>
        public int Source { get; set; }

        /// <summary>
        /// 客户端主机名
        /// </summary>
        public string ClientName { get; set; }

        /// <summary>
        /// 日志内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Memo { get; set; }

        /// <summary>
        /// 添加时间
        /// </summary>
        public DateTime AddTime { get; set; }

        /// <summary>
        /// 添加用户
        /// </summary>
        public string AddUser { get; set; }
    }
}
