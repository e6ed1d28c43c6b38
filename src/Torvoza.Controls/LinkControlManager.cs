namespace Torvoza.Controls
{
    /// <summary>
    /// 控件联动管理（本单据未使用联动）
    /// </summary>
    public class LinkControlManager
    {
    }
}
