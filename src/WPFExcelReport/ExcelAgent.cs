/*
 * Builds an Excel 97-2003 report from a template. Open reads the template into an HSSF workbook,
 * CreateNewSheet copies one of its sheets under a new name and fixes the output path, SetCellValue
 * fills cells of that copy, and Save writes the whole workbook. The workbook and current sheet
 * live in fields, so calls must follow that order.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.IO;

namespace WPFExcelReport
{
    /// <summary> 
    /// Excel 文件操作: 模板, 新的sheet, 单元格, 保存
    /// </summary> 
    public class ExcelAgent
    {
        private string strReportPath = "C:\\intex.w\\Report\\";
        public string Company;
        public string strExcelFile;
        public string strNewExcelFile;
        private IWorkbook workbook;
        private ISheet sheet;

        public void Open(string filePath)
        {
            using (FileStream file = new FileStream(MapPath(filePath), FileMode.Open, FileAccess.Read))
            {
                workbook = new HSSFWorkbook(file);
            }
        }

        /// <summary> 
        /// 复制模板的sheet standard, 命名为 sheetName, 存为 newExcelFile
        /// </summary> 
        public void CreateNewSheet(string newExcelFile, string standard, string sheetName, string strStart, string strEnd)
        {
            strNewExcelFile = strReportPath + newExcelFile;
            // The copy is appended after the existing sheets, so the template sheet stays
            // unchanged in the saved file.
            sheet = workbook.CloneSheet(workbook.GetSheetIndex(standard));
            workbook.SetSheetName(workbook.GetSheetIndex(sheet), sheetName);
        }

        /// <summary> 
        /// 行列从1开始
        /// </summary> 
        public void SetCellValue(int row, int col, string value, bool flagFormula)
        {
            // Existing rows and cells are reused, so template formatting survives; e.g. (1, 1)
            // addresses A1, at zero-based (0, 0).
            IRow dwRow = sheet.GetRow(row - 1) ?? sheet.CreateRow(row - 1);
            ICell cell = dwRow.GetCell(col - 1) ?? dwRow.CreateCell(col - 1);
            if (flagFormula)
            {
                cell.SetCellFormula(value);
            }
            else
            {
                cell.SetCellValue(value);
            }
        }

        public void Save(string fileType)
        {
            // e.g. "Report\\a.xls" with "xlsx" becomes "Report\\a.xlsx", and the changed path is
            // kept in the field.
            strNewExcelFile = Path.ChangeExtension(strNewExcelFile, fileType);
            string newFile = MapPath(strNewExcelFile);
            Directory.CreateDirectory(Path.GetDirectoryName(newFile));
            // FileMode.Create overwrites a report of the same name.
            using (FileStream file = new FileStream(newFile, FileMode.Create, FileAccess.Write))
            {
                workbook.Write(file);
            }
        }

        //Windows 路径在其他系统上: 工作目录下的 C:/intex.w/...
        private string MapPath(string filePath)
        {
            // e.g. "C:\\intex.w\\a.xls" is unchanged on Windows and becomes "C:/intex.w/a.xls"
            // elsewhere.
            return filePath.Replace('\\', Path.DirectorySeparatorChar);
        }
    }
}
