/*
 * Drives the master plan form's toolbar actions against seeded bills and checks the database rows,
 * visible fields and message texts that result. Deleting must clear a bill from all three of its
 * tables, log the deletion and move the form to the remaining bill. Posting and then finishing
 * must set the posted and finished columns and write one log row for each step. Transfer to
 * purchase and the edit actions are refused with fixed messages while the bill's state, the user's
 * rights or the bill's existence forbid them.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Torvoza.Core;
using Torvoza.Eip;
using Xunit;

namespace Tests
{
    public class BillActionTests : FormTest
    {
        /// <summary>
        /// The bill most tests act on. The other seeded bill, MP20261202001, is the one left after
        /// deletion.
        /// </summary>
        private const string Bill = "MP20261201001";

        [Fact]
        public void DeleteRemovesTheBillAndShowsTheNext()
        {
            SeedBills();
            this.Open();
            this.Get<Button>("btnFind").PerformClick();
            this.Answer(DialogResult.Yes);
            this.Click("Delete");
            // The three counts are added in one query, so a result of 0 proves the header, goods
            // and detail rows are all gone. A leftover row in any of the tables gives a nonzero
            // sum.
            Assert.Equal(0L, Value("SELECT (SELECT COUNT(*) FROM MasterPlan WHERE MasterPlanID = @p0) + (SELECT COUNT(*) FROM MasterPlanGoods WHERE MasterPlanID = @p0) + (SELECT COUNT(*) FROM MasterPlanDetail WHERE MasterPlanID = @p0)", Bill));
            Assert.Equal(1, this.View("devGridControl1").RowCount);
            Assert.Equal("MP20261202001", this.Get<TextEdit>("txtMasterPlanID").Text);
            Assert.Equal("删除", Value("SELECT Operate FROM OperateLog WHERE BillID = @p0", Bill));
        }

        [Fact]
        public void PostThenFinish()
        {
            SeedBills();
            this.Open(Bill);
            this.Answer(DialogResult.Yes);
            this.Click("Post");
            Assert.True(this.Get<CheckEdit>("chkPosted").Checked);
            Assert.Equal(1L, Value("SELECT COUNT(*) FROM MasterPlan WHERE Posted = 1 AND PostUser = 'admin' AND PostDate IS NOT NULL AND MasterPlanID = @p0", Bill));
            // Yes answers the confirmation prompt and OK answers the success message, which is
            // then the last message recorded.
            this.Answer(DialogResult.Yes, DialogResult.OK);
            this.Click("Determin");
            Assert.Equal("手工完成成功！", this.Messages.Last());
            Assert.Equal(true, Value("SELECT Flag FROM MasterPlan WHERE MasterPlanID = @p0", Bill));
            Assert.False(this.Item("Determin").Enabled);
            // Two rows: one logged for posting (审核) and one for finishing (手工完成).
            Assert.Equal(2L, Value("SELECT COUNT(*) FROM OperateLog WHERE Operate IN ('审核', '手工完成')"));
        }

        private void ToPurchase()
        {
            this.Get<TabControl>("xtraTabControl1").SelectedIndex = 0;
            this.Get<Button>("btnToPurchase").PerformClick();
        }

        [Fact]
        public void ToPurchaseOpensThePluginWhenInstalled()
        {
            SeedBills();
            Sql("UPDATE MasterPlan SET Posted = 1");
            this.Open(Bill);
            this.ToPurchase();
            // The plugin file is absent, so the transfer only reports the missing module.
            Assert.Equal("没有安装该模块：Torvoza.Eip.MasterPlanToPurchase.dll", this.Messages.Single());
            using (Form mdi = new Form { IsMdiContainer = true })
            {
                mdi.Show();
                // Passing the form's own assembly as the plugin file shows that, once the file
                // exists, the form opens as an MDI child, built with the bill number as its one
                // string argument.
                BusinessCommon.OpenFormByCheckPlugin("Torvoza.Eip.MasterPlanForm", typeof(MasterPlanForm).Assembly.Location, new[] { typeof(string) }, new object[] { "MP20261202001" }, mdi, false);
                Application.DoEvents();
                Assert.Equal("MP20261202001", mdi.MdiChildren.Single().Controls.Find("txtMasterPlanID", true)[0].Text);
            }
        }

        [Fact]
        public void ActionsAreRefusedWithTheirMessages()
        {
            SeedBills();
            this.Open(Bill);
            // The right is removed after Open, yet its refusal still appears later, so it is
            // checked when the transfer runs.
            Sql("DELETE FROM UserRight WHERE RightID = 'MasterPlanToPurchase'");
            this.Answer(DialogResult.Yes);
            this.Click("Determin");
            this.ToPurchase();
            Sql("UPDATE MasterPlan SET Posted = 1");
            this.ToPurchase();
            Sql("UPDATE MasterPlan SET Flag = 1");
            this.ToPurchase();
            this.Click("Modify");
            this.Click("Delete");
            this.Click("Post");
            Sql("DELETE FROM MasterPlan");
            this.Click("Modify");
            this.Click("Delete");
            this.Click("Post");
            // The trace runs as follows. Finishing asks first and is then refused because the bill
            // is unposted, and the transfer is refused for the same reason. Once posted, the
            // transfer fails on the missing right. Once finished, the finished check wins over the
            // rights check. Modify, Delete and Post each refuse a posted bill, then each refuses a
            // bill whose row is gone.
            Assert.Equal(new[] { "是否确认手工完成？", "该单据未审核，不能手工完成！", "该单未审核，不能转采购单！", "没有智能配货模块权限", "该单已完成，不能转采购单！",
                "此单据已审核！", "此单据已审核！", "此单据已审核！", "此单据已删除，请重新做单！", "此单据已删除，请重新做单！", "此单据已删除，请重新做单！" }, this.Messages);
            // Refusals leave the toolbar as it was.
            Assert.True(this.Item("Modify").Enabled);
        }
    }
}
