/*
 * A user record holding an identifier, display name, store number, and flags for manager role and
 * whether the account is enabled.
 */
namespace Com.Dalvedex.Data
{
    /// <summary>
    /// 用户
    /// </summary>
    public class SysGroupUser : Entity
    {
        public string UID { get; set; }

        public string TrueName { get; set; }

        public int StoreID { get; set; }

        public bool IsManager { get; set; }

        public bool IsEnable { get; set; }
    }
}
