/*
 * Maps between entity objects, dictionaries and ADO.NET DataRow and DataTable objects by
 * reflection, and builds SELECT queries whose table name is the entity type's name. When filling
 * an entity, the mapping methods match a key or column name to a public instance property
 * case-insensitively. They skip missing or read-only properties, write null for null or DBNull,
 * and convert a value of another type with Convert.ChangeType, using the underlying type of a
 * nullable property. The query methods run their SQL through DataManager.Instance and hand the
 * DataTable to ToEntity or ToEntityList, so the selected column names decide which properties get
 * filled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Com.Dalvedex.Data;

namespace Com.FenvoTo
{
    /// <summary>
    /// 实体工具类
    /// </summary>
    public static class EntityTool
    {
        #region 实体&字典 互转
        /// <summary>
        /// 实体转字典
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static Dictionary<string, object> FromEntity<T>(T entity) where T : new()
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();

            // Uses the runtime type of entity, so a subclass instance contributes its own extra
            // properties. A null entity throws here. Unlike ToDictionary, CanRead is not checked
            // before GetValue.
            PropertyInfo[] finfo = entity.GetType().GetProperties();

            foreach (PropertyInfo info in finfo)
            {
                dic.Add(info.Name, info.GetValue(entity, null));
            }
            return dic;
        }

        /// <summary>
        /// 字典转实体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dic"></param>
        /// <returns></returns>
        public static T ToEntity<T>(Dictionary<string, object> dic) where T : new()
        {
            // A null dictionary returns default(T), which is null when T is a reference type.
            if (object.Equals(null, dic))
            {
                return default(T);
            }
            T ety = (T)Activator.CreateInstance(typeof(T));
            foreach (string key in dic.Keys)
            {
                // Each key is handled in its own try. A failed lookup or conversion for one key is
                // swallowed, that property keeps the value the constructor gave it, and the
                // remaining keys are still applied.
                try
                {
                    // Names match case-insensitively, so a key "userid" fills a property named
                    // UserId. Keys with no matching writable property are skipped.
                    PropertyInfo pInfo = ety.GetType().GetProperty(key, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
                    if (object.Equals(pInfo, null))
                    {
                        continue;
                    }
                    if (!pInfo.CanWrite)
                    {
                        continue;
                    }
                    if (object.Equals(dic[key], null) || Convert.IsDBNull(dic[key]))
                    {
                        pInfo.SetValue(ety, null, null);
                    }
                    else
                    {
                        // Conversion happens only when the value's type differs from the property
                        // type. For example, the string "12" going into an int? property is
                        // converted to int, the underlying type, giving 12.
                        if (!object.Equals(pInfo.PropertyType, dic[key].GetType()))
                            pInfo.SetValue(ety, Convert.ChangeType(dic[key], Nullable.GetUnderlyingType(pInfo.PropertyType) ?? pInfo.PropertyType), null);
                        else pInfo.SetValue(ety, dic[key], null);
                    }
                }
                catch { }
            }
            return ety;

        }

        /// <summary>
        /// 字典列表转实体列表
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        public static List<T> ToEntityList<T>(List<Dictionary<string, object>> list) where T : new()
        {
            List<T> tmp = new List<T>();
            // A null list gives an empty list. A null dictionary inside the list adds default(T)
            // at its position, so the result has one entry per input entry.
            if (object.Equals(null, list)) return tmp;
            foreach (Dictionary<string, object> a in list)
            {
                tmp.Add(ToEntity<T>(a));
            }
            return tmp;
        }

        /// <summary>
        /// 根据表返回实体对象集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="table"></param>
        /// <returns></returns>
        public static List<T> ToEntityList<T>(DataTable table) where T : new()
        {
            if (object.Equals(null, table)) return new List<T>();
            // Select() with no filter returns every row of the table, and the DataRow[] overload
            // maps them.
            return ToEntityList<T>(table.Select());

        }


        /// <summary>
        /// 对像集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="rows"></param>
        /// <returns></returns>
        public static List<T> ToEntityList<T>(DataRow[] rows) where T : new()
        {
            List<T> tmp = new List<T>();
            // An empty array gives an empty list. A null array throws here.
            if (rows.Length == 0) return tmp;
            foreach (DataRow dr in rows)
            {
                try
                {
                    tmp.Add(ToEntity<T>(dr));
                }
                catch
                {
                    // The catch only rethrows, so the first row that fails to map stops the whole
                    // call, and no partial list is returned.
                    throw;
                }

            }
            return tmp;
        }
        /// <summary> 
        /// 根据dataRow返回实体对象 
        /// </summary> 
        /// <returns>实体类型的对象</returns> 
        public static T ToEntity<T>(DataRow row) where T : new()
        {
            DataTable table = row.Table;
            // Column names come from row.Table, so a row without a table cannot be mapped.
            if (null == table) throw new ApplicationException("无法找到表定义");
            T tmpObj = (T)Activator.CreateInstance(typeof(T));
            // Values are read by position i and paired with table.Columns[i], which keeps each
            // value matched to its column's name.
            int ItemArrayCounet = row.ItemArray.Length;
            for (int i = 0; i < ItemArrayCounet; i++)
            {
                PropertyInfo pInfo = tmpObj.GetType().GetProperty(table.Columns[i].ColumnName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
                if (null == pInfo) continue;
                if (!pInfo.CanWrite) continue;
                // Unlike the dictionary version, no try wraps each column, so a failed conversion
                // on any column propagates to the caller.
                if (object.Equals(row[i], null) || Convert.IsDBNull(row[i]))
                {
                    pInfo.SetValue(tmpObj, null, null);
                }
                else
                {
                    // An int column value going into an int? property is converted to int, the
                    // underlying type, and then assigned. A value whose type already equals the
                    // property type is assigned directly.
                    if (!object.Equals(pInfo.PropertyType, row[i].GetType()))
                        pInfo.SetValue(tmpObj, Convert.ChangeType(row[i], Nullable.GetUnderlyingType(pInfo.PropertyType) ?? pInfo.PropertyType), null);
                    else pInfo.SetValue(tmpObj, row[i], null);
                }
            }//end for i
            return tmpObj;
        }



        /// <summary>
        /// 实体转字典
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static Dictionary<string, object> ToDictionary<T>(T entity)
        {
            // A null entity gives null rather than an empty dictionary.
            if (object.Equals(entity, null)) return null;
            Dictionary<string, object> dic = new Dictionary<string, object>();

            Type t = entity.GetType();
            PropertyInfo[] pInfo = t.GetProperties();
            foreach (PropertyInfo info in pInfo)
            {
                // Properties without a getter are left out, so the dictionary can have fewer
                // entries than the type has public properties.
                if (info.CanRead)
                {
                    dic.Add(info.Name, info.GetValue(entity, null));
                }
            }
            return dic;
        }

        /// <summary>
        /// 实体列表转字典列表
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entitys"></param>
        /// <returns></returns>
        public static List<Dictionary<string, object>> ToDictionaryList<T>(List<T> entitys)
        {
            // A null list gives null. Each element goes through ToDictionary, so a null element
            // becomes a null entry in the result.
            if (object.Equals(entitys, null)) return null;
            List<Dictionary<string, object>> dicList = new List<Dictionary<string, object>>();
            foreach (T au in entitys)
            {
                dicList.Add(ToDictionary(au));
            }
            return dicList;
        }



        public static List<T> ToList<T>(DataTable dt) where T : new()
        {
            List<T> tmp = new List<T>();
            SetList(tmp, dt);
            if (tmp.Count == 0) {
                // No rows, or a null table, gives null here, whereas ToEntityList returns an empty
                // list in those cases.
                return null;
            }
            return tmp;
        }
        public static void SetList<T>(List<T> list, DataTable dt) where T : new()
        {
            try {

                if ((dt != null) && (dt.Rows.Count > 0)) {
                    Int32 Count = dt.Columns.Count;
                    // New objects are appended after anything already in list; the list is not
                    // cleared first.
                    foreach (DataRow row in dt.Rows) {
                        T tmpObj = (T)Activator.CreateInstance(typeof(T));
                        for (int i = 0; i < Count; i++) {
                            PropertyInfo pInfo = tmpObj.GetType().GetProperty(dt.Columns[i].ColumnName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
                            if (pInfo == null) continue;//继续循环
                            if (!pInfo.CanWrite) continue;//继续循环
                            // Null and DBNull are written as null. No try wraps each property, so
                            // a failed conversion ends the fill, and the rows mapped before it
                            // remain in list.
                            if (row[i] == null || (row[i] is DBNull)) {
                                pInfo.SetValue(tmpObj, null, null);
                            } else {
                                if (!object.Equals(pInfo.PropertyType, row[i].GetType()))
                                    pInfo.SetValue(tmpObj, Convert.ChangeType(row[i], Nullable.GetUnderlyingType(pInfo.PropertyType) ?? pInfo.PropertyType), null);
                                else pInfo.SetValue(tmpObj, row[i], null);
                            }
                        }//end for i
                        list.Add(tmpObj);

                    }
                }
            }
            catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// 将列表数据整理为DataTable
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static DataTable ToDataTable<T>(this IList<T> data) where T : class
        {
            // Columns come from the public properties of typeof(T), not from each item's runtime
            // type. A nullable property becomes a column of its underlying type, so int? gives an
            // int column.
            PropertyInfo[] properties = typeof(T).GetProperties();
            DataTable table = new DataTable();
            for (int i = 0; i < properties.Length; i++)
            {
                PropertyInfo info = properties[i];
                table.Columns.Add(info.Name, Nullable.GetUnderlyingType(info.PropertyType) ?? info.PropertyType);
            }
            // One value buffer is refilled for each item, with index j matching column j, and then
            // passed to Rows.Add. An empty list yields a table with columns but no rows.
            object[] values = new object[properties.Length];
            foreach (T local in data)
            {
                for (int j = 0; j < values.Length; j++)
                {
                    values[j] = properties[j].GetValue(local, null);
                }
                table.Rows.Add(values);
            }
            return table;
        }

        /// <summary>
        /// 根据dataRow返回字典
        /// </summary>
        /// <returns>行数据字典</returns>
        public static Dictionary<string, object> ToDictionary(DataRow dr)
        {
            // DBNull values are stored as they are, not turned into null, so callers must check
            // for DBNull themselves.
            Dictionary<string, object> dic = new Dictionary<string, object>();

            foreach (DataColumn col in dr.Table.Columns)
            {
                dic.Add(col.ColumnName, dr[col.ColumnName]);
            }
            return dic;
        }
        /// <summary>
        /// 对像集合
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static List<Dictionary<string, object>> ToDictionaryList(DataTable dt)
        {
            // A null table gives an empty list. Otherwise each row becomes its own dictionary
            // through CreateDictionary, keyed by column name.
            if (object.Equals(null, dt)) return new List<Dictionary<string, object>>();

            var dicList = (from x in dt.Rows.Cast<DataRow>()
                           select CreateDictionary(x)).ToList();
            return dicList;
        }
        /// <summary>
        /// 对像集合
        /// </summary>
        /// <param name="drs"></param>
        /// <returns></returns>
        public static List<Dictionary<string, object>> ToDictionaryList(DataRow[] drs)
        {
            // Unlike the DataTable overload, this has no null check, so a null array throws.
            var dicList = (from x in drs.Cast<DataRow>()
                           select CreateDictionary(x)).ToList();
            return dicList;
        }
        /// <summary>
        /// 构造创建Dictionary
        /// </summary>
        /// <param name="dr">数据行</param>
        /// <returns>行数据字典</returns>
        private static Dictionary<string, object> CreateDictionary(DataRow dr)
        {
            // Holds the same content as ToDictionary(DataRow): one entry per column, with DBNull
            // kept.
            Dictionary<string, object> dic = new Dictionary<string, object>();
            foreach (DataColumn col in dr.Table.Columns)
            {
                dic.Add(col.ColumnName, dr[col.ColumnName]);
            }
            return dic;
        }

        /// <summary>
        /// 根据字典返回实体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dic"></param>
        /// <returns></returns>
        public static T FromDictionary<T>(Dictionary<string, object> dic)
        {
            // T has no new() constraint here, so a type without a public parameterless constructor
            // fails at run time in Activator.CreateInstance. A null dic throws at the loop.
            T tmpObj = (T)Activator.CreateInstance(typeof(T));
            foreach (string key in dic.Keys)
            {
                object value = dic[key];
                PropertyInfo pInfo = tmpObj.GetType().GetProperty(key, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
                if (null == pInfo) continue;
                if (!pInfo.CanWrite) continue;
                // No try wraps each key, so a failed conversion propagates, while
                // ToEntity(Dictionary) would skip that key.
                if (object.Equals(value, null) || Convert.IsDBNull(value))
                {
                    pInfo.SetValue(tmpObj, null, null);
                }
                else
                {
                    if (!object.Equals(pInfo.PropertyType, value.GetType()))
                        pInfo.SetValue(tmpObj, Convert.ChangeType(value, Nullable.GetUnderlyingType(pInfo.PropertyType) ?? pInfo.PropertyType), null);
                    else pInfo.SetValue(tmpObj, value, null);
                }
            }
            return tmpObj;
        }


        #endregion 实体&字典 互转
        #region 批量获取数据
        /// <summary>
        /// 根据条件获取一个实体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static T GetEntity<T>(string key, object value) where T : new()
        {
            // with(nolock) is a SQL Server table hint that reads without taking shared locks. For
            // T named Product and key "Id", the text is "SELECT * FROM Product with(nolock) WHERE
            // Id=" followed by the result of Entity.GetParamStr. Only the first row is mapped, and
            // no rows gives default(T).
            string sql = "SELECT * FROM " + typeof(T).Name + " with(nolock) WHERE " + key + "=" + Entity.GetParamStr(key, value);
            DataTable dt = DataManager.Instance.ExecuteQueryReturnTable(sql, null);
            if (dt.Rows.Count > 0) return ToEntity<T>(dt.Rows[0]);
            else return default(T);
        }
        public static T GetEntityUseCache<T>(string key,string Condition,string orderStr="") where T : Entity,new()
        {
            string cachekey = typeof(T).Name;
            if (!string.IsNullOrWhiteSpace(key)) cachekey += "_" + key;
            // Both arguments are strings, so this call binds to the GetEntity<T>(string condition,
            // string orderStr) overload, not the key/value one.
            T Entity =GetEntity<T>(Condition,orderStr);
            return Entity;
        }


        /// <summary>
        /// 根据查询条件获取一个实体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="condition"></param>
        /// <returns></returns>
        public static T GetEntity<T>(string condition, string orderStr = "") where T : new()
        {
            // WHERE and ORDER BY are added only when their text is not blank. Only the first
            // returned row is mapped, so orderStr decides which match is returned. For example,
            // condition "Price>10" with orderStr "Price DESC" returns the highest-priced match.
            string sql = "SELECT * FROM " + typeof(T).Name + " with(nolock) ";
            if (!string.IsNullOrWhiteSpace(condition)) sql += " WHERE " + condition;
            if (!string.IsNullOrWhiteSpace(orderStr)) sql += " ORDER BY " + orderStr;
            DataTable dt = DataManager.Instance.ExecuteQueryReturnTable(sql, null);
            if (dt.Rows.Count > 0) return ToEntity<T>(dt.Rows[0]);
            else return default(T);
        }
        /// <summary>
        /// 根据条件获取一个实体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="cmd"></param>
        /// <param name="condition"></param>
        /// <returns></returns>
        public static T GetEntity<T>(IDbCommand cmd,string condition) where T : new()
        {
            string sql = "SELECT * FROM " + typeof(T).Name+" with(nolock) ";
            if (!string.IsNullOrWhiteSpace(condition)) sql +=" WHERE "+ condition;
            // The caller's command and the SQL go to DataManager.Instance.ExecuteQuery. There is
            // no ORDER BY, so with several matches the row chosen is whichever comes back first.
            DataTable dt = DataManager.Instance.ExecuteQuery(cmd, sql);
            if (dt.Rows.Count > 0) return ToEntity<T>(dt.Rows[0]);
            else return default(T);
        }
          
         

        public static List<T> GetEntityList<T>(string condition) where T : new()
        {
           
            // Blank fields and order mean all columns and no ORDER BY.
            return GetEntityList<T>(condition, "", "");
        }
        public static List<T> GetEntityList<T>(IDbCommand cmd, string condition) where T : new()
        {
           
            return GetEntityList<T>(cmd, condition, "", "");
        }
        public static List<T> GetEntityList<T>(string condition, string fields, string orderStr) where T : new()
        {
            // Only the selected columns can fill properties; the others keep their constructor
            // values. For T named Product with condition "Price>10", fields "Id,Name" and orderStr
            // "Id", the SQL is "SELECT Id,Name FROM Product with(nolock)  WHERE Price>10 ORDER BY
            // Id".
            if (string.IsNullOrWhiteSpace(fields)) fields = " * ";
            if (!string.IsNullOrWhiteSpace(orderStr))
            {
                orderStr = " ORDER BY " + orderStr;
            }
            if (!string.IsNullOrWhiteSpace(condition))
            {
                condition = " WHERE " + condition;
            }
            string sql = "SELECT " + fields + " FROM " + typeof(T).Name + " with(nolock) " + condition + orderStr; 
            DataTable dt = DataManager.Instance.ExecuteQueryReturnTable(sql, null);
           // A null table maps to an empty list, and a row that fails to map makes the whole call
           // throw.
           return ToEntityList<T>(dt);
        }


        public static List<T> GetEntityList<T>(IDbCommand cmd, string condition, string fields, string orderStr) where T : new()
        {
            if (string.IsNullOrWhiteSpace(fields)) fields = " * ";
            if (!string.IsNullOrWhiteSpace(orderStr))
            {
                orderStr = " ORDER BY " + orderStr;
            }
            if (!string.IsNullOrWhiteSpace(condition))
            {
                condition = " WHERE " + condition;
            }
            // Builds the same SQL as the overload without cmd; only the way it is executed
            // differs.
            string sql = "SELECT " + fields + " FROM " + typeof(T).Name + " with(nolock) " + condition + orderStr;
            DataTable dt = DataManager.Instance.ExecuteQuery(cmd, sql);
            return ToEntityList<T>(dt);
        }
        #endregion 批量获取数据
    }
}
