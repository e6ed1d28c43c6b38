/*
 * Tests printing on the plan form: the preview's DataSet with and without the price right, print
 * counting, the rebuilt template menu and the template manage form. The preview dialog is answered
 * by a lambda that takes the DataSet from its grid. Templates are files under
 * PrintSchema/MasterPlan in the application folder.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Torvoza.Eip.ReportManager;
using Xunit;

namespace Tests
{
    public class PrintTests : FormTest
    {
        private static readonly string Dir = Path.Combine(Application.StartupPath, "PrintSchema", "MasterPlan");

        [Theory, InlineData(true), InlineData(false)]
        public void PreviewHidesPricesByRightAndCountsPrints(bool right)
        {
            SeedBills();
            // Without this right the price columns are expected to be empty.
            if (!right) Sql("DELETE FROM UserRight WHERE RightID = 'MasterPlanShowPurPrice'");
            Sql("UPDATE MasterPlanGoods SET ExpectedPrice = 40");
            this.Open("MP20261201001");
            DataSet ds = null;
            // Only the first preview is answered by this lambda, so ds holds the first print's
            // data; the second preview gets OK.
            this.Answer(f => { ds = ((DataTable)f.Controls.OfType<DataGridView>().First().DataSource).DataSet; return DialogResult.OK; });
            this.Click("Print");
            this.Click("Print");
            Assert.Equal("主生产计划单", this.Messages[0]);
            DataRow g = ds.Tables["MasterPlanGoods"].Rows[0];
            Assert.Equal(right ? (object)35m : DBNull.Value, g["Price"]);
            // Amount is 5 × 35 = 175 and ExpectedAmount is 5 × 40 = 200, or DBNull without the
            // right.
            Assert.Equal(right ? (object)175m : DBNull.Value, g["Amount"]);
            Assert.Equal(right ? (object)200m : DBNull.Value, g["ExpectedAmount"]);
            Assert.Equal("黑色", ds.Tables["MasterPlanDetail"].Rows[0]["Color"]);
            DataRow m = ds.Tables["MasterPlan"].Rows[0];
            Assert.Equal("管理员", m["OperatorName"]);
            // The captured DataSet shows one print, while the table holds two after the second
            // print. Modify and Save keep it at 2.
            Assert.Equal(1, m["PrintTimes"]);
            Assert.Equal(2, Value("SELECT PrintTimes FROM MasterPlan WHERE Manual_ID = 'SG1'"));
            this.Click("Modify");
            this.Click("Save");
            Assert.Equal(2, Value("SELECT PrintTimes FROM MasterPlan WHERE Manual_ID = 'SG1'"));
        }

        [Fact]
        public void TemplateMenuRebuiltWithoutDoubles()
        {
            SeedBills();
            Directory.CreateDirectory(Dir);
            File.WriteAllText(Path.Combine(Dir, "T1.repx"), "<R DisplayName=\"T1\"/>");
            Sql("INSERT INTO PrintTemplate VALUES ('MasterPlan', 'T1', @p0), ('MasterPlan', 'T2', 'x')", Path.Combine("MasterPlan", "T1.repx"));
            this.Open("MP20261201001");
            PopupMenu pm = (PopupMenu)((BarButtonItem)this.Item("Print")).DropDownControl;
            // Item 4 opens the manage dialog. Clicking it twice must rebuild the menu without
            // duplicating T1 and T2.
            this.Click(pm, 4);
            this.Click(pm, 4);
            Assert.Equal(new[] { "预览", "设计", "T1", "T2", "打印模板管理" }, pm.ItemLinks.Select(l => l.Item.Caption));
            this.Click(pm, 2);
            Assert.Equal(new[] { "打印模板管理", "打印模板管理", "T1" }, this.Messages);
            this.Click("Modify");
            // In modify state the manage item is disabled.
            Assert.False(pm.ItemLinks[4].Item.Enabled);
        }

        [Fact]
        public void ManageFormAddsAndRemovesTemplate()
        {
            string file = Path.Combine(Dir, "新模板.repx");
            ModuleBillPrintManageForm m = new ModuleBillPrintManageForm { ModuleID = "MasterPlan" };
            m.Show();
            // Controls[1] is the container holding the buttons, which are found by caption.
            Func<string, Button> button = t => m.Controls[1].Controls.OfType<Button>().First(b => b.Text == t);
            this.Answer(f => { f.Controls.OfType<TextBox>().First().Text = "新模板"; return DialogResult.OK; });
            button("新增").PerformClick();
            Assert.Equal(Path.Combine("MasterPlan", "新模板.repx"), Value("SELECT FileName FROM PrintTemplate WHERE TemplateName = '新模板'"));
            Assert.True(File.Exists(file));
            this.Answer(DialogResult.Yes);
            button("删除").PerformClick();
            Assert.Null(Value("SELECT 1 FROM PrintTemplate"));
            Assert.False(File.Exists(file));
            // A name containing a slash still creates a file, expected at B5.repx, which is
            // deleted afterwards.
            this.Answer(f => { f.Controls.OfType<TextBox>().First().Text = "A4/B5"; return DialogResult.OK; });
            button("新增").PerformClick();
            Assert.True(File.Exists(Path.Combine(Dir, "B5.repx")));
            File.Delete(Path.Combine(Dir, "B5.repx"));
            // m is not FormTest's Form, so FormTest.Dispose does not dispose it; it is disposed
            // here.
            m.Dispose();
        }
    }
}
