/*
 * Tests the inventory path of BuildWBBST against current stock in WBBST and movements in WBBEW.
 * One test regenerates the last inventory backwards and writes it to WBDATINV.xml, then reads that
 * file to run forward. The other checks SaveAsInv writing end balances. The file is shared state,
 * so the constructor deletes it before each test.
 */
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace WPFExcelReport.Tests
{
    public class InventoryTests
    {
        private const string fileWBDATINV = @"C:\intex.w\Report\Warehouse\WBDATINV.xml";

        //现有库存: HL K1001 3匹 (100, 100, 60.35米), K2002 1匹50米; KL K1001 1匹20米, 没有出入库
        private const string Stock = @"INSERT INTO WBBST VALUES
('S1','R','HL','K1001','WHITE','001','P1',100000),('S2','R','HL','K1001','WHITE','001','P1',100000),
('S3','R','HL','K1001','WHITE','001','P1',60350),('S4','R','HL','K2002','BLUE','002','P1',50000),
('S5','R','KL','K1001','WHITE','001','P1',20000)";

        //31 不在 TrisInclude (01;10;11;13) 中
        private const string Movements = @"INSERT INTO WBBEW VALUES
('S3','R','HL','K1001','WHITE','001',20261202,'10',1,60350),('S1','R','HL','K1001','WHITE','001',20261203,'13',2,100000),
('S2','R','HL','K1001','WHITE','001',20261203,'31',3,100000),('S4','R','HL','K2002','BLUE','002',20261204,'01',4,50000)";

        public InventoryTests()
        {
            File.Delete(fileWBDATINV);
        }

        private static WBGMOVData Data(bool flagRegenerateLastMonthData)
        {
            // Quantities are in thousandths of a metre, e.g. 60350 is 60.35 metres.
            WBGMOVData data = WBGMOVDataTests.Data(Stock, Movements);
            data.flagRegenerateLastMonthData = flagRegenerateLastMonthData;
            return data;
        }

        //每行: 物料 事务 期初米数/匹数 期末米数/匹数
        private static string[] Balances(DataSet dsResult)
        {
            return dsResult.Tables["WBBEW"].Rows.Cast<DataRow>().Select(dr => string.Join(" ", dr["ARTICLE"], dr["WBEWBS"],
                dr["FUNCTION"], dr["STARTQTY"], dr["STARTPCNUM"], dr["ENDQTY"], dr["ENDPCNUM"])).ToArray();
        }

        private static string[] Inventory()
        {
            DataSet ds = new DataSet();
            ds.ReadXml(fileWBDATINV);
            return ds.Tables["WBDATINV"].Rows.Cast<DataRow>().Select(dr => string.Join(" ", dr.ItemArray)).ToArray();
        }

        [Fact]
        public void BuildWBBST_RegeneratesLastInventoryThenRunsForward()
        {
            DataRow dwUI = WBGMOVDataTests.UI("20261201", "20261210");

            //由现有库存减去出入库, 得到上次结存
            Assert.Equal(new[]
            {
                "K1001-WHITE-001 10 货物收入 260.35 3 200 2",
                "K1001-WHITE-001 13 产品录入 200 2 100 1",
                "K2002-BLUE-002 01 净长 50 1 0 0",
            }, Balances(Data(true).BuildWBBST(dwUI, "Sun")));
            // The file gets the regenerated balances under LASTINVDATE, pieces before metres.
            // K1001 at HL starts from 260.35 m; taking away 60.35 and 100 leaves 100 m in 1 piece.
            // KL, with no movements, keeps its 20 m, and K2002 drops to 0.
            Assert.Equal(new[] { "20261130 HL K1001-WHITE-001 P1 1 100", "20261130 KL K1001-WHITE-001 P1 1 20",
                "20261130 HL K2002-BLUE-002 P1 0 0" }, Inventory());

            //读上次结存, 向前计算
            Assert.Equal(new[]
            {
                "K1001-WHITE-001 10 货物收入 100 1 160.35 2",
                "K1001-WHITE-001 13 产品录入 160.35 2 260.35 3",
                "K2002-BLUE-002 01 净长 0 0 50 1",
            }, Balances(Data(false).BuildWBBST(dwUI, "Sun")));
        }

        [Fact]
        public void SaveAsInv_WritesBalancesUnderInvDate()
        {
            // With the file deleted and no regeneration, balances start from zero: K1001 gains
            // 60.35 and 100 to reach 160.35 m in 2 pieces, and KL, never moved, is not written.
            WBGMOVData data = Data(false);
            data.BuildWBBST(WBGMOVDataTests.UI("20261201", "20261210"), "Sun");

            // SaveAsInv writes under INVDATE, which is 20261210, the end date that UI sets.
            data.SaveAsInv();

            Assert.Equal(new[] { "20261210 HL K1001-WHITE-001 P1 2 160.35", "20261210 HL K2002-BLUE-002 P1 1 50" }, Inventory());
        }
    }
}
