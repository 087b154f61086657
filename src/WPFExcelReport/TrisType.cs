/*
 * Plain holder for an inventory transaction type: its code, direction and description, all set by
 * the constructor.
 */
namespace WPFExcelReport
{
    /// <summary>
    /// 库存事务类型: 代码, 方向(+/-), 描述
    /// </summary>
    public class TrisType
    {
        public string TrisCode;
        public string TrisDirect;
        public string Description;

        public TrisType(string code, string direct, string description)
        {
            TrisCode = code;
            TrisDirect = direct;
            Description = description;
        }
    }
}
