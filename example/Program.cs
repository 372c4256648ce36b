using System;
using Com.Dalvedex.Data;
using Com.FenvoTo;

namespace Example
{
    /// <summary>
    /// Uses the library the way the main client does: settings, log, local database.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("LoginMode = " + Settings.GetLocalSettings("LoginMode", "-1"));
            Log.WriteLog("example started");
            Console.WriteLine("log written to " + Settings.ApplicationRootPath + "log");

            var user = new SysGroupUser { UID = CommonTool.GetGuid(), TrueName = "店长", StoreID = 1, IsManager = true, IsEnable = true };
            DataManager.Instance.Insert("SysGroupUser", new string[] { JsonTool.Serialize(user) });
            Console.WriteLine(DataManager.Instance.ExecuteQuery("SELECT UID, TrueName, StoreID FROM SysGroupUser WHERE UID = ?", new object[] { user.UID }));
            Console.WriteLine("manager: " + UserManager.ManagerUser.TrueName);
        }
    }
}
