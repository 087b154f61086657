/*
 * Builds warehouse stock-movement reports from Oracle data by carrying a running balance per stock
 * key through date-ordered movement rows, and looks up a colour description for a finish code. The
 * BuildWBBST overload that takes a type seeds balances from an XML inventory file, which can be
 * regenerated from current stock, runs WBBEW movements through the code-filtered BalanceQty, and
 * writes balances back. The one-argument BuildWBBST instead seeds balances from an ICC_WBBST
 * snapshot and runs ICC_WBMOV in, out and adjustment sums through the other BalanceQty. Both
 * pipelines share ListWBInventory as mutable state, so the loader must run before the raw-data
 * reader. Several text columns are re-decoded by taking their ISO-8859-1 bytes and reading them as
 * GB2312.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections;
using System.IO.Ports;
using System.Diagnostics;
using System.Data;
using System.Data.OracleClient;
using ReflectionStudio.Core.Events;


namespace WPFExcelReport
{
    public class WBGMOVData : BaseFunction
    {
        #region //init
        public bool flagstartmtr;
        /// <summary>
        /// When true, LoadINVQty rebuilds the LASTINVDATE balances from current WBBST stock, the
        /// WBBEW BalanceQty subtracts each movement instead of adding it, and SaveINVQty writes the
        /// file. When false, SaveINVQty returns at once.
        /// </summary>
        public bool flagRegenerateLastMonthData;
        /// <summary>
        /// XML file holding the WBDATINV balance table. LoadINVQty reads it, and both save methods
        /// delete it and write the whole setWBDATINV back, so the ICC_WBMOVSUM table is written to
        /// it too.
        /// </summary>
        string fileWBDATINV = @"C:\intex.w\Report\Warehouse\WBDATINV.xml";
        /// <summary>
        /// Holds the ICC_WBMOVSUM and WBDATINV tables merged in by the constructor. Later code
        /// fetches them back from here by table name.
        /// </summary>
        System.Data.DataSet setWBDATINV = new System.Data.DataSet();
        /// <summary>
        /// Single date under which SaveAsInv writes every balance. It is set from the UI row by the
        /// BuildWBBST overload that takes a type.
        /// </summary>
        private string InvDate;
        /// <summary>
        /// Date of the balances the WBBEW BalanceQty looks up and updates. When regenerating,
        /// LoadINVQty also deletes and re-queries the rows of this date, so it must be set before
        /// LoadINVQty runs.
        /// </summary>
        private string LASTINVDATE;
        /// <summary>
        /// Running balances as WBInventory items. The WBBEW pipeline matches them on date,
        /// location, article and part; the ICC pipeline matches them on article, finish and part.
        /// They are rebuilt by LoadINVQty or LoadICC_WBBST and changed in place by BalanceQty.
        /// </summary>
        private ArrayList ListWBInventory;
        /// <summary>
        /// Points at whichever table the current step works on. It is reassigned from setWBDATINV
        /// by name before use.
        /// </summary>
        private System.Data.DataTable tbWBDATINV;
        /// <summary>
        /// TrisType entries built by BuildTrisList, one per movement code.
        /// </summary>
        ArrayList ListTris = new ArrayList();
        private List<WBMOVEMENT> ListWBMOVEMENT;
        private List<WGSummary> ListWGSummary;
        /// <summary>
        /// Semicolon-terminated list of the codes the WBBEW BalanceQty keeps. Rows with any other
        /// code are deleted.
        /// </summary>
        string TrisInclude = "";
        public int ThreadCount;//线程计数
        private string OrderNum;
        /// <summary>
        /// Column layout for the ICC pipeline rows. Rows are copied into it positionally through
        /// ItemArray, so its 22 columns must keep the same order as the SELECT lists in
        /// LoadICC_WBBST and GetRawData(DataRow).
        /// </summary>
        private System.Data.DataTable tbWBMOVEMENT;

        #endregion

        /// <summary>
        /// Builds the code list and the two table schemas, then merges both into setWBDATINV so the
        /// loaders and savers can find them by name.
        /// </summary>
        public WBGMOVData()
        {
            BuildTrisList();
            tbWBMOVEMENT = new System.Data.DataTable("ICC_WBMOVSUM");
            tbWBMOVEMENT.Columns.Add("ICCWBMDAT", typeof(double));
            tbWBMOVEMENT.Columns.Add("ICCWBMTYPE", typeof(string));
            tbWBMOVEMENT.Columns.Add("ICCWBMWAKZ", typeof(string));
            tbWBMOVEMENT.Columns.Add("ICCWBMBS", typeof(string));
            tbWBMOVEMENT.Columns.Add("ICCWBMBELEG", typeof(int));
            tbWBMOVEMENT.Columns.Add("ARTICLE", typeof(string));
            tbWBMOVEMENT.Columns.Add("ICCWBMBESCHICH", typeof(string));
            tbWBMOVEMENT.Columns.Add("ICCWBMDPART", typeof(string));
            tbWBMOVEMENT.Columns.Add("ICCWBMCODE", typeof(string));
            tbWBMOVEMENT.Columns.Add("ICCWBMNAME", typeof(string));
            tbWBMOVEMENT.Columns.Add("ICCWBMBDES", typeof(string));
            tbWBMOVEMENT.Columns.Add("ICCWBMAUFTYP", typeof(string));
            tbWBMOVEMENT.Columns.Add("ORDERNO", typeof(string));
            tbWBMOVEMENT.Columns.Add("STARTMTR", typeof(double));
            tbWBMOVEMENT.Columns.Add("STARTPCNUM", typeof(int));
            tbWBMOVEMENT.Columns.Add("INMTR", typeof(double));
            tbWBMOVEMENT.Columns.Add("INPCNUM", typeof(int));
            tbWBMOVEMENT.Columns.Add("OUTMTR", typeof(double));
            tbWBMOVEMENT.Columns.Add("OUTPCNUM", typeof(int));
            tbWBMOVEMENT.Columns.Add("ADJMTR", typeof(double));
            tbWBMOVEMENT.Columns.Add("ENDMTR", typeof(double));
            tbWBMOVEMENT.Columns.Add("ENDPCNUM", typeof(int));

            setWBDATINV.Merge(tbWBMOVEMENT);

            // Column order matches both the SELECT in LoadINVQty and the XML rows copied by
            // ItemArray: INVDATE, WBBLO, ARTICLE, WBBDPART, INVPCNUM, INVQTYMTR.
            tbWBDATINV = new System.Data.DataTable("WBDATINV");
            tbWBDATINV.Columns.Add("INVDATE", typeof(string));
            tbWBDATINV.Columns.Add("WBBLO", typeof(string));
            tbWBDATINV.Columns.Add("ARTICLE", typeof(string));
            tbWBDATINV.Columns.Add("WBBDPART", typeof(string));
            tbWBDATINV.Columns.Add("INVPCNUM", typeof(int));
            tbWBDATINV.Columns.Add("INVQTYMTR", typeof(double));
            setWBDATINV.Merge(tbWBDATINV);

        }
        
        /// <summary>
        /// Takes the Oracle connection from the OracleDB entry of the shared parameter dictionary.
        /// A missing key throws KeyNotFoundException and a value of another type throws
        /// InvalidCastException.
        /// </summary>
        public WBGMOVData(Dictionary<string, System.Object> DicGlobalPara)
            : this()
        {
            OracleDB = (OracleConnection)DicGlobalPara["OracleDB"];
        }
        /// <summary>
        /// Maps each movement code to a sign and a description. The WBBEW BalanceQty applies the
        /// sign ('+' keeps the movement as it is, '-' negates it) and writes the description into
        /// the FUNCTION column. Every code appears once, so a lookup finds at most one entry.
        /// </summary>
        private void BuildTrisList()
        {
            ListTris = new ArrayList();
            TrisType tris = null;
            // Only these four codes survive the filter in BalanceQty. A code is tested by
            // searching for it followed by a semicolon, so each entry needs its trailing
            // semicolon.
            TrisInclude = "01;10;11;13;"; 
            tris = new TrisType("01","+", "净长");
            ListTris.Add(tris);
            tris = new TrisType("10", "+", "货物收入");
            ListTris.Add(tris);
            tris = new TrisType("11", "+", "货物收入");
            ListTris.Add(tris);
            tris = new TrisType("12", "-", "销售返回");
            ListTris.Add(tris);
            tris = new TrisType("13", "+", "产品录入");
            ListTris.Add(tris);
            tris = new TrisType("20", "-", "货物发出");
            ListTris.Add(tris);
            tris = new TrisType("21", "+", "货物进入");
            ListTris.Add(tris);
            tris = new TrisType("26", "-", "旧布卷减少");
            ListTris.Add(tris);
            tris = new TrisType("27", "+", "新布卷增加");
            ListTris.Add(tris);
            tris = new TrisType("31", "-", "发货");
            ListTris.Add(tris);
            tris = new TrisType("32", "+", "退货");
            ListTris.Add(tris);
            tris = new TrisType("36", "-", "生产消耗");
            ListTris.Add(tris);
            tris = new TrisType("40", "-", "等级修改减少");
            ListTris.Add(tris);
            tris = new TrisType("41", "-", "等级修改增加");
            ListTris.Add(tris);
            tris = new TrisType("42", "+", "库存修正减少");
            ListTris.Add(tris);
            tris = new TrisType("43", "+", "库存修正增加");
            ListTris.Add(tris);
            tris = new TrisType("48", "-", "生产差异-");
            ListTris.Add(tris);
            tris = new TrisType("49", "+", "生产差异+");
            ListTris.Add(tris);
            tris = new TrisType("51", "+", "消耗差异");
            ListTris.Add(tris);
            tris = new TrisType("61", "-", "留位");
            ListTris.Add(tris);
            tris = new TrisType("62", "+", "取消留位");
            ListTris.Add(tris);
            tris = new TrisType("64", "+", "留位剪布");
            ListTris.Add(tris);
            tris = new TrisType("65", "+", "锁定");
            ListTris.Add(tris);
            tris = new TrisType("66", "+", "解锁");
            ListTris.Add(tris);
            tris = new TrisType("69", "+", "其他修正");
            ListTris.Add(tris);
            tris = new TrisType("80", "+", "发票数量");
            ListTris.Add(tris);
            tris = new TrisType("88", "-", "价值更改-");
            ListTris.Add(tris);
            tris = new TrisType("89", "+", "价值更改");
            ListTris.Add(tris);
            tris = new TrisType("IN", "+", "系统自动调节");
            ListTris.Add(tris);
        }
        /// <summary>
        /// Reads WBBEW movements of stock marked 'R' between WBSRTDATE and WBENTDATE, grouped per
        /// location, article, booking date, code and part. Each row goes through
        /// BalanceQty(DataRow, string) to fill its start and end balances. ListWBInventory and
        /// LASTINVDATE must already be set by LoadINVQty and BuildWBBST. On an exception the error
        /// is logged and whatever was merged so far, possibly nothing, is returned.
        /// </summary>
        public DataSet GetRawData(DataRow dwABPOS, string type = "Sun")
        {
            DataSet dsResult = new DataSet();
            DataSet dsQuery = new DataSet();
            DataTable dtTemp = null;
            string strFieldNameTemp;
            // The dates are trimmed strings bound without reformatting. A DBNull value gives an
            // empty string here.
            var StartDate = dwABPOS["WBSRTDATE"].ToString().Trim();
            var EndDate = dwABPOS["WBENTDATE"].ToString().Trim();
            try
            {
                orlReadCommand = OracleDB.CreateCommand();
                //WBEWBUCHDAT 业务日期
                //WBEWBELEG 库存参考索引
                //WBEWART 物料编码
                //WBEWFARBE 颜色编码
                orlReadCommand.CommandText = @" SELECT 
TRIM(WBEWART)||'-'||TRIM(WBEWFARBE)||'-'||TRIM(WBEWVAR) AS ARTICLE,
WBEWBUCHDAT,WBEWBS,' ' AS FUNCTION,WBBDPART,
COUNT(WBEWSTKNR)AS PCNUM,WBEWLO,
SUM(WBEWMTR)*0.001 AS WBEWMTR,
0 AS STARTQTY,0 AS ENDQTY,
0 AS STARTPCNUM,0 AS ENDPCNUM,
MAX(WBEWBELEG) AS WBEWBELEG
FROM WBBEW W JOIN WBBST B ON WBEWSTKNR=WBBSTKNR
WHERE WBEWWAKZ='R'
AND WBEWBUCHDAT>=:StartDate 
AND WBEWBUCHDAT<=:EndDate
GROUP BY WBEWLO,WBEWART,WBEWFARBE,WBEWVAR,WBEWBUCHDAT,WBEWBS,WBBDPART
ORDER BY ARTICLE,WBEWBUCHDAT, WBEWBELEG";
                orlReadCommand.Parameters.Add("StartDate", OracleType.NVarChar).Value = StartDate;
                orlReadCommand.Parameters.Add("EndDate", OracleType.NVarChar).Value = EndDate;

                dsQuery = Connect2Proxy(orlReadCommand);
                if (dsQuery.Tables.Count > 0)
                {

                    dtTemp = dsQuery.Tables[0];
                    dtTemp.TableName = "WBBEW";
                    SetDefault(dtTemp);

                    foreach (DataRow drTemp in dtTemp.Rows)
                    {
                        strFieldNameTemp = "ARTICLE";
                        //ISO-8859-1
                        byte[] array1 = Encoding.GetEncoding("ISO-8859-1").GetBytes(drTemp[strFieldNameTemp].ToString().Trim());
                        string strResult = Encoding.GetEncoding("gb2312").GetString(array1);
                        drTemp[strFieldNameTemp] = strResult;

                        strFieldNameTemp = "WBBDPART";
                        //ISO-8859-1
                        byte[] array2 = Encoding.GetEncoding("ISO-8859-1").GetBytes(drTemp[strFieldNameTemp].ToString().Trim());
                        string strResult2 = Encoding.GetEncoding("gb2312").GetString(array2);
                        drTemp[strFieldNameTemp] = strResult2;


                        // Two arguments, so this binds to the string overload. That method may
                        // Delete this row when its code is not included.
                        BalanceQty(drTemp, type);
                    }

                    // Commits the re-decoded values and removes rows marked deleted, so the merged
                    // result holds only rows with included codes.
                    dsQuery.AcceptChanges();
                    dsResult.Merge(dsQuery);
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e.StackTrace, e);
            }

            return dsResult;
        }

        /// <summary>
        /// Applies one grouped movement row to the running balance for its location, article and
        /// part at LASTINVDATE. It writes the balance before the row into STARTQTY/STARTPCNUM and
        /// the balance after into ENDQTY/ENDPCNUM. The WBInventory object is shared across calls,
        /// so rows for one key must arrive in booking order, which the ORDER BY in GetRawData
        /// provides.
        /// </summary>
        private void BalanceQty(DataRow dwWBBEW, string type = "Sun")
        {
            //计算结存和 出入库
            string STKNRDirect = "+";
            string WBEWBS = dwWBBEW["WBEWBS"].ToString().Trim();
            // Example: code '10' is kept because '10;' occurs in TrisInclude, while code '12'
            // makes the row deleted and nothing else happens. A blank code becomes ';', which also
            // occurs, so that row passes with the default '+' and FUNCTION untouched.
            if (!TrisInclude.Contains(WBEWBS + ";"))
            {
                dwWBBEW.Delete();
                return;
            }
            IEnumerable<TrisType> query1 =
            from tris in ListTris.Cast<TrisType>()
            where tris.TrisCode == WBEWBS
            select tris;

            // At most one entry matches. If none matches, the sign stays '+'.
            foreach (TrisType tris in query1)
            {
                STKNRDirect = tris.TrisDirect;
                dwWBBEW["FUNCTION"] = tris.Description;
            }

            string ARTICLE = dwWBBEW["ARTICLE"].ToString().Trim();
            string WBEWLO = dwWBBEW["WBEWLO"].ToString().Trim();
            string WBBDPART = dwWBBEW["WBBDPART"].ToString().Trim();
            double WBEWMTR = 0;
            double dlTotalPcNum = 0;
            WBInventory tmpWBInventory = null;
            try
            {

                //尝试获取昨日结存
                IEnumerable<WBInventory> ListWBInventoryQuery =
                from wbinv in ListWBInventory.Cast<WBInventory>()
                           where  wbinv.INVDATE == LASTINVDATE && wbinv.WBBLO.Trim() == WBEWLO && wbinv.Article == ARTICLE && wbinv.WBBDPART == WBBDPART
                select wbinv;

                foreach (WBInventory wbinv in ListWBInventoryQuery)
                {
                    tmpWBInventory = wbinv;
                }

                // A key with no saved balance starts at zero and is added to the list. Later rows
                // for the same key then continue from this row's end value, and SaveINVQty can
                // persist it.
                if (tmpWBInventory == null)
                {
                    tmpWBInventory = new WBInventory(LASTINVDATE, WBEWLO, ARTICLE, WBBDPART, 0, 0);
                    ListWBInventory.Add(tmpWBInventory);
                }


                // Rounds the meter sum to two decimals; the factor 100 * 0.01 is 1.
                WBEWMTR = Math.Round(Convert.ToDouble(dwWBBEW["WBEWMTR"].ToString()) * 100 * 0.01, 2);
                // Convert.ToInt16 throws OverflowException above 32767 pieces. The catch below
                // logs it and leaves the remaining columns as the query returned them.
                dlTotalPcNum = Convert.ToInt16(dwWBBEW["PCNUM"].ToString());

                // For '-' codes the row itself is rewritten with negative meters and pieces, so
                // WBEWMTR and PCNUM in the result carry the sign.
                if (STKNRDirect == "-")
                {
                    WBEWMTR = 0 - WBEWMTR;
                    dlTotalPcNum = -dlTotalPcNum;
                    dwWBBEW["WBEWMTR"] = WBEWMTR;
                    dwWBBEW["PCNUM"] = dlTotalPcNum;

                }

                dwWBBEW["STARTQTY"] = Math.Round(tmpWBInventory.lastQtyMtr,2);
                dwWBBEW["STARTPCNUM"] = tmpWBInventory.LastPcNum;
                // In regenerate mode the balance seeded from current stock is unwound by each
                // movement; otherwise the movement is added to the saved balance. Example: a start
                // of 100.00 m and a row of 25.50 m give 125.50 normally and 74.50 when
                // regenerating.
                if (flagRegenerateLastMonthData)
                {
                    tmpWBInventory.lastQtyMtr = tmpWBInventory.lastQtyMtr - WBEWMTR;
                    tmpWBInventory.LastPcNum = tmpWBInventory.LastPcNum - (int)dlTotalPcNum;
                }
                else
                {
                    tmpWBInventory.lastQtyMtr = tmpWBInventory.lastQtyMtr + WBEWMTR;
                    tmpWBInventory.LastPcNum = tmpWBInventory.LastPcNum + (int)dlTotalPcNum;
                }

                // This end value becomes the start of the next row for the same key.
                dwWBBEW["ENDQTY"] = Math.Round(tmpWBInventory.lastQtyMtr, 2);
                dwWBBEW["ENDPCNUM"] = tmpWBInventory.LastPcNum;
            }
            catch (Exception e)
            {
                Tracer.Error(e.StackTrace, e);
            }
        }
        /// <summary>
        /// Rebuilds ListWBInventory from the WBDATINV table. It loads the saved XML, replaces the
        /// LASTINVDATE rows with current WBBST stock when regenerating, and then turns every row,
        /// of any date, into a WBInventory. Errors are logged, and ListWBInventory keeps its
        /// previous value if the failure comes before it is rebuilt.
        /// </summary>
        public void LoadINVQty()
        {
            //读取结存表
            DataRow dwTemp = null;
            DataSet ds = new DataSet();
            DataTable dtTemp = null;
            try
            {
                dwTemp = null;
                // Clearing the set empties both of its tables, so rows from a previous run do not
                // pile up.
                setWBDATINV.Clear();
                ds = new DataSet();
                dtTemp = null;

                // A missing file means starting with no saved balances.
                if (File.Exists(fileWBDATINV))
                {
                    // The file is read into a separate set and copied row by row through
                    // ItemArray, so its columns must follow the WBDATINV schema order.
                    ds.ReadXml(fileWBDATINV);
                    tbWBDATINV = setWBDATINV.Tables["WBDATINV"];
                    if (ds.Tables.Contains("WBDATINV"))
                    {
                        foreach (DataRow item in ds.Tables["WBDATINV"].Rows)
                        {
                            dwTemp = tbWBDATINV.NewRow();
                            dwTemp.ItemArray = item.ItemArray;
                            tbWBDATINV.Rows.Add(dwTemp);
                        }
                    }
                    
                }
                if (flagRegenerateLastMonthData)
                {
                    tbWBDATINV = setWBDATINV.Tables["WBDATINV"];

                    if (tbWBDATINV != null)
                    {
                        // Matching rows are collected into a list first and deleted afterwards, so
                        // the query is never enumerated while rows change. AcceptChanges then
                        // removes them for good.
                        IEnumerable<DataRow> query1 =
                        from dwTemp1 in tbWBDATINV.AsEnumerable()
                        where dwTemp1["INVDATE"].ToString() == LASTINVDATE 
                        select dwTemp1;

                        List<DataRow> drs1 = new List<DataRow>();
                        foreach (DataRow drwTemp in query1)
                        {
                            drs1.Add(drwTemp);
                        }
                        foreach (DataRow drwTemp in drs1)
                        {
                            drwTemp.Delete();
                        }
                        tbWBDATINV.AcceptChanges();
                    }

                    orlReadCommand = OracleDB.CreateCommand();
                    // Snapshot of current 'R' stock: piece count and summed length scaled by 0.001
                    // per location, article and part, stamped with LASTINVDATE. The column order
                    // matches WBDATINV, which the ItemArray copy below depends on.
                    orlReadCommand.CommandText = @" SELECT DISTINCT 
:LASTINVDATE AS INVDATE,
WBBLO,
TRIM(WBBART)||'-'||TRIM(WBBFARBE)||'-'||TRIM(WBBVAR) AS ARTICLE,
WBBDPART, 
COUNT(*)AS INVPCNUM,SUM(WBBSSTKLG)*0.001 AS INVQTYMTR 
FROM  WBBST B
WHERE WBBWAKZ='R'
GROUP BY WBBLO,WBBART,WBBFARBE,WBBVAR,WBBDPART
ORDER BY  ARTICLE";
                    orlReadCommand.Parameters.Add("LASTINVDATE", OracleType.NVarChar).Value = LASTINVDATE;
                    ds = Connect2Proxy(orlReadCommand);
                    if (ds.Tables.Count > 0)
                    {
                        dtTemp = ds.Tables[0];
                        dtTemp.TableName = "WBDATINV";
                        string strTemp = "";
                        foreach (DataRow drTemp in dtTemp.Rows)
                        {
                            strTemp = "ARTICLE";
                            //ISO-8859-1
                            byte[] array1 = Encoding.GetEncoding("ISO-8859-1").GetBytes(drTemp[strTemp].ToString().Trim());
                            string strResult = Encoding.GetEncoding("gb2312").GetString(array1);
                            drTemp[strTemp] = strResult;

                            strTemp = "WBBDPART";
                            //ISO-8859-1
                            byte[] array2 = Encoding.GetEncoding("ISO-8859-1").GetBytes(drTemp[strTemp].ToString().Trim());
                            string strResult2 = Encoding.GetEncoding("gb2312").GetString(array2);
                            drTemp[strTemp] = strResult2;


                            dwTemp = tbWBDATINV.NewRow();
                            dwTemp.ItemArray = drTemp.ItemArray;
                            tbWBDATINV.Rows.Add(dwTemp);
                        }

                    }
                }

                // Every row, whatever its date, becomes an inventory item. The WBBEW BalanceQty
                // later uses only those whose INVDATE equals LASTINVDATE.
                if (setWBDATINV.Tables.Contains("WBDATINV"))
                {
                    tbWBDATINV = setWBDATINV.Tables["WBDATINV"];
                    ListWBInventory = new ArrayList();
                    foreach (DataRow drTemp in tbWBDATINV.Rows)
                    {
                        string strARTICLE = drTemp["ARTICLE"].ToString();
                        string strWBBDPART = drTemp["WBBDPART"].ToString();
                        string strWBBLO = drTemp["WBBLO"].ToString();
                        string strINVDATE = drTemp["INVDATE"].ToString();
                        double QTY = Math.Round(Convert.ToDouble(drTemp["INVQTYMTR"].ToString()), 2);
                        // Pieces go through Int16, so a count above 32767 throws and the catch
                        // stops the rebuild partway.
                        int PcNum = Convert.ToInt16(drTemp["INVPCNUM"].ToString());
                        var tmpWBINV = new WBInventory(strINVDATE, strWBBLO, strARTICLE, strWBBDPART, PcNum, QTY);
                        ListWBInventory.Add(tmpWBINV);
                    }
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e.StackTrace, e);
            }
        }
        /// <summary>
        /// Upserts every inventory item into WBDATINV under the single date InvDate, then replaces
        /// the XML file with the whole set. The item's own INVDATE is not part of the key. So two
        /// items that share location, article and part but differ in date write to the same row,
        /// and the later one wins.
        /// </summary>
        public void SaveAsInv()
        {
            DataRow dwTemp = null;
            dwTemp = tbWBDATINV.NewRow();
            bool flag=false;
            //Wirte INV Data
            foreach (WBInventory wbinv in ListWBInventory)
            {
                flag = false;
                IEnumerable<DataRow> query1 =
                from dwInv in tbWBDATINV.AsEnumerable()
                where
                dwInv["INVDATE"].ToString() == this.InvDate
                && dwInv["ARTICLE"].ToString() == wbinv.Article
                 && dwInv["WBBLO"].ToString() == wbinv.WBBLO
                && dwInv["WBBDPART"].ToString() == wbinv.WBBDPART
                select dwInv;
                

                // When several rows match, the last one is updated. When none matches, a new row
                // is built and added only after its fields are set.
                foreach (DataRow dwTemp1 in query1)
                {
                   dwTemp=dwTemp1;
                    flag=true;
                }
                if (!flag)
                {
                    dwTemp = tbWBDATINV.NewRow();
                }
                dwTemp["INVDATE"] = this.InvDate;
                dwTemp["ARTICLE"] = wbinv.Article;
                dwTemp["WBBLO"] = wbinv.WBBLO;
                dwTemp["WBBDPART"] = wbinv.WBBDPART;
                dwTemp["INVPCNUM"] = wbinv.LastPcNum;
                dwTemp["INVQTYMTR"] = Math.Round(wbinv.lastQtyMtr,2);
                if (!flag)
                {
                tbWBDATINV.Rows.Add(dwTemp);
                }
                
            }

            // The old file is removed before WriteXml writes every table of the set.
            if (File.Exists(fileWBDATINV))
            {
                File.Delete(fileWBDATINV);
            }

            setWBDATINV.WriteXml(fileWBDATINV);

        }
        /// <summary>
        /// Does nothing unless regenerating. Otherwise it upserts each item under its own INVDATE,
        /// so the balances BalanceQty unwound replace the LASTINVDATE snapshot rows loaded by
        /// LoadINVQty. Items of other dates are written back as loaded, and the XML file is
        /// rewritten.
        /// </summary>
        public void SaveINVQty()
        {
            if (!flagRegenerateLastMonthData)
            {
                return;
            }

            DataRow dwTemp = null;
            dwTemp = tbWBDATINV.NewRow();
            bool flag = false;
            //Wirte INV Data
            foreach (WBInventory wbinv in ListWBInventory)
            {
                flag = false;
                IEnumerable<DataRow> query1 =
                from dwInv in tbWBDATINV.AsEnumerable()
                where
                dwInv["INVDATE"].ToString() == wbinv.INVDATE
                && dwInv["ARTICLE"].ToString() == wbinv.Article
                 && dwInv["WBBLO"].ToString() == wbinv.WBBLO
                && dwInv["WBBDPART"].ToString() == wbinv.WBBDPART
                select dwInv;
                // With several matching rows the last is updated; a new row is added only when
                // none matched.
                foreach (DataRow dwTemp1 in query1)
                {
                    dwTemp = dwTemp1;
                    flag = true;

                }
                if (!flag)
                {
                    dwTemp = tbWBDATINV.NewRow();
                }
                dwTemp["INVDATE"] = wbinv.INVDATE;
                dwTemp["ARTICLE"] = wbinv.Article;
                dwTemp["WBBLO"] = wbinv.WBBLO;
                dwTemp["WBBDPART"] = wbinv.WBBDPART;
                dwTemp["INVPCNUM"] = wbinv.LastPcNum;
                dwTemp["INVQTYMTR"] = Math.Round(wbinv.lastQtyMtr,2);
                if (!flag)
                {
                    tbWBDATINV.Rows.Add(dwTemp);
                }

            }

            if (File.Exists(fileWBDATINV))
            {
                File.Delete(fileWBDATINV);
            }

            setWBDATINV.WriteXml(fileWBDATINV);
            
        }

        //返回当日结存及进出
        public DataSet BuildWBBST(DataRow dwUI, string type = "Sun")
        {
            // Runs the WBBEW pipeline. INVDATE and LASTINVDATE are taken from the UI row first
            // because LoadINVQty, BalanceQty and the savers all key on them. The result holds the
            // WBBEW rows plus the tables of setWBDATINV. A one-argument call binds to
            // BuildWBBST(DataRow), so callers must pass type to reach this overload.
            string strResult = "查询完成";
            DataSet result = new DataSet();
            DataSet dsRawData = new DataSet();
            InvDate = dwUI["INVDATE"].ToString();
            LASTINVDATE = dwUI["LASTINVDATE"].ToString();
            try
            {
                EventDispatcher.Instance.RaiseStatus("查询开始", StatusEventType.Start);
                EventDispatcher.Instance.RaiseStatus("装载结存表", StatusEventType.Busy);
                // Must run before GetRawData, which reads ListWBInventory.
                LoadINVQty();
                tbWBDATINV = setWBDATINV.Tables["WBDATINV"];
                EventDispatcher.Instance.RaiseStatus("装载出入库记录", StatusEventType.Busy);
                dsRawData = GetRawData(dwUI, type);
                EventDispatcher.Instance.RaiseStatus("计算结存", StatusEventType.Busy);
                result.Merge(dsRawData);
                EventDispatcher.Instance.RaiseStatus("保存结存表", StatusEventType.Busy);
                // Runs after GetRawData so that the balances it changed are the ones saved.
                SaveINVQty();
                result.Merge(setWBDATINV);
                EventDispatcher.Instance.RaiseStatus(strResult, StatusEventType.End);
            }
            catch (Exception e)
            {
                // Errors are logged with the ABPOS prefix, and the result holds whatever was
                // merged before the failure.
                Tracer.Error(ABPOS + e.StackTrace, e);
            }
            return result;




        }

        /// <summary>
        /// Seeds the ICC pipeline from the ICC_WBBST snapshot of stock marked 'R' with ICCWBBLB
        /// other than 'HZ', one row per article, finish and part. It copies those rows into the
        /// set's ICC_WBMOVSUM table and rebuilds ListWBInventory from them. It returns the raw
        /// query table named ICC_WBBST.
        /// </summary>
        public DataSet LoadICC_WBBST(DataRow dwABPOS)
        {
            DataSet dsResult = new DataSet();
            DataSet dsQuery = new DataSet();
            DataTable dtTemp = null;
            string strFieldNameTemp;
            var StartDate = dwABPOS["WBSRTDATE"].ToString().Trim();
            var EndDate = dwABPOS["WBENTDATE"].ToString().Trim();
            // The snapshot is read only for the date GetDateAddDays returns for StartDate and -1.
            string StartDateLast = GetDateAddDays(StartDate, -1);
            try
            {
                orlReadCommand = OracleDB.CreateCommand();
                // Each snapshot row is shaped like ICC_WBMOVSUM: lengths are divided by 1000 and
                // rounded to one decimal, start and end both equal the snapshot, and the movement
                // columns are zero. The column order must match the table, since rows are copied
                // by ItemArray.
                orlReadCommand.CommandText = @"select 
A.ICCWBBDAT AS ICCWBMDAT,'' AS ICCWBMTYPE,A.ICCWBBWAKZ AS ICCWBMWAKZ,
'' AS ICCWBMBS,0 AS ICCWBMBELEG,TRIM(A.ICCWBBART)||'-'||TRIM(A.ICCWBBFARBE)||'-'||A.ICCWBBVAR AS ARTICLE,
A.ICCWBBBESCHICH AS ICCWBMBESCHICH,A.ICCWBBDPART AS ICCWBMDPART,'' AS ICCWBMCODE,
'' AS ICCWBMNAME,'' AS ICCWBMBDES,'' AS ICCWBMAUFTYP,'' AS ORDERNO,ROUND(SUM(A.ICCWBBSSTKLG/1000),1) AS STARTMTR,
COUNT(A.ICCWBBSTKNR) AS STARTPCNUM,0 AS INMTR,0 AS INPCNUM,0 AS OUTMTR,0 AS OUTPCNUM,0 AS ADJMTR,
ROUND(SUM(A.ICCWBBSSTKLG/1000),1) AS ENDMTR,COUNT(A.ICCWBBSTKNR) AS ENDPCNUM
from icc_wbbst A where A.ICCWBBDAT = :StartDateLast AND A.ICCWBBWAKZ = 'R' AND A.ICCWBBLB <> 'HZ'
GROUP BY A.ICCWBBDAT,A.ICCWBBWAKZ,TRIM(A.ICCWBBART)||'-'||TRIM(A.ICCWBBFARBE)||'-'||A.ICCWBBVAR,
A.ICCWBBBESCHICH,A.ICCWBBDPART ";
                orlReadCommand.Parameters.Add("StartDateLast", OracleType.NVarChar).Value = StartDateLast;

                dsQuery = Connect2Proxy(orlReadCommand);
                DataRow dwTemp = null;
                if (dsQuery.Tables.Count > 0)
                {

                    dtTemp = dsQuery.Tables[0];
                    dtTemp.TableName = "ICC_WBBST";
                    SetDefault(dtTemp);
                    strFieldNameTemp = "";
                    dwTemp = null;
                    ListWBMOVEMENT = new List<WBMOVEMENT>();
                    //纳入出入库单
                    tbWBMOVEMENT = setWBDATINV.Tables["ICC_WBMOVSUM"];
                    tbWBMOVEMENT.Clear();
                    foreach (DataRow drTemp in dtTemp.Rows)
                    {

                        strFieldNameTemp = "ARTICLE";
                        //ISO-8859-1
                        byte[] array1 = Encoding.GetEncoding("ISO-8859-1").GetBytes(drTemp[strFieldNameTemp].ToString().Trim());
                        string strResult = Encoding.GetEncoding("gb2312").GetString(array1);
                        drTemp[strFieldNameTemp] = strResult;

                        strFieldNameTemp = "ICCWBMBESCHICH";
                        //ISO-8859-1
                        byte[] array2 = Encoding.GetEncoding("ISO-8859-1").GetBytes(drTemp[strFieldNameTemp].ToString().Trim());
                        string strResult2 = Encoding.GetEncoding("gb2312").GetString(array2);
                        drTemp[strFieldNameTemp] = strResult2;

                        strFieldNameTemp = "ICCWBMDPART";
                        //ISO-8859-1
                        byte[] array3 = Encoding.GetEncoding("ISO-8859-1").GetBytes(drTemp[strFieldNameTemp].ToString().Trim());
                        string strResult3 = Encoding.GetEncoding("gb2312").GetString(array3);
                        drTemp[strFieldNameTemp] = strResult3;

                        dwTemp = tbWBMOVEMENT.NewRow();
                        dwTemp.ItemArray = drTemp.ItemArray;
                        tbWBMOVEMENT.Rows.Add(dwTemp);
                    }
                }

                ListWBInventory = new ArrayList();
                // Each snapshot row becomes one inventory item with quantity rounded to one
                // decimal. Pieces go through Int16, so counts above 32767 throw.
                foreach (DataRow drTemp in tbWBMOVEMENT.Rows)
                {
                    string strARTICLE = drTemp["ARTICLE"].ToString().Trim();
                    string strWBBBESCHICH = drTemp["ICCWBMBESCHICH"].ToString().Trim();
                    string strWBBDPART = drTemp["ICCWBMDPART"].ToString().Trim();
                    string strWBWAKZ = drTemp["ICCWBMWAKZ"].ToString().Trim();
                    // Location is fixed as 'HL' for every item here, and BalanceQty(DataRow) does
                    // not match on location.
                    string strWBBLO = "HL";
                    string tmpINVDATE = drTemp["ICCWBMDAT"].ToString();
                    double QTY = Math.Round(Convert.ToDouble(drTemp["STARTMTR"].ToString()), 1);
                    int PcNum = Convert.ToInt16(drTemp["STARTPCNUM"].ToString());
                    var tmpWBINV = new WBInventory(tmpINVDATE, strWBBLO, strWBWAKZ, strARTICLE, strWBBBESCHICH, strWBBDPART, PcNum, QTY);
                    ListWBInventory.Add(tmpWBINV);
                }
                dsResult.Merge(dsQuery);
            }
            catch (Exception e)
            {
                Tracer.Error(e.StackTrace, e);
            }

            return dsResult;
        }
        /// <summary>
        /// Produces the ICC report rows. The first half of the UNION gives a StartDate snapshot
        /// row, typed 'AAA', for each key with no ICC_WBMOV movement in the range; the second half
        /// gives movement sums per date, type, code and order. Each row then goes through
        /// BalanceQty(DataRow), which overwrites its start and end columns with the running
        /// balance. LoadICC_WBBST must have filled ListWBInventory first.
        /// </summary>
        public DataSet GetRawData(DataRow dwABPOS)
        {

            DataSet dsResult = new DataSet();
            DataSet dsQuery = new DataSet();
            DataTable dtTemp = null;
            var StartDate = dwABPOS["WBSRTDATE"].ToString().Trim();
            var EndDate = dwABPOS["WBENTDATE"].ToString().Trim();
            try
            {
                orlReadCommand = OracleDB.CreateCommand();
                // Both halves of the UNION produce the 22 ICC_WBMOVSUM columns in order. The final
                // ORDER BY 6,7,8,1,2 sorts by article, finish, part, date and type, the order
                // BalanceQty needs to carry each key's balance forward.
                orlReadCommand.CommandText = @"select 
A.ICCWBBDAT AS ICCWBMDAT,'AAA' AS ICCWBMTYPE,A.ICCWBBWAKZ AS ICCWBMWAKZ,
'' AS ICCWBMBS,0 AS ICCWBMBELEG,TRIM(A.ICCWBBART)||'-'||TRIM(A.ICCWBBFARBE)||'-'||A.ICCWBBVAR AS ARTICLE,
A.ICCWBBBESCHICH AS ICCWBMBESCHICH,A.ICCWBBDPART AS ICCWBMDPART,'' AS ICCWBMCODE,
'' AS ICCWBMNAME,'' AS ICCWBMBDES,'' AS ICCWBMAUFTYP,'' AS ORDERNO,ROUND(SUM(A.ICCWBBSSTKLG/1000),1) AS STARTMTR,
COUNT(A.ICCWBBSTKNR) AS STARTPCNUM,0 AS INMTR,0 AS INPCNUM,0 AS OUTMTR,0 AS OUTPCNUM,0 AS ADJMTR,
ROUND(SUM(A.ICCWBBSSTKLG/1000),1) AS ENDMTR,COUNT(A.ICCWBBSTKNR) AS ENDPCNUM
from icc_wbbst A where A.ICCWBBDAT = :StartDate AND A.ICCWBBWAKZ = 'R' AND A.ICCWBBLB <> 'HZ'
AND NOT EXISTS(
SELECT '1' FROM ICC_WBMOV B
WHERE B.ICCWBMWAKZ = 'R' AND A.ICCWBBWAKZ = B.ICCWBMWAKZ AND A.ICCWBBART = B.ICCWBMART
 AND A.ICCWBBVAR = B.ICCWBMVAR AND A.ICCWBBFARBE = B.ICCWBMFARBE
 AND A.ICCWBBBESCHICH = B.ICCWBMBESCHICH
 AND A.ICCWBBDPART = B.ICCWBMDPART
 AND B.ICCWBMDAT >=:StartDate AND B.ICCWBMDAT <=:EndDate)
GROUP BY A.ICCWBBDAT,A.ICCWBBWAKZ,TRIM(A.ICCWBBART)||'-'||TRIM(A.ICCWBBFARBE)||'-'||A.ICCWBBVAR,
A.ICCWBBBESCHICH,A.ICCWBBDPART ";
                // DECODE sends each grouped sum into the column of its type and gives zero
                // elsewhere; the 'IN ' literal carries a trailing space. Pieces count +1 per
                // positive length and -1 per negative one. Example: lengths 5000, 3000 and -2000
                // give 6.0 m and 1 piece.
                orlReadCommand.CommandText += @" UNION ALL
SELECT A.ICCWBMDAT,A.ICCWBMTYPE,A.ICCWBMWAKZ,A.ICCWBMBS,MAX(A.ICCWBMBELEG) AS ICCWBMBELEG,
TRIM(A.ICCWBMART)||'-'||TRIM(A.ICCWBMFARBE)||'-'||A.ICCWBMVAR AS ARTICLE,
A.ICCWBMBESCHICH,A.ICCWBMDPART,A.ICCWBMCODE,A.ICCWBMNAME,A.ICCWBMBDES,A.ICCWBMAUFTYP,
A.ICCWBMAUFKRS||'-'||TO_NUMBER(A.ICCWBMAUFLFD)||'-'||TO_NUMBER(A.ICCWBMAUFPOS) AS ORDERNO,
0 AS STARTMTR, 0 AS STARTPCNUM,
nvl(DECODE(A.ICCWBMTYPE,'IN ',ROUND(SUM(A.ICCWBMMTR/1000),1),0),0) AS INMTR,
nvl(DECODE(A.ICCWBMTYPE,'IN ',SUM(CASE WHEN ICCWBMMTR <0 THEN -1 ELSE 1 END),0),0) AS INPCNUM,
nvl(DECODE(A.ICCWBMTYPE,'OUT',ROUND(SUM(A.ICCWBMMTR/1000),1),0),0) AS OUTMTR,
nvl(DECODE(A.ICCWBMTYPE,'OUT',SUM(CASE WHEN ICCWBMMTR <0 THEN -1 ELSE 1 END),0),0) AS OUTPCNUM,
nvl(DECODE(A.ICCWBMTYPE,'ADJ',ROUND(SUM(A.ICCWBMMTR/1000),1),0),0) AS ADJMTR,
0 AS ENDMTR,0 AS ENDPCNUM
FROM ICC_WBMOV A
WHERE A.ICCWBMWAKZ = 'R' AND A.ICCWBMDAT >=:StartDate AND A.ICCWBMDAT <=:EndDate
GROUP BY A.ICCWBMDAT,A.ICCWBMTYPE,A.ICCWBMWAKZ,A.ICCWBMBS,
TRIM(A.ICCWBMART)||'-'||TRIM(A.ICCWBMFARBE)||'-'||A.ICCWBMVAR,
A.ICCWBMBESCHICH,A.ICCWBMDPART,A.ICCWBMCODE,A.ICCWBMNAME,A.ICCWBMBDES,A.ICCWBMAUFTYP,
A.ICCWBMAUFKRS||'-'||TO_NUMBER(A.ICCWBMAUFLFD)||'-'||TO_NUMBER(A.ICCWBMAUFPOS)
ORDER BY 6,7,8,1,2 ";
                // Each named parameter is bound once and serves every place it appears, including
                // the NOT EXISTS filter.
                orlReadCommand.Parameters.Add("StartDate", OracleType.NVarChar).Value = StartDate;
                orlReadCommand.Parameters.Add("EndDate", OracleType.NVarChar).Value = EndDate;

                dsQuery = Connect2Proxy(orlReadCommand);
                if (dsQuery.Tables.Count > 0)
                {

                    dtTemp = dsQuery.Tables[0];
                    dtTemp.TableName = "ICC_WBMOV";
                    SetDefault(dtTemp);
                    string strTemp = "";
                    foreach (DataRow drTemp in dtTemp.Rows)
                    {
                        strTemp = "ARTICLE";
                        //ISO-8859-1
                        byte[] array1 = Encoding.GetEncoding("ISO-8859-1").GetBytes(drTemp[strTemp].ToString().Trim());
                        string strResult = Encoding.GetEncoding("gb2312").GetString(array1);
                        drTemp[strTemp] = strResult;

                        strTemp = "ICCWBMBESCHICH";
                        //ISO-8859-1
                        byte[] array2 = Encoding.GetEncoding("ISO-8859-1").GetBytes(drTemp[strTemp].ToString().Trim());
                        string strResult2 = Encoding.GetEncoding("gb2312").GetString(array2);
                        drTemp[strTemp] = strResult2;

                        strTemp = "ICCWBMDPART";
                        //ISO-8859-1
                        byte[] array3 = Encoding.GetEncoding("ISO-8859-1").GetBytes(drTemp[strTemp].ToString().Trim());
                        string strResult3 = Encoding.GetEncoding("gb2312").GetString(array3);
                        drTemp[strTemp] = strResult3;

                        strTemp = "ICCWBMNAME";
                        //ISO-8859-1
                        byte[] array4 = Encoding.GetEncoding("ISO-8859-1").GetBytes(drTemp[strTemp].ToString().Trim());
                        string strResult4 = Encoding.GetEncoding("gb2312").GetString(array4);
                        drTemp[strTemp] = strResult4;


                        // One argument, so this binds to BalanceQty(DataRow) rather than the
                        // string overload.
                        BalanceQty(drTemp);

                    }
                    dsResult.Merge(dsQuery);
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e.StackTrace, e);
            }

            return dsResult;
        }
        /// <summary>
        /// Carries the running balance for one article, finish and part across rows.
        /// STARTMTR/STARTPCNUM receive the balance before the row and ENDMTR/ENDPCNUM the balance
        /// after adding IN, subtracting OUT and adding ADJ. The query's own start values are read
        /// and then overwritten, so snapshot rows show the inventory value.
        /// </summary>
        private void BalanceQty(DataRow dwICC_WBMOV)
        {
            //计算结存和 出入库
            string ICCWBMDAT, ICCWBMTYPE, ICCWBMWAKZ, ICCWBMBS;
            double STARTMTR;
            int STARTPCNUM;
            double INMTR;
            int INPCNUM;
            double OUTMTR;
            int OUTPCNUM;
            double ADJMTR;
            WBInventory tmpWBInventory = null;
            try
            {
                ICCWBMDAT = dwICC_WBMOV["ICCWBMDAT"].ToString();
                ICCWBMTYPE = dwICC_WBMOV["ICCWBMTYPE"].ToString().Trim();
                ICCWBMWAKZ = dwICC_WBMOV["ICCWBMWAKZ"].ToString().Trim();
                ICCWBMBS = dwICC_WBMOV["ICCWBMBS"].ToString().Trim();
                string ARTICLE = dwICC_WBMOV["ARTICLE"].ToString().Trim();
                string ICCWBMBESCHICH = dwICC_WBMOV["ICCWBMBESCHICH"].ToString().Trim();
                string ICCWBMDPART = dwICC_WBMOV["ICCWBMDPART"].ToString().Trim();
                string ICCWBMCODE = dwICC_WBMOV["ICCWBMCODE"].ToString().Trim();
                string ICCWBMNAME = dwICC_WBMOV["ICCWBMNAME"].ToString().Trim();
                string ICCWBMBDES = dwICC_WBMOV["ICCWBMBDES"].ToString().Trim();
                string ICCWBMAUFTYP = dwICC_WBMOV["ICCWBMAUFTYP"].ToString().Trim();
                string ORDERNO = dwICC_WBMOV["ORDERNO"].ToString().Trim();
                // The Int16 conversions throw above 32767 before anything is written, so the catch
                // leaves the row as the query returned it.
                STARTMTR = Math.Round(Convert.ToDouble(dwICC_WBMOV["STARTMTR"].ToString()), 1);
                STARTPCNUM = Convert.ToInt16(dwICC_WBMOV["STARTPCNUM"].ToString());
                INMTR = Math.Round(Convert.ToDouble(dwICC_WBMOV["INMTR"].ToString()), 1);
                INPCNUM = Convert.ToInt16(dwICC_WBMOV["INPCNUM"].ToString());
                OUTMTR = Math.Round(Convert.ToDouble(dwICC_WBMOV["OUTMTR"].ToString()), 1);
                OUTPCNUM = Convert.ToInt16(dwICC_WBMOV["OUTPCNUM"].ToString());
                ADJMTR = Math.Round(Convert.ToDouble(dwICC_WBMOV["ADJMTR"].ToString()), 1);

                // The key ignores date and location, so one item per article, finish and part
                // carries the balance across every date in the range. If several items match, the
                // last one is used.
                tmpWBInventory = null;
                //先读取前日结存余量
                IEnumerable<WBInventory> ListWBInventoryQuery =
                from wbinv in ListWBInventory.Cast<WBInventory>()
                where wbinv.ARTICLE == ARTICLE && wbinv.FINISH == ICCWBMBESCHICH && wbinv.WBBDPART == ICCWBMDPART
                select wbinv;

                foreach (WBInventory wbinv in ListWBInventoryQuery)
                {
                    tmpWBInventory = wbinv;
                }

                // A key absent from the snapshot starts at zero meters and zero pieces.
                if (tmpWBInventory == null)
                {
                    tmpWBInventory = new WBInventory(ICCWBMDAT, "HL", ICCWBMWAKZ, ARTICLE, ICCWBMBESCHICH, ICCWBMDPART, 0, 0);
                    ListWBInventory.Add(tmpWBInventory);
                }



                dwICC_WBMOV["STARTMTR"] = Math.Round(tmpWBInventory.ENDQTY,1);
                dwICC_WBMOV["STARTPCNUM"] = tmpWBInventory.ENDPCNUM;
                int ENDPCNUM_ORITEM = tmpWBInventory.ENDPCNUM;
                // Example: a balance of 120.0 m and 5 pieces, with IN 30.0/1, OUT 50.0/2 and ADJ
                // -0.5, gives 99.5 m and 4 pieces.
                tmpWBInventory.ENDPCNUM = tmpWBInventory.ENDPCNUM + INPCNUM - OUTPCNUM;
                dwICC_WBMOV["ENDPCNUM"] = tmpWBInventory.ENDPCNUM;
                tmpWBInventory.ENDQTY = Math.Round(tmpWBInventory.ENDQTY + INMTR - OUTMTR + ADJMTR,1);
                dwICC_WBMOV["ENDMTR"] = tmpWBInventory.ENDQTY;
                // Zero meters forces zero pieces. Positive meters with fewer than one piece
                // restores the count from before this row: 2 pieces with an OUT of 3 leaving 4.2 m
                // gives -1, so 2 is kept. Negative meters keep the computed count.
                if (tmpWBInventory.ENDQTY == 0)
                {
                    dwICC_WBMOV["ENDPCNUM"] = 0;
                    tmpWBInventory.ENDPCNUM = 0;
                }
                else if (tmpWBInventory.ENDQTY > 0 & tmpWBInventory.ENDPCNUM < 1)
                {
                    dwICC_WBMOV["ENDPCNUM"] = ENDPCNUM_ORITEM;
                    tmpWBInventory.ENDPCNUM = ENDPCNUM_ORITEM;
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e.StackTrace, e);
            }
        }
        /// <summary>
        /// Looks up description text for the finish code in WBBBESCHICH from SDDAT entries with
        /// SDSA '9998' and a key starting '00'. It re-decodes the text, writes it into the COLORDES
        /// column of dwABPOS and replaces the COLORDES table of dsTarget. With several distinct
        /// rows the last one read stays in dwABPOS. On errors the exception is logged and dsTarget
        /// is returned in whatever state it reached.
        /// </summary>
        public DataSet GetCOLORDES(DataSet dsTarget, DataRow dwABPOS)
        {
            string itemListCollection = "COLORDES";
            try
            {
                orlReadCommand = OracleDB.CreateCommand();
                // SUBSTR(SDDATEN,2,30) drops the first character and keeps up to 30 more. Key
                // characters 3 to 12 are trimmed before being compared with the finish code.
                orlReadCommand.CommandText = @"SELECT DISTINCT SUBSTR(SDDATEN,2,30) AS COLORDES FROM SDDAT 
WHERE SUBSTR(SDKEY,1,2)='00' AND trim(SUBSTR(SDKEY,3,10))=:ABPBESCHICH 
AND SDSA = '9998' ";
                orlReadCommand.Parameters.Add("ABPBESCHICH", OracleType.NVarChar).Value = dwABPOS["WBBBESCHICH"].ToString().Trim();
                dsResult = Connect2Proxy(orlReadCommand);
                if (dsResult.Tables.Count > 0)
                {

                    dsResult.Tables[0].TableName = itemListCollection;
                    string strTemp = "";
                    foreach (DataRow drTemp in dsResult.Tables[itemListCollection].Rows)
                    {
                        strTemp = "COLORDES";
                        //ISO-8859-1
                        byte[] array = Encoding.GetEncoding("ISO-8859-1").GetBytes(drTemp[strTemp].ToString().Trim());
                        string strResult = Encoding.GetEncoding("gb2312").GetString(array);
                        drTemp[strTemp] = strResult;
                        dwABPOS["COLORDES"] = drTemp["COLORDES"];
                    }



                }
                // The existing COLORDES table is cleared before each import, so results replace
                // rather than add to it. The set returned by ImportDataTable is kept.
                foreach (DataTable dtTemp in dsResult.Tables)
                {
                    if (dsTarget.Tables.Contains(itemListCollection))
                    {
                        dsTarget.Tables[itemListCollection].Clear();
                    }
                    dsTarget = ImportDataTable(dsTarget, dtTemp);
                }
                dsTarget.AcceptChanges();
            }
            catch (Exception e)
            {
                Tracer.Error(e.StackTrace, e);
            }

            return dsTarget;
        }


        /// <summary>
        /// Runs the ICC pipeline: snapshot balances from LoadICC_WBBST, then the report rows from
        /// GetRawData(DataRow). It reads neither INVDATE nor LASTINVDATE and writes no file. The
        /// result holds only the table produced by GetRawData.
        /// </summary>
        public DataSet BuildWBBST(DataRow dwUI)
        {
            string strResult = "查询完成";
            DataSet result = new DataSet();
            DataSet dsRawData = new DataSet();
            try
            {
                EventDispatcher.Instance.RaiseStatus("查询开始", StatusEventType.Start);
                EventDispatcher.Instance.RaiseStatus("装载结存表", StatusEventType.Busy);
                LoadICC_WBBST(dwUI);
                // Points tbWBDATINV at the ICC_WBMOVSUM table that LoadICC_WBBST just filled.
                tbWBDATINV = setWBDATINV.Tables["ICC_WBMOVSUM"];
                EventDispatcher.Instance.RaiseStatus("装载出入库记录", StatusEventType.Busy);
                // Must come after LoadICC_WBBST, whose ListWBInventory this call reads and
                // updates.
                dsRawData = GetRawData(dwUI);
                EventDispatcher.Instance.RaiseStatus("计算结存", StatusEventType.Busy);
                result.Merge(dsRawData);
                EventDispatcher.Instance.RaiseStatus("保存结存表", StatusEventType.Busy);

                EventDispatcher.Instance.RaiseStatus(strResult, StatusEventType.End);
            }
            catch (Exception e)
            {
                Tracer.Error(ABPOS + e.StackTrace, e);
            }
            return result;

        }
    }
}
