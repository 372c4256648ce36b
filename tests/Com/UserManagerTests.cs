/*
 * Drives the static session in UserManager. The current user comes from a cookie of the form
 * <CookieName>=<json>, a user set directly wins over the DianCaiBao user, the login mode comes
 * from settings.json, and the manager is read from SysGroupUser. The constructor runs before each
 * test and empties the static fields, the settings and both tables, because xUnit makes a new
 * instance per test and all tests share that state.
 */
using Com.Dalvedex.Data;
using Com.FenvoTo;
using Xunit;

public class UserManagerTests
{
    public UserManagerTests()
    {
        TestSettings.Clear();
        UserManager.CurrentUserCookie = "";
        UserManager.DianCaiBaoUser = null;
        DataManager.Instance.ExecuteNonQuery("DELETE FROM SysGroupUser");
        DataManager.Instance.ExecuteNonQuery("DELETE FROM LoginInfo");
    }

    [Fact]
    public void SessionFollowsTheCookieAndLogOutClosesTheLogin()
    {
        Assert.False(UserManager.IsLogin);
        Assert.Equal("", UserManager.CurrentUserID);
        var user = new SysGroupUser { UID = "u9", TrueName = "张三", StoreID = 5 };
        // Each user field read below is taken from the JSON after the cookie name and the equals
        // sign.
        UserManager.CurrentUserCookie = UserManager.CookieName + "=" + JsonTool.Serialize(user);
        Assert.True(UserManager.IsLogin);
        Assert.Equal("u9", UserManager.CurrentUserID);
        Assert.Equal("张三", UserManager.CurrentUserName);
        Assert.Equal(5, UserManager.CurrentStoreID);
        Assert.Equal(JsonTool.Serialize(user), UserManager.CurrentUserJson);

        DataManager.Instance.ExecuteNonQuery("INSERT INTO LoginInfo (UserID, Status) VALUES ('u9', 1)");
        // LogOut clears the user and, as the query below shows, sets the row's Status to 0 and
        // fills LogoutTime.
        UserManager.LogOut();
        Assert.False(UserManager.IsLogin);
        Assert.Null(UserManager.CurrentUser);
        // ExecuteQuery gives the matching rows back as JSON text.
        Assert.Equal("[{\"Status\":0}]", DataManager.Instance.ExecuteQuery("SELECT Status FROM LoginInfo WHERE UserID = ? AND LogoutTime IS NOT NULL", new object[] { "u9" }));
    }

    [Fact]
    public void CurrentUserComesBeforeTheDianCaiBaoUser()
    {
        UserManager.DianCaiBaoUser = new SysGroupUser { UID = "d1", TrueName = "点菜宝" };
        Assert.Equal("d1", UserManager.CurrentUserID);
        Assert.Equal("点菜宝", UserManager.CurrentUserName);
        UserManager.CurrentUser = new SysGroupUser { UID = "c1", TrueName = "收银" };
        Assert.Equal("c1", UserManager.CurrentUserID);
        Assert.Equal("收银", UserManager.CurrentUserName);
        Assert.Contains("\"UID\":\"c1\"", UserManager.CurrentUserJson);
    }

    [Fact]
    public void LoginModeTellsOnlineFromOffline()
    {
        UserManager.CurrentUserCookie = "{\"UID\":\"u1\"}";
        // With no LoginMode setting neither mode holds. The string "0" means online and the number
        // 1 means offline, and an empty cookie turns offline off again.
        Assert.False(UserManager.IsLoginOnLine);
        Assert.False(UserManager.IsLoginOffLine);
        TestSettings.Write("{\"LoginMode\":\"0\"}");
        Assert.True(UserManager.IsLoginOnLine);
        TestSettings.Write("{\"LoginMode\":1}");
        Assert.True(UserManager.IsLoginOffLine);
        Assert.False(UserManager.IsLoginOnLine);
        UserManager.CurrentUserCookie = "";
        Assert.False(UserManager.IsLoginOffLine);
        TestSettings.Clear();
    }

    [Fact]
    public void ManagerUserIsTheEnabledManager()
    {
        Assert.Null(UserManager.ManagerUser);
        // The disabled manager goes in first, so getting m1 shows that the disabled one is passed
        // over.
        DataManager.Instance.ExecuteNonQuery(new SysGroupUser { UID = "m0", TrueName = "停用", IsManager = true, IsEnable = false }.GetInsertSql());
        DataManager.Instance.ExecuteNonQuery(new SysGroupUser { UID = "m1", TrueName = "店长", IsManager = true, IsEnable = true }.GetInsertSql());
        Assert.Equal("m1", UserManager.ManagerUser.UID);
    }
}
