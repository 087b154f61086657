/*
 * Checks that GetCOLORDES fills a row's COLORDES from SDDAT descriptions stored as GB2312 bytes,
 * and that it keeps a single cached description in the target DataSet across repeated lookups.
 */
using System.Collections.Generic;
using System.Data;
using Xunit;

namespace WPFExcelReport.Tests
{
    public class GetCOLORDESTests
    {
        [Fact]
        public void GetCOLORDES_ReplacesDescriptionOfFinish()
        {
            Dictionary<string, object> DicGlobalPara = new Dictionary<string, object>();
            // The expected values show colour F01 matching key 00F01 under 9998, with the leading
            // '*' dropped and the text decoded back to Chinese.
            DicGlobalPara["OracleDB"] = IntexDb.Create("INSERT INTO SDDAT VALUES ('9998','00F01','*" + IntexDb.Gb2312("漂白")
                + "'),('9998','00F02','*" + IntexDb.Gb2312("藏青") + "'),('9997','00F03','*X')");
            WBGMOVData data = new WBGMOVData(DicGlobalPara);
            DataTable dtABPOS = new DataTable("ABPOS");
            dtABPOS.Columns.Add("WBBBESCHICH", typeof(string));
            dtABPOS.Columns.Add("COLORDES", typeof(string));
            DataRow dwABPOS = dtABPOS.Rows.Add("F01", "");
            DataSet dsTarget = new DataSet();

            dsTarget = data.GetCOLORDES(dsTarget, dwABPOS);
            Assert.Equal("漂白", dwABPOS["COLORDES"]);

            dwABPOS["WBBBESCHICH"] = "F02";
            dsTarget = data.GetCOLORDES(dsTarget, dwABPOS);
            Assert.Equal("藏青", dwABPOS["COLORDES"]);
            // The cached table still holds one row, now with the later description, so a new
            // lookup replaces that row rather than appending one.
            Assert.Equal("藏青", dsTarget.Tables["COLORDES"].Rows[0]["COLORDES"]);
            Assert.Equal(1, dsTarget.Tables["COLORDES"].Rows.Count);

            //SDDAT 没有的颜色 (F03 不在 9998 中): 不变
            dwABPOS["WBBBESCHICH"] = "F03";
            data.GetCOLORDES(dsTarget, dwABPOS);
            Assert.Equal("藏青", dwABPOS["COLORDES"]);
        }
    }
}
