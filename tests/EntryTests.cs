/*
 * Exercises the plan-entry screen end to end through FormTest. Each test opens a new or seeded
 * bill, then drives toolbar items, grid cells and dialogs the way a user would. It then checks the
 * grid rows, the form's DataSet and the database. Dialog answers are queued with Answer before the
 * action that opens the dialog, because that action blocks until FormTest's timer closes the
 * dialog.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Torvoza.Controls;
using Xunit;

namespace Tests
{
    public class EntryTests : FormTest
    {
        /// <summary>
        /// Goods line grid; most tests type into its Goods_No and Supply_No columns through
        /// FormTest.Type.
        /// </summary>
        private DevGridView Goods { get { return this.View("dgGoodsDetail"); } }

        /// <summary>Answers the size form by typing one colour row of S and M into its new row.</summary>
        private void SizeForm(int s, int m)
        {
            // The answer runs inside the open size form. It starts on the first row, then for each
            // (column, text) pair stays on the current row, moves to that column and starts an
            // edit; moving CurrentCell commits the previous edit. Column 0 gets colour 01, and
            // columns 2 and 3 get the two counts. The save test later reads the second count back
            // from S2.
            this.Answer(f =>
            {
                DataGridView g = f.Controls.OfType<DataGridView>().First();
                g.CurrentCell = g.Rows[0].Cells[0];
                foreach (object[] cell in new[] { new object[] { 0, "01" }, new object[] { 2, s }, new object[] { 3, m } })
                {
                    g.CurrentCell = g.Rows[g.CurrentCell.RowIndex].Cells[(int)cell[0]];
                    g.BeginEdit(true);
                    g.EditingControl.Text = cell[1].ToString();
                }
                return DialogResult.OK;
            });
            // Queued before this call, since the form is modal and the call returns only once the
            // timer has answered it.
            this.Form.OpenSizeDetailForm();
        }

        [Fact]
        public void NewBillWithGoodsAndSizesSaves()
        {
            this.Open();
            this.Click("New");
            // A new bill shows a placeholder text in the ID box and starts with exactly one goods
            // line.
            Assert.Equal("新增状态", this.Get<TextEdit>("txtMasterPlanID").Text);
            Assert.Equal(1, this.Goods.RowCount);
            // The trailing space checks that the code is still found. The line is expected to be
            // filled with the goods name, supplier GY01 and today as delivery date.
            this.Type(this.Goods, "Goods_No", "G001 ");
            DataRow line = this.Goods.GetFocusedDataRow();
            Assert.Equal("男式衬衫", line["Goods_Name"]);
            Assert.Equal("GY01", line["Supply_No"]);
            Assert.Equal(DateTime.Today, line["Deliver_Date"]);
            this.SizeForm(2, 3);
            // Quantity is the sum of the sizes entered: 2 + 3 = 5.
            Assert.Equal(5, line["Quantity"]);
            Assert.Equal(1, this.View("dgSizeDetail").RowCount);
            Assert.Equal("黑色", this.View("dgSizeDetail").GetFocusedDataRow()["Color"]);
            // An extra blank line is added before saving; the count of one below shows it is not
            // stored.
            this.Goods.NewRow();
            this.Click("Save");
            Assert.Equal(1L, Value("SELECT COUNT(*) FROM MasterPlanGoods"));
            string id = this.Get<TextEdit>("txtMasterPlanID").Text;
            // On an empty table the first bill of the day is numbered 001, after MP and today's
            // date.
            Assert.Matches("^MP" + DateTime.Today.ToString("yyyyMMdd") + "001$", id);
            // After saving, the bill list focuses the new bill.
            Assert.Equal(id, this.View("devGridControl1").GetFocusedDataRow()["MasterPlanID"]);
            // 35 is the price under the default price options, the same as the first
            // PriceFollowsTheOptions case.
            Assert.Equal(35m, Value("SELECT Price FROM MasterPlanGoods WHERE MasterPlanID = @p0 AND Goods_No = 'G001' AND Quantity = 5", id));
            Assert.Equal(3, Value("SELECT S2 FROM MasterPlanDetail WHERE MasterPlanID = @p0 AND ColorID = '01' AND Long = ''", id));
            // One log entry for New and one for Save.
            Assert.Equal(2L, Value("SELECT COUNT(*) FROM OperateLog WHERE Operate IN ('新增', '保存')"));
            Assert.False(this.Item("Save").Enabled);
        }

        [Fact]
        public void ModifyAndSaveStoresTheRemark()
        {
            SeedBills();
            this.Open("MP20261201001");
            this.Click("Modify");
            // Modify puts focus in the inner editor of the manual number box.
            Assert.True(this.Get<TextEdit>("txtManual_ID").Controls[0].Focused);
            // ProcessDialogKey is protected, so it is called by reflection to send Enter as the
            // form would receive it; focus is expected to move on to the remark.
            typeof(Control).GetMethod("ProcessDialogKey", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(this.Get<TextEdit>("txtManual_ID"), new object[] { Keys.Enter });
            Assert.True(this.Get<MemoEdit>("txtRemark").ContainsFocus);
            this.Get<MemoEdit>("txtRemark").Text = "加急";
            this.Click("Save");
            Assert.Equal("加急", Value("SELECT Remark FROM MasterPlan WHERE MasterPlanID = 'MP20261201001'"));
            // The modifying operator matches the user ID set in FormTest.
            Assert.Equal("admin", Value("SELECT Modi_Operator FROM MasterPlan WHERE MasterPlanID = 'MP20261201001'"));
            // The goods line is saved unchanged with its quantity of 5.
            Assert.Equal(1L, Value("SELECT COUNT(*) FROM MasterPlanGoods WHERE MasterPlanID = 'MP20261201001' AND Quantity = 5"));
        }

        [Fact]
        public void ChangedOrClearedGoodsCodeDropsItsSizes()
        {
            SeedBills();
            this.Open("MP20261201001");
            this.Click("Modify");
            // Changing the code drops the old line's sizes, so the seeded quantity of 5 falls to
            // 0.
            this.Type(this.Goods, "Goods_No", "G002");
            Assert.Equal(0, this.Goods.GetFocusedDataRow()["Quantity"]);
            this.SizeForm(2, 3);
            // Clearing the code after new sizes were entered must drop those too, so nothing of
            // this bill is left in MasterPlanDetail after saving.
            this.Type(this.Goods, "Goods_No", "");
            this.Click("Save");
            Assert.Equal(0L, Value("SELECT COUNT(*) FROM MasterPlanDetail WHERE MasterPlanID = 'MP20261201001'"));
        }

        [Fact]
        public void CancelBringsBackTheStoredValues()
        {
            SeedBills();
            this.Open("MP20261201001");
            this.Click("Modify");
            this.Get<TextEdit>("txtManual_ID").Text = "X";
            // Yes is for the dialog Cancel opens; the stored manual number SG1 is expected back
            // and New enabled again.
            this.Answer(DialogResult.Yes);
            this.Click("Cancel");
            Assert.Equal("SG1", this.Get<TextEdit>("txtManual_ID").Text);
            Assert.True(this.Item("New").Enabled);
        }

        [Fact]
        public void SupplierIsPickedInTheSelectForm()
        {
            // Adds a second supplier so the select form has something besides GY01 to find.
            Sql("INSERT INTO Supply VALUES ('GY02', '锦绣', '锦绣制衣厂')");
            this.Open();
            this.Click("New");
            this.Type(this.Goods, "Goods_No", "G002");
            // In the select form the first text box gets a pattern and then GY02, the first button
            // is pressed and OK returned. The chosen row becomes the line's supplier.
            this.Answer(f => { f.Controls.OfType<TextBox>().First().Text = "GY*0"; f.Controls.OfType<TextBox>().First().Text = "GY02"; f.Controls.OfType<Button>().First().PerformClick(); return DialogResult.OK; });
            DataGridView g = (DataGridView)this.Goods.GridControl.Controls[0];
            this.Goods.FocusedColumn = this.Goods.Columns["Supply_No"];
            g.BeginEdit(true);
            // OnCellDoubleClick is protected; raising it on the Supply_No cell of row 0 while
            // editing opens the select form answered above.
            typeof(DataGridView).GetMethod("OnCellDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(g, new object[] { new DataGridViewCellEventArgs(g.Columns["Supply_No"].Index, 0) });
            g.EndEdit();
            // Both the code and the short name from the inserted supplier row are copied into the
            // line.
            Assert.Equal("GY02 锦绣", this.Goods.GetFocusedDataRow()["Supply_No"] + " " + this.Goods.GetFocusedDataRow()["Supply_Abv"]);
            this.Click("Save");
            Assert.Equal("GY02", Value("SELECT Supply_No FROM MasterPlanGoods"));
        }

        [Fact]
        public void EnterOnTheGoodsCodeFillsTheLine()
        {
            SeedBills();
            this.Open("MP20261202001");
            this.Goods.FocusedColumn = this.Goods.Columns["Goods_No"];
            Action<Keys> key = k => typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(this.Goods.GridControl.Controls[0], new object[] { new KeyEventArgs(k) });
            // The bill is only viewed, not modified; the test expects Enter to keep the stored
            // price of 50.
            key(Keys.Enter);
            Assert.Equal(50m, this.Goods.GetFocusedDataRow()["Price"]);
            this.Click("New");
            // Yes is for the dialog raised by the Delete key on the new bill's empty line; Delete
            // and Enter there must not fail.
            this.Answer(DialogResult.Yes);
            key(Keys.Delete);
            key(Keys.Enter);
            this.Goods.NewRow();
            // The code is set on the DataRow directly so that only the Enter key triggers the
            // lookup. It fills name, supplier GY01 and price 0, the default price of G002.
            this.Goods.GetFocusedDataRow()["Goods_No"] = "G002";
            this.Goods.FocusedColumn = this.Goods.Columns["Goods_No"];
            key(Keys.Enter);
            Assert.Equal("女式长裤 GY01 0", string.Join(" ", this.Goods.GetFocusedDataRow()["Goods_Name"], this.Goods.GetFocusedDataRow()["Supply_No"], this.Goods.GetFocusedDataRow()["Price"]));
        }

        [Fact]
        public void DeletingAGoodsLineDeletesItsSizes()
        {
            SeedBills();
            this.Open("MP20261201001");
            this.Click("Modify");
            this.Answer(DialogResult.Yes);
            DataGridView g = (DataGridView)this.Goods.GridControl.Controls[0];
            // OnKeyDown is protected; Delete on the grid asks for confirmation, answered Yes
            // above.
            typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(g, new object[] { new KeyEventArgs(Keys.Delete) });
            Assert.Equal(0, this.Goods.RowCount);
            // DataTable.Select() without arguments returns current rows only, so deleted size rows
            // are not counted.
            Assert.Equal(0, this.Field<DataSet>("_DsMain").Tables["MasterPlanDetail"].Select().Length);
            // The deleted line stays in the table as a deleted row: the plan date and the import pass it by.
            DateEdit date = this.Get<DateEdit>("deDate");
            // The date is changed between focusing its editor and focusing another control, as in
            // DeliveryDateIsFilledThenRewrittenWithThePlanDate.
            date.Controls[0].Focus();
            date.DateTime = DateTime.Today;
            this.Get<TextEdit>("txtManual_ID").Controls[0].Focus();
            string file = System.IO.Path.GetTempFileName();
            // A one-line CSV adding G002 in colour 02 with one piece in S1.
            System.IO.File.WriteAllLines(file, new[] { "Goods_No,Goods_Name,ColorID,Long,S1", "G002,,02,,1" });
            // all is declared first so the lambda can call itself; it yields every nested control,
            // since the file dialog's boxes sit inside containers.
            Func<Control, System.Collections.Generic.IEnumerable<Control>> all = null;
            all = c => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(all(x)));
            this.Answer(f =>
            {
                // The editable combo box takes the temp file path and the Open button confirms it.
                all(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                all(f).OfType<Button>().First(b => b.Text == "Open").PerformClick();
                return DialogResult.OK;
            });
            this.Click("Import");
            // The imported line is expected to get the new plan date, today, as its delivery date.
            Assert.Equal(DateTime.Today, this.Goods.GetFocusedDataRow()["Deliver_Date"]);
        }

        [Theory]
        [InlineData("1", "0", "G001", 35)]
        [InlineData("2", "0", "G001", 95)]
        [InlineData("4", "0", "G001", 120)]
        [InlineData("1", "0", "G002", 0)]
        [InlineData("1", "1", "G002", 150)]
        public void PriceFollowsTheOptions(string priceType, string zeroToWholesale, string goodsNo, int price)
        {
            // Both options are written before the form opens. With the zero option off, G001 gives
            // 35, 95 or 120 for types 1, 2 and 4, and G002 gives 0. With the zero option set to 1,
            // G002 gives 150.
            Sql("UPDATE Options SET Value = @p0 WHERE Name = 'GetPurchasePriceType'; UPDATE Options SET Value = @p1 WHERE Name = 'PurchasePriceGetInPriceForZero'", priceType, zeroToWholesale);
            this.Open();
            this.Click("New");
            this.Type(this.Goods, "Goods_No", goodsNo);
            Assert.Equal((decimal)price, this.Goods.GetFocusedDataRow()["Price"]);
        }

        [Fact]
        public void DeliveryDateIsFilledThenRewrittenWithThePlanDate()
        {
            this.Open();
            this.Click("New");
            DataRow first = this.Goods.GetFocusedDataRow();
            // A goods-date of 10 days applies to lines added afterwards: the new line gets today +
            // 10, while the first keeps today.
            this.Get<TextEdit>("txtGoodsDate").Text = "10";
            this.Goods.NewRow();
            Assert.Equal(DateTime.Today.AddDays(10), this.Goods.GetFocusedDataRow()["Deliver_Date"]);
            Assert.Equal(DateTime.Today, first["Deliver_Date"]);
            DateEdit date = this.Get<DateEdit>("deDate");
            date.Controls[0].Focus();
            // Moving the plan date back five days rewrites every line from that date: -5 + 10
            // gives today + 5 for both lines, including the first.
            date.DateTime = DateTime.Today.AddDays(-5);
            this.Get<TextEdit>("txtManual_ID").Controls[0].Focus();
            // DoEvents lets the messages from the focus change run before the asserts.
            Application.DoEvents();
            Assert.Equal(DateTime.Today.AddDays(5), first["Deliver_Date"]);
            Assert.Equal(DateTime.Today.AddDays(5), this.Goods.GetFocusedDataRow()["Deliver_Date"]);
        }

        [Fact]
        public void WrongEntriesAreRefused()
        {
            SeedBills();
            this.Open("MP20261201001");
            this.Click("Modify");
            // An unknown code and a supplier containing a quote each raise one message, in that
            // order. The cells are expected to keep G001 and an empty supplier.
            this.Type(this.Goods, "Goods_No", "G999");
            this.Type(this.Goods, "Supply_No", "X'X");
            Assert.Equal(new[] { "货号不存在：G999", "不存在该供应商！" }, this.Messages);
            Assert.Equal("G001", this.Goods.GetFocusedDataRow()["Goods_No"]);
            Assert.Equal("", this.Goods.GetFocusedDataRow()["Supply_No"]);
            this.Goods.NewRow();
            // The same code on a second line is refused as a duplicate.
            this.Type(this.Goods, "Goods_No", "G001");
            Assert.Equal("本单已有该货号：G001", this.Messages.Last());

            // A plan date after today and then an empty one are refused at save. The empty case
            // also puts focus back in the date editor, and the stored plan date stays as seeded.
            this.Get<DateEdit>("deDate").DateTime = DateTime.Today.AddDays(1);
            this.Click("Save");
            Assert.Equal("单据日期不能大于当前日期！", this.Messages.Last());
            this.Get<DateEdit>("deDate").EditValue = null;
            this.Click("Save");
            Assert.Equal("单据日期不能为空！", this.Messages.Last());
            Assert.True(this.Get<DateEdit>("deDate").ContainsFocus);
            Assert.Equal(DateTime.Parse("2026-12-01"), Value("SELECT PlanDate FROM MasterPlan WHERE MasterPlanID = 'MP20261201001'"));
        }
    }
}
