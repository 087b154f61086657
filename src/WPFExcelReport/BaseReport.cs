/*
 * Base for reports: it holds the source DataSet taken from a parameter dictionary and an
 * ExcelAgent that saves the workbook. A save error goes to Tracer.Error and is not rethrown.
 */
using ReflectionStudio.Core.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace WPFExcelReport
{
    public class BaseReport
    {
        public ArrayList columns = new ArrayList();
        public DataSet dsSource;
        public ExcelAgent exAgent = new ExcelAgent();

        #region Constructor
        public BaseReport() { }
        public BaseReport(Dictionary<string, object> dicParamater)
        {
            // Throws KeyNotFoundException if the dictionary has no dsSource entry, and
            // InvalidCastException if that entry is not a DataSet.
            dsSource = (DataSet)dicParamater["dsSource"];
        }
        #endregion

        /// <summary> 
        /// 保存报表
        /// </summary> 
        public virtual void WriteExcelReport(string fileType)
        {
            try
            {
                exAgent.Save(fileType);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }
    }
}
