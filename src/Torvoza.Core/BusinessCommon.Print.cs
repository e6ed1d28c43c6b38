/*
 * Print support for bills. The print drop-down keeps its first two entries and gets one entry per
 * template of the module, ordered by rowid, plus a final management entry. Each template entry
 * carries its file name in Tag. The other helpers enable those entries only while browsing, blank
 * fields the user has no right to before printing, and increment a bill's print count.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DevExpress.XtraBars;
using Torvoza.Common;
using Torvoza.Controls;
using Torvoza.Fgs.Agent;

namespace Torvoza.Core
{
    /// <summary>
    /// 单据打印
    /// </summary>
    public partial class BusinessCommon
    {
        /// <summary>打印菜单：预览、设计之后重建各模板（Tag为文件名）和打印模板管理</summary>
        public static void InitButtonItemPrint(string moduleID, ToolbarManager manager, ItemClickEventHandler preview, ItemClickEventHandler manage)
        {
            // Requires InitToolbarNormal to have created the Print button with its drop-down.
            PopupMenu pm = (PopupMenu)((BarButtonItem)manager.GetBarItem(ToolbarItems.Print)).DropDownControl;
            // Index 2 is removed until only preview and design remain, so calling this again
            // rebuilds the entries rather than adding duplicates.
            while (pm.ItemLinks.Count > 2)
                pm.ItemLinks.Remove(pm.ItemLinks[2]);
            DataTable dt = GetTemplateData(moduleID);
            // The added row has a caption but no file name. Being the last row, it is the one that
            // gets the manage handler.
            dt.Rows.Add("打印模板管理");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                BarButtonItem item = new BarButtonItem();
                item.Caption = dt.Rows[i][0].ToString();
                item.Tag = dt.Rows[i][1];
                // Example: two templates make three rows; rows 0 and 1 get preview and row 2 gets
                // manage.
                item.ItemClick += i < dt.Rows.Count - 1 ? preview : manage;
                pm.AddItem(item);
            }
        }

        /// <summary>模板和模板管理只在浏览时可用</summary>
        public static void SetPrintManageButtonEnable(EditStatus status, PopupMenu menu)
        {
            // Entries from index 2 onward are the templates and the management entry, so preview
            // and design keep their state.
            for (int i = 2; i < menu.ItemLinks.Count; i++)
                menu.ItemLinks[i].Item.Enabled = status == EditStatus.Browse;
        }

        public static DataTable GetTemplateData(string moduleID)
        {
            return DbHelper.Query("SELECT TemplateName, FileName FROM PrintTemplate WHERE ModuleID=@p0 ORDER BY rowid", moduleID);
        }

        /// <summary>没有权限（键）时清空各表中所列的字段</summary>
        public static void HidePriceFieldsValueByRightWhenPrint(DataSet ds, Dictionary<string, List<string>> fields)
        {
            // Each key is a right. Without that right, every listed field in every table of the
            // set is set to DBNull, so a field listed under a missing right is blanked in both
            // master and detail tables.
            foreach (KeyValuePair<string, List<string>> right in fields)
                if (!AccessRightManager.IsHaveRight(right.Key))
                    foreach (DataTable t in ds.Tables)
                        foreach (string f in right.Value)
                            if (t.Columns.Contains(f))
                                foreach (DataRow r in t.Rows)
                                    r[f] = DBNull.Value;
        }

        /// <summary>单据打印次数加一，并写入打印数据的主表</summary>
        public static void BillPrintRePrintUpdate(DataSet ds, string moduleID, string billID)
        {
            // moduleID names both the table and its ID column, for example table MasterPlan with
            // column MasterPlanID. The scalar comes from the trailing SELECT, so it is the count
            // after the increment.
            object times = DbHelper.Scalar(string.Format("UPDATE [{0}] SET PrintTimes=IFNULL(PrintTimes,0)+1 WHERE [{0}ID]=@p0; SELECT PrintTimes FROM [{0}] WHERE [{0}ID]=@p0", moduleID), billID);
            // Only the first table of the set receives the new count, on every one of its rows.
            foreach (DataRow r in ds.Tables[0].Rows)
                r["PrintTimes"] = times;
        }
    }
}
