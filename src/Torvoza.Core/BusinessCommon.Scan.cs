/*
 * Adds scanned quantities to a bill's goods and size tables. A scan becomes a per-size quantity
 * array, then BillAddQuantity finds or creates the goods row for the goods number and the size row
 * for its color and inner length. It adds the array into columns S1, S2 and so on, and recomputes
 * the goods row total from all of its size rows. The ref parameters return the rows touched and
 * whether a goods row was added.
 */
using System;
using System.Data;
using Regent;
using Torvoza.Common;
using Torvoza.Fgs.Agent;

namespace Torvoza.Core
{
    /// <summary>
    /// 条码扫描录单
    /// </summary>
    public partial class BusinessCommon
    {
        /// <summary>扫描数量加到商品行和该颜色内长的尺码行；整码扫描加到尺码组的每个尺码</summary>
        public static void BillGetDataByBarcodeScan(DataTable goods, DataTable size, DataRow scanRow, bool isByNeatCode, string billID, string billIDField, string goodsDetailIDField, ref DataRow goodsRow, ref DataRow sizeRow, ref bool isAddGoods)
        {
            // Slot i holds the quantity for column S(i+1), and the array length follows the
            // current maximum size count.
            int[] qty = new int[CacheManager.MaxSizeCount];
            // A whole-size-group scan gives every SizeNo in the group the scanned quantity;
            // otherwise the query just returns the scanned SizeNo. Example: a group with SizeNo 1
            // to 3 and quantity 2 yields {2,2,2,0,…}.
            foreach (DataRow r in DbHelper.Query(isByNeatCode ? "SELECT SizeNo FROM Size WHERE Size_Class = @p0" : "SELECT @p1", scanRow["Size_Class"], scanRow["SizeNo"]).Rows)
                qty[ConvertService.ConvertToInt(r[0]) - 1] = ConvertService.ConvertToInt(scanRow["Quantity"]);
            BillAddQuantity(goods, size, scanRow, qty, billID, billIDField, goodsDetailIDField, ref goodsRow, ref sizeRow, ref isAddGoods);
        }

        internal static void BillAddQuantity(DataTable goods, DataTable size, DataRow scanRow, int[] qty, string billID, string billIDField, string goodsDetailIDField, ref DataRow goodsRow, ref DataRow sizeRow, ref bool isAddGoods)
        {
            DataRow[] rs = goods.Select("Goods_No = '" + scanRow["Goods_No"].ToString().Replace("'", "''") + "'");
            goodsRow = rs.Length > 0 ? rs[0] : goods.NewRow();
            if (rs.Length == 0)
            {
                FillGoodsRow(goodsRow, scanRow["Goods_No"].ToString(), size, billID, billIDField, goodsDetailIDField);
                goods.Rows.Add(goodsRow);
                isAddGoods = true;
            }
            // Every size row of a goods line carries that line's detail ID, so one filter serves
            // both the match and the total.
            string filter = goodsDetailIDField + " = '" + goodsRow[goodsDetailIDField] + "'";
            // ISNULL with '' lets a missing color or length in the table match an empty scanned
            // value.
            rs = size.Select(string.Format("{0} AND ISNULL(ColorID, '') = '{1}' AND ISNULL(Long, '') = '{2}'", filter, scanRow["ColorID"].ToString().Replace("'", "''"), scanRow["Long"].ToString().Replace("'", "''")));
            DataRow s = sizeRow = rs.Length > 0 ? rs[0] : size.Rows.Add();
            if (rs.Length == 0)
            {
                // A new size row first copies the goods row's fields, then takes the scanned
                // color, length and color name.
                GenericCommon.CopyDataRow(s, goodsRow);
                s["ColorID"] = scanRow["ColorID"];
                s["Long"] = scanRow["Long"];
                s["Color"] = GetColorName(scanRow["ColorID"]);
            }
            int total = 0;
            // Only non-zero slots are written, so every other size column keeps its value,
            // including DBNull on a new row.
            for (int i = 0; i < qty.Length; i++)
                if (qty[i] != 0) s["S" + (i + 1)] = ConvertService.ConvertToInt(s["S" + (i + 1)]) + qty[i];
            // The total is recomputed over every size row of the goods line rather than
            // incremented; for example, rows of 3 and 2 plus a scan of 1 give 6.
            foreach (DataRow r in size.Select(filter))
                total += SizeQuantity(r, qty.Length);
            goodsRow["Quantity"] = total;
        }

        /// <summary>颜色编号的颜色名称，没有时为DBNull</summary>
        internal static object GetColorName(object colorID)
        {
            // An unknown color ID gives DBNull rather than null.
            return DbHelper.Scalar("SELECT Color FROM Color WHERE ColorID = @p0", colorID) ?? DBNull.Value;
        }
    }
}
