/*
 * Runs BuildWBBST on the shared test data and passes the result to WBGMOVReport. It then opens the
 * saved .xls to check the filled sheet: a header cell, the first line, and where the lines end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace WPFExcelReport.Tests
{
    public class WBGMOVReportTests
    {
        [Fact]
        public void WriteExcelReport_FillsNewSheetFromTemplate()
        {
            WBGMOVData data = new WBGMOVData();
            data.OracleDB = IntexDb.Create(WBGMOVDataTests.Stock, WBGMOVDataTests.Movements);
            DataSet dsResult = data.BuildWBBST(WBGMOVDataTests.UI("20261201", "20261210"));
            Dictionary<string, object> dicParamater = new Dictionary<string, object>();
            dicParamater["Company"] = "ZENVAREL";
            dicParamater["ExcelFile"] = "ZENVAREL\\ZENVARELInventory.xls";
            dicParamater["dsSource"] = dsResult;
            WBGMOVReport report = new WBGMOVReport(dicParamater);

            report.WriteExcelReport("xls");

            // Today's date in yyyyMMdd follows the report name in the expected file name.
            string newExcelFile = Path.Combine("C:", "intex.w", "Report", "Warehouse", "坯布进销存报表" + DateTime.Now.ToString("yyyyMMdd") + ".xls");
            IWorkbook workbook;
            using (FileStream file = File.OpenRead(newExcelFile))
            {
                workbook = new HSSFWorkbook(file);
            }
            // Index 1 is the copy placed after the template sheet; zero-based row 1 holds the
            // headers and data starts at row 2.
            ISheet sheet = workbook.GetSheetAt(1);
            Assert.NotEqual("WBGMOV", sheet.SheetName);
            Assert.Equal("期末匹数", sheet.GetRow(1).GetCell(17).StringCellValue);
            IRow row = sheet.GetRow(2);
            // Each of the 18 cells is read as a string: date, article, part, untrimmed type, order
            // K1-12-1, opening 300/3 and closing 420.5/5.
            Assert.Equal("20261201|K1001-WHITE-001|P1|IN |C01|WEAVE||K|K1-12-1|300|3|120.5|2|0|0|0|420.5|5",
                string.Join("|", Enumerable.Range(0, 18).Select(i => row.GetCell(i).StringCellValue)));
            Assert.Equal("K2002-BLUE-002", sheet.GetRow(5).GetCell(1).StringCellValue);
            // Rows 2 to 5 hold the four data lines, and nothing is written after them.
            Assert.Null(sheet.GetRow(6));
        }
    }
}
