namespace WPFExcelReport
{
    /// <summary>
    /// 出入库记录
    /// </summary>
    public class WBMOVEMENT
    {
    }
}
