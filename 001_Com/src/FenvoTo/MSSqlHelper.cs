/*
 * Creates SQL Server connections from the local setting sqlserverconnection, and creates data
 * adapters for commands.
 */
using System.Data;
using System.Data.SqlClient;

namespace Com.FenvoTo
{
    /// <summary>
    /// SqlServer基本辅助类，连接字符串取自设置 sqlserverconnection
    /// </summary>
    public static class MSSqlHelper
    {
        public static SqlConnection GetConnection()
        {
            SqlConnection conn = new SqlConnection(Settings.GetLocalSettings<string>("sqlserverconnection", ""));
            // The connection is returned already open, and the caller owns it and must dispose it.
            conn.Open();
            return conn;
        }

        public static IDataAdapter CreateDataAdapter(IDbCommand cmd)
        {
            // If cmd is not a SqlCommand, the as cast gives null and the adapter has no select
            // command.
            return new SqlDataAdapter(cmd as SqlCommand);
        }
    }
}
