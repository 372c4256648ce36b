/*
 * Opens connections to a local SQLite file, creating the file and its tables on first use. It also
 * converts query results held in a DataTable into JSON text or into entity objects by reflection.
 * GetConnection resolves the path through the cached DataFile property and seeds a new file
 * through InitDatabase and the CREATETABLESQLS array. It then returns an open pooled connection.
 * The column helpers run their SQL through DataManager.Instance rather than GetConnection, and
 * both quote identifiers with QuoteIdentifier. The class is static, so the cached path is shared
 * by every caller.
 */
using System.Data;
using System.IO;
using System;
using System.Data.SQLite;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
namespace Com.FenvoTo
{
    /// <summary>
    /// SqlLiteHelper基本辅助类
    /// </summary>
    public static class SqlLiteHelper
    {
        #region 基础方法

        #region 成员变量

        /// <summary>
        /// The CREATE statements run in array order, once, only when the file is first created.
        /// </summary>
        private static string[] CREATETABLESQLS = new string[] {
            "CREATE TABLE SysGroupUser (UID TEXT PRIMARY KEY, TrueName TEXT, StoreID INTEGER, IsManager INTEGER, IsEnable INTEGER)",
            "CREATE TABLE LoginInfo (UserID TEXT, LogoutTime TEXT, Status INTEGER)"
        };

        #endregion
        #region+ Server -
        private static string _dataFile;
        /// <summary>
        /// Computed on first read and cached in _dataFile. The root path and the file name are
        /// joined by plain concatenation, so no separator is added between them.
        /// </summary>
        private static string DataFile 
        {
            get 
            {
                if (!string.IsNullOrEmpty(_dataFile)) return _dataFile; 
                _dataFile = Settings.ApplicationRootPath + "CanYin.db";
                return _dataFile; 
            }
        }
        #endregion
        #region+建立数据
        /// <summary>
        /// 连接本地数据文件
        /// </summary>
        /// <returns></returns>
        public static SQLiteConnection GetConnection()
        {
            string dataFile = DataFile;
            // A missing file is created and given its tables before the normal connection below is
            // opened. An existing file is opened as it is, whether or not it holds the tables.
            if (!File.Exists(dataFile))
            {
                SQLiteConnection.CreateFile(dataFile);
                // This setup connection is used only for InitDatabase and the password change. The
                // using block disposes it after the explicit Close.
                using (SQLiteConnection conn = new SQLiteConnection())
                {
                    var connectionStringBuilder = new SQLiteConnectionStringBuilder { DataSource = dataFile, Password = "admin" };
                    conn.ConnectionString = connectionStringBuilder.ToString();
                    conn.Open();

                    InitDatabase(conn);

                    //New database is created with default password. To avoid security risk is to change the password programmatically. 
                    //All we need is to call ChangePassword with an empty parameter after our dabase creation routine is completed. 
                    conn.ChangePassword(string.Empty);

                    //Close database for good house keeping. 
                    conn.Close();

                }
            }
            // The caller owns the returned open connection and must close or dispose it. With
            // Pooling on, closing hands the underlying handle back to the pool instead of
            // destroying it.
            SQLiteConnection _conn = new SQLiteConnection();


            // Write-ahead logging with Normal sync lets readers proceed while a writer commits.
            // FailIfMissing makes Open throw if the file vanished after the check above, instead
            // of creating an empty database without tables.
            var connBuilder = new SQLiteConnectionStringBuilder() { DataSource = dataFile, JournalMode = SQLiteJournalModeEnum.Wal, Pooling = true, SyncMode = SynchronizationModes.Normal, FailIfMissing = true, ForeignKeys = false };
            _conn.ConnectionString = connBuilder.ToString();
            _conn.Open();
            return _conn;
        }


        private static void InitDatabase(SQLiteConnection conn)
        {
            // One command is reused for every statement, with only its CommandText replaced. The
            // first statement that throws ends the loop, and its exception reaches the caller of
            // GetConnection.
            var cmd = new SQLiteCommand(conn);
            foreach (var createTableSQL in CREATETABLESQLS)
            {
                cmd.CommandText = createTableSQL;
                cmd.ExecuteNonQuery();
            }
        }


