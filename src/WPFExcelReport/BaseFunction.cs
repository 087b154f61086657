/*
 * Shared data helpers for report classes: running an Oracle command into a DataSet, replacing
 * DBNull with per-type defaults, merging a table into a DataSet by name, and shifting yyyyMMdd
 * date strings. The public fields hold a connection, command and result for callers to set and
 * read.
 */
using ReflectionStudio.Core.Events;
using System;
using System.Data;
using System.Data.OracleClient;
using System.Globalization;

namespace WPFExcelReport
{
    public class BaseFunction
    {
        public OracleConnection OracleDB;
        public OracleCommand orlReadCommand;
        public DataSet dsResult;
        public string ABPOS;

        #region Constructor
        public BaseFunction() { }
        #endregion

        /// <summary> 
        /// 执行查询, 结果放在一个表中
        /// </summary> 
        public DataSet Connect2Proxy(OracleCommand orlCommand)
        {
            DataSet dsProxy = new DataSet();
            try
            {
                new OracleDataAdapter(orlCommand).Fill(dsProxy);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
                // On any failure the stack trace is logged, and a fresh DataSet with no tables
                // replaces whatever Fill had added before the error.
                dsProxy = new DataSet();
            }
            return dsProxy;
        }

        /// <summary> 
        /// 空值改为字段的默认值
        /// </summary> 
        public void SetDefault(DataTable dtTarget)
        {
            foreach (DataRow dwTemp in dtTarget.Rows)
            {
                foreach (DataColumn dcTemp in dtTarget.Columns)
                {
                    if (dwTemp[dcTemp] == DBNull.Value)
                    {
                        // Strings become "" and value types get their zero value through
                        // Activator, e.g. 0 for an int column and false for a bool column.
                        dwTemp[dcTemp] = dcTemp.DataType == typeof(string) ? (object)"" : Activator.CreateInstance(dcTemp.DataType);
                    }
                }
            }
        }

        /// <summary> 
        /// 表的记录并入目标数据集的同名表
        /// </summary> 
        public DataSet ImportDataTable(DataSet dsTarget, DataTable dtSource)
        {
            // Merge adds the table when the DataSet has none of that name; otherwise the rows join
            // the existing table, matched by primary key when one is set. The same instance is
            // returned.
            dsTarget.Merge(dtSource);
            return dsTarget;
        }

        /// <summary> 
        /// 日期(yyyyMMdd)加减天数
        /// </summary> 
        public string GetDateAddDays(string strDate, int days)
        {
            // e.g. ("20261130", 1) gives "20261201"; ParseExact throws FormatException on any
            // other layout.
            return DateTime.ParseExact(strDate, "yyyyMMdd", CultureInfo.InvariantCulture).AddDays(days).ToString("yyyyMMdd");
        }
    }
}
