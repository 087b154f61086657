/*
 * Runs the report from two command-line dates. It wraps the dates in a one-row UI table and asks
 * WBGMOVData.BuildWBBST for a DataSet over the OracleDB connection string in the config. It prints
 * that DataSet's ICC_WBMOV table to the console, tab-separated. It then passes the same DataSet to
 * WBGMOVReport to save an xls file, and prints the path of that file.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.OracleClient;

namespace WPFExcelReport
{
    public class Program
    {
        /// <summary> 
        /// 坯布进销存报表: WPFExcelReport 开始日期 结束日期 (yyyyMMdd)
        /// </summary> 
        public static void Main(string[] args)
        {
            DataTable dtUI = new DataTable("UI");
            dtUI.Columns.Add("WBSRTDATE", typeof(string));
            dtUI.Columns.Add("WBENTDATE", typeof(string));
            // Both args[0] and args[1] are required; with fewer than two arguments this throws
            // IndexOutOfRangeException.
            DataRow dwUI = dtUI.Rows.Add(args[0], args[1]);

            WBGMOVData data = new WBGMOVData();
            data.OracleDB = new OracleConnection(ConfigurationManager.ConnectionStrings["OracleDB"].ConnectionString);
            DataSet dsResult = data.BuildWBBST(dwUI);
            // Looking up a missing table name gives null, so if BuildWBBST returns no ICC_WBMOV
            // table, the column loop below throws.
            DataTable dtResult = dsResult.Tables["ICC_WBMOV"];
            foreach (DataColumn dcTemp in dtResult.Columns)
            {
                Console.Write(dcTemp.ColumnName + "\t");
            }
            Console.WriteLine();
            foreach (DataRow dwTemp in dtResult.Rows)
            {
                Console.WriteLine(string.Join("\t", dwTemp.ItemArray));
            }

            Dictionary<string, object> dicParamater = new Dictionary<string, object>();
            dicParamater["Company"] = "ZENVAREL";
            dicParamater["ExcelFile"] = "ZENVAREL\\ZENVARELInventory.xls";
            dicParamater["dsSource"] = dsResult;
            WBGMOVReport report = new WBGMOVReport(dicParamater);
            report.WriteExcelReport("xls");
            Console.WriteLine(report.exAgent.strNewExcelFile);
        }
    }
}