        #endregion
        #region+CreateDataAdapter
        /// <summary>
        /// 根据执行sql/执行存储过程 返回适配器
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public static IDataAdapter CreateDataAdapter(IDbCommand cmd)
        {
            // The as cast turns any IDbCommand that is not a SQLiteCommand into null, so callers
            // must pass a SQLiteCommand.
            return new SQLiteDataAdapter(cmd as SQLiteCommand);
        }
        #endregion

        #region +DateTableToJson
        /// <summary>
        /// datatable转化为Json
        /// </summary>
        /// <param name="tb"></param>
        /// <param name="isReplaceSpecialCh"></param>
        /// <returns></returns>
        public static string DateTableToJson(DataTable tb, bool isReplaceSpecialCh = false)
        {
            // A null table and a table with no rows both give an empty JSON array, never null.
            if (tb == null || tb.Rows.Count == 0)
            {
                return "[]";
            }


            StringBuilder sb = new StringBuilder();
            sb.Append("[");

            //获取字典
            Dictionary<int, string> cols = new Dictionary<int, string>();  //列名字典
            // Column names and types are read once into index-keyed maps, so the per-cell loop
            // does not query tb.Columns for each value. The names are trimmed but are written into
            // the JSON without escaping.
            Dictionary<int, Type> typeDic = new Dictionary<int, Type>();
            for (int i = 0; i < tb.Columns.Count; i++)
            {
                cols.Add(i, tb.Columns[i].ColumnName.Trim());
                typeDic.Add(i, tb.Columns[i].DataType);
            }
            for (int i = 0; i < tb.Rows.Count; i++)
            {
                if (i != 0)
                {
                    sb.Append(",");
                }
                sb.Append("{");
                for (int j = 0; j < tb.Columns.Count; j++)
                {
                    Type dataType = typeDic[j];
                    // For a row with Id 3, Name x and a true bool column Ok, the branches below
                    // yield {"Id":3,"Name":"x","Ok":1}. A DBNull cell becomes a bare null whatever
                    // its column type.
                    if (tb.Rows[i][j] == null || tb.Rows[i][j] == DBNull.Value)
                    {
                        sb.Append("\"" + cols[j] + "\":null,");
                    }
                    else if (Object.Equals(dataType, typeof(bool)))
                    {
                        sb.Append("\"" + cols[j] + "\":" + ((bool)tb.Rows[i][j] ? 1 : 0).ToString() + ",");
                    }
                    else if (Object.Equals(dataType, typeof(System.DateTime)))
                    {
                        // Dates are written to the second with no offset, so milliseconds and the
                        // DateTimeKind are dropped.
                        sb.Append("\"" + cols[j] + "\":\"" + ((DateTime)tb.Rows[i][j]).ToString("yyyy-MM-ddTHH:mm:ss") + "\",");
                    }
                    else if (dataType.IsPrimitive || Object.Equals(dataType, typeof(decimal)))
                    {
                        sb.Append("\"" + cols[j] + "\":" + tb.Rows[i][j].ToString() + ",");
                    }
                    else
                    {
                        // Text is quoted and escaped as a JSON string. Only when isReplaceSpecialCh
                        // is set is it passed through CommonTool.ReplaceSpecialCh first.
                        if (!isReplaceSpecialCh)
                            sb.Append("\"" + cols[j] + "\":" + Newtonsoft.Json.JsonConvert.ToString(tb.Rows[i][j].ToString()) + ",");
                        else
                            sb.Append("\"" + cols[j] + "\":" + Newtonsoft.Json.JsonConvert.ToString(CommonTool.ReplaceSpecialCh(tb.Rows[i][j].ToString())) + ",");
                    }
                }
                // Every value above ends with a comma, so the last character is removed before the
                // object is closed.
                sb.Remove(sb.Length - 1, 1);
                sb.Append("}");
            }
            sb.Append("]");

            return sb.ToString();
        }


        #endregion


