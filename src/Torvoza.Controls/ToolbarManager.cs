/*
 * Builds and controls the bill navigation toolbar and the status bar. CreateItem makes each
 * button, names it after its ToolbarItems value and gives it a same-named image when the image
 * list has one. It also records the button in a dictionary, so later calls can find, enable or
 * place it by value. Buttons with a menu get a drop-down popup of caption-only sub-items. The
 * status text item is created on first assignment.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Torvoza.Common;

namespace Torvoza.Controls
{
    /// <summary>
    /// 单据工具栏和状态栏
    /// </summary>
    public class ToolbarManager
    {
        private Bar _BarNavigation;
        private Bar _BarStatus;
        private ImageList _Images;
        private BarStaticItem _StatusItem;
        /// <summary>
        /// Holds one button per value; creating the same value again replaces the entry, so lookups
        /// return the newest button.
        /// </summary>
        private Dictionary<ToolbarItems, BarItem> _Items = new Dictionary<ToolbarItems, BarItem>();

        public ToolbarManager(Bar barNavigation, ImageList images, Bar barStatus)
        {
            this._BarNavigation = barNavigation;
            this._Images = images;
            this._BarStatus = barStatus;
        }

        #region 工具栏
        /// <summary>
        /// 标准单据按钮：新增 … 导出；打印、导入、导出带下拉菜单
        /// </summary>
        public void InitToolbarNormal()
        {
            this.AddItem(ToolbarItems.New, "新增", null);
            this.AddItem(ToolbarItems.Modify, "修改", null);
            this.AddItem(ToolbarItems.Delete, "删除", null);
            this.AddItem(ToolbarItems.Save, "保存", null);
            this.AddItem(ToolbarItems.Cancel, "撤消", null);
            this.AddItem(ToolbarItems.Post, "审核", null);
            this.AddItem(ToolbarItems.Print, "打印", new string[] { "预览", "设计" });
            this.AddItem(ToolbarItems.Import, "导入", new string[] { "导入", "批量导入" });
            this.AddItem(ToolbarItems.Export, "导出", new string[] { "尺码横排", "尺码竖排" });
            this.AddItem(ToolbarItems.SelectFormat, "格式", null);
        }

        /// <summary>
        /// 在position按钮之前插入item（position不在工具栏上时加在最后）
        /// </summary>
        public void InsertToolBarItem(ToolbarItems position, ToolbarItems item)
        {
            // Only Determin gets a caption of its own; any other inserted item shows its enum
            // name.
            BarItem bar = this.CreateItem(item, item == ToolbarItems.Determin ? "确定" : item.ToString(), null);
            // When the position button was never created, the new item goes at the end of the bar.
            // Otherwise it goes in front of the position button's first link.
            int index = this._Items.ContainsKey(position) ? this._BarNavigation.ItemLinks.IndexOf(this._Items[position].Links[0]) : this._BarNavigation.ItemLinks.Count;
            this._BarNavigation.ItemLinks.Insert(index, bar);
        }

        private void AddItem(ToolbarItems item, string caption, string[] menu)
        {
            this._BarNavigation.AddItem(this.CreateItem(item, caption, menu));
        }

        private BarItem CreateItem(ToolbarItems item, string caption, string[] menu)
        {
            BarButtonItem bar = new BarButtonItem();
            bar.Name = item.ToString();
            bar.Caption = caption;
            // Images are matched by enum name; for example, an image keyed Save becomes the Save
            // button's glyph.
            if (this._Images != null && this._Images.Images.ContainsKey(bar.Name))
                bar.Glyph = this._Images.Images[bar.Name];
            if (menu != null)
            {
                PopupMenu pm = new PopupMenu();
                foreach (string text in menu)
                {
                    BarButtonItem sub = new BarButtonItem();
                    sub.Caption = text;
                    pm.AddItem(sub);
                }
                // Sub-items get no click handlers here; callers reach them through
                // DropDownControl, as the print menu builder does.
                bar.DropDownControl = pm;
            }
            this._Items[item] = bar;
            return bar;
        }

        public BarItem GetBarItem(ToolbarItems item)
        {
            BarItem bar;
            // Returns null for a value that was never created, such as Determin before
            // InsertToolBarItem.
            return this._Items.TryGetValue(item, out bar) ? bar : null;
        }

        public void SetBarItemEnable(ToolbarItems item, bool enable)
        {
            BarItem bar = this.GetBarItem(item);
            // Missing buttons are skipped, so status updates also work on toolbars that lack some
            // of them.
            if (bar != null) bar.Enabled = enable;
        }

        /// <summary>
        /// 浏览时可新增、修改、删除、审核、打印、导出；新增和修改时可保存、撤消、导入
        /// </summary>
        public void SetBarItemStatus(EditStatus status)
        {
            // New and Modify both count as editing: Save, Cancel and Import turn on and the six
            // browse buttons turn off. SelectFormat and Determin are left as they are in every
            // status.
            bool browse = status == EditStatus.Browse;
            foreach (ToolbarItems item in new ToolbarItems[] { ToolbarItems.New, ToolbarItems.Modify, ToolbarItems.Delete, ToolbarItems.Post, ToolbarItems.Print, ToolbarItems.Export })
                this.SetBarItemEnable(item, browse);
            foreach (ToolbarItems item in new ToolbarItems[] { ToolbarItems.Save, ToolbarItems.Cancel, ToolbarItems.Import })
                this.SetBarItemEnable(item, !browse);
        }
        #endregion

        #region 状态栏
        /// <summary>
        /// 状态栏文字
        /// </summary>
        public string StatusText
        {
            // Reads give an empty string until the first assignment creates the status item.
            get { return this._StatusItem == null ? "" : this._StatusItem.Caption; }
            set
            {
                // The item is created once and reused, so repeated assignments only change its
                // caption.
                if (this._StatusItem == null)
                {
                    this._StatusItem = new BarStaticItem();
                    this._BarStatus.AddItem(this._StatusItem);
                }
                this._StatusItem.Caption = value;
            }
        }
        #endregion
    }
}
