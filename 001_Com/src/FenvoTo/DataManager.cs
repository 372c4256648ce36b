/*
 * Runs SQL against either SQL Server or SQLite, choosing the backend on every call from a local
 * setting. Each public operation takes a lock object, borrows a connection from a reusable queue
 * or asks the backend helper for a new one, and builds a command. It then rewrites the SQL for the
 * active backend, executes it, logs slow or failing statements, and puts the connection back in
 * the queue without closing it. Overloads that take an IDbCommand do the actual work on the
 * caller's connection and transaction. Overloads without one add the lock and connection handling,
 * plus a transaction for batches and multi-table inserts. Most failures are logged and turned into
 * false, -1, 0 or null rather than thrown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace Com.FenvoTo
{
    /// <summary>
    /// 数据访问帮助类,支持SqlServer与SQLite
    /// </summary>
    public class DataManager
    {
        #region 变量
        /// <summary>
        /// 线程锁
        /// </summary>
        private static readonly object lockDataObj = new object();
        /// <summary>
        /// SqlConnection连接可复用队列
        /// </summary>
        private readonly ConcurrentQueue<IDbConnection> DbConnections = new ConcurrentQueue<IDbConnection>();
        #endregion

        /// <summary>
        /// DataManager单实例
        /// </summary>
        public static DataManager Instance = new DataManager();

        #region 私有方法
        /// <summary>
        /// 构造动器
        /// </summary>
        private DataManager()
        {            
        }

        /// <summary>
        /// 是否使用SqlServer数据库
        /// </summary>
        public static bool UsingSqlServer
        {
            get
            {
                // Read again on every access. A stored value of 1 selects SQL Server; any other
                // value, including the default 0 when the setting is missing, selects SQLite.
                return Settings.GetLocalSettings<int>("deviceactor", 0) == 1;
            }
        }
        /// <summary>
        /// 转换SQL语句,在必要的情况下可以修改SQL语句转换成特定的SQL语句
        /// </summary>
        /// <param name="strSql"></param>
        public void ChangeSql(ref string strSql)
        {
            // Both branches rewrite only exact spellings and leave other text alone. Under SQL
            // Server, "select ifnull(a,0), substr(b,1,2), length(c), count() from t" becomes
            // "select ISNULL(a,0), SUBSTRING(b,1,2), LEN(c), Count(*) from t".
            if (UsingSqlServer)
            {
                // Replace is case-sensitive, so mixed spellings such as IfNull pass through
                // unchanged.
                if (strSql.IndexOf("IFNULL") > -1) strSql = strSql.Replace("IFNULL", "ISNULL");
                if (strSql.IndexOf("ifnull") > -1) strSql = strSql.Replace("ifnull", "ISNULL");
                if (strSql.IndexOf("Count()") > -1 || strSql.IndexOf("count()") > -1)
                {
                    strSql = strSql.Replace("Count()", "Count(*)");
                    strSql = strSql.Replace("count()", "Count(*)");
                }
                // The guard checks only the all-lower and all-upper spellings, so a statement
                // whose only use is a mixed spelling such as Substr skips both regex passes.
                if(strSql.IndexOf("substr")>-1 || strSql.IndexOf("SUBSTR") > -1)
                {
                    // The first pass folds any casing of the whole word substr into SUBSTR, so the
                    // second, case-sensitive pass can turn every occurrence into SUBSTRING. The
                    // word boundaries leave identifiers such as substr_col intact.
                    strSql = Regex.Replace(strSql, @"\bsubstr\b", "SUBSTR", RegexOptions.IgnoreCase);
                    strSql = Regex.Replace(strSql, @"\bSUBSTR\b", "SUBSTRING");
                }
                if(strSql.IndexOf("length(") > -1 || strSql.IndexOf("LENGTH(") > -1)
                {
                    // Matching includes the opening parenthesis, so a bare column named length is
                    // left alone, while length(name) becomes LEN(name).
                    strSql = strSql.Replace("length(","LEN(");
                    strSql = strSql.Replace("LENGTH(", "LEN(");
                }
            }
            else
            {
                // The hint is blanked to a single space, in both exact casings, so "from t
                // with(nolock) where" becomes "from t   where".
                if(strSql.IndexOf("with(nolock)")>-1)
                {
                    strSql= strSql.Replace("with(nolock)", " ");
                }
                if (strSql.IndexOf("WITH(NOLOCK)") > -1)
                {
                    strSql = strSql.Replace("WITH(NOLOCK)", " ");
                }
            }
        }

        /// <summary>
        /// 根据设备信息返回客户端连接对象,相关参数取自Device类
        /// </summary>
        /// <returns>返回客户端连接对象</returns>
        public IDbConnection GetConnection()
        {
            //检查是否有可用连接
            if (!DbConnections.IsEmpty)
            {
                // The emptiness check ran outside the lock, so another thread may take the last
                // connection first. TryDequeue then fails, and the recursive call at the end
                // re-checks the queue and opens a new connection.
                IDbConnection connection = null;
                bool isSuccess = false;
                lock (DbConnections)
                {
                    isSuccess = DbConnections.TryDequeue(out connection);
                }
                if (isSuccess)
                {
                    // A pooled connection is kept only if its type matches the current backend: a
                    // SqlConnection under SQL Server, anything else under SQLite. This discards
                    // connections left over from before the deviceactor setting changed.
                    bool IsValid = ((UsingSqlServer ==true && connection is SqlConnection) ||  (UsingSqlServer==false && !(connection is SqlConnection)));
                    if (IsValid)
                    {
                        // Only open connections are reused. A closed or broken one is disposed and
                        // the method calls itself again, working through the queue until it finds
                        // a usable connection or the queue is empty.
                        if (!object.Equals(connection, null) && connection.State == ConnectionState.Open)
                            return connection;
                        else
                        {
                            if (!object.Equals(connection, null)) connection.Dispose();
                            return GetConnection();
                        }
                    }
                    else
                    {
                        if (!object.Equals(connection, null)) connection.Dispose();
                        return GetConnection();
                    }
                }
                else
                    return GetConnection();
            }
            else
            {
                // With nothing pooled, a new connection comes from the backend helper. It joins
                // the queue only when a caller later passes it to CloseConnection.
                return _GetConn();
            }
        }

        /// <summary>
        /// 获取新的数据库连接
        /// </summary>
        /// <returns></returns>
        private IDbConnection _GetConn()
        {
            // Connection details are left to SqlLiteHelper and MSSqlHelper; the caller receives
            // whatever they return.
            if (!UsingSqlServer)
            {
                return SqlLiteHelper.GetConnection();
            }
            else
            {
                return MSSqlHelper.GetConnection();
            }
        }

        /// <summary>
        /// 清除所有连接
        /// </summary>
        public void ClearConnections()
        {
            // Loops until the queue count reaches zero, disposing each dequeued connection. A
            // connection that a caller holds at that moment is not affected and goes back into the
            // queue later through CloseConnection.
            while (DbConnections.Count>0)
            {
                lock (DbConnections)
                {
                    IDbConnection connection;
                    if (DbConnections.TryDequeue(out connection) && !object.Equals(connection, null))
                        connection.Dispose();
                }
            }
        }

        /// <summary>
        /// 创建数据库适配器
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public IDataAdapter CreateDataAdapter(IDbCommand cmd)
        {
            // Picks the adapter factory from the current setting, which must match the connection
            // on cmd for the Fill to work with that provider.
            if (!UsingSqlServer)
                return SqlLiteHelper.CreateDataAdapter(cmd);
            else
                return MSSqlHelper.CreateDataAdapter(cmd);
        }
        /// <summary>
        /// Ignores the deviceactor setting and uses the flag passed in, so the adapter type follows
        /// whichever backend the caller names.
        /// </summary>
        public IDataAdapter CreateDataAdapter(bool isUsingSqlServer, IDbCommand cmd)
        {
            if (!isUsingSqlServer)
                return SqlLiteHelper.CreateDataAdapter(cmd);
            else
                return MSSqlHelper.CreateDataAdapter(cmd);
        }
        #endregion

        /// <summary>
        /// 将DataTable转为Json
        /// </summary>
        /// <param name="tb">DataTable对象</param>
        /// <returns></returns>
        public string DateTableToJson(DataTable tb)
        {
            // Conversion always goes through SqlLiteHelper with false as its second argument,
            // whichever backend produced the table.
            return SqlLiteHelper.DateTableToJson(tb, false);
        }

        /// <summary>
        /// Logs only statements that took longer than 500 ms. With begin at 10:00:00.000 and now at
        /// 10:00:00.700, now minus 500 ms is 10:00:00.200, later than begin, so it logs; at
        /// 10:00:00.400 it stays silent.
        /// </summary>
        private void JudgeExecuteTime(string methodName, DateTime beginTime, dynamic strSqls)
        {
            DateTime nowTime = DateTime.Now;
            nowTime = nowTime.AddMilliseconds(-500d);
            if (nowTime.CompareTo(beginTime) > 0)
            {
                string strlock = "";
                // strSqls is enumerated as strings. Callers pass a one-element array for a single
                // statement, the batch array, or the insert JSON array; an empty array logs just
                // the timing.
                foreach (string item in strSqls)
                {
                    strlock = strlock + "\r\n" + item;
                }
                // The count adds one for the connection the current call holds, which is not in
                // the queue while it runs.
                Log.WriteLog("连接数："+ (DbConnections.Count + 1).ToString());
                // If the joined SQL is longer than 500 characters it is left out; the timing line
                // is written either way.
                if (strlock.Length > 500)
                    Log.WriteLog(methodName + ":用时" + (DateTime.Now - beginTime).TotalMilliseconds.ToString() + "毫秒");
                else
                    Log.WriteLog(methodName + ":用时" + (DateTime.Now - beginTime).TotalMilliseconds.ToString() + "毫秒" + strlock);
            }
        }
        
        /// <summary>
        /// Measures how long the caller waited for the lock, from a time taken before the lock
        /// statement, and logs it using the same 500 ms threshold.
        /// </summary>
        private void JudgelockTime(string methodName, DateTime beginTime)
        {
            DateTime nowTime = DateTime.Now;
            nowTime = nowTime.AddMilliseconds(-500d);
            if (nowTime.CompareTo(beginTime) > 0)
            {                
                Log.WriteLog(methodName + ":锁定用时" + (DateTime.Now - beginTime).TotalMilliseconds.ToString() + "毫秒");
            }
        }
        /// <summary>
        /// 执行数据库命令并返回是否执行成功
        /// </summary>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public bool ExecuteNonQuery(string strSql)
        {
            #region 同步锁
            // Taken before entering the lock so JudgelockTime can report how long this call waited
            // for it.
            DateTime beginTime = DateTime.Now;
            // Under SQLite this serializes with every other locked operation. Under SQL Server,
            // GetLockedDataObject returns a new object, so the lock never makes callers wait.
            lock (GetLockedDataObject())
            {
                JudgelockTime("ExecuteNonQuery", beginTime);
                 IDbConnection conn = null;
                IDbCommand cmd = null;
                try
                {
                    conn = GetConnection();
                    cmd = conn.CreateCommand();
                    // The inner overload rewrites the SQL, runs it and catches its own errors, so
                    // this catch only sees failures in getting the connection or creating the
                    // command.
                    bool result = ExecuteNonQuery(cmd, strSql);
                    return result;
                }
                catch (Exception ex)
                {
                    Log.WriteLog("execute(string strSql):strSql:" + strSql + "\r\n" + ex.ToString());
                    return false;
                }
                finally
                {
                    if(!object.Equals(null,cmd))
                    cmd.Dispose();
                    // The connection goes back to the queue still open, even after a failure. The
                    // next GetConnection decides by its State whether it can be reused.
                    CloseConnection(conn);
                }
            }
            #endregion
        }
        /// <summary>
        /// 执行数据库命令并返回是否执行成功
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public bool ExecuteNonQuery(IDbCommand cmd, string strSql)
        {
            try
            {
                // Uses whatever connection, transaction and parameters are already on cmd. Returns
                // true once the statement runs without throwing, whatever the affected row count.
                ChangeSql(ref strSql);
                cmd.CommandText = strSql;
                DateTime beginTime = DateTime.Now;
                cmd.ExecuteNonQuery();
                JudgeExecuteTime("ExecuteNonQuery", beginTime, new string[] { strSql });
                return true;
            }
            catch (Exception ex)
            {
                Log.WriteLog("DataManager execute(IDbCommand cmd, string strSql):strSql:" + strSql + "\r\n" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 执行数据库命令并返回影响行数,发生异常情况则返回-1
        /// </summary>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public Int32 ExecuteNonQueryWithInfluenceNumber(string strSql)
        {
            #region 同步锁
            lock (GetLockedDataObject())
            {
                IDbConnection conn = null;
                IDbCommand cmd = null;
                try
                {
                    conn = GetConnection();
                    cmd = conn.CreateCommand();
                    // -1 comes either from the inner overload's own catch or from this catch when
                    // the connection or command cannot be created.
                    Int32 result = ExecuteNonQueryWithInfluenceNumber(cmd, strSql);
                    return result;
                }
                catch (Exception ex)
                {
                    Log.WriteLog("JavaScriptInterop execute(string strSql):strSql:" + strSql + "\r\n" + ex.ToString());
                    return -1;
                }
                finally
                {
                    if (!object.Equals(null, cmd))
                    cmd.Dispose();
                    CloseConnection(conn);
                }
            }
            #endregion
        }
        /// <summary>
        /// 执行数据库命令并返回影响行数,发生异常情况则返回-1
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public Int32 ExecuteNonQueryWithInfluenceNumber(IDbCommand cmd, string strSql)
        {
            Int32 influenceNumber = 0;
            try
            {
                ChangeSql(ref strSql);
                cmd.CommandText = strSql;
                DateTime beginTime = DateTime.Now;
                // For INSERT, UPDATE and DELETE this is the affected row count. Providers may
                // return -1 for other statements, which is the same as the error value.
                influenceNumber = cmd.ExecuteNonQuery();
                JudgeExecuteTime("ExecuteNonQuery", beginTime, new string[] { strSql });
                return influenceNumber;
            }
            catch (Exception ex)
            {
                Log.WriteLog("DataManager execute(IDbCommand cmd, string strSql):strSql:" + strSql + "\r\n" + ex.ToString());
                return -1;
            }
        }

        /// <summary>
        /// 执行数据库命令并返回是否执行成功
        /// </summary>
        /// <param name="strSql"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public bool ExecuteNonQuery(string strSql, dynamic args)
        {
            DateTime beginTime = DateTime.Now;
            #region 同步锁
            lock (GetLockedDataObject())
            {
                JudgelockTime("ExecuteNonQuery", beginTime);
                 IDbConnection conn = null;
                IDbCommand cmd = null;
                try
                {
                    // Rewritten before the split, so the '?' placeholders are counted in the final
                    // text.
                    ChangeSql(ref strSql);
                    conn = GetConnection();
                    cmd = conn.CreateCommand();

                    //将参数改为C#格式
                    if (object.Equals(null, args) == false && object.Equals(DBNull.Value, args) == false)
                    {
                        // Each '?' splits the text, so n placeholders give n+1 pieces, and every
                        // '?' counts, including one inside a quoted literal. If the count differs
                        // from args.Length, the method returns false without running anything; the
                        // finally block still returns the connection.
                        string[] strItems = strSql.Split('?');
                        if (strItems.Length != args.Length + 1)
                            return false;
                        for (int i = 0; i < args.Length; i++)
                        {
                            // Piece i gets @Pi appended where its '?' used to be. "update t set
                            // a=? where b=?" with args [5, 7] becomes "update t set a=@P0  where
                            // b=@P1 " with @P0=5 and @P1=7; the extra spaces come from joining the
                            // pieces with a space.
                            strItems[i] = (strItems[i] + "@P" + i);
                            IDbDataParameter param = cmd.CreateParameter();
                            param.ParameterName = "@P" + i;
                            param.Value = args[i];
                            cmd.Parameters.Add(param);
                        }
                        cmd.CommandText = String.Join(" ", strItems);
                    }
                    else
                        cmd.CommandText = strSql;
                    // Reset so the logged timing covers only the execution, not the lock wait or
                    // the command building.
                    beginTime = DateTime.Now;
                    cmd.ExecuteNonQuery();
                    // The logged text is the rewritten SQL with '?' placeholders, not the @P form
                    // that actually ran.
                    JudgeExecuteTime("ExecuteNonQuery", beginTime, new string[] { strSql });
                    return true;
                }
                catch (Exception ex)
                {
                    Log.WriteLog("DataManager ExecuteNonQuery(string strSql, dynamic args):" + ex.ToString());
                    return false;
                }
                finally
                {
                    if (!object.Equals(null, cmd))
                    cmd.Dispose();
                    CloseConnection(conn);
                }
            }
            #endregion
        }

        /// <summary>
        /// 执行命令并返回执行是否成功,自动回滚和提交
        /// </summary>
        /// <param name="strSqls">字符串数组集合</param>
        /// <returns>返回执行是否成功</returns>
        public bool ExecuteBatch(dynamic strSqls)
        {
            DateTime beginTime = DateTime.Now;
            #region 同步锁
            lock (GetLockedDataObject())
            {
                JudgelockTime("executeBatch", beginTime);
                // The lock wait has just been reported, so beginTime is reset and the batch timing
                // excludes it.
                beginTime = DateTime.Now;
                IDbConnection conn = null;
                IDbCommand cmd = null;
                IDbTransaction tran = null;
                try
                {
                    conn = GetConnection();
                    // The transaction is started and attached to the command before any statement
                    // runs, so every statement in the batch runs inside it.
                    tran = conn.BeginTransaction();
                    cmd = conn.CreateCommand();
                    cmd.Transaction = tran;
                    bool results = ExecuteBatch(cmd, strSqls);
                    // The inner overload stops at the first failing statement and returns false,
                    // so the whole batch is rolled back; either every statement takes effect or
                    // none does.
                    if (results)
                        tran.Commit();
                    else
                        tran.Rollback();
                    JudgeExecuteTime("executeBatch", beginTime, strSqls);
                    return results;
                }
                catch (Exception ex)
                {
                    // Reached when beginning, committing or rolling back throws, or when getting
                    // the connection fails. RollbackTrans skips a null transaction, which covers
                    // the case where none was started.
                    RollbackTrans(tran);
                    Log.WriteLog("DataManager executeBatch(dynamic strSqls):" + ex.ToString());
                    return false;
                }
                finally
                {
                    if (!object.Equals(null, cmd))
                        cmd.Dispose();
                    CloseConnection(conn);
                }
            }
            #endregion
        }

        /// <summary>
        /// 批量执行命令返回执行是否成功,自动回滚和提交
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="strSqls">字符串数组</param>
        /// <returns>返回执行是否成功</returns>
        public bool ExecuteBatch(IDbCommand cmd, dynamic strSqls)
        {
            string tempsql = "";
            try
            {
                // Clears parameters left on a reused command, since batch statements run as plain
                // text.
                cmd.Parameters.Clear();
                // Each element is cast to string, rewritten by ChangeSql and run on the same
                // command. tempsql holds the statement in progress so the log shows which one
                // failed; an empty batch returns true without running anything.
                foreach (string item in strSqls)
                {
                    tempsql = item;
                    ChangeSql(ref tempsql);
                    cmd.CommandText = tempsql;
                    cmd.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.WriteLog("DataManager executeBatch(IDbCommand cmd, dynamic strSqls):" + ex.ToString() + "\r\n" + tempsql);
                return false;
            }
        }


        /// <summary>
        /// 执行命令并返回执行影响行数,自动回滚和提交
        /// </summary>
        /// <param name="strSqls">字符串数组集合</param>
        /// <returns>返回影响行数</returns>
        public int ExecuteBatchWithInfluenceNumber(dynamic strSqls)
        {
            DateTime beginTime = DateTime.Now;
            int influenceNumber = 0;
            #region 同步锁
            lock (GetLockedDataObject())
            {
                JudgelockTime("executeBatch", beginTime);
                beginTime = DateTime.Now;
                IDbConnection conn = null;
                IDbCommand cmd = null;
                IDbTransaction tran = null;
                try
                {
                    conn = GetConnection();
                    tran = conn.BeginTransaction();
                    cmd = conn.CreateCommand();
                    cmd.Transaction = tran;
                    influenceNumber = ExecuteBatchWithInfluenceNumber(cmd, strSqls);
                    // Commits only when the summed count is positive. A batch whose statements all
                    // affect zero rows is rolled back, and so is one that failed, since the inner
                    // overload then returns 0. Counts of -1 are added in too, so statements
                    // reporting 1 and -1 sum to 0 and roll back.
                    if (influenceNumber > 0)
                        tran.Commit();
                    else
                        tran.Rollback();
                    JudgeExecuteTime("executeBatch", beginTime, strSqls);
                    return influenceNumber;
                }
                catch (Exception ex)
                {
                    RollbackTrans(tran);
                    Log.WriteLog("DataManager executeBatch(dynamic strSqls):" + ex.ToString());
                    return 0;
                }
                finally
                {
                    if (!object.Equals(null, cmd))
                    cmd.Dispose();
                    CloseConnection(conn);
                }
            }
            #endregion
        }

        /// <summary>
        /// 批量执行命令返回执行影响行数,自动回滚和提交
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="strSqls">字符串数组</param>
        /// <returns>返回影响行数</returns>
        public int ExecuteBatchWithInfluenceNumber(IDbCommand cmd, dynamic strSqls)
        {
            string tempsql = "";
            try
            {
                int influenceNumber = 0;
                cmd.Parameters.Clear();
                foreach (string item in strSqls)
                {
                    tempsql = item;
                    ChangeSql(ref tempsql);
                    cmd.CommandText = tempsql;
                    // Adds each statement's count. An exception discards the running total, and
                    // the method returns 0.
                    influenceNumber += cmd.ExecuteNonQuery();
                }
                return influenceNumber;
            }
            catch (Exception ex)
            {
                Log.WriteLog("DataManager executeBatch(IDbCommand cmd, dynamic strSqls):" + ex.ToString() + "\r\n" + tempsql);
                return 0;
            }
        }

        
        /// <summary>
        /// 执行数据库命令并返回数据集DataTable
        /// </summary>
        /// <param name="strSql"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public string ExecuteQuery(string strSql, dynamic args)
        {
            // An empty string means the query failed or its placeholder count did not match. Any
            // returned table, even one with no rows, goes through the JSON conversion.
            DataTable table = ExecuteQueryReturnTable(strSql, args);
            if (table != null)
                return DateTableToJson(table);
            else
                return "";
        }
        /// <summary>
        /// 执行数据库命令并返回数据集
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="strSql"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public List<T> ExecuteQuery<T>(string strSql, dynamic args)
        {
            // The table is null when the query failed, and it is passed on to the conversion as
            // is.
            DataTable table = ExecuteQueryReturnTable(strSql, args);
            return SqlLiteHelper.DateTableToEntityList<T>(table);
        }
        /// <summary>
        /// 执行数据库命令并返回数据集
        /// </summary>
        /// <param name="strSql"></param>
        /// <param name="args"></param>
        /// <param name="entityType"></param>
        /// <returns></returns>
        public System.Collections.IList ExecuteQuery(string strSql, dynamic args, Type entityType)
        {
            // Non-generic form for an entity type known only at run time. As above, a failed query
            // passes null on to the conversion.
            DataTable table = ExecuteQueryReturnTable(strSql, args);
            return SqlLiteHelper.DateTableToEntityList(table, entityType);
        }

        /// <summary>
        /// 执行数据库命令并返回数据集DataTable
        /// </summary>
        /// <param name="strSql"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public DataTable ExecuteQueryReturnTable(string strSql, dynamic args = null)
        {
            DateTime beginTime = DateTime.Now;
            #region 同步锁
            lock (GetLockedDataObject())
            {
                JudgelockTime("executeQueryReturnTable", beginTime);
                IDbConnection conn = null;
                IDbCommand cmd = null;
                try
                {
                    conn = GetConnection();
                    cmd = conn.CreateCommand();

                    // Null results both when the inner overload fails or rejects the argument
                    // count and when the connection cannot be obtained.
                    DataTable table = ExecuteQuery(cmd, strSql, args);
                    return table;

                }
                catch (Exception ex)
                {                    
                    Log.WriteLog("DataManager executeQueryReturnTable(string strSql, dynamic args):strSql:" + strSql + "\r\n" + ex.ToString());
                    return null;
                }
                finally
                {
                    if (!object.Equals(null, cmd))
                    cmd.Dispose();
                    CloseConnection(conn);
                }
            }
            #endregion
        }

        /// <summary>
        /// 执行数据库命令并返回数据集DataTable
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="strSql"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public DataTable ExecuteQuery(IDbCommand cmd, string strSql, dynamic args = null)
        {
            IDataAdapter adapter = null;
            try
            {
                ChangeSql(ref strSql);
                // Parameters are cleared before new ones are added, so a command reused across
                // calls does not carry old @P values.
                cmd.Parameters.Clear();
                if (object.Equals(null, args) == false && object.Equals(DBNull.Value, args) == false)
                {
                    //将参数改为C#格式
                    int len = strSql.Split('?').Length;
                    // Same placeholder scheme as ExecuteNonQuery(strSql, args): n '?' need exactly
                    // n args, otherwise null is returned without querying.
                    if (len - 1 != args.Length)
                        return null;
                    var strItems = strSql.Split('?');
                    // The loop stops one short of the last piece, because the last piece has no
                    // '?' after it and gets no parameter name.
                    for (int i = 0; i < strItems.Length - 1; i++)
                    {
                        strItems[i] += "@P" + i;
                        IDbDataParameter param = cmd.CreateParameter();
                        param.ParameterName = "@P" + i;
                        param.Value = args[i];
                        cmd.Parameters.Add(param);
                    }
                    cmd.CommandText = String.Join(" ", strItems);
                }
                else
                {
                    cmd.CommandText = strSql;
                }

                DataSet ds = new DataSet();
                DateTime beginTime = DateTime.Now;
                // The adapter type follows the current setting, not the type of the connection on
                // cmd.
                adapter = CreateDataAdapter(cmd);
                adapter.Fill(ds);
                JudgeExecuteTime("executeQuery", beginTime, new string[] { strSql });
                // Only the first result table is returned; any further result sets filled into the
                // DataSet are dropped. A statement that yields no result set leaves Tables empty,
                // and indexing it throws, which the catch turns into null.
                return ds.Tables[0];
            }
            catch (Exception ex)
            {
                Log.WriteLog("DataManager executeQuery(IDbCommand cmd, string strSql, dynamic args):" + ex.ToString() + "\r\n" + strSql);
                return null;
            }
            finally
            {
                DisposeAdapter(adapter);
            }
        }

        /// <summary>
        /// 执行数据库命令并返回对象
        /// </summary>
        /// <param name="strSql"></param>
        /// <returns>返回对象,如果异常返回null</returns>
        public dynamic ExecuteScalar(string strSql)
        {
            // Stays null if anything fails, and ExecuteScalar itself returns null for a query with
            // no rows, so callers cannot tell the two cases apart.
            dynamic result = null;
            DateTime beginTime = DateTime.Now;
            #region 同步锁
            lock (GetLockedDataObject())
            {
                JudgelockTime("executeScalar", beginTime);
                IDbConnection conn = null;
                IDbCommand cmd = null;
                try
                {
                    // Rewritten before the connection is taken. There is no '?' parameter support
                    // in this method.
                    ChangeSql(ref strSql);
                    conn = GetConnection();
                    cmd = conn.CreateCommand();
                    cmd.CommandText = strSql;
                    beginTime = DateTime.Now;
                    result = cmd.ExecuteScalar();
                    JudgeExecuteTime("executeScalar", beginTime, new string[] { strSql });
                }
                catch (Exception ex)
                {
                    Log.WriteLog("DataManager executeScalar(string strSql):strSql:" + strSql + "\r\n" + ex.ToString());
                }
                finally
                {
                    if (!object.Equals(null, cmd))
                    cmd.Dispose();
                    CloseConnection(conn);
                }
            }
            #endregion
            // Returned after the finally block has run, so the connection is already back in the
            // queue when the caller gets the value.
            return result;
        }

        /// <summary>
        /// 执行数据库命令并返回对象
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="strSql"></param>
        /// <returns>返回对象,如果异常返回null</returns>
        public dynamic ExecuteScalar(IDbCommand cmd, string strSql)
        {
            dynamic result = null;
            DateTime beginTime = DateTime.Now;
            JudgelockTime("ExecuteScalar", beginTime);
            try
            {
                ChangeSql(ref strSql);
                cmd.CommandText = strSql;
                beginTime = DateTime.Now;
                result = cmd.ExecuteScalar();
                JudgeExecuteTime("ExecuteScalar", beginTime, new string[] { strSql });
            }
            catch (Exception ex)
            {
                Log.WriteLog("DataManager ExecuteScalar(IDbCommand cmd,string strSql):strSql:" + strSql + "\r\n" + ex.ToString());
            }
            // Runs on the caller's connection and transaction. The value is DBNull when the first
            // cell is SQL NULL, and null on error or when there are no rows.
            return result;
        }

        /// <summary>
        /// 按表插入数据
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="tableName"></param>
        /// <param name="JsonData"></param>
        public void InsertTable(IDbCommand cmd, string tableName, dynamic JsonData)
        {
            // Inserts each element of JsonData through InsertSingleRecord, one statement per
            // element, on the caller's command. An exception from any element stops the loop and
            // propagates; rows already inserted depend on the caller's transaction, if any.
            for (int i = 0; i < JsonData.Length; i++)
            {
                InsertSingleRecord(cmd, tableName, JsonData[i]);
            }
        }

        /// <summary>
        /// 执行SQL语句插入单条数据
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="tableName"></param>
        /// <param name="JsonData"></param>
        public void InsertSingleRecord(IDbCommand cmd, string tableName, string JsonData)
        {
            // Clears the previous record's parameters, since the same command is reused for every
            // element.
            cmd.Parameters.Clear();
            // Keys of the JSON object become both column names and parameter names, unchanged.
            var item = JsonTool.ToDictionary(JsonData);
            string sql = "INSERT INTO " + tableName + "(";
            string sqlVaules = "VALUES(";
            foreach (string key in item.Keys)
            {
                // Null values are left out of the statement entirely.
                // {"Id":1,"Name":"a","Memo":null} for table T becomes "INSERT INTO T(Id,Name)
                // VALUES(@Id,@Name)".
                if (null == item[key])
                    continue;
                sql += key + ",";
                sqlVaules += "@" + key + ",";
                IDbDataParameter parm = cmd.CreateParameter();
                parm.ParameterName = "@" + key;
                // DateTime values are sent as text in yyyy-MM-ddTHH:mm:ss form, so fractional
                // seconds and any time zone are dropped.
                if (item[key] is DateTime)
                    parm.Value = Convert.ToDateTime(item[key]).ToString("yyyy-MM-ddTHH:mm:ss");
                else
                    parm.Value = item[key];
                cmd.Parameters.Add(parm);
            }
            // Drops the trailing comma from both lists before closing them.
            sql = (sql.Substring(0, sql.Length - 1)) + ") ";
            sqlVaules = (sqlVaules.Substring(0, sqlVaules.Length - 1)) + ")";
            cmd.CommandText = sql + sqlVaules;
            try
            {
                int aa = cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.WriteLog("DataManager insertSingleRecord():\r\nsql:" + sql + sqlVaules+ "\r\n" + ex.ToString());
                // Rethrows after logging so InsertTable, and the insert method that called it,
                // fail as well and can roll back.
                throw ex;
            }

        }

        /// <summary>
        /// 插入单条记录
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="JsonData">表数据App对象或map对象</param>
        public bool Insert(string tableName, dynamic JsonData)
        {
            DateTime beginTime = DateTime.Now;
            #region 同步锁
            // No transaction is opened here. If a later element fails, earlier rows stay inserted
            // and the method still returns false.
            lock (GetLockedDataObject())
            {
                JudgelockTime("insert", beginTime);
                beginTime = DateTime.Now;
                IDbConnection conn = null;
                IDbCommand cmd = null;
                try
                {
                    conn = GetConnection();
                    cmd = conn.CreateCommand();
                    InsertTable(cmd, tableName, JsonData);
                    // The JSON elements themselves are passed as the statement list, so a slow
                    // insert logs the data rather than SQL.
                    JudgeExecuteTime("insert", beginTime, JsonData);
                    return true;
                }
                catch (Exception ex)
                {
                    Log.WriteLog("DataManager insert(string tableName, dynamic JsonData):tableName:" + tableName + "\r\n" + ex.ToString());
                    return false;
                }
                finally
                {
                    if (!object.Equals(null, cmd))
                    cmd.Dispose();
                    CloseConnection(conn);
                }
            }
            #endregion
        }

        /// <summary>
        /// 批量插入指定数据
        /// </summary>
        /// <param name="tableName1">对象1表名</param>
        /// <param name="JsonData1">对象1数据App对象或map对象</param>
        /// <param name="tableName2">对象2表名</param>
        /// <param name="JsonData2">对象2数据App对象或map对象</param>
        public bool InsertBatch(string tableName1, dynamic JsonData1, string tableName2, dynamic JsonData2)
        {
            // Forwards to the two-table Insert, which puts both tables' inserts in one
            // transaction.
            return Insert(tableName1, JsonData1, tableName2, JsonData2);
        }

        /// <summary>
        /// 该数据按表插入,第一个元素为表名称，后面的元素为表数据集合
        /// </summary>
        /// <param name="jsonDatas">Json格式类数组，第一个元素为表名称，后面的元素为表数据集合</param>
        /// <returns></returns>
        public bool insertEntities(dynamic jsonDatas)
        {
            // An empty array returns true at once, without taking the lock or a connection.
            if (jsonDatas.Length <= 0)
                return true;
            DateTime beginTime = DateTime.Now;
            #region 同步锁
            lock (GetLockedDataObject())
            {
                JudgelockTime("insert", beginTime);
                beginTime = DateTime.Now;
                IDbConnection conn = null;
                IDbTransaction tran = null;
                IDbCommand cmd = null;
                try
                {
                    conn = GetConnection();
                    tran = conn.BeginTransaction();
                    cmd = conn.CreateCommand();
                    cmd.Transaction = tran;
                    for (int i = 0; i < jsonDatas.Length; i++)
                    {
                        // Each element must be a Dictionary<string, dynamic> with TableName and
                        // Entities keys. Any other type makes data null, so the next line throws
                        // and everything inserted so far is rolled back.
                        var data = jsonDatas[i] as Dictionary<string, dynamic>;
                        string tableName = data["TableName"].ToString();
                        // Entities may arrive as an object array or as a Json.NET JArray. A JArray
                        // is turned into an array holding each token's JSON text, which
                        // InsertSingleRecord parses again.
                        object[] Entities = data["Entities"] as object[];
                        if (object.Equals(null, Entities))
                        {
                            if (data["Entities"] is Newtonsoft.Json.Linq.JArray)
                            {
                                var array = new List<string>();
                                foreach (Newtonsoft.Json.Linq.JToken item in data["Entities"])
                                {
                                    array.Add(item.ToString());
                                }
                                Entities = array.ToArray();
                            }
                        }
                        // A missing or empty entity list rejects the whole call, so even tables
                        // processed earlier are rolled back.
                        if (object.Equals(null, Entities) || Entities.Length == 0)
                            throw new Exception("非法数据");
                        InsertTable(cmd, tableName, Entities);
                    }
                    // Commit happens once, after every table, so all tables are inserted together
                    // or none are.
                    tran.Commit();
                    JudgeExecuteTime("insertEntities", beginTime, new string[] { });
                    return true;
                }
                catch (Exception ex)
                {
                    RollbackTrans(tran);
                    Log.WriteLog("DataManager insertEntities(dynamic JsonData):JsonData:" + jsonDatas + "\r\n" + ex.ToString());
                    return false;
                }
                finally
                {
                    if (!object.Equals(null, cmd))
                        cmd.Dispose();
                    CloseConnection(conn);
                }
            }
            #endregion
        }
        /// <summary>
        /// 批量插入该数据并自动提交,两个插入操作必须是整体
        /// </summary>
        /// <param name="tableName1">对象1表名</param>
        /// <param name="JsonData1">对象1数据</param>
        /// <param name="tableName2">对象2表名</param>
        /// <param name="JsonData2">对象2数据</param>
        public bool Insert(string tableName1, dynamic JsonData1, string tableName2, dynamic JsonData2)
        {

            DateTime beginTime = DateTime.Now;
            #region 同步锁
            lock (GetLockedDataObject())
            {
                JudgelockTime("insert", beginTime);
                beginTime = DateTime.Now;
                IDbConnection conn = null;
                IDbTransaction tran = null;
                IDbCommand cmd = null;
                try
                {
                    conn = GetConnection();
                    tran = conn.BeginTransaction();
                    cmd = conn.CreateCommand();
                    cmd.Transaction = tran;
                    // The inner overload returns false instead of throwing when an insert fails,
                    // so the rollback here is explicit; both tables commit together or not at all.
                    if (!Insert(cmd, tableName1, JsonData1, tableName2, JsonData2))
                    {
                        tran.Rollback();
                        return false;
                    }
                    tran.Commit();
                    JudgeExecuteTime("insertSingleRecord", beginTime, new string[] { });
                    return true;
                }
                catch (Exception ex)
                {
                    RollbackTrans(tran);
                    Log.WriteLog("DataManager insert(string tableName1, dynamic JsonData1, string tableName2, dynamic JsonData2):tableName1:" + tableName1 + " JsonData1:" + JsonData1 + " tableName2:" + tableName2 + " JsonData2:" + JsonData2 + "\r\n" + ex.ToString());
                    return false;
                }
                finally
                {
                    if (!object.Equals(null, cmd))
                    cmd.Dispose();
                    CloseConnection(conn);
                }
            }
            #endregion
        }

        /// <summary>
        /// 批量插入指定数据
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="tableName1"></param>
        /// <param name="JsonData1"></param>
        /// <param name="tableName2"></param>
        /// <param name="JsonData2"></param>
        public bool Insert(IDbCommand cmd, string tableName1, dynamic JsonData1, string tableName2, dynamic JsonData2)
        {
            try
            {
                // All of JsonData1 is inserted before JsonData2 on the same command. The first
                // failure stops both, and the caller decides whether to roll back.
                InsertTable(cmd, tableName1, JsonData1);
                InsertTable(cmd, tableName2, JsonData2);
                return true;
            }
            catch (Exception ex)
            {
                Log.WriteLog("DataManager insert(IDbCommand cmd, string tableName1, dynamic JsonData1, string tableName2, dynamic JsonData2):tableName1:" + tableName1 + " tableName2:" + tableName2 + "\r\n" + ex.ToString());
                return false;
            }

        }


        /// <summary>
        /// 更新操作
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="tableName"></param>
        /// <param name="JsonData"></param>
        /// <param name="where"></param>
        public int Update(IDbCommand cmd, string tableName, string JsonData, string where)
        {
            string sql = "";
            try
            {
                int num;
                // The JSON is deserialized into a dictionary whose keys become both the SET column
                // names and the @ parameter names.
                Dictionary<string, dynamic> item = JsonTool.Deserialize<Dictionary<string, dynamic>>(JsonData);
                sql = "UPDATE " + tableName + " SET ";
                foreach (string key in item.Keys)
                {
                    // Null values are skipped, so this method never sets a column to NULL.
                    // {"Name":"b","Memo":null} with where "Id=1" gives "UPDATE T SET Name=@Name
                    // WHERE Id=1".
                    if (null == item[key])
                        continue;
                    else
                        sql += key + "=@" + key + ",";
                    IDbDataParameter parm = cmd.CreateParameter();
                    parm.ParameterName = "@" + key;
                    if (item[key] is DateTime)
                        parm.Value = Convert.ToDateTime(item[key]).ToString("yyyy-MM-ddTHH:mm:ss");
                    else
                        parm.Value = item[key];
                    cmd.Parameters.Add(parm);
                }
                // The where text is appended unchanged, and ChangeSql is not applied. If every
                // value is null the SET list is empty, the statement fails, and the catch reports
                // 0.
                sql = sql.Substring(0, sql.Length - 1) + " WHERE " + where;
                cmd.CommandText = sql;
                DateTime beginTime = DateTime.Now;
                num = cmd.ExecuteNonQuery();
                JudgeExecuteTime("update", beginTime, new string[] { JsonData });
                // This is the affected row count. Because 0 also stands for failure, a failed
                // update looks the same as one that matched no rows.
                return num;
            }
            catch (Exception ex)
            {
                Log.WriteLog("DataManager update():tableName:" + tableName + "\r\nsql:" + sql + "\r\n" + ex.ToString());
                return 0;
            }
        }
        /// <summary>
        /// 更新操作
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="JsonData"></param>
        /// <param name="where"></param>
        public int Update(string tableName, string JsonData, string where)
        {
            DateTime beginTime = DateTime.Now;
            #region 同步锁
            lock (GetLockedDataObject())
            {
                JudgelockTime("update", beginTime);
                IDbConnection conn = null;
                IDbCommand cmd = null;
                try
                {
                    conn = GetConnection();
                    cmd = conn.CreateCommand();
                    // Runs without a transaction. The inner overload catches its own errors, so
                    // this catch only sees connection and command failures.
                    return Update(cmd, tableName, JsonData, where);
                }
                catch (Exception ex)
                {
                    Log.WriteLog("DataManager update():tableName:" + tableName + "\r\ndata:" + JsonData + "\r\n" + ex.ToString());
                    return 0;
                }
                finally
                {
                    if (!object.Equals(null, cmd))
                    cmd.Dispose();
                    CloseConnection(conn);
                }
            }
            #endregion
        }

        /// <summary>
        /// 删除指定条件的记录
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="where">条件</param>
        /// <returns></returns>
        public int Delete(string tableName, string where)
        {
            DateTime beginTime = DateTime.Now;
            #region 同步锁
            lock (GetLockedDataObject())
            {
                JudgelockTime("update", beginTime);
                IDbConnection conn = null;
                IDbCommand cmd = null;
                try
                {
                    conn = GetConnection();
                    cmd = conn.CreateCommand();
                    // tableName and where are concatenated into the statement as given, and
                    // ChangeSql is not applied.
                    cmd.CommandText = "DELETE FROM " + tableName + " WHERE " + where;
                    DateTime beginTime1 = DateTime.Now;
                    int num = cmd.ExecuteNonQuery();
                    JudgeExecuteTime("delete", beginTime1, new string[] { tableName + "where" });
                    return num;
                }
                catch (Exception ex)
                {
                    // Unlike the other wrappers, errors are rethrown to the caller. The finally
                    // block still returns the connection to the queue and the lock is released.
                    throw ex;
                }
                finally
                {
                    if (!object.Equals(null, cmd))
                    cmd.Dispose();
                    CloseConnection(conn);
                }
            }
            #endregion
        }

        /// <summary>
        /// 执行SQL语句仅仅返回DataSet
        /// </summary>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public DataSet GetDataSet(string strSql)
        {
            // Runs without the lock and without ChangeSql, so under SQLite it can overlap other
            // operations.
            IDbConnection conn = null;
            IDbCommand cmd = null;
            try
            {
                conn = GetConnection();
                if (object.Equals(null, conn))
                    return null;
                cmd = conn.CreateCommand();
                cmd.CommandText = strSql;
                DataSet ds = new DataSet();
                DateTime beginTime = DateTime.Now;
                IDataAdapter adapter = CreateDataAdapter(cmd);
                // Unlike ExecuteQuery, every result table is kept in the returned DataSet.
                adapter.Fill(ds);
                DisposeAdapter(adapter);
                return ds;
            }
            catch (Exception ex)
            {
                Log.WriteLog("DataManager GetDataSet():strSql:" + strSql + "\r\n" + ex.ToString());
                // Errors are logged and rethrown; the connection still goes back to the queue
                // through the finally block.
                throw ex;
            }
            finally
            {
                if (!object.Equals(null, cmd))
                cmd.Dispose();
                CloseConnection(conn);
            }
        }

        /// <summary>
        /// 获取所有数据库的名称,工具方法,用来查看数据库里面的关系表名称
        /// </summary>
        /// <param name="strConn"></param>
        /// <returns></returns>
        public static List<string> GetAllDB(string strConn)
        {
            List<string> list = new List<string>();
            IDbConnection conn = null;
            try
            {
                // Uses its own SqlConnection built from the given string, independent of the queue
                // and the deviceactor setting, and closes it in the finally block.
                conn = new SqlConnection(strConn);
                if (object.Equals(null, conn))
                    return null;
                conn.Open();
                IDbCommand cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT name FROM MASTER.DBO.SYSDATABASES WHERE dbid > 4 ORDER BY NAME";//查询出所有新创建的数据库（非系统默认数据库）
                DataSet ds = new DataSet();
                DateTime beginTime = DateTime.Now;
                IDataAdapter adapter = new SqlDataAdapter(cmd as SqlCommand);
                adapter.Fill(ds);
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    list.Add(row["name"].ToString());
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("DataManager GetAllDB():" + ex.ToString());
                // A failure returns whatever names were collected before it, possibly an empty
                // list, rather than null.
                return list;
            }
            finally
            {
                if (!object.Equals(null, conn))
                    conn.Close();
            }
            return list;
        }

        /// <summary>
        /// 开启事务
        /// </summary>
        /// <param name="conn">连接对象</param>
        /// <returns></returns>
        public IDbTransaction BeginTrans(IDbConnection conn)
        {
            // The caller owns the returned transaction and commits or rolls it back on the same
            // connection.
            return conn.BeginTransaction();
        }

        /// <summary>
        /// 提交事务
        /// </summary>
        /// <param name="trans"></param>
        public void CommitTrans(IDbTransaction trans)
        {
            // A null transaction is ignored, so catch blocks can call this and RollbackTrans even
            // when no transaction was started.
            if (!object.Equals(null, trans))
                trans.Commit();
        }
        /// <summary>
        /// 回滚事务
        /// </summary>
        /// <param name="trans">回滚事务</param>
        public void RollbackTrans(IDbTransaction trans)
        {
            if (!object.Equals(null, trans))
                trans.Rollback();
        }
        /// <summary>
        /// 数据库共享资源锁
        /// </summary>
        /// <returns></returns>
        public static object GetLockedDataObject()
        {
            // Under SQL Server each call returns a fresh object, so callers never contend and
            // operations run concurrently. Under SQLite every caller gets the one static
            // lockDataObj, which serializes them. The choice is made per call, so the setting in
            // effect when a method starts decides its locking.
            if (UsingSqlServer)
                return new object();
            else
                return lockDataObj;
        }

        /// <summary>
        /// 释放适配器
        /// </summary>
        /// <param name="adapter"></param>
        public void DisposeAdapter(IDataAdapter adapter)
        {
        }

        /// <summary>
        /// 将连接放回可复用队列
        /// </summary>
        /// <param name="conn"></param>
        public void CloseConnection(IDbConnection conn)
        {
            // Does not close anything. A non-null connection is queued still open for reuse, and a
            // null is ignored, which lets finally blocks call this even when GetConnection failed.
            lock (DbConnections)
            {
                if (!object.Equals(conn, null))
                {
                    DbConnections.Enqueue(conn);
                }
            }
        }

        /// <summary>
        /// 对sql收缩日志文件
        /// </summary>
        /// <returns></returns>
        public void ShrinkDbLog()
        {
            // Does nothing under SQLite.
            if (!UsingSqlServer)
                return;
            // A connection is borrowed only to read the database name, then handed straight back
            // to the queue.
            IDbConnection conn = GetConnection();
            string databaseName = conn.Database;
            CloseConnection(conn);

            string logName = databaseName + "_log";
            int i = 0;            
            // Always runs three passes, whether or not each one succeeds. Each pass calls
            // ExecuteNonQuery, which takes its own lock and connection.
            while (i < 3)//循环次数最多3次
            {
                // Backs the log up to the null device, then runs DBCC SHRINKFILE on the file named
                // after the database plus _log. The database name is concatenated unquoted.
                string sql = "BACKUP LOG " + databaseName + " TO DISK= 'NUL:' WITH RETAINDAYS= 1,COMPRESSION\r\n"
                + @"dbcc shrinkfile(" + databaseName + @"_log,0)";

                bool backSuccess = ExecuteNonQuery(sql);
                if (!backSuccess)
                {
                    // When the log backup fails, a full backup to the null device runs instead,
                    // and the next pass tries the log backup again.
                    sql = @"BACKUP DATABASE [" + databaseName + "]  TO  DISK = 'NUL:'   WITH INIT,NOUNLOAD,NAME=N'jaltato backup' ,SKIP,STATS=10, FORMAT";
                    ExecuteNonQuery(sql);
                }
                i++;
            }
            
        }
    }
}
