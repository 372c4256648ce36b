/*
 * Runs DataManager against the local SQLite database and checks each way of running SQL. The
 * checks cover JSON inserts and updates, placeholder binding, JSON, table and typed query results,
 * transactional batches, column checks, the SQL rewriting done for SQL Server, and
 * DataTable-to-JSON conversion. Every test starts from an empty Dish table and from cleared
 * settings.
 */
using System.Data;
using Com.Dalvedex.Data;
using Com.FenvoTo;
using Xunit;

public class DatabaseTests
{
    private static DataManager Db { get { return DataManager.Instance; } }

    /// <summary>
    /// xUnit builds a new instance for each test, so this setup runs before every test.
    /// </summary>
    public DatabaseTests()
    {
        // Clears the settings so a deviceactor value left over from another test cannot switch
        // DataManager to SQL Server.
        TestSettings.Clear();
        Db.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS Dish (UID TEXT PRIMARY KEY, Name TEXT, Price REAL, AddTime TEXT)");
        Db.ExecuteNonQuery("DELETE FROM Dish");
    }

    [Fact]
    public void LocalDatabaseRunsEveryKindOfStatement()
    {
        // COUNT(*) comes back as a boxed long, hence the cast. The query also shows that
        // SysGroupUser exists in a new database.
        Assert.Equal(0L, (long)Db.ExecuteScalar("SELECT COUNT(*) FROM SysGroupUser WHERE UID = 'none'"));

        // Insert maps each JSON key to a column of the same name.
        Assert.True(Db.Insert("Dish", new[] { "{\"UID\":\"d1\",\"Name\":\"鱼香肉丝\",\"Price\":28.5,\"AddTime\":\"2026-12-13T10:00:00\"}" }));
        // The ? placeholders are bound in order, one argument each.
        Assert.True(Db.ExecuteNonQuery("INSERT INTO Dish (UID, Name, Price) VALUES (?, ?, ?)", new object[] { "d2", "宫保鸡丁", 32 }));
        Assert.True(Db.ExecuteNonQuery("UPDATE Dish SET Price = 30 WHERE UID = 'd2'"));

        Assert.Equal("2026-12-13T10:00:00", Db.ExecuteScalar("SELECT AddTime FROM Dish WHERE UID = 'd1'"));
        // ExecuteQuery returns the rows as a JSON array. Only d2, at price 30, is above 29 here.
        Assert.Equal("[{\"Name\":\"宫保鸡丁\"}]", Db.ExecuteQuery("SELECT Name FROM Dish WHERE Price > ?", new object[] { 29 }));
        // with(nolock) is SQL Server syntax, but the query still succeeds on SQLite, in line with
        // ChangeSql dropping the hint in SQLite mode below.
        DataTable table = Db.ExecuteQueryReturnTable("SELECT * FROM Dish with(nolock) ORDER BY UID");
        Assert.Equal(2, table.Rows.Count);
        var dishes = Db.ExecuteQuery<Dish>("SELECT UID, Name, Price FROM Dish ORDER BY UID", null);
        Assert.Equal(28.5, dishes[0].Price);
        Assert.Single(Db.ExecuteQuery("SELECT UID FROM Dish WHERE UID = ?", new object[] { "d2" }, typeof(Dish)));

        // Update takes the new column values as JSON plus a WHERE clause, and returns the count of
        // changed rows.
        Assert.Equal(1, Db.Update("Dish", "{\"Name\":\"宫保虾球\",\"Price\":58}", "UID = 'd2'"));
        Assert.Equal("宫保虾球", Db.ExecuteScalar("SELECT Name FROM Dish WHERE UID = 'd2'"));
        // Both d1 and d2 exist at this point, so 2 rows change.
        Assert.Equal(2, Db.ExecuteNonQueryWithInfluenceNumber("UPDATE Dish SET Price = Price + 1"));
        Assert.Equal(1, Db.Delete("Dish", "UID = 'd1'"));
        Assert.Equal(1L, (long)Db.ExecuteScalar("SELECT COUNT(*) FROM Dish"));
    }

    [Fact]
    public void NewDatabaseHoldsTheUserAndLoginTables()
    {
        Assert.NotNull(Db.ExecuteQueryReturnTable("SELECT UID, TrueName, StoreID, IsManager, IsEnable FROM SysGroupUser"));
        Assert.NotNull(Db.ExecuteQueryReturnTable("SELECT UserID, LogoutTime, Status FROM LoginInfo"));
    }

    [Fact]
    public void ArgumentsThatDoNotMatchThePlaceholdersAreRefused()
    {
        // Too few arguments for the placeholders give false, and too many give null, rather than
        // an exception. So do SQL errors such as a missing table.
        Assert.False(Db.ExecuteNonQuery("INSERT INTO Dish (UID, Name) VALUES (?, ?)", new object[] { "d3" }));
        Assert.Null(Db.ExecuteQueryReturnTable("SELECT * FROM Dish WHERE UID = ?", new object[] { "a", "b" }));
        Assert.Null(Db.ExecuteQueryReturnTable("SELECT * FROM NoSuchTable"));
        Assert.False(Db.ExecuteNonQuery("INSERT INTO NoSuchTable VALUES (1)"));
    }