        #region + DateTableToEntityList
        /// <summary>
        /// Builds one T per row through its public parameterless constructor and copies each cell
        /// into the property with exactly the same name. Columns with no matching property, and
        /// DBNull cells, are skipped, so those properties keep their defaults. Each cell goes
        /// through Convert.ChangeType to the property type, or to the underlying type of a nullable
        /// property, so an Int64 cell can fill an int? property. A value that cannot convert throws
        /// and ends the whole call.
        /// </summary>
        public static List<T> DateTableToEntityList<T>(DataTable tb)
        {
            if (tb == null || tb.Rows.Count == 0)
            {
                return new List<T>();
            }

            //获取列名
            List<string> cols = new List<string>();
            foreach (DataColumn col in tb.Columns) cols.Add(col.ColumnName);

            List<T> listT = new List<T>();
            Type type = typeof(T);

            foreach (DataRow dr in tb.Rows)
            {
                T entity = (T)Activator.CreateInstance(type);
                foreach (string colName in cols)
                {
                    PropertyInfo prop = type.GetProperty(colName);

                    if (!Object.Equals(prop, null) && !Object.Equals(dr[colName], DBNull.Value))
                        prop.SetValue(entity, Convert.ChangeType(dr[colName], Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType), null);
                }
                listT.Add(entity);
            }
            return listT;
        }
        #endregion

        #region + DateTableToEntityList 程序集问题解决
        /*
        集合不能用List<T> 的第二个原因是 List<T> 是 System.Collections.Generic 命名空间下的而 T 是程序集 Entrity 里的
        因为 List<T>  被 引用了 一次  所以下次再引用程序集里的命名空间时候就会出现类型转换异常
        所以如果要返回 集合 只能返回 System.Collections.IList
 
 
         */
        public static IList DateTableToEntityList(DataTable tb, Type entityType)
        {
            // Same mapping as the generic overload, driven by entityType at run time and returned
            // as an ArrayList. A null or empty table gives an empty ArrayList.
            if (tb == null || tb.Rows.Count == 0)
            {
                return new ArrayList();
            }

            //获取列名
            List<string> cols = new List<string>();
            foreach (DataColumn col in tb.Columns) cols.Add(col.ColumnName);

            ArrayList listT = new ArrayList();

            foreach (DataRow dr in tb.Rows)
            {
                object obj = Activator.CreateInstance(entityType);
                foreach (string colName in cols)
                {
                    PropertyInfo prop = entityType.GetProperty(colName);
                    if (!Object.Equals(prop, null) && !Object.Equals(dr[colName], DBNull.Value))
                        prop.SetValue(obj, Convert.ChangeType(dr[colName], Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType), null);
                }
                listT.Add(obj);
            }
            return listT;
        }
        #endregion



        /// <summary>
        /// 检测是否存在字段
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public static bool CheckColumnExist(string tableName, string columnName)
        {
            bool result = false;
            try
            {
                // LIMIT 0 returns no rows, but the result still carries the table's columns, so
                // only the schema is read. Any exception, such as one for a missing table, is
                // swallowed and reported as false.
                string sql = "SELECT * FROM " + QuoteIdentifier(tableName) + " LIMIT 0";

                DataTable dt = DataManager.Instance.ExecuteQueryReturnTable(sql);


                if (dt.Columns.Contains(columnName))
                    result = true;
            }
            catch { }
            return result;
        }

        /// <summary>
        /// 添加字段
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public static bool AddColumn(string tableName, string columnName, string dateType, string defaultValue)
        {
            bool result = false;
            try
            {
                // Both identifiers are quoted and single quotes in the default value are doubled,
                // while dateType is inserted as given. For (T, Qty, INTEGER, 0) this builds alter
                // TABLE "T" add COLUMN  "Qty" INTEGER DEFAULT '0', and a null default gives
                // DEFAULT ''.
                string sql = string.Format(@"alter TABLE {0} add COLUMN  {1} {2} DEFAULT '{3}'", QuoteIdentifier(tableName), QuoteIdentifier(columnName), dateType, (defaultValue ?? "").Replace("'", "''"));
                // The result of DataManager's ExecuteNonQuery is returned as it is. Any exception
                // falls through to the false result below.
                return DataManager.Instance.ExecuteNonQuery(sql);
            }
            catch { }
            return result;
        }

        private static string QuoteIdentifier(string name)
        {
            // Embedded double quotes are doubled and the whole name is wrapped in double quotes,
            // so a"b becomes "a""b". A null name gives an empty quoted name.
            return "\"" + (name ?? "").Replace("\"", "\"\"") + "\"";
        }

        #endregion

    }


}
