/*
 * Checks the bill export and import helpers against the plan form. Info reads the form's bill data
 * through its non-public Export method, the helpers write or read a CSV temp file, and the tests
 * inspect the resulting DataSet. A batch case saves one new bill per file through
 * BillBatchImportForm.
 */
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Torvoza.Eip.BillExchange;
using Xunit;

namespace Tests
{
    public class ExchangeTests : FormTest
    {
        /// <summary>
        /// A new temp file per test, since xUnit creates a fresh class instance for each test.
        /// </summary>
        private readonly string file = Path.GetTempFileName();

        private BillInfo Info()
        {
            // Export is non-public, so it is invoked by reflection; each call returns a BillInfo
            // for the form's current data.
            return (BillInfo)this.Form.GetType().GetMethod("Export", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this.Form, null);
        }

        [Theory]
        [InlineData(false, "Goods_No,Goods_Name,ColorID,Long,S1,S2,S3,S4|G001,男式衬衫,01,,2,3,0,0")]
        [InlineData(true, "Goods_No,Goods_Name,ColorID,Long,Size,Quantity|G001,男式衬衫,01,,S1,2|G001,男式衬衫,01,,S2,3")]
        public void ExportThenImportMakesABillWithTheSameLines(bool down, string text)
        {
            SeedBills();
            this.Open("MP20261201001");
            ExportHelper.BillExport(this.Info(), this.file, down);
            Assert.Equal(text.Split('|'), File.ReadAllLines(this.file));
            this.Click("New");
            // down false writes one row per colour with S1–S4 columns, and true writes one row per
            // size with a quantity. Importing the same file twice adds onto one line: 2 × (2 + 3)
            // = 10, S1 2 + 2 = 4, S2 3 + 3 = 6. Name, size class, price and colour name are filled
            // from the goods data.
            Assert.True(ImportHelper.BillImport(this.Info(), this.file));
            Assert.True(ImportHelper.BillImport(this.Info(), this.file));
            DataSet ds = this.Info().DsMain;
            DataRow g = ds.Tables["MasterPlanGoods"].Select("Goods_No = 'G001'").Single();
            DataRow s = ds.Tables["MasterPlanDetail"].Rows.Cast<DataRow>().Single();
            Assert.Equal("10 男式衬衫 A 199", string.Join(" ", g["Quantity"], g["Goods_Name"], g["Size_Class"], g["DpPrice"]));
            Assert.Equal(string.Join(" ", g["MasterPlanGoodsID"], "01 黑色  4 6"), string.Join(" ", s["MasterPlanGoodsID"], s["ColorID"], s["Color"], s["Long"], s["S1"], s["S2"]));
        }

        [Fact]
        public void UnknownGoodsCodeIsRefused()
        {
            this.Open();
            this.Click("New");
            File.WriteAllLines(this.file, new[] { "Goods_No,Goods_Name,ColorID,Long,S1", "G001,,01,,1", "G009,,01,,1" });
            // One unknown code fails the whole import, so no size rows are added, even for the
            // valid G001 line.
            Assert.False(ImportHelper.BillImport(this.Info(), this.file));
            Assert.Contains("G009", this.Messages.Last());
            Assert.Equal(0, this.Info().DsMain.Tables["MasterPlanDetail"].Rows.Count);
        }

        [Fact]
        public void BatchImportSavesANewBillPerFile()
        {
            // The quoted goods name contains a comma.
            File.WriteAllLines(this.file, new[] { "Goods_No,Goods_Name,ColorID,Long,Size,Quantity", "G002,\"长裤,直筒\",02,,S3,4" });
            using (BillBatchImportForm form = new BillBatchImportForm("MasterPlan", "主生产计划单"))
            {
                // The saved line is expected to hold quantity 4 in S3, with DpPrice 259 filled for
                // G002.
                form.Import(new[] { this.file });
                string id = (string)Value("SELECT MasterPlanID FROM MasterPlan WHERE Operator = 'admin' AND Posted = 0");
                Assert.EndsWith(id, (string)form.Controls.OfType<ListBox>().Single().Items[0]);
                Assert.Equal(System.DateTime.Today, Value("SELECT PlanDate FROM MasterPlan WHERE MasterPlanID = @p0", id));
                Assert.Equal("G002,4,259,4", Value("SELECT Goods_No || ',' || Quantity || ',' || DpPrice || ',' || S3 FROM MasterPlanGoods g JOIN MasterPlanDetail d USING (MasterPlanGoodsID) WHERE g.MasterPlanID = @p0", id));
            }
        }
    }
}
