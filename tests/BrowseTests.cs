/*
 * Checks what the master plan form shows while browsing. Finding a bill filters the list to it and
 * fills the header and both detail grids. Opening on a bill number lands on the detail tab. A grid
 * layout saved from the context menu is restored on the next open. Toolbar items follow the user's
 * rights and the form's edit status.
 */
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Torvoza.Controls;
using Xunit;

namespace Tests
{
    public class BrowseTests : FormTest
    {
        [Fact]
        public void FindWithFilterShowsOnlyThatBillAndItsDetail()
        {
            SeedBills();
            this.Open();
            this.Find("MP20261202001");
            DevGridView list = this.View("devGridControl1");
            Assert.Equal(1, list.RowCount);
            // The stub grid captions columns with their field names, so this caption proves the
            // form set its own.
            Assert.Equal("单号", list.Columns["MasterPlanID"].Caption);
            Assert.Equal("MP20261202001", this.Get<Control>("txtMasterPlanID").Text);
            Assert.Equal("G002", this.View("dgGoodsDetail").GetFocusedDataRow()["Goods_No"]);
            Assert.Equal(1, this.View("dgSizeDetail").RowCount);
            Assert.Equal("S", this.View("dgSizeDetail").Columns["S1"].Caption);
        }

        [Fact]
        public void OpenOnBillShowsItsDetailTab()
        {
            SeedBills();
            this.Open("MP20261201001");
            // Index 1 is the detail tab.
            Assert.Equal(1, this.Get<TabControl>("xtraTabControl1").SelectedIndex);
            Assert.Equal("MP20261201001", this.Get<Control>("txtMasterPlanID").Text);
            Assert.Equal(5, this.View("dgGoodsDetail").GetFocusedDataRow()["Quantity"]);
        }

        [Fact]
        public void SavedGridLayoutIsRestored()
        {
            SeedBills();
            this.Open("MP20261201001");
            this.View("dgGoodsDetail").Columns["Explain"].Visible = false;
            this.View("dgGoodsDetail").Columns["Goods_No"].Width = 140;
            // Item 0 of the context menu must store the layout, since the form is disposed right
            // after and the reopened form shows the changed column visibility and width.
            this.Click(this.Field<PopupMenu>("popupMenuContext"), 0);
            this.Form.Dispose();
            this.Open("MP20261201001");
            Assert.False(this.View("dgGoodsDetail").Columns["Explain"].Visible);
            Assert.Equal(140, this.View("dgGoodsDetail").Columns["Goods_No"].Width);
        }

        [Fact]
        public void ToolbarFollowsRightsAndEditStatus()
        {
            // Only the delete and finish rights are removed, so those items are hidden while Post
            // stays visible.
            Sql("DELETE FROM UserRight WHERE RightID IN ('MasterPlanDelete', 'MasterPlanComplete')");
            this.Open();
            Assert.Equal(BarItemVisibility.Never, this.Item("Delete").Visibility);
            Assert.Equal(BarItemVisibility.Never, this.Item("Determin").Visibility);
            Assert.Equal(BarItemVisibility.Always, this.Item("Post").Visibility);
            Assert.False(this.Item("Save").Enabled);
            // New enters edit status: Save becomes enabled, while New and the find button are
            // disabled.
            this.Click("New");
            Assert.True(this.Item("Save").Enabled);
            Assert.False(this.Item("New").Enabled);
            Assert.False(this.Get<Button>("btnFind").Enabled);
        }
    }
}
