/*
 * Shared helpers for bill forms. They cover messages, operation logs and status-bar text, then
 * checks on posted status and bill dates, then list maintenance. The detail-table helpers assume
 * each goods row owns its size rows through a detail ID field and keeps quantities in columns
 * S1..Sn. Further helpers validate goods numbers and fill rows from goods data, format prices by
 * options and open plugin forms from DLLs. Most helpers take the detail ID field name, so one
 * method serves different bill types.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Controls;
using Regent;
using Torvoza.Common;
using Torvoza.Controls;
using Torvoza.Fgs.Agent;

namespace Torvoza.Core
{
    /// <summary>
    /// 单据通用业务方法
    /// </summary>
    public partial class BusinessCommon
    {
        #region 消息和日志
        public static void ShowMessage(string text, string caption)
        {
            // A null or empty caption falls back to the localized default message caption.
            MessageBox.Show(text, string.IsNullOrEmpty(caption) ? LanguageManager.GetLanguage("Common", "Message") : caption);
        }

        /// <summary>
        /// 写一条操作日志
        /// </summary>
        public static void RecordOperateLogData(int logType, string fileName, string moduleName, string operate, string billID, string remark)
        {
            // The log time comes from the local clock, while modification stamps use the server
            // date.
            DbHelper.Execute("INSERT INTO OperateLog (LogType, UserID, LogTime, FileName, ModuleName, Operate, BillID, Remark) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                logType.ToString(), GlobalObject.UserID, DateTime.Now, fileName, moduleName, operate, billID, remark);
        }

        /// <summary>
        /// 状态栏
        /// </summary>
        public static void BillInitStatusBar(ToolbarManager manager, Bar bar)
        {
            // Clears the status text; on a new manager this first assignment also creates the
            // status item.
            manager.StatusText = "";
        }

        /// <summary>
        /// 状态栏显示制单人、修改人、审核人
        /// </summary>
        public static void BillShowOperatInfo(ToolbarManager manager, DataTable main, EditStatus status)
        {
            string text = status == EditStatus.New ? "新增" : status == EditStatus.Modify ? "修改" : "浏览";
            if (main != null && main.Rows.Count > 0)
            {
                DataRow r = main.Rows[0];
                // Only the first row of the main table is read, and a column the table lacks shows
                // as an empty name.
                text += string.Format("    制单人：{0}    修改人：{1}    审核人：{2}", UserName(r, "Operator"), UserName(r, "Modi_Operator"), UserName(r, "PostUser"));
            }
            manager.StatusText = text;
        }

        private static string UserName(DataRow r, string field)
        {
            // A missing column returns an empty name without querying the Users table.
            if (!r.Table.Columns.Contains(field)) return "";
            return ConvertService.ConvertToString(DbHelper.Scalar("SELECT UserName FROM Users WHERE UserID = @p0", r[field]));
        }
        #endregion

        #region 单据检查
        /// <summary>
        /// 已审核时提示并返回false
        /// </summary>
        public static bool BillCheckIsPosed(string table, string idField, string id, bool isCheckOnly)
        {
            // Returns true while the bill is not posted, so callers go on only on true.
            if (!Generic.IsPosted(table, idField, id)) return true;
            ShowMessage("此单据已审核！", "");
            return false;
        }

        /// <summary>
        /// 单据日期大于服务器日期时提示并返回true
        /// </summary>
        public static bool CheckBillDateOverNow(DateTime billDate)
        {
            // Only the date parts are compared, so any time later today still passes.
            if (billDate.Date <= Generic.GetServerDate().Date) return false;
            ShowMessage("单据日期不能大于当前日期！", "");
            return true;
        }

        public static void SetModi_OperatorAndDate(DataRow r)
        {
            r["Modi_Operator"] = GlobalObject.UserID;
            // Uses the same server date as the bill date check.
            r["Modi_Date"] = Generic.GetServerDate();
        }
        #endregion

        #region 单据列表
        public static DataSet GetFilterDataSet()
        {
            DataSet ds = new DataSet();
            // Filters are key/value rows in a table named Filter; BillListAddNewRow passes such a
            // set to an agent's Find method.
            DataTable dt = ds.Tables.Add("Filter");
            dt.Columns.Add("Key");
            dt.Columns.Add("Value");
            return ds;
        }

        public static void AddFilter(string key, string value, DataTable filter)
        {
            filter.Rows.Add(key, value);
        }

        public static void SetGirdViewFocusRow(DevGridView view, string field, string value)
        {
            // The first row in display order whose field matches gets focus; with no match, the
            // focus stays where it was.
            for (int i = 0; i < view.RowCount; i++)
            {
                if (ConvertService.ConvertToString(view.GetDataRow(i)[field]) == value)
                {
                    view.FocusedRowHandle = i;
                    return;
                }
            }
        }

        public static void DeleteListRow(DevGridView view, string field, string value)
        {
            for (int i = 0; i < view.RowCount; i++)
            {
                DataRow r = view.GetDataRow(i);
                if (ConvertService.ConvertToString(r[field]) == value)
                {
                    // Delete followed by AcceptChanges removes the row outright, so the list keeps
                    // no pending deletion.
                    r.Delete();
                    r.AcceptChanges();
                    return;
                }
            }
        }

        /// <summary>
        /// 新单加入列表；没有列表时按代理的Find建一个并返回，否则返回null
        /// </summary>
        public static DataTable BillListAddNewRow(DataTable list, string id, string idField, Type agent, string[] fields, object[] values)
        {
            DataTable dt = list;
            if (dt == null)
            {
                DataSet filter = GetFilterDataSet();
                AddFilter(idField.ToLower(), id, filter.Tables[0]);
                // With no list, the agent type's static Find method is called with a filter on the
                // lower-cased ID field, and Clone keeps only its schema.
                dt = ((DataTable)agent.GetMethod("Find").Invoke(null, new object[] { filter })).Clone();
            }
            DataRow r = dt.NewRow();
            for (int i = 0; i < fields.Length; i++)
                r[fields[i]] = values[i];
            dt.Rows.Add(r);
            // This accepts every pending change in the list table, not just the new row.
            dt.AcceptChanges();
            // A new table comes back only when none was passed in, and the caller must bind it;
            // otherwise the row went into the caller's list and null is returned.
            return list == null ? dt : null;
        }
        #endregion

        #region 明细表
        public static void BillDetailTableAppendQtyColumn(DataTable size, int maxSizeCount)
        {
            for (int i = 1; i <= maxSizeCount; i++)
            {
                // Existing columns are kept, so S1..S5 with a count of 8 adds only S6 to S8.
                if (!size.Columns.Contains("S" + i)) size.Columns.Add("S" + i, typeof(int));
            }
        }

        /// <summary>
        /// 尺码表只显示当前商品行的尺码，列标题为该商品尺码组的尺码
        /// </summary>
        public static void BillShowDetail(DevGridView goods, DevGridView size, string goodsDetailIDField)
        {
            DataRow r = goods.GetFocusedDataRow();
            // With no focused goods row the filter compares against an empty ID, so only size rows
            // with an empty ID remain visible.
            size.ActiveFilterString = string.Format("{0} = '{1}'", goodsDetailIDField, r == null ? "" : ConvertService.ConvertToString(r[goodsDetailIDField]).Replace("'", "''"));
            SetSizeCaption(size, r == null || !r.Table.Columns.Contains("Size_Class") ? "" : ConvertService.ConvertToString(r["Size_Class"]));
        }

        public static void BillBrowseDetailGridSetting(DevGridView size, string goodsDetailIDField)
        {
            // The detail ID column must exist in the size view. Every other column ending in ID
            // except ColorID is hidden as well.
            size.Columns[goodsDetailIDField].Visible = false;
            foreach (DevExpress.XtraGrid.Columns.GridColumn col in size.Columns)
            {
                if (col.FieldName.EndsWith("ID") && col.FieldName != "ColorID") col.Visible = false;
            }
            LanguageManager.GridViewSetCaption(size, "", new string[] { "ColorID", "Color", "Long" }, new string[] { "颜色编号", "颜色", "内长" });
            SetSizeCaption(size, "");
        }

        private static void SetSizeCaption(DevGridView size, string sizeClass)
        {
            // Runs while S1, S2 and so on exist. Each caption comes from the Size table for the
            // group and number, falling back to the column name, and columns beyond MaxSizeCount
            // are hidden. MaxSizeCount is queried again on every pass.
            for (int i = 1; size.Columns["S" + i] != null; i++)
            {
                string caption = ConvertService.ConvertToString(DbHelper.Scalar("SELECT Size FROM Size WHERE Size_Class = @p0 AND SizeNo = @p1", sizeClass, i));
                size.Columns["S" + i].Caption = caption.Length > 0 ? caption : "S" + i;
                size.Columns["S" + i].Visible = i <= CacheManager.MaxSizeCount;
            }
        }

        /// <summary>
        /// 尺码表格当前显示的行
        /// </summary>
        public static DataTable GetBillSizeDetailGridViewFilteredData(DevGridView size)
        {
            // Clone copies only the schema, and ImportRow copies each visible row with its values
            // and row state, so the result holds exactly what the grid filter shows.
            DataTable dt = ((DataTable)size.GridControl.DataSource).Clone();
            for (int i = 0; i < size.RowCount; i++)
                dt.ImportRow(size.GetDataRow(i));
            return dt;
        }

        /// <summary>
        /// 删除没有货号的商品行及其尺码行、没有数量的尺码行
        /// </summary>
        public static void BillCheckEmptyRows(DataTable goods, DataTable size, string goodsDetailIDField, int maxSizeCount)
        {
            // An empty goods row's size rows are removed first, while its detail ID can still be
            // read.
            foreach (DataRow r in goods.Select("Goods_No IS NULL OR Goods_No = ''"))
            {
                foreach (DataRow s in size.Select(string.Format("{0} = '{1}'", goodsDetailIDField, ConvertService.ConvertToString(r[goodsDetailIDField]).Replace("'", "''"))))
                    s.Delete();
                r.Delete();
            }
            // Select() skips rows already deleted above. Size rows whose sizes add up to zero are
            // then removed.
            foreach (DataRow s in size.Select())
            {
                if (SizeQuantity(s, maxSizeCount) == 0) s.Delete();
            }
        }

        public static int SizeQuantity(DataRow size, int maxSizeCount)
        {
            int qty = 0;
            // Stops at the first missing S column; a table with S1..S4 and a count of 6 sums four
            // columns.
            for (int i = 1; i <= maxSizeCount && size.Table.Columns.Contains("S" + i); i++)
                qty += ConvertService.ConvertToInt(size["S" + i]);
            return qty;
        }

        public static DataTable BillCreateImportInfoTable(int maxSizeCount)
        {
            DataTable dt = new DataTable("ImportInfo");
            dt.Columns.Add("Goods_No");
            dt.Columns.Add("ColorID");
            dt.Columns.Add("Long");
            BillDetailTableAppendQtyColumn(dt, maxSizeCount);
            return dt;
        }

        public static void UpdateCurrentGridRow(DevGridView view)
        {
            // PostEditor writes the open editor's value into the row and EndEdit commits that
            // row's pending edit, so values typed but not yet left are included.
            view.PostEditor();
            DataRow r = view.GetFocusedDataRow();
            if (r != null) r.EndEdit();
        }
        #endregion

        #region 商品
        /// <summary>
        /// 编辑状态下商品明细的货号回车：调用所属窗体的EnterToGetGoodsIDNew
        /// </summary>
        public static void BillGoodsDetailKeyDown(DevGridView view, KeyEventArgs e)
        {
            // Acts only on Enter in the Goods_No column of an editable view that has a focused
            // row.
            if (e.KeyCode != Keys.Enter || !view.OptionsBehavior.Editable || view.GetFocusedDataRow() == null || view.FocusedColumn == null || view.FocusedColumn.FieldName != "Goods_No") return;
            Form form = view.GridControl.FindForm();
            // The method must be public and parameterless on the form's runtime type; forms
            // without it are skipped.
            MethodInfo method = form == null ? null : form.GetType().GetMethod("EnterToGetGoodsIDNew", Type.EmptyTypes);
            if (method != null) method.Invoke(form, null);
        }

        /// <summary>
        /// 输入的货号须在商品资料中且不在本单其他行，通过后按商品资料填写当前行
        /// </summary>
        public bool BillGoodsNoValidatingEditor(BaseContainerValidateEditorEventArgs e, DevGridView view, DataTable goods, DataTable size, string billID, string billIDField, string goodsDetailIDField)
        {
            DataRow r = view.GetFocusedDataRow();
            string goodsNo = ConvertService.ConvertToString(e.Value).Trim();
            // A blank entry returns false without marking the editor invalid, so the empty value
            // is accepted.
            if (goodsNo.Length == 0) return false;
            if (!CheckGoodsNo(goodsNo, goods, r))
            {
                // On failure the editor value goes back to the row's current goods number and is
                // marked invalid.
                e.Value = r["Goods_No"];
                e.Valid = false;
                return false;
            }
            // The trimmed number is written back, so the cell holds no surrounding spaces.
            e.Value = goodsNo;
            FillGoodsRow(r, goodsNo, size, billID, billIDField, goodsDetailIDField);
            return true;
        }

        /// <summary>
        /// 货号须在商品资料中且不在本单的其他行
        /// </summary>
        public static bool CheckGoodsNo(string goodsNo, DataTable goods, DataRow current)
        {
            if (!GenericCommon.IsHasRow(Goods.Select(goodsNo, null, "Goods_No")))
            {
                ShowMessage("货号不存在：" + goodsNo, "");
                return false;
            }
            foreach (DataRow r in goods.Select(string.Format("Goods_No = '{0}'", goodsNo.Replace("'", "''"))))
            {
                // The current row is excluded, so re-entering a row's own number passes; the
                // number in any other row fails.
                if (r != current)
                {
                    ShowMessage("本单已有该货号：" + goodsNo, "");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 按商品资料填写商品行；换了货号时删除原来的尺码行
        /// </summary>
        public static void FillGoodsRow(DataRow r, string goodsNo, DataTable size, string billID, string billIDField, string goodsDetailIDField)
        {
            string id = ConvertService.ConvertToString(r[goodsDetailIDField]);
            // When a row that already has a detail ID changes goods, its old size rows are deleted
            // and its quantity reset, because those sizes belong to the previous goods.
            if (id.Length > 0 && ConvertService.ConvertToString(r["Goods_No"]) != goodsNo)
            {
                foreach (DataRow s in size.Select(string.Format("{0} = '{1}'", goodsDetailIDField, id)))
                    s.Delete();
                r["Quantity"] = 0;
            }
            // A new row gets a GUID detail ID, which links the size rows added for it.
            if (id.Length == 0) r[goodsDetailIDField] = Guid.NewGuid().ToString();
            r[billIDField] = billID;
            r["Goods_No"] = goodsNo;
            // Rows[0] requires the goods number to exist in the goods data.
            DataRow g = Goods.Select(goodsNo, null, "*").Rows[0];
            foreach (string field in new string[] { "Goods_Name", "Item", "Pattern", "Size_Class", "DpPrice" })
            {
                // Only fields present in the bill's goods table are copied, so a bill without
                // DpPrice simply skips it.
                if (r.Table.Columns.Contains(field)) r[field] = g[field];
            }
        }

        public static DataTable GetSupplierList(string userID, bool isAll, string[] fields)
        {
            return DbHelper.Query("SELECT Supply_No, Supply_Abv, Supply_Na FROM Supply ORDER BY Supply_No");
        }

        /// <summary>
        /// 采购价按参数PurchasePriceDecimal保留小数
        /// </summary>
        public static decimal BillFormatPurchasePriceDecimal(decimal price)
        {
            // The option value is the number of decimals. With 2, a price of 12.345 becomes 12.35,
            // since midpoints round away from zero.
            return Math.Round(price, ConvertService.ConvertToInt(Regent.Generic.GlobalRegent.CacheManager.GetOption("PurchasePriceDecimal")), MidpointRounding.AwayFromZero);
        }

        public static bool BillIsShowDpPrice()
        {
            // Only an option value of exactly "1" shows the price.
            return Regent.Generic.GlobalRegent.CacheManager.GetOption("IsShowDpPrice") == "1";
        }
        #endregion

        #region 插件
        /// <summary>
        /// 程序目录下有该模块的DLL时创建窗体并在MDI主窗体中打开，否则提示未安装
        /// </summary>
        public static void OpenFormByCheckPlugin(string typeName, string dllName, Type[] types, object[] args, Form mdiParent, bool isShowDialog)
        {
            string file = Path.Combine(Application.StartupPath, dllName);
            if (!File.Exists(file))
            {
                ShowMessage("没有安装该模块：" + dllName, "");
                return;
            }
            // The type is loaded by name with throwOnError set, and the constructor matching types
            // is called with args.
            Form form = (Form)Assembly.LoadFrom(file).GetType(typeName, true).GetConstructor(types).Invoke(args);
            if (isShowDialog)
            {
                // A dialog form is shown modally and never attached to mdiParent.
                form.ShowDialog();
                return;
            }
            form.MdiParent = mdiParent;
            form.Show();
        }
        #endregion
    }
}
