/*
 * Moves bill detail lines between CSV files and a bill's goods and size tables. Import reads a
 * header that starts with Goods_No, checks every goods number before changing anything, and turns
 * each line into per-size quantities, in either horizontal layout (one S column per size) or
 * vertical layout (Size and Quantity columns). It then hands those quantities to BillAddQuantity.
 * Export writes the same two layouts from the goods rows and their size rows. The batch form
 * builds an empty bill for each file through an agent type looked up by module ID, imports into
 * it, saves it, and lists the result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Regent;
using Torvoza.Common;
using Torvoza.Core;
using Torvoza.Fgs.Agent;
using static Torvoza.Common.ConvertService;

namespace Torvoza.Eip.BillExchange
{
    /// <summary>导入导出的单据信息</summary>
    public class BillInfo
    {
        public DataSet DsMain { get; set; }
        public string BillDateFieldName { get; set; }
        public string BillIDFieldName { get; set; }
        public string BillID { get; set; }
        public string GoodsDetailIDFieldName { get; set; }
        public string GoodsDetailTableName { get; set; }
        public string MainTableName { get; set; }
        public string SizeDetailTableName { get; set; }
        public string BillCaption { get; set; }
    }

    #region 导入
    /// <summary>从CSV文件（尺码横排或竖排）导入单据明细</summary>
    public static class ImportHelper
    {
        /// <summary>选择文件后导入</summary>
        public static bool BillImport(BillInfo info)
        {
            string[] files = Pick(new OpenFileDialog());
            // Cancelling returns false without reading a file, and only the first selected file is
            // imported.
            return files.Length > 0 && BillImport(info, files[0]);
        }

        internal static string[] Pick(FileDialog d)
        {
            // The dialog is disposed when the method returns, so it is used once per call.
            using (d)
            {
                d.Filter = "CSV文件|*.csv";
                // FileNames returns every selected file when the dialog allows multiselect, and an
                // empty array when the user cancels.
                return d.ShowDialog() == DialogResult.OK ? d.FileNames : new string[0];
            }
        }

        /// <summary>导入文件；有错（如货号不存在）时提示，不导入并返回false</summary>
        public static bool BillImport(BillInfo info, string file)
        {
            string error = Import(info, file);
            if (error != null) BusinessCommon.ShowMessage(error, "");
            return error == null;
        }

        internal static string Import(BillInfo info, string file)
        {
            // Blank lines are dropped before splitting. A file with nothing but blank lines leaves
            // h as a one-element array holding null, which fails the Goods_No check.
            string[][] lines = File.ReadAllLines(file, Encoding.UTF8).Where(l => l.Length > 0).Select(Split).ToArray();
            string[] h = lines.FirstOrDefault() ?? new string[1];
            if (h[0] != "Goods_No") return "文件格式不正确：" + file;
            // Vertical layout is chosen when the fifth header is Size, with columns Goods_No,
            // Goods_Name, ColorID, Long, Size, Quantity.
            bool down = h[4] == "Size";
            // Every distinct goods number is checked before any row is added, so one unknown
            // number leaves the bill unchanged.
            foreach (string no in lines.Skip(1).Select(c => c[0]).Distinct())
                if (!GenericCommon.IsHasRow(Goods.Select(no, null, "Goods_No"))) return "货号不存在：" + no;
            // Gives each line a DataRow with Goods_No, ColorID and Long, which is the row handed
            // to BillAddQuantity in place of a PM row.
            DataTable scan = new DataTable();
            scan.Columns.Add("Goods_No");
            scan.Columns.Add("ColorID");
            scan.Columns.Add("Long");
            foreach (string[] c in lines.Skip(1))
            {
                int[] qty = new int[CacheManager.MaxSizeCount];
                // Horizontal lines loop over columns 4 to the end and take the size index from the
                // header. Vertical lines run once, taking the size from c[4] and the quantity from
                // c[5]. Substring(1) drops the leading letter, so vertical "S3,5" adds 5 to
                // qty[2], and horizontal header S2 with value 7 adds 7 to qty[1]. Because += is
                // used, repeated sizes add up.
                for (int j = 4; j < (down ? 5 : c.Length); j++)
                    qty[ConvertToInt((down ? c[4] : h[j]).Substring(1)) - 1] += ConvertToInt(c[down ? 5 : j]);
                DataRow g = null, s = null;
                bool isAdd = false;
                // c[2] and c[3] are ColorID and Long. Goods_Name in c[1] is not used.
                BusinessCommon.BillAddQuantity(info.DsMain.Tables[info.GoodsDetailTableName], info.DsMain.Tables[info.SizeDetailTableName], scan.Rows.Add(c[0], c[2], c[3]), qty, info.BillID, info.BillIDFieldName, info.GoodsDetailIDFieldName, ref g, ref s, ref isAdd);
            }
            return null;
        }

        private static string[] Split(string line)
        {
            // Each field starts at the line start or after a comma. A quoted field may contain
            // commas and doubled quotes, which are unwrapped: a,"b,c","d""e" gives a, b,c and d"e.
            return Regex.Matches(line, "(?<=^|,)(\"(?:[^\"]|\"\")*\"|[^,]*)").Cast<Match>()
                .Select(m => m.Value.StartsWith("\"") ? m.Value.Substring(1, m.Value.Length - 2).Replace("\"\"", "\"") : m.Value).ToArray();
        }
    }
    #endregion

    #region 导出
    /// <summary>单据明细导出为CSV文件</summary>
    public static class ExportHelper
    {
        /// <summary>尺码横排导出：选择文件后导出</summary>
        public static void BillExportHorz(BillInfo info)
        {
            BillExport(info, false);
        }

        /// <summary>尺码竖排导出：选择文件后导出</summary>
        public static void BillExportVertical(BillInfo info)
        {
            BillExport(info, true);
        }

        private static void BillExport(BillInfo info, bool down)
        {
            // Cancelling yields no file, so nothing is written. The default file name is the bill
            // ID with .csv.
            foreach (string file in ImportHelper.Pick(new SaveFileDialog { FileName = info.BillID + ".csv" }))
                BillExport(info, file, down);
        }

        /// <summary>导出到文件：每行一个颜色内长（横排）或一个尺码（竖排，只导出有数量的尺码）</summary>
        public static void BillExport(BillInfo info, string file, bool down)
        {
            int n = CacheManager.MaxSizeCount;
            string id = info.GoodsDetailIDFieldName;
            List<string> lines = new List<string>();
            // With three sizes the horizontal header is Goods_No,Goods_Name,ColorID,Long,S1,S2,S3,
            // which matches what Import expects.
            lines.Add("Goods_No,Goods_Name,ColorID,Long" + (down ? ",Size,Quantity" : string.Concat(Enumerable.Range(1, n).Select(i => ",S" + i))));
            foreach (DataRow g in info.DsMain.Tables[info.GoodsDetailTableName].Select())
                foreach (DataRow s in info.DsMain.Tables[info.SizeDetailTableName].Select(id + " = '" + g[id] + "'"))
                {
                    string line = string.Join(",", new object[] { g["Goods_No"], g["Goods_Name"], s["ColorID"], s["Long"] }.Select(Csv));
                    for (int i = 1; i <= n; i++)
                    {
                        int q = ConvertToInt(s["S" + i]);
                        // Horizontal lines keep zero sizes. Vertical output writes one line per
                        // non-zero size: S1 = 0 and S2 = 4 give a single line ending ",S2,4", and
                        // an all-zero size row writes nothing.
                        if (!down) line += "," + q;
                        else if (q != 0) lines.Add(line + ",S" + i + "," + q);
                    }
                    if (!down) lines.Add(line);
                }
            File.WriteAllLines(file, lines, Encoding.UTF8);
        }

        private static string Csv(object value)
        {
            string s = ConvertToString(value);
            // Only values containing a comma or a quote are wrapped, with quotes doubled: 5"x
            // becomes "5""x", which Split reads back as 5"x.
            return s.IndexOfAny(new char[] { ',', '"' }) < 0 ? s : "\"" + s.Replace("\"", "\"\"") + "\"";
        }
    }
    #endregion

    #region 批量导入
    /// <summary>批量导入：每个文件生成一张新单据</summary>
    public class BillBatchImportForm : Form
    {
        /// <summary>
        /// Names the agent type used to load and save bills.
        /// </summary>
        private string moduleID;
        private ListBox lstResult = new ListBox();

        public BillBatchImportForm(string moduleID, string caption)
        {
            this.moduleID = moduleID;
            this.Text = caption + " - 批量导入";
            Button btnOpen = new Button();
            btnOpen.Text = "选择文件...";
            btnOpen.Dock = DockStyle.Top;
            btnOpen.Click += delegate { this.Import(ImportHelper.Pick(new OpenFileDialog { Multiselect = true })); };
            this.lstResult.Dock = DockStyle.Fill;
            this.Controls.Add(this.lstResult);
            this.Controls.Add(btnOpen);
        }

        /// <summary>逐个文件建新单据并保存，列出文件及其新单号或错误</summary>
        public void Import(string[] files)
        {
            // throwOnError is true, so an unknown module ID throws here, before any file is
            // attempted and outside the per-file try.
            Type agent = typeof(BillInfo).Assembly.GetType("Torvoza.Fgs.Agent." + this.moduleID, true);
            foreach (string file in files)
            {
                string result;
                try
                {
                    // SelectByID with an empty ID gives the empty bill dataset. Tables 0, 1 and 2
                    // are taken as main, goods and size, and the first column of each is treated
                    // as its ID.
                    DataSet ds = (DataSet)agent.GetMethod("SelectByID").Invoke(null, new object[] { "" });
                    DataRow m = ds.Tables[0].Rows.Add();
                    m["PlanDate"] = Generic.GetServerDate().Date;
                    m["Operator"] = GlobalObject.UserID;
                    m["Posted"] = false;
                    m["Flag"] = false;
                    BillInfo info = new BillInfo { DsMain = ds, BillID = "", BillIDFieldName = ds.Tables[0].Columns[0].ColumnName, GoodsDetailTableName = ds.Tables[1].TableName, GoodsDetailIDFieldName = ds.Tables[1].Columns[0].ColumnName, SizeDetailTableName = ds.Tables[2].TableName };
                    // Save runs only when Import returned null, and its return value is shown as
                    // the new bill number.
                    result = ImportHelper.Import(info, file) ?? "单号 " + agent.GetMethod("Save").Invoke(null, new object[] { ds, false, "", GlobalObject.UserID });
                }
                catch (Exception ex)
                {
                    // Methods called through reflection wrap their exceptions, so the inner
                    // message is shown. One file failing does not stop the remaining files.
                    result = (ex.InnerException ?? ex).Message;
                }
                this.lstResult.Items.Add(Path.GetFileName(file) + "：" + result);
            }
        }
    }
    #endregion
}
