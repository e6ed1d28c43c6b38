/*
 * An entry control for scanning. Enter in the code box looks up the code in the Barcode table, or
 * in the Pm table in PM mode, joined with Goods. It stores the found row along with its goods
 * number, color, long and size column, then raises ScanCompleted. In PM mode ScanPmBefore runs
 * first and can cancel the lookup. Keys passed to SwitchMode toggle whole-size or PM mode.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Torvoza.Common;
using Torvoza.Core;
using Torvoza.Fgs.Agent;

namespace Torvoza.Eip
{
    /// <summary>
    /// 条码扫描：条码框和数量框（负数为减少），F4整码、F5 PM录单
    /// </summary>
    public class BarcodeScan : UserControl
    {
        public event EventHandler<EventArgs> ScanCompleted;
        public event EventHandler<CommonCustomerEventArgs> ScanPmBefore;
        private Label lblMode = new Label { Text = "条码" };
        private TextBox txtBarcode = new TextBox { Name = "txtBarcode", Width = 200 };
        private TextBox txtQuantity = new TextBox { Name = "txtQuantity", Text = "1" };

        public BarcodeScan()
        {
            this.txtBarcode.KeyDown += delegate(object s, KeyEventArgs e) { if (e.KeyCode == Keys.Enter) this.Scan(); };
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
            panel.Controls.AddRange(new Control[] { this.lblMode, this.txtBarcode, new Label { Text = "数量" }, this.txtQuantity });
            this.Controls.Add(panel);
        }

        public bool IsSupportPmMode { get; set; }
        public bool IsSupportNeatCodeMode { get; set; }
        public bool IsPmScan { get; private set; }
        public bool IsByNeatCodeScan { get; private set; }
        public int Quantity { get; private set; }
        public string GoodsNo { get; private set; }
        public string ColorID { get; private set; }
        public string LongNo { get; private set; }
        public string SizeFieldName { get; private set; }
        public DataRow PmRow { get; private set; }
        public DataRow Row { get; private set; }

        /// <summary>F4切换整码扫描，F5切换PM录单</summary>
        public void SwitchMode(KeyEventArgs e)
        {
            // && binds tighter than ||, so the branch runs for F4 with whole-size support or F5
            // with PM support.
            if (e.KeyCode == Keys.F4 && this.IsSupportNeatCodeMode || e.KeyCode == Keys.F5 && this.IsSupportPmMode)
            {
                // Pressing one mode's key turns the other mode off, and pressing the same key
                // again switches that mode off. For example, F4 while PM is on turns whole-size on
                // and PM off.
                this.IsByNeatCodeScan = e.KeyCode == Keys.F4 && !this.IsByNeatCodeScan;
                this.IsPmScan = e.KeyCode == Keys.F5 && !this.IsPmScan;
                this.lblMode.Text = this.IsPmScan ? "PM号" : this.IsByNeatCodeScan ? "整码" : "条码";
            }
        }

        private void Scan()
        {
            string code = this.txtBarcode.Text.Trim();
            // The box is cleared before any check, so rejected codes are also wiped.
            this.txtBarcode.Clear();
            this.Quantity = ConvertService.ConvertToInt(this.txtQuantity.Text);
            CommonCustomerEventArgs e = new CommonCustomerEventArgs();
            // An empty code or a zero quantity stops here without raising any event.
            if (code.Length == 0 || this.Quantity == 0) return;
            if (this.IsPmScan && this.ScanPmBefore != null) this.ScanPmBefore(this, e);
            if (e.Cancel) return;
            string table = this.IsPmScan ? "Pm" : "Barcode";
            // The entered quantity comes back as a Quantity column. In PM mode that is the package
            // count that BillGetDataByPmScan multiplies by each size. Whole-size mode uses the
            // same barcode query.
            DataTable dt = DbHelper.Query("SELECT *, @p1 AS Quantity FROM " + table + " JOIN Goods USING (Goods_No) WHERE " + (this.IsPmScan ? "PmNo" : table) + " = @p0", code, this.Quantity);
            if (dt.Rows.Count == 0)
            {
                BusinessCommon.ShowMessage((this.IsPmScan ? "PM号" : "条码") + "不存在：" + code, "");
                return;
            }
            DataRow r = this.Row = this.PmRow = dt.Rows[0];
            this.GoodsNo = r["Goods_No"].ToString();
            this.ColorID = r["ColorID"].ToString();
            this.LongNo = r["Long"].ToString();
            // PM mode starts at S10 and steps down past zero columns, stopping at S1: if S4 to S10
            // are zero and S3 = 2, the result is S3. Barcode mode takes the index from SizeNo, so
            // 4 gives S4.
            int n = this.IsPmScan ? 10 : ConvertService.ConvertToInt(r["SizeNo"]);
            while (this.IsPmScan && n > 1 && ConvertService.ConvertToInt(r["S" + n]) == 0) n--;
            this.SizeFieldName = "S" + n;
            if (this.ScanCompleted != null) this.ScanCompleted(this, e);
            // Handlers set Cancel to report that the bill has no quantity left to reduce.
            if (e.Cancel) BusinessCommon.ShowMessage("本单没有可减的数量：" + code, "");
        }
    }
}
