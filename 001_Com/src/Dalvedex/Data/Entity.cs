/*
 * Builds SQL INSERT and UPDATE text for a subclass by reading its public properties through
 * reflection. The runtime type name serves as the table name and each property name as a column.
 * ToDictionary gathers the values, GetParamStr turns each value into a SQL literal, and the two
 * Get...Sql methods join the pieces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Com.Dalvedex.Data
{
    public abstract class Entity
    {
        protected string DefaultTableName { get; set; }
        public Entity()
        {
            // This runs in the base constructor on the runtime type, so a SysLocalLog instance
            // targets "SysLocalLog"; a subclass constructor may overwrite it afterwards.
            DefaultTableName = this.GetType().Name;
        }

        /// <summary>
        /// GetProperties returns only public properties, so the protected DefaultTableName never
        /// becomes a column. Keys follow reflection order, which sets the column order of the
        /// generated SQL.
        /// </summary>
        public Dictionary<string, object> ToDictionary()
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            Type t = this.GetType();
            PropertyInfo[] sis = t.GetProperties();
            foreach (var si in sis)
            {
                if (si.CanRead)
                {
                    dic.Add(si.Name, si.GetValue(this, null));
                }
            }
            return dic;
        }

        public string GetInsertSql()
        {
            string sql = "";
            Dictionary<string, object> valueDic = this.ToDictionary();
            sql = "INSERT INTO " + DefaultTableName + "(";
            string values = "VALUES(";
            foreach (var key in valueDic.Keys)
            {
                // Null reference values are left out of the column list; value-type properties
                // such as int are never null, so they always appear.
                if (object.Equals(null, valueDic[key]))
                {
                    continue;
                }
                // A default DateTime comes back as the text null rather than a null reference, so
                // its column is kept and written as SQL null.
                string tempValue = GetParamStr(key, valueDic[key]);
                if (object.Equals(null, tempValue))
                {
                    continue;
                }
                sql += key + ",";
                values += tempValue + ",";
            }
            // Drops the trailing comma from both lists; UID "a" and StoreID 3 give INSERT INTO
            // SysLocalLog(UID,StoreID,...) VALUES('a',3,...).
            sql = sql.Remove(sql.Length - 1, 1) + ") " + values.Remove(values.Length - 1, 1) + ")";
            return sql;
        }

        public string GetUpdateSql()
        {
            string sql = "";
            Dictionary<string, object> valueDic = this.ToDictionary();
            // The key match is case-sensitive, so an entity without a property named exactly UID
            // gets an empty string instead of an UPDATE.
            if (!valueDic.ContainsKey("UID"))
            {
                return "";
            }
            object uidValue = valueDic["UID"];
            sql = "UPDATE " + DefaultTableName + " SET ";
            foreach (var key in valueDic.Keys)
            {
                // UID only feeds the WHERE clause and is never written in SET.
                if (object.Equals("UID", key))
                {
                    continue;
                }
                if (object.Equals(null, valueDic[key]))
                {
                    continue;
                }
                string tempValue = GetParamStr(key, valueDic[key]);
                sql += key + "=" + tempValue + ",";
            }
            // Substring removes the last comma of the SET list before the WHERE clause is
            // appended.
            sql = sql.Substring(0, sql.Length - 1) + " WHERE UID = " + GetParamStr("UID", valueDic["UID"]);
            return sql;
        }

        public static string GetParamStr(string key, object value)
        {
            // Dispatches on the runtime type, so value must not be null; key plays no part in the
            // result.
            Type t = value.GetType();
            // Strings are quoted with inner single quotes doubled, so O'Neil becomes 'O''Neil';
            // types not listed fall through to ToString under the current culture.
            if (t.Equals(Type.GetType("System.String", true, true)))
                return "'" + value.ToString().Replace("'", "''") + "'";
            else if (t.Equals(Type.GetType("System.Boolean", true, true)))
                return bool.Parse(value.ToString()) ? "1" : "0";
            else if (t.Equals(Type.GetType("System.DateTime", true, true)))
            {
                DateTime dt = Convert.ToDateTime(value);
                // Any value on the DateTime default date becomes SQL null; other values are
                // written with a T separator and milliseconds.
                if (dt.Date.CompareTo(DateTime.Parse("0001-01-01").Date) == 0)
                    return "null";
                return "'" + dt.ToString("yyyy-MM-ddTHH:mm:ss.fff") + "'";
            }
            else
                return value.ToString().Replace("'", "''");
        }
    }
}
