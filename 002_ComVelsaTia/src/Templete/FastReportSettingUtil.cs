/*
 * Reads one report's settings from fastReportPrint.config in the working directory and returns
 * them as a one-row DataTable whose column names are the property keys. Values that bool.Parse
 * accepts become bool columns, and all others become string columns. A missing file gives an empty
 * table; malformed XML is logged and rethrown as a plain Exception.
 */
using System;
using System.Data;
using System.Xml;
using Com.FenvoTo;
using System.IO;
namespace Com.VelsaTia.Templete
{
    public class FastReportSettingUtil
    {
        /// <summary>
        /// Built once at type initialization, so later working-directory changes are not seen.
        /// </summary>
        private static string configFilePath = Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar + "fastReportPrint.config";

        public static DataTable GetReportSetting(string reportType)
        {
            DataTable dt = new DataTable();
            if (!File.Exists(configFilePath))
            {
                return dt;
            }
            XmlDocument doc = new XmlDocument();
            // A null resolver keeps Load from fetching external DTDs or entities.
            doc.XmlResolver = null;
            XmlNodeList propnodes;
            try
            {
                doc.Load(configFilePath); 
            }
            catch(XmlException ex)
            {
                Log.WriteLog("FastReport配置文件未找到");
                throw new Exception("FastReport配置文件未找到");
            }
            // Each child of the root named after reportType holds "property" elements; a missing
            // report node gives the empty table.
            XmlNode reportNode = doc.DocumentElement.SelectSingleNode(reportType);
            propnodes = reportNode == null ? null : reportNode.SelectNodes("property");
            if (propnodes == null || propnodes.Count == 0)
            {
                return dt;
            }
            // One row holds every property; a repeated key makes Columns.Add throw
            // DuplicateNameException.
            DataRow drProp = dt.NewRow();
            foreach (XmlNode subNode in propnodes)
            { 
                String strKey = subNode.Attributes["key"].Value;
                String strValue = subNode.Attributes["value"].Value;

                // Example: "True" or "false" becomes a bool column, while "1" or "yes" stays a
                // string.
                if (IsBooleanValue(strValue))
                {
                    dt.Columns.Add(strKey,typeof(bool));
                    drProp[strKey] = bool.Parse(strValue);
                }
                else
                {
                    dt.Columns.Add(strKey,typeof(String));
                    drProp[strKey] = strValue;
                }
            }
            dt.Rows.Add(drProp);

            return dt;
        }

        /// <summary>
        /// Any exception from bool.Parse counts as not boolean.
        /// </summary>
        private static bool IsBooleanValue(String value)
        {
            try
            {
                bool.Parse(value);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
