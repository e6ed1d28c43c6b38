/*
 * Shared helpers for the UI layer: the current user ID, event args that carry a cancel flag and a
 * table, conversions that tolerate empty values, and lookups against the Language, GridProperty
 * and UserRight tables through DbHelper. The conversions fall back to 0, false, an empty string or
 * DateTime.MinValue where they catch the input, and the other classes rely on that to read
 * database values without null checks. LanguageManager turns field IDs into grid captions.
 * PropertisManager stores a grid's column layout as one delimited string per form, user and view.
 * AccessRightManager hides toolbar buttons for which GlobalObject.UserID has no matching right
 * row, so UserID must be set before rights are checked.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Torvoza.Controls;
using Torvoza.Fgs.Agent;

namespace Torvoza.Common
{
    /// <summary>
    /// 当前登录信息
    /// </summary>
    public static class GlobalObject
    {
        /// <summary>
        /// Read by every right check; while it stays empty, rights are looked up for an empty user
        /// ID.
        /// </summary>
        public static string UserID = "";
    }

    /// <summary>
    /// 带取消标志的事件参数
    /// </summary>
    public class CommonCustomerEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
        public DataTable Data { get; set; }
    }

    /// <summary>
    /// 类型转换，空值转为默认值
    /// </summary>
    public static class ConvertService
    {
        private static bool IsEmpty(object value)
        {
            // Whitespace-only strings count as empty, so "  " converts to 0 or false just like
            // null and DBNull.
            return value == null || value is DBNull || value.ToString().Trim().Length == 0;
        }

        public static int ConvertToInt(object value)
        {
            // Goes through decimal, so "12.7" becomes 12 because the cast truncates toward zero;
            // values outside int range make the cast throw OverflowException.
            return (int)ConvertToDecimal(value);
        }

        public static decimal ConvertToDecimal(object value)
        {
            decimal d;
            if (IsEmpty(value)) return 0;
            // Numbers, bool and other IConvertible values convert directly, and a type with no
            // decimal conversion, such as DateTime, throws here; only strings and other objects
            // get the silent fallback below.
            if (value is IConvertible && !(value is string)) return Convert.ToDecimal(value);
            // Text is parsed with the current culture; text that does not parse gives 0.
            return decimal.TryParse(value.ToString(), out d) ? d : 0;
        }

        /// <summary>
        /// 空值或无法转换时返回DateTime.MinValue
        /// </summary>
        public static DateTime ConvertToDateTime(object value)
        {
            DateTime d;
            if (value is DateTime) return (DateTime)value;
            // Empty or unparseable input gives MinValue, which callers can test for "no date".
            return !IsEmpty(value) && DateTime.TryParse(value.ToString(), out d) ? d : DateTime.MinValue;
        }

        public static string ConvertToString(object value)
        {
            // Unlike the other conversions, whitespace is returned as is and not treated as empty.
            return value == null || value is DBNull ? "" : value.ToString();
        }

        public static bool ConvertToBool(object value)
        {
            if (IsEmpty(value)) return false;
            if (value is bool) return (bool)value;
            string s = value.ToString().Trim();
            // Only "1" and "true" in any case are true; "yes", "2" or "0" give false.
            return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// 多语言文字，取自Language表
    /// </summary>
    public static class LanguageManager
    {
        public static string GetLanguage(string moduleID, string id)
        {
            // Passing id as the default makes the ID itself the caption when the table has no
            // text.
            return GetLanguage(moduleID, id, id);
        }

        /// <summary>
        /// Language表中没有时用默认文字，默认文字为空时用ID
        /// </summary>
        public static string GetLanguage(string moduleID, string id, string defaultText)
        {
            // An empty id skips the query. Example: id "Qty" with no row and default "Quantity"
            // returns "Quantity"; with an empty default it returns "Qty".
            object text = string.IsNullOrEmpty(id) ? null : DbHelper.Scalar("SELECT Text FROM Language WHERE ModuleID = @p0 AND ID = @p1", moduleID, id);
            // A row whose Text is NULL or empty falls through to the default as if it were
            // missing.
            if (!string.IsNullOrEmpty(ConvertService.ConvertToString(text))) return text.ToString();
            return string.IsNullOrEmpty(defaultText) ? id : defaultText;
        }

        public static void GridViewSetCaption(DevGridView view, string moduleID, string[] fields, string[] captions)
        {
            // captions is indexed in parallel with fields and must be at least as long; fields
            // absent from the view are skipped. One query runs per field.
            for (int i = 0; i < fields.Length; i++)
            {
                if (view.Columns[fields[i]] != null)
                    view.Columns[fields[i]].Caption = GetLanguage(moduleID, fields[i], captions[i]);
            }
        }
    }

    /// <summary>
    /// 通用界面方法
    /// </summary>
    public static class GenericCommon
    {
        public static void GridViewSetCaption(DevGridView view, string moduleID, string[] fields, string[] captions)
        {
            LanguageManager.GridViewSetCaption(view, moduleID, fields, captions);
        }

        public static void GridViewBestFitColumns(DevGridView view)
        {
            view.BestFitColumns();
        }

        /// <summary>
        /// 编辑时编辑框可写，浏览时只读；skip中的控件不设置
        /// </summary>
        public static void SetControlStatus(Control.ControlCollection controls, bool edit, Control[] skip)
        {
            foreach (Control c in controls)
            {
                // Only direct children are visited, so editors inside panels keep their state.
                // skip must not be null, since Array.IndexOf throws on a null array.
                if (c is BaseEdit && Array.IndexOf(skip, c) < 0)
                    ((BaseEdit)c).Properties.ReadOnly = !edit;
            }
        }

        /// <summary>
        /// 把source中同名列的值复制到target
        /// </summary>
        public static void CopyDataRow(DataRow target, DataRow source)
        {
            foreach (DataColumn col in target.Table.Columns)
            {
                // Columns are matched by name, so column order in source does not matter;
                // read-only target columns and columns missing from source keep their values.
                if (!col.ReadOnly && source.Table.Columns.Contains(col.ColumnName))
                    target[col] = source[col.ColumnName];
            }
        }

        public static bool IsHasRow(DataTable dt)
        {
            return dt != null && dt.Rows.Count > 0;
        }

        /// <summary>
        /// 单据明细表格的一般设置
        /// </summary>
        public static void SetBillGridView(DevGridView view)
        {
            view.OptionsView.ShowGroupPanel = false;
            view.OptionsCustomization.AllowSort = false;
        }
    }

    /// <summary>
    /// 表格列设置（顺序、宽度、显示），按窗体、用户和表格保存在GridProperty表
    /// </summary>
    public static class PropertisManager
    {
        public static void GetGridViewPropertis(string formName, string userID, DevGridView view, string viewName)
        {
            string layout = ConvertService.ConvertToString(DbHelper.Scalar("SELECT Layout FROM GridProperty WHERE FormName = @p0 AND UserID = @p1 AND ViewName = @p2", formName, userID, viewName));
            // Entries have the form "FieldName,VisibleIndex,Width,Visible;" as written by
            // SaveGridViewPropertis. With no saved row the layout is empty and the grid is left
            // unchanged. A malformed entry makes int.Parse throw.
            foreach (string item in layout.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = item.Split(',');
                DevExpress.XtraGrid.Columns.GridColumn col = view.Columns[parts[0]];
                // Columns in the saved layout that the view no longer has are ignored.
                if (col == null) continue;
                // Clamped so that a layout saved with more columns cannot point past the last
                // column; for example, saved index 9 in a 5-column view becomes 4.
                col.VisibleIndex = Math.Min(int.Parse(parts[1]), view.Columns.Count - 1);
                col.Width = int.Parse(parts[2]);
                col.Visible = parts[3] == "1";
            }
        }

        public static void SaveGridViewPropertis(string formName, string userID, DevGridView view, string viewName)
        {
            string layout = "";
            foreach (DevExpress.XtraGrid.Columns.GridColumn col in view.Columns)
                layout += string.Format("{0},{1},{2},{3};", col.FieldName, col.VisibleIndex, col.Width, col.Visible ? 1 : 0);
            // Delete then insert in one command keeps a single layout row per form, user and view.
            DbHelper.Execute("DELETE FROM GridProperty WHERE FormName = @p0 AND UserID = @p1 AND ViewName = @p2; INSERT INTO GridProperty (FormName, UserID, ViewName, Layout) VALUES (@p0, @p1, @p2, @p3)", formName, userID, viewName, layout);
        }
    }

    /// <summary>
    /// 用户权限，取自UserRight表
    /// </summary>
    public static class AccessRightManager
    {
        /// <summary>
        /// Only these buttons are subject to rights; other toolbar buttons are never hidden here.
        /// </summary>
        private static readonly ToolbarItems[] RightItems = new ToolbarItems[] { ToolbarItems.New, ToolbarItems.Modify, ToolbarItems.Delete, ToolbarItems.Post, ToolbarItems.Print, ToolbarItems.Import, ToolbarItems.Export };

        public static bool IsHaveRight(string rightID)
        {
            // Any matching row grants the right; the selected value itself is not checked.
            return DbHelper.Scalar("SELECT 1 FROM UserRight WHERE UserID = @p0 AND RightID = @p1", GlobalObject.UserID, rightID) != null;
        }

        public static bool IsHaveRightByUIModule(string moduleRightID)
        {
            return IsHaveRight(moduleRightID);
        }

        /// <summary>
        /// 隐藏用户没有权限（模块ID+按钮名）的工具栏按钮
        /// </summary>
        public static void SetAccessRight(ToolbarManager manager, string moduleID)
        {
            foreach (ToolbarItems item in RightItems)
            {
                // The right ID is the module ID followed by the enum name, for example "SO01" and
                // New give "SO01New". Buttons are only hidden here and never made visible again,
                // and one query runs per button.
                if (manager.GetBarItem(item) != null && !IsHaveRight(moduleID + item))
                    manager.GetBarItem(item).Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            }
        }
    }
}
