/*
 * Picker dialog. Before showing it, the caller sets the table, the field and caption lists, the
 * filter field and the title. On load the grid gets one column per field over a DataView of the
 * table. Typing narrows the view with a LIKE filter on FilterFieldID. The OK button, or a
 * double-click on a data row, stores that row in DataRowReturn and sets DialogResult to OK.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Torvoza.Common;

namespace Torvoza.Controls
{
    /// <summary>
    /// 选择窗体：按FilterFieldID过滤FilterTable，确定返回所选行
    /// </summary>
    public class SelectForm : Form
    {
        private TextBox txtFilter = new TextBox();
        private DataGridView grid = new DataGridView();
        private DataView _View;

        public string FilterFieldID { get; set; }
        public string FilterTagID { get; set; }
        public DataTable FilterTable { get; set; }
        public string[] FieldCaptionList { get; set; }
        public string[] FieldList { get; set; }
        public DataRow DataRowReturn { get; private set; }

        public SelectForm()
        {
            Button btnOK = new Button();
            btnOK.Text = "确定";
            btnOK.Dock = DockStyle.Bottom;
            btnOK.Click += delegate { this.ReturnRow(); };
            this.grid.Dock = DockStyle.Fill;
            this.grid.ReadOnly = true;
            this.grid.AllowUserToAddRows = false;
            this.grid.AutoGenerateColumns = false;
            this.grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.grid.CellDoubleClick += delegate(object sender, DataGridViewCellEventArgs e) { if (e.RowIndex >= 0) this.ReturnRow(); };
            this.txtFilter.Dock = DockStyle.Top;
            this.txtFilter.TextChanged += delegate
            {
                // [ is escaped first, otherwise the brackets added for % and * would be escaped
                // again. Quotes are doubled, so typed text matches literally; for example, 50%
                // becomes LIKE '%50[%]%'.
                this._View.RowFilter = string.Format("{0} LIKE '%{1}%'", this.FilterFieldID, this.txtFilter.Text.Replace("'", "''").Replace("[", "[[]").Replace("%", "[%]").Replace("*", "[*]"));
            };
            this.Controls.Add(this.grid);
            this.Controls.Add(this.txtFilter);
            this.Controls.Add(btnOK);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Load += delegate
            {
                this.Text = this.FilterTagID;
                // The view is created on load, so the filter properties must be set before the
                // form is shown.
                this._View = new DataView(this.FilterTable);
                // FieldCaptionList needs at least as many entries as FieldList, since captions are
                // read by the same index.
                for (int i = 0; i < this.FieldList.Length; i++)
                    this.grid.Columns.Add(new DataGridViewTextBoxColumn() { DataPropertyName = this.FieldList[i], HeaderText = this.FieldCaptionList[i] });
                this.grid.DataSource = this._View;
            };
        }

        private void ReturnRow()
        {
            if (this.grid.CurrentRow == null && this._View.Count == 0) return;
            // With no current row but a non-empty view, the first row is returned. The grid is
            // bound to the view, so its row index is also the view index.
            this.DataRowReturn = this._View[this.grid.CurrentRow == null ? 0 : this.grid.CurrentRow.Index].Row;
            this.DialogResult = DialogResult.OK;
        }
    }
}
