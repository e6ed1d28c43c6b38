/*
 * Tests barcode and PM entry on a new plan. Scan sets a quantity and a code and sends Enter to the
 * barcode box, and Qty reads totals from the form's private DataSet. New seeds one barcode and
 * three PM rows. F5 switches to PM entry, and F4 is pressed before a scan that fills every size.
 * Messages collects the refusals and questions the scans raise.
 */
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using Torvoza.Controls;
using Xunit;

namespace Tests
{
    public class ScanTests : FormTest
    {
        /// <summary>
        /// The PM grid is the first control inside the private pmViewer1.
        /// </summary>
        private DevGridView PmView { get { return (DevGridView)((DevGridControl)this.Field<PmViewer>("pmViewer1").Controls[0]).MainView; } }

        private static void Key(Control c, Keys k)
        {
            // OnKeyDown is protected, so the key is raised by reflection.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { new KeyEventArgs(k) });
        }

        private void Scan(string code, int qty = 1)
        {
            this.Get<TextBox>("txtQuantity").Text = qty.ToString();
            this.Get<TextBox>("txtBarcode").Text = code;
            Key(this.Get<TextBox>("txtBarcode"), Keys.Enter);
        }

        private object Qty(string goodsNo, string field = "Quantity")
        {
            DataSet ds = this.Field<DataSet>("_DsMain");
            // Table 1 holds goods lines and table 2 size rows, and an S field is read from the
            // first size row linked by MasterPlanGoodsID. The helper returns null when the goods
            // has no line.
            foreach (DataRow g in ds.Tables[1].Select("Goods_No = '" + goodsNo + "'"))
                return field[0] != 'S' ? g[field] : ds.Tables[2].Select("MasterPlanGoodsID = '" + g["MasterPlanGoodsID"] + "'")[0][field];
            return null;
        }

        private void New(bool pm = false)
        {
            // Per unit, P01 adds 1 + 2 + 1 = 4 pieces, P02 0 + 1 + 1 = 2 and P'03 1 + 3 + 0 = 4.
            // The quote in P'03, and in a barcode Long later on, checks codes that contain quotes.
            Sql("INSERT INTO Barcode VALUES ('6900010201', 'G001', '02', '', 1); INSERT INTO Pm (PmNo, Goods_No, ColorID, Long, S1, S2, S3) VALUES ('P01', 'G001', '01', '', 1, 2, 1), ('P02', 'G002', '02', '', 0, 1, 1), ('P''03', 'G002', '01', '', 1, 3, 0)");
            this.Open();
            this.Click("New");
            if (pm) Key(this.Form, Keys.F5);
        }

        [Fact]
        public void ScanFillsTheBill()
        {
            this.New();
            this.Type(this.View("dgGoodsDetail"), "Goods_No", "G001");
            this.Scan("6900010101");
            Assert.Equal(1, this.View("dgSizeDetail").RowCount);
            this.Scan("6900010102", 2);
            this.Scan("6900020201");
            this.Scan("123");
            // 1 from the first scan plus 2 from the second; 6900020201 adds nothing to G001, and
            // 123 is unknown and raises the first message.
            Assert.Equal(3, this.Qty("G001"));
            Assert.Equal(2, this.Qty("G001", "S2"));
            Assert.Equal("条码不存在：123", this.Messages[0]);
        }

        [Fact]
        public void PmEntry()
        {
            this.New(true);
            this.Scan("P01", 2);
            // 2 × 4 = 8 pieces from P01; then P02 with quantity 3 gives 3 × 2 = 6.
            Assert.Equal(8, this.Qty("G001"));
            this.PmView.NewRow();
            this.Type(this.PmView, "PmNo", "P02");
            this.Type(this.PmView, "Quantity", "3");
            Assert.Equal(6, this.Qty("G002"));
            this.Click("Save");
            string id = this.Get<Control>("txtMasterPlanID").Text;
            // PmDetail stores the entered PM quantities: 2 + 3 = 5.
            Assert.Equal(5L, Value("SELECT SUM(Quantity) FROM PmDetail"));
            this.Form.Dispose();
            this.Open(id);
            this.Click("Modify");
            this.Answer(DialogResult.No);
            this.Scan("6900020201");
            // A plain scan on a bill with PM data asks to clear it, and answering No keeps both PM
            // rows.
            Assert.Equal("将清空PM录单数据，是否继续？", this.Messages[this.Messages.Count - 1]);
            this.Get<TabControl>("xtraTabControl2").SelectedIndex = 1;
            Assert.Equal(2, this.PmView.RowCount);
        }

        [Fact]
        public void RemovalChecks()
        {
            this.New();
            this.Scan("6900010101", 2);
            this.Scan("6900020201", -1);
            this.Scan("6900010201", -1);
            // Removing a code not on the bill, a colour not entered, or more than the 2 entered is
            // refused each time with a message, leaving 2.
            this.Scan("6900010101", -3);
            Assert.Equal(2, this.Qty("G001"));
            Assert.Equal(3, this.Messages.Count);
            this.Scan("6900010101", -2);
            Assert.Equal(0, this.Qty("G001"));
            Sql("INSERT INTO Barcode VALUES ('6900010199', 'G001', '01', '32''', 1)");
            this.Scan("6900010199", 2);
            this.Scan("6900010199", -1);
            Assert.Equal(1, this.Qty("G001"));
        }

        [Fact]
        public void NeatCodeFillsEverySize()
        {
            this.New();
            Key(this.Form, Keys.F4);
            this.Scan("6900010102", 2);
            // 2 in each of the four sizes gives 8.
            Assert.Equal(8, this.Qty("G001"));
            Assert.Equal(2, this.Qty("G001", "S4"));
        }

        [Fact]
        public void PmArithmeticAndDeletion()
        {
            this.New(true);
            this.Scan("P01", 2);
            this.Scan("P01");
            // Three P01 units give 3 × 4 = 12; setting the first PM row to 1 leaves S2 at 1 × 2.
            Assert.Equal(12, this.Qty("G001"));
            this.PmView.FocusedRowHandle = 0;
            this.Type(this.PmView, "Quantity", "1");
            Assert.Equal(2, this.Qty("G001", "S2"));
            this.Scan("P02", 2);
            this.Answer(DialogResult.Yes);
            Key(this.PmView.GridControl.Controls[0], Keys.Delete);
            // Deleting the focused P01 row, confirmed with Yes, removes G001 entirely, and G002
            // holds 2 × 2 = 4.
            Assert.Null(this.Qty("G001"));
            Assert.Equal(4, this.Qty("G002"));
            this.Scan("P'03");
            this.Scan("P'03", -2);
            // One P'03 adds 4 to reach 8; removing 2 when only 1 was entered is expected to leave
            // 8.
            Assert.Equal(8, this.Qty("G002"));
        }

        [Fact]
        public void PlainAndPmDoNotMix()
        {
            this.New(true);
            this.Scan("P01");
            Key(this.Form, Keys.F5);
            this.Answer(DialogResult.No);
            this.Scan("6900020201");
            this.Answer(DialogResult.Yes);
            this.Scan("6900020201");
            Key(this.Form, Keys.F5);
            this.Scan("P02");
            // No refuses the plain scan in PM mode, and Yes lets it through. Back in PM mode, P02
            // adds nothing, so G002 stays at the 1 from the plain scan.
            Assert.Equal(1, this.Qty("G002"));
        }
    }
}