    [Fact]
    public void BatchRollsBackWhenOneStatementFails()
    {
        // The batch runs as one transaction. The second statement fails, so the first insert is
        // undone and the count stays 0.
        Assert.False(Db.ExecuteBatch(new[] { "INSERT INTO Dish (UID, Name) VALUES ('b1', 'x')", "INSERT INTO NoSuchTable VALUES (1)" }));
        Assert.Equal(0L, (long)Db.ExecuteScalar("SELECT COUNT(*) FROM Dish"));

        Assert.True(Db.ExecuteBatch(new[] { "INSERT INTO Dish (UID, Name) VALUES ('b1', 'x')", "INSERT INTO Dish (UID, Name) VALUES ('b2', 'y')" }));
        Assert.Equal(2, Db.ExecuteBatchWithInfluenceNumber(new[] { "UPDATE Dish SET Price = 1" }));
        // Failure of the second update rolls back the first, so the result is 0 and b2 keeps the
        // price 1 set just before.
        Assert.Equal(0, Db.ExecuteBatchWithInfluenceNumber(new[] { "UPDATE Dish SET Price = 2", "UPDATE NoSuchTable SET a = 1" }));
        Assert.Equal(1.0, (double)Db.ExecuteScalar("SELECT Price FROM Dish WHERE UID = 'b2'"));
    }

    [Fact]
    public void ColumnsAreFoundAndAdded()
    {
        // The column lookup ignores case: "name" finds Name.
        Assert.True(SqlLiteHelper.CheckColumnExist("Dish", "name"));
        Assert.False(SqlLiteHelper.CheckColumnExist("NoSuchTable", "Name"));
        // Columns persist across tests because the table is only created if missing, so Memo may
        // already be there.
        if (!SqlLiteHelper.CheckColumnExist("Dish", "Memo"))
            Assert.True(SqlLiteHelper.AddColumn("Dish", "Memo", "TEXT", "it's"));
        Assert.True(SqlLiteHelper.CheckColumnExist("Dish", "Memo"));
        Assert.False(SqlLiteHelper.AddColumn("Dish", "Memo", "TEXT", ""));
        Db.ExecuteNonQuery("INSERT INTO Dish (UID) VALUES ('m1')");
        // A row inserted without Memo takes the default given to AddColumn.
        Assert.Equal("it's", Db.ExecuteScalar("SELECT Memo FROM Dish WHERE UID = 'm1'"));
    }

    [Fact]
    public void ChangeSqlRewritesForEachDatabase()
    {
        string sql = "SELECT IFNULL(a, 0), count(), substr(b, 1, 2), length(c) FROM t with(nolock)";
        Db.ChangeSql(ref sql);
        // In SQLite mode only the hint is removed; the whitespace around it stays, leaving two
        // trailing spaces.
        Assert.Equal("SELECT IFNULL(a, 0), count(), substr(b, 1, 2), length(c) FROM t  ", sql);
        try
        {
            // A deviceactor of 1 makes DataManager treat the database as SQL Server.
            TestSettings.Write("{\"deviceactor\":1}");
            Assert.True(DataManager.UsingSqlServer);
            sql = "SELECT ifnull(a, 0), count(), substr(b, 1, 2), LENGTH(c) FROM t with(nolock)";
            Db.ChangeSql(ref sql);
            // Function names are matched without regard to case and rewritten to SQL Server forms,
            // count() becomes Count(*), and with(nolock) stays.
            Assert.Equal("SELECT ISNULL(a, 0), Count(*), SUBSTRING(b, 1, 2), LEN(c) FROM t with(nolock)", sql);
            sql = "SELECT SUBSTRING(b, 1, 2), substring(c, 1, 1) FROM t";
            Db.ChangeSql(ref sql);
            // Text already written as SUBSTRING, in any case, is left alone rather than rewritten
            // a second time.
            Assert.Equal("SELECT SUBSTRING(b, 1, 2), substring(c, 1, 1) FROM t", sql);
        }
        finally
        {
            // Restores the cleared settings even if an assertion fails, so later tests stay on
            // SQLite.
            TestSettings.Clear();
        }
    }

    [Fact]
    public void DataTableBecomesJson()
    {
        var table = new DataTable();
        table.Columns.Add("Name", typeof(string));
        table.Columns.Add("On", typeof(bool));
        table.Columns.Add("At", typeof(System.DateTime));
        table.Columns.Add("Qty", typeof(int));
        table.Rows.Add("a\"<b>", true, new System.DateTime(2026, 1, 2, 3, 4, 5), null);
        // True becomes 1, the DateTime is written as ISO 8601 without fractions, DBNull becomes
        // null, and the double quote is escaped. Passing true as the second argument drops the
        // quote and angle brackets instead, so "a\"<b>" becomes "ab".
        Assert.Equal("[{\"Name\":\"a\\\"<b>\",\"On\":1,\"At\":\"2026-01-02T03:04:05\",\"Qty\":null}]", SqlLiteHelper.DateTableToJson(table));
        Assert.Equal("[{\"Name\":\"ab\",\"On\":1,\"At\":\"2026-01-02T03:04:05\",\"Qty\":null}]", SqlLiteHelper.DateTableToJson(table, true));
        // A table with no columns or rows gives "[]".
        Assert.Equal("[]", SqlLiteHelper.DateTableToJson(new DataTable()));
    }

    /// <summary>
    /// Its property names match Dish columns, which is how the typed queries fill it.
    /// </summary>
    public class Dish
    {
        public string UID { get; set; }
        public string Name { get; set; }
        public double Price { get; set; }
    }
}
