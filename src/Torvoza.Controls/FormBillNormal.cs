/*
 * Base form for bills, built entirely in code. It has a navigation bar, a status bar docked at the
 * bottom and a tab control with a list page and a detail page. The list page holds a top filter
 * panel and a read-only bill list grid filling the rest, while the detail page starts empty for
 * derived forms to fill. The protected controls are what derived forms and the toolbar and menu
 * managers work with. DataSource reads or replaces the table behind the list grid.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using Torvoza.Common;

namespace Torvoza.Controls
{
    /// <summary>
    /// 单据窗体基类：上方工具栏，列表页（过滤面板和单据列表）与明细页，下方状态栏
    /// </summary>
    public class FormBillNormal : Form
    {
        protected Bar barNavigation;
        protected Bar barStatus;
        protected ImageList imageList1;
        protected PopupMenu popupMenu1;
        protected PopupMenu popupMenuContext;
        protected XtraTabControl xtraTabControl1;
        protected XtraTabPage xtraTabPage1;
        protected XtraTabPage xtraTabPage2;
        protected PanelControl panelControl1;
        protected DevGridControl devGridControl1;
        protected DevGridView devGridView1;
        /// <summary>
        /// Starts in Browse. The property only stores the value, so changing it does not update the
        /// toolbar; ToolbarManager.SetBarItemStatus must be called separately.
        /// </summary>
        private EditStatus _CurrentEditStatus = EditStatus.Browse;
        private bool _ShowContextMenu = true;

        public FormBillNormal()
        {
            this.barNavigation = new Bar();
            this.barStatus = new Bar();
            this.imageList1 = new ImageList();
            this.popupMenu1 = new PopupMenu();
            this.popupMenuContext = new PopupMenu();
            this.xtraTabControl1 = new XtraTabControl();
            this.xtraTabPage1 = new XtraTabPage();
            this.xtraTabPage2 = new XtraTabPage();
            this.panelControl1 = new PanelControl();
            this.devGridControl1 = new DevGridControl();
            this.devGridView1 = new DevGridView();

            this.barNavigation.Name = "barNavigation";
            this.barStatus.Name = "barStatus";
            this.barStatus.Dock = DockStyle.Bottom;
            this.devGridView1.Name = "devGridView1";
            // The bill list is read-only, so DevGridView's Down and Delete handling never adds or
            // removes rows in it.
            this.devGridView1.OptionsBehavior.Editable = false;
            this.devGridControl1.Name = "devGridControl1";
            this.devGridControl1.Dock = DockStyle.Fill;
            this.devGridControl1.MainView = this.devGridView1;
            this.panelControl1.Dock = DockStyle.Top;
            this.panelControl1.Height = 118;
            this.xtraTabPage1.Name = "xtraTabPage1";
            this.xtraTabPage1.Text = "列表";
            this.xtraTabPage1.Controls.Add(this.devGridControl1);
            // The panel is added after the grid, so it docks to the top first and the grid fills
            // what is left.
            this.xtraTabPage1.Controls.Add(this.panelControl1);
            this.xtraTabPage2.Name = "xtraTabPage2";
            this.xtraTabPage2.Text = "明细";
            this.xtraTabControl1.Name = "xtraTabControl1";
            this.xtraTabControl1.Dock = DockStyle.Fill;
            this.xtraTabControl1.TabPages.AddRange(new XtraTabPage[] { this.xtraTabPage1, this.xtraTabPage2 });
            // Controls added later are docked first, so both bars claim their edges before the tab
            // control fills the remaining area.
            this.Controls.Add(this.xtraTabControl1);
            this.Controls.Add(this.barNavigation);
            this.Controls.Add(this.barStatus);
        }

        /// <summary>
        /// 单据列表的数据源
        /// </summary>
        public DataTable DataSource
        {
            // Returns null when the list is bound to anything other than a DataTable.
            get { return this.devGridControl1.DataSource as DataTable; }
            set { this.devGridControl1.DataSource = value; }
        }

        public EditStatus CurrentEditStatus
        {
            get { return this._CurrentEditStatus; }
            set { this._CurrentEditStatus = value; }
        }

        public bool ShowContextMenu
        {
            get { return this._ShowContextMenu; }
            set { this._ShowContextMenu = value; }
        }
    }
}
