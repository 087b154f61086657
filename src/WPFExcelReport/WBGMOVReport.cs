/*
 * Builds a stock-movement Excel report. The constructor reads the report parameters and registers
 * the 18 output columns. WriteExcelReport opens a template workbook through exAgent, creates an
 * output file named by date with a sheet named by time, then calls FillInExcelData to copy every
 * row of the ICC_WBMOV table into the sheet before the base class finishes the output.
 */
using ReflectionStudio.Core.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace WPFExcelReport
{
    public class WBGMOVReport : BaseReport
    {
        private string strCompany    = "ZENVAREL";
        private string strExcelFile  = "";
        private string sheetName     = "";
        private string Standard      = "WBGMOV";
        private string filePath      = "C:\\intex.w\\Report\\ZENVAREL\\ZENVARELPlanningReport.xls";

        #region Constructor
        public WBGMOVReport() { }
        public WBGMOVReport(Dictionary<string, object> dicParamater) : base(dicParamater)
        {
            // Both keys must be present, or the lookup throws KeyNotFoundException.
            strCompany = dicParamater["Company"].ToString().Trim();
            strExcelFile = dicParamater["ExcelFile"].ToString().Trim();

            strExcelFile = "ZENVAREL\\ZENVARELInventory.xls";

            // The order of these names sets the sheet's column order: the first name goes to
            // column yStart, the next to yStart+1, and so on.
            columns.Add("ICCWBMDAT");
            columns.Add("ARTICLE");
            columns.Add("ICCWBMDPART");
            columns.Add("ICCWBMTYPE");
            columns.Add("ICCWBMCODE");
            columns.Add("ICCWBMNAME");
            columns.Add("ICCWBMBDES");
            columns.Add("ICCWBMAUFTYP");
            columns.Add("ORDERNO");
            columns.Add("STARTMTR");
            columns.Add("STARTPCNUM");
            columns.Add("INMTR");
            columns.Add("INPCNUM");
            columns.Add("OUTMTR");
            columns.Add("OUTPCNUM");
            columns.Add("ADJMTR");
            columns.Add("ENDMTR");
            columns.Add("ENDPCNUM");
        }
        #endregion

        /// <summary> 
        /// 按Exce格式回填数据
        /// </summary> 
        public void FillInExcelData(ArrayList columns, DataSet setSoruce, int xStart = 2, int yStart = 1)
        {
            // An exception is logged and swallowed, so rows already written stay in the sheet and
            // the caller carries on.
            try
            {
                int x = xStart;//row
                int y = yStart;//col

                DataTable dtSource = setSoruce.Tables["ICC_WBMOV"];

                foreach (DataRow dr in dtSource.Rows)
                {
                    // y is reset for each record so that every row starts in the same column.
                    y = yStart;
                    foreach (string column in columns)
                    {
                        // A record with a DBNull value is written as an empty string.
                        exAgent.SetCellValue(x, y, dr[column].ToString(), false);
                        y++;
                    }
                    x++;
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        /// <summary> 
        /// 按Exce格式生成报表
        /// </summary> 
        public override void WriteExcelReport(string fileType)
        {
            string newExcelFile = "";
            string sheetName    = "";
            string Standard     = "WBGMOV";

            strExcelFile = "ZENVAREL\\ZENVARELInventory.xls";
            string filePath = "C:\\intex.w\\Report\\" + strExcelFile;

            exAgent.Open(filePath);

            exAgent.Company = strCompany;
            exAgent.strExcelFile = strExcelFile;

            string nowDate = System.DateTime.Now.ToString("yyyyMMdd");
            //Warehouse/坯布进销存报表YYYYMMDD.xls
            newExcelFile = "Warehouse\\坯布进销存报表" + nowDate + ".xls";
            // The short time with colons removed, for example "14:05" becoming "1405", names the
            // sheet; the exact text depends on the current culture.
            sheetName = System.DateTime.Now.ToShortTimeString().Replace(":", "");
            // This must come after Open, because it works on the workbook that Open loaded.
            exAgent.CreateNewSheet(newExcelFile, Standard, sheetName, "", "");//生成时才建立新的sheet

            // Writing starts at row 3, column 1, so the 18 columns of the first record fill A3 to
            // R3.
            FillInExcelData(columns, dsSource, 3, 1);

            base.WriteExcelReport(fileType);
        }
    }
}
