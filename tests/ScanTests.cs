using System.Data;
using System.Reflection;
using System.Windows.Forms;
using Torvoza.Controls;
using Torvoza.Eip;
using Xunit;

namespace Tests
{
    public class ScanTests : FormTest
    {
        private DataTable Lines { get { return ((DataTable)this.View("dgGoodsDetail").GridControl.DataSource); } }
        private DataTable Sizes { get { return ((DataTable)this.View("dgSizeDetail").GridControl.DataSource); } }
        private PmViewer Pm { get { return this.Field<PmViewer>("pmViewer1"); } }
        private DevGridView PmView { get { return (DevGridView)((DevGridControl)this.Pm.Controls[0]).MainView; } }

        private static void Key(Control c, Keys k)
        {
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { new KeyEventArgs(k) });
            Application.DoEvents();
        }

        private void Scan(string code, int qty = 1)
        {
            this.Get<TextBox>("txtQuantity").Text = qty.ToString();
            this.Get<TextBox>("txtBarcode").Text = code;
            Key(this.Get<TextBox>("txtBarcode"), Keys.Enter);
        }

        private object Qty(string goodsNo, string field = "Quantity")
        {
            DataRow[] g = this.Lines.Select("Goods_No = '" + goodsNo + "'");
            if (g.Length == 0) return null;
            return field[0] != 'S' ? g[0][field] : this.Sizes.Select("MasterPlanGoodsID = '" + g[0]["MasterPlanGoodsID"] + "'")[0][field];
        }

        private void NewPmBill()
        {
            Sql("INSERT INTO Pm (PmNo, Goods_No, ColorID, Long, S1, S2, S3) VALUES ('P01', 'G001', '01', '', 1, 2, 1), ('P02', 'G002', '02', '', 0, 1, 1)");
            this.Open();
            this.Click("New");
            Key(this.Form, Keys.F5);
        }

        [Fact]
        public void ScanAddsLinesAndSizes()
        {
            this.Open();
            this.Click("New");
            this.Scan("6900010101");
            this.Scan("6900010102", 2);
            this.Scan("6900020201");
            this.Scan("123");
            Assert.Equal(2, this.Lines.Select().Length);
            Assert.Equal(3, this.Qty("G001"));
            Assert.Equal(2, this.Qty("G001", "S2"));
            Assert.Equal(199m, this.Qty("G001", "DpPrice"));
            Assert.Equal("条码不存在：123", this.Messages[0]);
            this.Click("Save");
            Assert.Equal(4L, Value("SELECT SUM(S1 + IFNULL(S2, 0)) FROM MasterPlanDetail d JOIN MasterPlanGoods g ON g.MasterPlanGoodsID = d.MasterPlanGoodsID"));
        }

        [Fact]
        public void PmEntryAddsPacksAndIsSaved()
        {
            this.NewPmBill();
            this.Scan("P01", 2);
            Assert.Equal(8, this.Qty("G001"));
            Assert.Equal(4, this.Qty("G001", "S2"));
            this.PmView.NewRow();
            this.Type(this.PmView, "PmNo", "P02");
            this.Type(this.PmView, "Quantity", "3");
            Assert.Equal(6, this.Qty("G002"));
            this.Click("Save");
            string id = this.Get<Control>("txtMasterPlanID").Text;
            Assert.Equal(5L, Value("SELECT SUM(Quantity) FROM PmDetail WHERE PmBill = 'MasterPlan' AND BillID = @p0", id));
            this.Form.Dispose();
            this.Open(id);
            ((TabControl)this.Get<TabControl>("xtraTabControl2")).SelectedIndex = 1;
            Assert.Equal(2, this.PmView.RowCount);
        }

        [Fact]
        public void RemovalIsRefusedWhenNotOnTheBillOrBelowZero()
        {
            Sql("INSERT INTO Barcode VALUES ('6900010201', 'G001', '02', '', 1)");
            this.Open();
            this.Click("New");
            this.Scan("6900010101", 2);
            this.Scan("6900020201", -1);
            this.Scan("6900010201", -1);
            this.Scan("6900010101", -3);
            Assert.Equal(3, this.Messages.Count);
            Assert.Equal(2, this.Qty("G001"));
            Assert.Null(this.Qty("G002"));
            this.Scan("6900010101", -2);
            Assert.Equal(0, this.Qty("G001"));
        }

        [Fact]
        public void NeatCodeModeFillsEverySizeOfTheClass()
        {
            this.Open();
            this.Click("New");
            Key(this.Form, Keys.F4);
            this.Scan("6900010102", 2);
            Assert.Equal(8, this.Qty("G001"));
            Assert.Equal(2, this.Qty("G001", "S4"));
            Key(this.Form, Keys.F4);
            this.Scan("6900010102");
            Assert.Equal(3, this.Qty("G001", "S2"));
        }

        [Fact]
        public void PmPacksMergeAndRebuildTheLines()
        {
            this.NewPmBill();
            this.Scan("P01", 2);
            this.Scan("P01");
            Assert.Equal(12, this.Qty("G001"));
            this.PmView.FocusedRowHandle = 0;
            this.Type(this.PmView, "Quantity", "1");
            Assert.Equal(4, this.Qty("G001"));
            Assert.Equal(2, this.Qty("G001", "S2"));
            Key(this.Form, Keys.F5);
            this.Answer(DialogResult.No);
            this.Scan("6900020201");
            Assert.Null(this.Qty("G002"));
        }

        [Fact]
        public void PmIsRefusedOnABillWithPlainLines()
        {
            this.NewPmBill();
            Key(this.Form, Keys.F5);
            this.Scan("6900020201");
            Key(this.Form, Keys.F5);
            this.Scan("P01");
            Assert.Null(this.Qty("G001"));
            Assert.Equal("本单已有非PM录入的商品，不能PM录单！", this.Messages[0]);
        }

        [Fact]
        public void DeletingAPmRowTakesItsQuantitiesOff()
        {
            this.NewPmBill();
            this.Scan("P01", 2);
            this.Scan("P02");
            this.PmView.FocusedRowHandle = 0;
            this.Answer(DialogResult.Yes);
            Key(this.PmView.GridControl.Controls[0], Keys.Delete);
            Assert.Null(this.Qty("G001"));
            Assert.Equal(2, this.Qty("G002"));
            Assert.Equal(1, this.PmView.RowCount);
        }
    }
}
