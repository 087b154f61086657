/*
 * Plain holder for one stock balance: date, location, article, finish, part, and the piece count
 * and metres on hand.
 */
namespace WPFExcelReport
{
    /// <summary>
    /// 结存: 物料在某库位/部位的匹数和米数
    /// </summary>
    public class WBInventory
    {
        public string INVDATE;
        public string WBBLO;
        public string Article;
        public string FINISH;
        public string WBBDPART;
        public int LastPcNum;
        public double lastQtyMtr;

        #region Constructor
        public WBInventory(string INVDATE, string WBBLO, string Article, string WBBDPART, int PcNum, double QtyMtr)
        {
            this.INVDATE = INVDATE;
            this.WBBLO = WBBLO;
            this.Article = Article;
            this.WBBDPART = WBBDPART;
            LastPcNum = PcNum;
            lastQtyMtr = QtyMtr;
        }
        /// <summary>
        /// Chains to the six-argument constructor and then also sets FINISH, which that shorter
        /// constructor leaves null.
        /// </summary>
        public WBInventory(string INVDATE, string WBBLO, string WAKZ, string ARTICLE, string FINISH, string WBBDPART, int PcNum, double QtyMtr)
            : this(INVDATE, WBBLO, ARTICLE, WBBDPART, PcNum, QtyMtr)
        {
            this.FINISH = FINISH;
        }
        #endregion

        //同一物料, 同一结存
        public string ARTICLE
        {
            // ARTICLE reads and writes the Article field itself; ENDPCNUM and ENDQTY do the same
            // for LastPcNum and lastQtyMtr. Setting a value through either name therefore changes
            // the one stored value.
            get { return Article; }
            set { Article = value; }
        }
        public int ENDPCNUM
        {
            get { return LastPcNum; }
            set { LastPcNum = value; }
        }
        public double ENDQTY
        {
            get { return lastQtyMtr; }
            set { lastQtyMtr = value; }
        }
    }
}
