/*
 * Holds the signed-in user state in static fields shared by the whole process. That state is a
 * current user, set directly or parsed from a login cookie, and a second user used as a fallback,
 * with cookie and JSON text kept beside them. Login checks rest on the cookie text alone, and a
 * LoginMode local setting tells online from offline. LogOut clears the cookie and records the
 * logout time in the LoginInfo table through DataManager.
 */
using System;
using System.Web.UI;
using Com.Dalvedex.Data;
using Newtonsoft.Json.Linq;

namespace Com.FenvoTo
{
    /// <summary>
    /// 用户管理类
    /// </summary>
    public class UserManager
    {
        public static string CurrentUserID
        {
            get
            {
                //价格弹出框中，需要用到 当前登录点菜宝用户ID
                if (!Object.Equals(CurrentUser, null)) return CurrentUser.UID;
                else if (!Object.Equals(DianCaiBaoUser, null)) return DianCaiBaoUser.UID;
                else return string.Empty;
            }
        }

        public static string CurrentUserName
        {
            get
            {
                // Falls back in the same order as CurrentUserID: the current user, then
                // DianCaiBaoUser, then an empty string.
                if (!Object.Equals(CurrentUser, null)) return CurrentUser.TrueName;
                else if (!Object.Equals(DianCaiBaoUser, null)) return DianCaiBaoUser.TrueName;
                else return string.Empty;
            }
        }


        /// <summary>
        /// 当前登录店家ID
        /// </summary>
        public static int CurrentStoreID
        {
            get
            {
                // Reads CurrentUser with no null check, so a current user must be set first or
                // this throws a NullReferenceException.
                return CurrentUser.StoreID;
            }
        }


        /// <summary>
        /// Cookies中登录用户cookie
        /// </summary>
        public static string CurrentUserCookie
        {
            get
            {
                if (!string.IsNullOrEmpty(_CurrentUserCookie)) return _CurrentUserCookie;
                else return "";
            }
            set
            {
                // The cookie is parsed straight into _CurrentUser, bypassing the CurrentUser
                // setter. CurrentUserJson therefore keeps the cookie text with every CookieName=
                // prefix removed, rather than a re-serialized copy. A null value throws at
                // Replace.
                _CurrentUserCookie = value;
                _CurrentUserJson = _CurrentUserCookie.Replace(CookieName + "=", "");
                _CurrentUser = JsonTool.Deserialize<SysGroupUser>(_CurrentUserJson);
            }
        }

        private static string _CurrentUserCookie;


        public static string CurrentUserJson
        {
            get
            {
                return _CurrentUserJson;
            }
        }
        private static string _CurrentUserJson;

        /// <summary>
        /// 获取管理员 用户
        /// </summary>
        public static SysGroupUser ManagerUser
        {
            get
            {
                // Queried again on every read with no caching, so each use runs a new lookup.
                return EntityTool.GetEntity<SysGroupUser>("IsManager = 1 AND IsEnable = 1");
            }
        }

        /// <summary>
        /// 登录用户cookie名称
        /// </summary>

        public static string CookieName
        {
            get { return "EasyTimeStudio_CurrentUser"; }
        }

        #region 成员变量
        private static SysGroupUser _DianCaiBaoUser;
        private static string _DianCaiBaoUserJson;
        #endregion
        #region 成员方法
        /// <summary>
        /// 点菜宝当前使用的用户
        /// </summary>
        public static SysGroupUser DianCaiBaoUser
        {
            get { return _DianCaiBaoUser; }
            set
            {
                _DianCaiBaoUser = value;
                _DianCaiBaoUserJson = JsonTool.Serialize(value);
            }
        }
        #endregion
        #region 成员变量
        private static SysGroupUser _CurrentUser;
        #endregion


        /// <summary>
        /// 当前登录用户
        /// </summary>
        public static SysGroupUser CurrentUser
        {
            get { return _CurrentUser; }
            set
            {
                _CurrentUser = value;
                _CurrentUserJson = JsonTool.Serialize(value);
            }
        }



        public static bool IsLogin
        {
            get
            {
                // Only the cookie counts here. Assigning CurrentUser directly does not make
                // IsLogin true, and after LogOut the empty cookie makes it false.
                return !string.IsNullOrEmpty(CurrentUserCookie);


            }
        }


        /// <summary>
        /// 用来判断是否是在线登录
        /// </summary>
        public static bool IsLoginOnLine
        {
            // LoginMode 0 is treated as online and 1 as offline. The default of -1 makes both
            // checks false when the setting is absent.
            get
            {
                //程序启动时候 必须判断是在线登录还是离线登录 不可以直接读取CurrentUserID
                return IsLogin && object.Equals(Settings.GetLocalSettings("LoginMode", "-1"), "0");
            }
        }

        /// <summary>
        /// 用来判断是否是离线登录
        /// </summary>
        public static bool IsLoginOffLine
        {
            get
            {
                //程序启动时候 必须判断是在线登录还是离线登录 不可以直接读取CurrentUserID
                return IsLogin && object.Equals(Settings.GetLocalSettings("LoginMode", "-1"), "1");
            }
        }


        #region 方法 LogOut()
        public static void LogOut()
        {
            // The ID is read before the cookie is cleared. Setting the cookie replaces
            // _CurrentUser with whatever the new text parses to, which can change what
            // CurrentUserID returns.
            string uid = CurrentUserID;
            CurrentUserCookie = "";
            if (string.IsNullOrEmpty(uid)) return;

            try
            {
                // Every LoginInfo row for this user gets the local time in yyyy-MM-ddTHH:mm:ss
                // form and Status 0, with quotes in the ID doubled to fit the SQL literal. A
                // failure is logged and not rethrown, and the cookie stays cleared either way.
                string sql = "UPDATE LoginInfo SET LogoutTime = '" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "',Status = 0  WHERE UserID = '" + uid.Replace("'", "''") + "'";
                DataManager.Instance.ExecuteNonQuery(sql);
            }
            catch (Exception ex)
            {
                Log.WriteLog("UserManager.LogOut():" + ex.ToString());
            }
        }

        #endregion

    }
}
