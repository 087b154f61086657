namespace WPFExcelReport
{
    /// <summary>
    /// 汇总
    /// </summary>
    public class WGSummary
    {
    }
}
