/*
 * Checks how entities become INSERT and UPDATE SQL and how they come back. Entities are read from
 * the database through EntityTool and converted to and from DataTables and dictionaries, including
 * nullable properties. SysGroupUser is emptied before every test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Com.Dalvedex.Data;
using Com.FenvoTo;
using Xunit;

public class EntityTests
{
    public EntityTests()
    {
        TestSettings.Clear();
        DataManager.Instance.ExecuteNonQuery("DELETE FROM SysGroupUser");
    }

    [Fact]
    public void EntitiesBecomeSqlAndComeBackFromTheDatabase()
    {
        // The name carries a quote to show escaping.
        var user = new SysGroupUser { UID = "u1", TrueName = "O'Brien", StoreID = 7, IsManager = true, IsEnable = true };
        // Columns follow property order, the quote is doubled, and the bool values are written as
        // 1.
        Assert.Equal("INSERT INTO SysGroupUser(UID,TrueName,StoreID,IsManager,IsEnable) VALUES('u1','O''Brien',7,1,1)", user.GetInsertSql());
        Assert.True(DataManager.Instance.ExecuteNonQuery(user.GetInsertSql()));
        user.TrueName = "李四";
        user.IsEnable = false;
        // The UID is left out of SET and used as the WHERE key; IsEnable false becomes 0.
        Assert.Equal("UPDATE SysGroupUser SET TrueName='李四',StoreID=7,IsManager=1,IsEnable=0 WHERE UID = 'u1'", user.GetUpdateSql());
        Assert.True(DataManager.Instance.ExecuteNonQuery(user.GetUpdateSql()));
        DataManager.Instance.ExecuteNonQuery(new SysGroupUser { UID = "u2", TrueName = "王五", StoreID = 7, IsEnable = true }.GetInsertSql());

        // This overload builds the condition from a column name and a value.
        SysGroupUser read = EntityTool.GetEntity<SysGroupUser>("UID", (object)"u1");
        Assert.Equal("李四", read.TrueName);
        Assert.True(read.IsManager);
        Assert.False(read.IsEnable);
        // No matching row gives null.
        Assert.Null(EntityTool.GetEntity<SysGroupUser>("UID = 'none'"));
        Assert.Equal("u2", EntityTool.GetEntity<SysGroupUser>("IsEnable = 1").UID);
        // The third argument is the ORDER BY clause, so u2 comes first.
        Assert.Equal("u2", EntityTool.GetEntity<SysGroupUser>("StoreID = 7", "UID DESC").UID);
        // The middle argument names the columns to select.
        Assert.Equal(new[] { "u2", "u1" }, EntityTool.GetEntityList<SysGroupUser>("StoreID = 7", "UID, TrueName", "UID DESC").ConvertAll(u => u.UID));

        // The command overloads run on a connection the caller opens and must close, hence the
        // finally block.
        var conn = DataManager.Instance.GetConnection();
        try
        {
            var cmd = conn.CreateCommand();
            Assert.Equal("王五", EntityTool.GetEntity<SysGroupUser>(cmd, "UID = 'u2'").TrueName);
            Assert.Equal(2, EntityTool.GetEntityList<SysGroupUser>(cmd, "StoreID = 7").Count);
            // An empty condition returns every row, here u1 and u2.
            Assert.Equal(2, EntityTool.GetEntityList<SysGroupUser>(cmd, "").Count);
        }
        finally
        {
            DataManager.Instance.CloseConnection(conn);
        }
    }

    [Fact]
    public void NullAndDefaultValuesAreLeftOutOrWrittenAsNull()
    {
        var log = new SysLocalLog { UID = "l1", Content = null, StoreID = 1, Source = 0 };
        // The null Content column is left out, the unset DateTime is written as null, and Source 0
        // is still written.
        Assert.Equal("INSERT INTO SysLocalLog(UID,StoreID,Source,AddTime) VALUES('l1',1,0,null)", log.GetInsertSql());
        log.AddTime = new DateTime(2026, 12, 13, 10, 0, 0, 5);
        // The DateTime keeps its milliseconds, so 5 ms becomes .005.
        Assert.Equal("UPDATE SysLocalLog SET StoreID=1,Source=0,AddTime='2026-12-13T10:00:00.005' WHERE UID = 'l1'", log.GetUpdateSql());
        Assert.Throws<NullReferenceException>(() => new SysLocalLog().GetUpdateSql());
    }

    [Fact]
    public void EntitiesConvertToAndFromDictionariesAndTables()
    {
        var users = new List<SysGroupUser> { new SysGroupUser { UID = "a", TrueName = "甲", StoreID = 3, IsManager = true } };
        // ToDataTable keeps the property types, so IsManager stays a bool column.
        var table = users.ToDataTable();
        Assert.Equal(typeof(bool), table.Columns["IsManager"].DataType);
        Assert.Equal("甲", EntityTool.ToEntityList<SysGroupUser>(table)[0].TrueName);
        Assert.Equal(3, EntityTool.ToList<SysGroupUser>(table)[0].StoreID);
        // Clone copies only the schema; with no rows, ToList gives null, not an empty list.
        Assert.Null(EntityTool.ToList<SysGroupUser>(table.Clone()));

        var rows = EntityTool.ToDictionaryList(table);
        Assert.Equal("a", rows[0]["UID"]);
        Assert.Equal("a", EntityTool.ToDictionary(table.Rows[0])["UID"]);
        // Keys are matched without regard to case, 9L is narrowed to int, "True" becomes a bool,
        // the unknown key is skipped, and DBNull becomes null.
        var dic = new Dictionary<string, object> { { "uid", "b" }, { "StoreID", 9L }, { "IsEnable", "True" }, { "Missing", 1 }, { "TrueName", DBNull.Value } };
        SysGroupUser fromDic = EntityTool.FromDictionary<SysGroupUser>(dic);
        Assert.Equal("b", fromDic.UID);
        Assert.Equal(9, fromDic.StoreID);
        Assert.True(fromDic.IsEnable);
        Assert.Null(fromDic.TrueName);
        Assert.Equal(9, EntityTool.ToEntity<SysGroupUser>(dic).StoreID);
        Assert.Equal("甲", EntityTool.ToDictionary(users[0])["TrueName"]);
        Assert.Equal("甲", EntityTool.FromEntity(users[0])["TrueName"]);
        Assert.Equal("甲", EntityTool.ToDictionaryList(users)[0]["TrueName"]);
        // SysGroupUser has five properties, so the dictionary has five entries.
        Assert.Equal(5, users[0].ToDictionary().Count);
        Assert.Null(EntityTool.ToEntity<SysGroupUser>((Dictionary<string, object>)null));
    }

    [Fact]
    public void NullablePropertiesAreFilledFromTablesAndTheDatabase()
    {
        var table = new DataTable();
        table.Columns.Add("UID", typeof(string));
        table.Columns.Add("Seats", typeof(long));
        table.Rows.Add("t1", 4L);
        table.Rows.Add("t2", null);
        // A long column fills an int? property, and a DBNull cell leaves it null.
        var tables = EntityTool.ToEntityList<DiningTable>(table);
        Assert.Equal(new int?[] { 4, null }, tables.ConvertAll(t => t.Seats).ToArray());
        // The DataTable column takes the type under the nullable, int.
        Assert.Equal(typeof(int), tables.ToDataTable().Columns["Seats"].DataType);

        DataManager.Instance.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS DiningTable (UID TEXT, Seats INTEGER)");
        DataManager.Instance.ExecuteNonQuery("DELETE FROM DiningTable");
        DataManager.Instance.ExecuteNonQuery("INSERT INTO DiningTable VALUES ('t1', 4)");
        Assert.Equal(4, DataManager.Instance.ExecuteQuery<DiningTable>("SELECT UID, Seats FROM DiningTable", null)[0].Seats);
        // The untyped overload returns objects of the given type, which need a cast.
        Assert.Equal(4, ((DiningTable)DataManager.Instance.ExecuteQuery("SELECT UID, Seats FROM DiningTable", null, typeof(DiningTable))[0]).Seats);
    }

    public class DiningTable
    {
        public string UID { get; set; }
        public int? Seats { get; set; }
    }
}
