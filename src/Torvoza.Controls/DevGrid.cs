/*
 * Grid control and view used by bill forms. The view adds keyboard editing: Down on the last row,
 * or in an empty grid, appends a row to the bound DataTable and focuses it. Delete removes the
 * focused row after an optional Yes/No prompt and a veto check by BeforeDeleteRow subscribers.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;

namespace Torvoza.Controls
{
    /// <summary>
    /// 单据表格
    /// </summary>
    public class DevGridControl : GridControl
    {
    }

    /// <summary>
    /// 单据表格视图：↓键在最后一行新增行，Delete键删除当前行
    /// </summary>
    public class DevGridView : GridView
    {
        public delegate bool OnBeforeDeleteRowEventHander(int rowHandle);
        public event OnBeforeDeleteRowEventHander BeforeDeleteRow;

        public bool AllowAddRow { get; set; }
        public bool AllowDeleteRow { get; set; }
        public bool AllowSetEditColumnColor { get; set; }
        public bool DisplayZeros { get; set; }
        public bool ShowDeleteMessage { get; set; }

        /// <summary>
        /// 新增一行并聚焦，引发InitNewRow
        /// </summary>
        public void NewRow()
        {
            // Only a DataTable source is supported; with any other source or no grid control,
            // nothing is added.
            DataTable dt = this.GridControl == null ? null : this.GridControl.DataSource as DataTable;
            if (dt == null) return;
            DataRow r = dt.NewRow();
            dt.Rows.Add(r);
            // The table index is mapped to a row handle because sorting or filtering can show the
            // new row at a different position.
            this.FocusedRowHandle = this.GetRowHandle(dt.Rows.IndexOf(r));
            this.RaiseInitNewRow(this.FocusedRowHandle);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Keys already handled by the base class are ignored, and so is every key on a
            // read-only view, which therefore never adds or deletes rows.
            if (e.Handled || !this.OptionsBehavior.Editable) return;
            if (e.KeyCode == Keys.Down && this.AllowAddRow && (this.RowCount == 0 || this.FocusedRowHandle == this.RowCount - 1))
            {
                this.NewRow();
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Delete && this.AllowDeleteRow && this.FocusedRowHandle >= 0)
            {
                e.Handled = true;
                if (this.ShowDeleteMessage && MessageBox.Show("是否删除当前行？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
                // A subscriber returning false cancels the delete; with no subscriber the row is
                // deleted.
                if (this.BeforeDeleteRow != null && !this.BeforeDeleteRow(this.FocusedRowHandle)) return;
                this.DeleteRow(this.FocusedRowHandle);
            }
        }
    }
}
