/*
 * Identifies each toolbar button; ToolbarManager uses these values as button names and lookup
 * keys.
 */
namespace Torvoza.Controls
{
    /// <summary>
    /// 工具栏按钮
    /// </summary>
    public enum ToolbarItems
    {
        New,
        Modify,
        Delete,
        Save,
        Cancel,
        Post,
        Print,
        Import,
        Export,
        SelectFormat,
        Determin,
        Separator
    }
}
