/*
 * Tests BuildWBBST on day-end stock in ICC_WBBST and movements in ICC_WBMOV. It checks running
 * start and end metres and pieces per article and movement type, the order numbers, that a new
 * query takes its own opening stock, and that untouched stock is listed with Chinese parts
 * decoded. The static helpers UI, Data and Build are reused by the other test classes.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;

namespace WPFExcelReport.Tests
{
    public class WBGMOVDataTests
    {
        //昨日(20261130)结存: K1001 3匹各100米, K2002 2匹各50米
        public const string Stock = @"INSERT INTO ICC_WBBST VALUES
(20261130,'R','HL','S1','K1001','WHITE','001','F01','P1',100000),(20261130,'R','HL','S2','K1001','WHITE','001','F01','P1',100000),
(20261130,'R','HL','S3','K1001','WHITE','001','F01','P1',100000),(20261130,'R','HL','S4','K2002','BLUE','002','F02','P1',50000),
(20261130,'R','HL','S5','K2002','BLUE','002','F02','P1',50000)";

        /// <summary>
        /// Quantities are thousandths of a metre, e.g. 60500 is 60.5 m; for K1001 there is one
        /// issue of 100 m and one adjustment of -1.5 m.
        /// </summary>
        public const string Movements = @"INSERT INTO ICC_WBMOV VALUES
(20261201,'IN ','R','10',1,'K1001','WHITE','001','F01','P1','C01','WEAVE','','K','K1','0012','001',60000),
(20261201,'IN ','R','10',2,'K1001','WHITE','001','F01','P1','C01','WEAVE','','K','K1','0012','001',60500),
(20261202,'OUT','R','31',3,'K1001','WHITE','001','F01','P1','C02','DYE','','K','K1','0013','002',100000),
(20261202,'ADJ','R','69',4,'K1001','WHITE','001','F01','P1','','','','','K1','0000','000',-1500),
(20261202,'IN ','R','10',5,'K2002','BLUE','002','F02','P1','C01','WEAVE','','K','K1','0014','001',30000)";

        /// <summary>
        /// INVDATE copies the end date, and LASTINVDATE is fixed at 20261130, the date of the Stock
        /// rows.
        /// </summary>
        public static DataRow UI(string start, string end)
        {
            DataTable dtUI = new DataTable("UI");
            dtUI.Columns.Add("WBSRTDATE", typeof(string));
            dtUI.Columns.Add("WBENTDATE", typeof(string));
            dtUI.Columns.Add("INVDATE", typeof(string));
            dtUI.Columns.Add("LASTINVDATE", typeof(string));
            return dtUI.Rows.Add(start, end, end, "20261130");
        }

        /// <summary>
        /// Each call builds a fresh database, so tests share no rows.
        /// </summary>
        public static WBGMOVData Data(params string[] inserts)
        {
            Dictionary<string, object> DicGlobalPara = new Dictionary<string, object>();
            DicGlobalPara["OracleDB"] = IntexDb.Create(inserts);
            return new WBGMOVData(DicGlobalPara);
        }

        public static DataTable Build(params string[] inserts)
        {
            return Data(inserts).BuildWBBST(UI("20261201", "20261210")).Tables["ICC_WBMOV"];
        }

        //每行: 类型 期初米数/匹数 期末米数/匹数
        private static string[] Balances(DataTable dtResult)
        {
            return dtResult.Rows.Cast<DataRow>().Select(dr => string.Join(" ", dr["ARTICLE"], dr["ICCWBMTYPE"].ToString().Trim(),
                dr["STARTMTR"], dr["STARTPCNUM"], dr["ENDMTR"], dr["ENDPCNUM"])).ToArray();
        }

        [Fact]
        public void BuildWBBST_CarriesRunningBalances()
        {
            DataTable dtResult = Build(Stock, Movements);

            // K1001 opens at 300 m in 3 pieces. Both receipts (60 + 60.5) form one IN line ending
            // at 420.5/5, the -1.5 adjustment gives 419/5, and the 100 m issue gives 319/4. Each
            // line starts where the previous one ended.
            Assert.Equal(new[]
            {
                "K1001-WHITE-001 IN 300 3 420.5 5",
                "K1001-WHITE-001 ADJ 420.5 5 419 5",
                "K1001-WHITE-001 OUT 419 5 319 4",
                "K2002-BLUE-002 IN 100 2 130 3",
            }, Balances(dtResult));
            // The order parts K1, 0012 and 001 are joined with hyphens, with leading zeros
            // dropped.
            Assert.Equal("K1-12-1", dtResult.Rows[0]["ORDERNO"]);
        }

        [Fact]
        public void BuildWBBST_SecondQueryStartsFromItsOwnStock()
        {
            //同一对象再查 12/06 起: 12/05 没有结存, K2002 从 0 开始, 不用上次查询的 11/30 结存
            WBGMOVData data = Data(Stock, @"INSERT INTO ICC_WBMOV VALUES
(20261206,'IN ','R','10',1,'K2002','BLUE','002','F02','P1','C01','WEAVE','','K','K1','0014','001',30000)");
            data.BuildWBBST(UI("20261201", "20261210"));

            // Only the 12/06 receipt falls in range, so 0 + 30 m gives 30 m in 1 piece.
            Assert.Equal(new[] { "K2002-BLUE-002 IN 0 0 30 1" }, Balances(data.BuildWBBST(UI("20261206", "20261210")).Tables["ICC_WBMOV"]));
        }

        [Fact]
        public void BalanceQty_PiecesFollowMetres()
        {
            //K1001 发出300米3匹: 米数为0, 匹数为0; K2002 发出2匹共30米: 米数70, 匹数不小于1, 保留前数
            DataTable dtResult = Build(Stock, @"INSERT INTO ICC_WBMOV VALUES
(20261201,'OUT','R','31',1,'K1001','WHITE','001','F01','P1','C02','DYE','','K','K1','0013','002',300000),
(20261201,'OUT','R','31',2,'K2002','BLUE','002','F02','P1','C02','DYE','','K','K1','0013','002',15000),
(20261201,'OUT','R','31',3,'K2002','BLUE','002','F02','P1','C02','DYE','','K','K1','0013','002',15000)");

            // For K1001, 300 - 300 = 0 m, so the pieces go to 0. For K2002, 100 - 15 - 15 = 70 m,
            // and the pieces stay at the opening 2 rather than 0.
            Assert.Equal(new[]
            {
                "K1001-WHITE-001 OUT 300 3 0 0",
                "K2002-BLUE-002 OUT 100 2 70 2",
            }, Balances(dtResult));
        }

        [Fact]
        public void GetRawData_ListsUnmovedStockInChinese()
        {
            //没有出入库的结存 (AAA), 部位为 GB2312 中文
            string part = IntexDb.Gb2312("坯布");
            // S6 is in stock on both days but never moved; the HZ row S7 does not appear in the
            // expected result.
            DataTable dtResult = Build(@"INSERT INTO ICC_WBBST VALUES
(20261130,'R','HL','S6','K3003','RED','003','F03','" + part + @"',80000),
(20261201,'R','HL','S6','K3003','RED','003','F03','" + part + @"',80000),
(20261201,'R','HZ','S7','K4004','RED','003','F03','P1',80000)");

            // Type AAA marks stock without movements, here 80 m in 1 piece at both ends.
            Assert.Equal(new[] { "K3003-RED-003 AAA 80 1 80 1" }, Balances(dtResult));
            // The part stored as GB2312 bytes comes back as the Chinese text.
            Assert.Equal("坯布", dtResult.Rows[0]["ICCWBMDPART"]);
        }
    }
}
