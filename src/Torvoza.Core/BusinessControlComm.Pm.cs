/*
 * Links a PM package-entry grid to a bill's goods and size detail tables. The PM tab is created
 * inside the form's tab control. The other BusinessControlComm helpers clear the grid, switch
 * editing on or off, and decide when a change to goods or sizes must discard PM rows. PmController
 * rebuilds the size rows from every PM row that has a number and a non-zero package count,
 * multiplying packages by the quantity per package of each size. It then deletes goods rows left
 * without size rows.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTab;
using Regent;
using Torvoza.Common;
using Torvoza.Controls;
using Torvoza.Fgs.Agent;

namespace Torvoza.Core
{
    /// <summary>
    /// PM（配码包）录单
    /// </summary>
    public partial class BusinessControlComm
    {
        /// <summary>在明细页的页签控件中加“PM录单”页，放入PmViewer</summary>
        public static PmViewer InitPmViewerControl(Form form)
        {
            XtraTabPage page = new XtraTabPage { Name = "xtraTabPagePmViewer", Text = "PM录单" };
            PmViewer viewer = new PmViewer { Dock = DockStyle.Fill };
            page.Controls.Add(viewer);
            ((XtraTabControl)form.Controls.Find("xtraTabControl2", true)[0]).TabPages.Add(page);
            return viewer;
        }

        /// <summary>已加载的PM明细作为PmDetail表放入单据数据集</summary>
        public static void BillSetPmDetail(DataSet ds, PmViewer viewer)
        {
            // Removing the table first means that, when the viewer was never loaded, the dataset
            // ends up with no PmDetail table at all instead of rows left over from an earlier
            // call.
            if (ds.Tables.Contains("PmDetail")) ds.Tables.Remove("PmDetail");
            if (!viewer.IsInit) return;
            // Clone copies only the schema, and ImportRow then copies the row values and row
            // states. Only rows with a non-empty PmNo reach the bill, so blank grid rows are left
            // out.
            DataTable dt = viewer.DataSource.Clone();
            foreach (DataRow r in viewer.DataSource.Select("PmNo <> ''"))
                dt.ImportRow(r);
            ds.Tables.Add(dt);
        }

        /// <summary>清空PM录单，待重新加载</summary>
        public static void ResetPmViewer(PmViewer viewer)
        {
            ClearPmData(viewer);
            // With IsInit false, BillSetPmDetail adds no PmDetail table until the viewer is marked
            // as loaded again.
            if (viewer != null) viewer.IsInit = false;
        }

        /// <summary>清空PM录单数据</summary>
        public static void ClearPmData(PmViewer viewer)
        {
            // Replaces the grid's table with the first table that the master-plan detail query
            // returns for an empty ID.
            if (viewer != null) viewer.DataSource = PmDetail.SelectPmDetailByID(PmBill.MasterPlan, "").Tables[0];
        }

        /// <summary>新增和修改时PM录单可编辑</summary>
        public static void SetPmGridViewControlEditStatus(PmViewer viewer, EditStatus status)
        {
            // Only Browse makes the grid read-only. Every other status enables editing.
            if (viewer != null) viewer.Editable = status != EditStatus.Browse;
        }

        /// <summary>尺码录入改了数量时清空PM录单数据</summary>
        public static void ClearPmDataWhenQuantityModify(DataTable oldSize, DataTable newSize, PmViewer viewer)
        {
            // Compares the flattened text of the two tables, so any change in value, row count or
            // row order clears PM data. For example, columns S1 and S2 holding 2 and 0 give
            // "2,0,", and changing S2 to 1 gives "2,1,", which differs.
            if (SizeText(oldSize) != SizeText(newSize)) ClearPmData(viewer);
        }

        private static string SizeText(DataTable dt)
        {
            // Values are joined row by row, each followed by a comma. DBNull concatenates as empty
            // text, so a null value and an empty value compare as equal. AutoId and Color values
            // are skipped, so changes in them never trigger a clear.
            string s = "";
            foreach (DataRow r in dt.Rows)
                foreach (DataColumn c in dt.Columns)
                    if (c.ColumnName != "AutoId" && c.ColumnName != "Color") s += r[c] + ",";
            return s;
        }

        /// <summary>改已有商品行的货号时，有PM数据则询问是否清空</summary>
        public static bool IsClearPmDataWhenGoodsModify(string oldGoodsNo, string newGoodsNo, PmViewer viewer)
        {
            // Returns true without a prompt when the new number is empty or unchanged. Because of
            // short-circuiting, the prompt in IsClearPmDataByScan only appears when the number
            // really changes.
            return newGoodsNo == "" || oldGoodsNo == newGoodsNo || IsClearPmDataByScan(viewer);
        }

        /// <summary>有PM数据时询问是否清空，否则不能扫描</summary>
        public static bool IsClearPmDataByScan(PmViewer viewer)
        {
            // When no row has a PM number there is nothing to lose, so the caller may go on
            // without being asked.
            if (viewer.DataSource.Select("PmNo <> ''").Length == 0) return true;
            // Answering No returns false and leaves the PM rows untouched.
            if (MessageBox.Show("将清空PM录单数据，是否继续？", "提示", MessageBoxButtons.YesNo) != DialogResult.Yes) return false;
            ClearPmData(viewer);
            return true;
        }

        /// <summary>本单已有不是PM录入的商品时提示并返回true</summary>
        public static bool CheckBillInputNotByPmMode(DataTable goods, PmViewer viewer)
        {
            // Returns false, which allows PM entry, when every goods row with a goods number
            // matches at least one PM row with that number. An empty goods table passes, because
            // All over no rows is true.
            if (goods.Select("Goods_No <> ''").All(r => viewer.DataSource.Select("Goods_No = '" + r["Goods_No"] + "'").Length > 0)) return false;
            BusinessCommon.ShowMessage("本单已有非PM录入的商品，不能PM录单！", "");
            return true;
        }

        /// <summary>删除PM行（包数已置0）：按PM行重建商品行和尺码行</summary>
        public static void DeleteRowsFromGoodsDetailByPmViewer(KeyEventArgs e, DataTable goods, DataTable size, string goodsDetailIDField, PmViewer viewer)
        {
            // The rebuild only runs when every goods row is backed by PM data. The whole viewer
            // table is passed as the event data, while the bill ID, ID field, callback and remark
            // are null.
            if (!CheckBillInputNotByPmMode(goods, viewer)) PmController.PmDetailSynchronizeToBillDetail(goods, size, null, null, goodsDetailIDField, new CommonCustomerEventArgs { Data = viewer.DataSource }, null, null);
        }
    }

    /// <summary>
    /// PM数据与单据明细同步
    /// </summary>
    public static class PmController
    {
        /// <summary>PM包数乘每包尺码数量，加到商品行和尺码行</summary>
        public static void BillGetDataByPmScan(DataTable goods, DataTable size, DataRow pmRow, string billID, string billIDField, string goodsDetailIDField, ref DataRow goodsRow, ref DataRow sizeRow, ref bool isAddGoods)
        {
            // Holds one slot per size column S1..Sn, where n is the cached maximum size count.
            int[] qty = new int[CacheManager.MaxSizeCount];
            for (int i = 0; i < qty.Length; i++)
                qty[i] = ConvertService.ConvertToInt(pmRow["Quantity"]) * ConvertService.ConvertToInt(pmRow["S" + (i + 1)]);
            BusinessCommon.BillAddQuantity(goods, size, pmRow, qty, billID, billIDField, goodsDetailIDField, ref goodsRow, ref sizeRow, ref isAddGoods);
        }

        /// <summary>按全部PM行重建商品行和尺码行，新商品行调用newGoodsRow</summary>
        public static void PmDetailSynchronizeToBillDetail(DataTable goods, DataTable size, string billID, string billIDField, string goodsDetailIDField, CommonCustomerEventArgs e, Action<DataRow, string> newGoodsRow, string remark)
        {
            // Deletes every size row first so the rebuild starts from zero instead of adding onto
            // the old totals. Select() with no filter returns only current rows, so rows already
            // deleted are skipped.
            foreach (DataRow s in size.Select())
                s.Delete();
            // PM rows with a blank number or zero packages contribute nothing.
            foreach (DataRow p in e.Data.Select("PmNo <> '' AND Quantity <> 0"))
            {
                DataRow g = null, s = null;
                bool isAdd = false;
                BillGetDataByPmScan(goods, size, p, billID, billIDField, goodsDetailIDField, ref g, ref s, ref isAdd);
                // The callback runs only when isAdd comes back true, so callers whose PM rows can
                // add goods rows must pass a non-null newGoodsRow.
                if (isAdd) newGoodsRow(g, p["Goods_No"].ToString());
            }
            // The size Select sees only current rows, so a goods row whose size rows were all
            // deleted and not rebuilt is removed too.
            foreach (DataRow g in goods.Select())
                if (size.Select(goodsDetailIDField + " = '" + g[goodsDetailIDField] + "'").Length == 0) g.Delete();
        }
    }
}
