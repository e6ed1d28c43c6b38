/*
 * Entry helpers for bill detail grids: a size-entry dialog for the focused goods row, goods number
 * handling on Enter, and a floating window with the goods picture. The size dialog builds one
 * column per size of the row's size class and copies that line's rows from sizeTable into an
 * unbound grid. On OK it replaces those rows, sets the goods row Quantity to their sum, refreshes
 * the size view through BusinessCommon.BillShowDetail, and raises OpenSizeDetailFormEvent. The
 * picture window is one static form reused across calls; the user can hide it but cannot close it.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Regent;
using Torvoza.Common;
using Torvoza.Controls;
using Torvoza.Fgs.Agent;

namespace Torvoza.Core
{
    /// <summary>
    /// 单据通用界面业务：尺码录入窗体、商品图片、PM录单
    /// </summary>
    public partial class BusinessControlComm
    {
        /// <summary>
        /// Raised only after the size rows have been written back, with empty args; Cancel and Data
        /// are not read afterwards.
        /// </summary>
        public event EventHandler<CommonCustomerEventArgs> OpenSizeDetailFormEvent;

        #region 尺码录入
        /// <summary>
        /// 当前商品行的尺码录入：每个颜色内长一行，每个尺码一列；新增和修改时可编辑、可加颜色。
        /// 确定后写回尺码行，商品行数量为尺码数量之和
        /// </summary>
        public void OpenSizeDetailForm(DevGridView goods, DevGridView size, DataTable sizeTable, EditStatus status, string goodsDetailIDField)
        {
            DataRow r = goods.GetFocusedDataRow();
            // With no focused row or an empty Goods_No, nothing opens.
            if (r == null || ConvertService.ConvertToString(r["Goods_No"]).Length == 0) return;
            string id = ConvertService.ConvertToString(r[goodsDetailIDField]);
            bool edit = status != EditStatus.Browse;
            // Sizes are limited to SizeNo up to CacheManager.MaxSizeCount, and the grid columns
            // become "S" plus SizeNo, so sizeTable must have matching columns such as S1 and S2.
            DataTable sizes = DbHelper.Query("SELECT SizeNo, Size FROM Size WHERE Size_Class = @p0 AND SizeNo <= @p1 ORDER BY SizeNo", r["Size_Class"], CacheManager.MaxSizeCount);
            // The line ID is quoted into a filter expression to find this goods line's existing
            // size rows.
            DataRow[] old = sizeTable.Select(string.Format("{0} = '{1}'", goodsDetailIDField, id));

            Form form = new Form();
            form.Text = "尺码录入 - " + r["Goods_No"];
            form.StartPosition = FormStartPosition.CenterParent;
            // 不绑定数据源：Mono的DataGridView在绑定表的新行里输入时多加一行空行，输入的行却不提交
            DataGridView grid = new DataGridView();
            grid.Dock = DockStyle.Fill;
            grid.AllowUserToAddRows = edit;
            grid.ReadOnly = !edit;
            grid.Columns.Add("ColorID", "颜色");
            grid.Columns.Add("Long", "内长");
            foreach (DataRow s in sizes.Rows)
                grid.Columns.Add("S" + s["SizeNo"], ConvertService.ConvertToString(s["Size"]));
            foreach (DataRow o in old)
            {
                DataGridViewRow n = grid.Rows[grid.Rows.Add()];
                // Every grid column name must exist in sizeTable, or the row indexer throws.
                foreach (DataGridViewColumn c in grid.Columns)
                    n.Cells[c.Index].Value = o[c.Name];
            }
            Button ok = new Button();
            ok.Text = "确定";
            ok.Dock = DockStyle.Bottom;
            ok.DialogResult = DialogResult.OK;
            ok.Enabled = edit;
            form.Controls.Add(grid);
            form.Controls.Add(ok);
            form.AcceptButton = ok;
            // Cancelling or closing the window leaves sizeTable and Quantity unchanged.
            if (form.ShowDialog() != DialogResult.OK) return;
            // Commits the cell still being edited so that its value is read below.
            grid.EndEdit();

            // Old rows are deleted rather than removed, so a table that tracks changes sees them
            // as deleted.
            foreach (DataRow o in old)
                o.Delete();
            int total = 0;
            foreach (DataGridViewRow n in grid.Rows)
            {
                if (n.IsNewRow) continue;
                DataRow s = sizeTable.NewRow();
                foreach (DataGridViewColumn c in grid.Columns)
                {
                    object v = n.Cells[c.Index].Value ?? DBNull.Value;
                    // The first two columns, color and length, are stored as strings. Empty size
                    // cells stay DBNull, and any other value is converted to int, with text that
                    // is not a number becoming 0.
                    s[c.Name] = c.Index < 2 ? ConvertService.ConvertToString(v) : v is DBNull ? v : ConvertService.ConvertToInt(v);
                }
                s[goodsDetailIDField] = id;
                if (sizeTable.Columns.Contains("MasterPlanID")) s["MasterPlanID"] = r["MasterPlanID"];
                s["Color"] = BusinessCommon.GetColorName(s["ColorID"]);
                int qty = BusinessCommon.SizeQuantity(s, CacheManager.MaxSizeCount);
                // Rows with no quantity and no color are dropped; a row with a color but zero
                // quantity is kept.
                if (qty == 0 && ConvertService.ConvertToString(s["ColorID"]).Length == 0) continue;
                sizeTable.Rows.Add(s);
                total += qty;
            }
            // Example: one row with sizes 2 and 3 plus a row with 1 gives Quantity 6.
            r["Quantity"] = total;
            BusinessCommon.BillShowDetail(goods, size, goodsDetailIDField);
            if (this.OpenSizeDetailFormEvent != null) this.OpenSizeDetailFormEvent(this, new CommonCustomerEventArgs());
        }
        #endregion

        #region 商品
        /// <summary>
        /// 货号回车：检查当前行的货号并按商品资料填写，返回货号，没有时返回空
        /// </summary>
        public static string EnterToGetGoodsIDNew(DevGridView goods, DataTable size, string billIDField, string billID, string goodsDetailIDField)
        {
            DataRow r = goods.GetFocusedDataRow();
            string goodsNo = r == null ? "" : ConvertService.ConvertToString(r["Goods_No"]).Trim();
            // A null row yields an empty goods number, so r.Table is never reached. If the check
            // fails, the row is left unfilled and "" is returned.
            if (goodsNo.Length == 0 || !BusinessCommon.CheckGoodsNo(goodsNo, r.Table, r)) return "";
            BusinessCommon.FillGoodsRow(r, goodsNo, size, billID, billIDField, goodsDetailIDField);
            return goodsNo;
        }
        #endregion

        #region 商品图片
        private static Form _PictureForm;

        /// <summary>
        /// 是否显示商品图片窗口（右键菜单“显示图片”切换）
        /// </summary>
        public static bool IsShowPicture;

        /// <summary>
        /// 打开图片窗口时显示当前商品的图片：程序目录下GoodsPicture\货号.jpg
        /// </summary>
        public static void ShowPicture(bool isShow, DevGridView goods)
        {
            // Hides the window when the global switch is off or the caller asks not to show it.
            if (!IsShowPicture || !isShow)
            {
                if (_PictureForm != null) _PictureForm.Hide();
                return;
            }
            // Rebuilt when it was never created or has been disposed.
            if (_PictureForm == null || _PictureForm.IsDisposed)
            {
                _PictureForm = new Form();
                _PictureForm.Text = "图片";
                _PictureForm.TopMost = true;
                _PictureForm.Size = new Size(240, 260);
                _PictureForm.Controls.Add(new PictureBox() { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom });
                // Closing is cancelled so the form is only hidden; IsShowPicture is turned off and
                // must be set again before the window reappears.
                _PictureForm.FormClosing += delegate(object s, FormClosingEventArgs e) { e.Cancel = true; IsShowPicture = false; _PictureForm.Hide(); };
            }
            PictureBox box = (PictureBox)_PictureForm.Controls[0];
            string file = Path.Combine(Application.StartupPath, "GoodsPicture" + Path.DirectorySeparatorChar + ConvertService.ConvertToString(goods.GetFocusedRowCellValue("Goods_No")) + ".jpg");
            // The previous image is disposed before it is replaced, so images are not left
            // undisposed each time the focused row changes.
            if (box.Image != null) box.Image.Dispose();
            // Reading the bytes into a memory stream means the image is loaded from memory and not
            // from the open file. A missing file shows an empty box.
            box.Image = File.Exists(file) ? Image.FromStream(new MemoryStream(File.ReadAllBytes(file))) : null;
            _PictureForm.Show();
        }
        #endregion
    }
}
