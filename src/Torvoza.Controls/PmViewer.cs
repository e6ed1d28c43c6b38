/*
 * Grid control for a bill's PM rows, each holding a PM number, goods, color, inner length and pack
 * count. Data is pulled lazily: reading DataSource or becoming visible before a table has been
 * assigned raises GetPmData. Assigning DataSource sets IsInit, so later reads return the stored
 * table without raising it again. Entering a PM number looks it up in Pm joined with Goods, and a
 * valid edit then raises PmSynchronizeToBillDetail with the whole table. Deleting a row zeroes its
 * pack count and raises PmBeforeDeleteRow before the row goes.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;
using Torvoza.Common;
using Torvoza.Fgs.Agent;

namespace Torvoza.Controls
{
    /// <summary>
    /// PM录单表格：PM号、包数及每包的尺码数量
    /// </summary>
    public class PmViewer : UserControl
    {
        public event EventHandler<CommonCustomerEventArgs> GetPmData;
        public event EventHandler<CommonCustomerEventArgs> PmValidateEditor;
        public event EventHandler<CommonCustomerEventArgs> PmSynchronizeToBillDetail;
        public event KeyEventHandler PmBeforeDeleteRow;
        private DevGridControl gridControl1 = new DevGridControl { Dock = DockStyle.Fill };
        private DevGridView gridView1 = new DevGridView { AllowAddRow = true, AllowDeleteRow = true, ShowDeleteMessage = true };
        private DataTable dataSource;
        /// <summary>
        /// Holds the result of the last validation and is cleared after every cell change, so only
        /// a change that just passed validation is synchronized.
        /// </summary>
        private bool valid;

        public PmViewer()
        {
            this.gridView1.OptionsBehavior.Editable = false;
            this.gridView1.ValidatingEditor += this.gridView1_ValidatingEditor;
            this.gridView1.CellValueChanged += delegate
            {
                if (this.valid && this.PmSynchronizeToBillDetail != null) this.PmSynchronizeToBillDetail(this, new CommonCustomerEventArgs { Data = this.dataSource });
                this.valid = false;
            };
            this.gridView1.BeforeDeleteRow += delegate(int rowHandle)
            {
                // The zero is written before the handler runs, so a PmBeforeDeleteRow handler
                // reading the table sees this row with no packs. Returning true always lets the
                // delete go ahead.
                this.gridView1.GetDataRow(rowHandle)["Quantity"] = 0;
                if (this.PmBeforeDeleteRow != null) this.PmBeforeDeleteRow(this, new KeyEventArgs(Keys.Delete));
                return true;
            };
            this.gridControl1.MainView = this.gridView1;
            this.Controls.Add(this.gridControl1);
        }

        public bool IsInit { get; set; }

        /// <summary>PM行；未拉取时先拉取本单的数据</summary>
        public DataTable DataSource
        {
            get
            {
                // If no handler assigns DataSource, this returns null and GetPmData is raised
                // again on the next read.
                if (!this.IsInit && this.GetPmData != null) this.GetPmData(this, new CommonCustomerEventArgs());
                return this.dataSource;
            }
            set
            {
                this.gridControl1.DataSource = this.dataSource = value;
                this.IsInit = true;
                GenericCommon.GridViewSetCaption(this.gridView1, "", new string[] { "PmNo", "Goods_No", "ColorID", "Long", "Quantity" }, new string[] { "PM号", "货号", "颜色", "内长", "包数" });
                foreach (GridColumn c in this.gridView1.Columns)
                    c.OptionsColumn.AllowEdit = c.FieldName == "PmNo" || c.FieldName == "Quantity";
            }
        }

        public bool Editable
        {
            set { this.gridView1.OptionsBehavior.Editable = value; }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (this.Visible && !this.IsInit && this.GetPmData != null) this.GetPmData(this, new CommonCustomerEventArgs());
        }

        private void gridView1_ValidatingEditor(object sender, BaseContainerValidateEditorEventArgs e)
        {
            CommonCustomerEventArgs a = new CommonCustomerEventArgs();
            if (this.PmValidateEditor != null) this.PmValidateEditor(this, a);
            // A subscriber can set Cancel to reject any edit. The PM lookup runs only for the PmNo
            // column, and only when the edit was not cancelled.
            if (!a.Cancel && this.gridView1.FocusedColumn.FieldName == "PmNo")
            {
                DataTable dt = DbHelper.Query("SELECT * FROM Pm JOIN Goods USING (Goods_No) WHERE PmNo = @p0", e.Value);
                // The first matching Pm row is handed to CopyDataRow for the focused row. With no
                // match, the edit is cancelled and the error text names the unknown number.
                if (dt.Rows.Count > 0) GenericCommon.CopyDataRow(this.gridView1.GetFocusedDataRow(), dt.Rows[0]);
                else e.ErrorText = "PM号不存在：" + e.Value;
                a.Cancel = dt.Rows.Count == 0;
            }
            // An invalid result keeps the editor showing ErrorText. The same value in valid
            // decides whether the following CellValueChanged synchronizes.
            e.Valid = this.valid = !a.Cancel;
        }

        public void PostEditor()
        {
            this.gridView1.PostEditor();
        }

        /// <summary>扫描的包数加到该PM号的行，没有时加一行</summary>
        public void MergeDataSource(DataRow pmRow)
        {
            // Single quotes in the PM number are doubled so the Select filter remains a valid
            // string literal.
            DataRow[] rs = this.dataSource.Select("PmNo = '" + pmRow["PmNo"].ToString().Replace("'", "''") + "'");
            DataRow r = rs.Length > 0 ? rs[0] : this.dataSource.Rows.Add();
            // The sum is taken before the copy and written back after it, so the copied Quantity
            // does not replace the total. Example: scanning 2 packs of P1 onto a P1 row holding 3
            // leaves 5.
            int packs = ConvertService.ConvertToInt(r["Quantity"]) + ConvertService.ConvertToInt(pmRow["Quantity"]);
            GenericCommon.CopyDataRow(r, pmRow);
            r["Quantity"] = packs;
        }
    }
}
