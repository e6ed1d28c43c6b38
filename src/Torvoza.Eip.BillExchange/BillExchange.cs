using System;
using System.Data;
using System.Windows.Forms;

namespace Torvoza.Eip.BillExchange
{
    /// <summary>
    /// 导入导出的单据信息
    /// </summary>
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

    public static class ImportHelper
    {
        public static bool BillImport(BillInfo info) { return false; }
    }

    public static class ExportHelper
    {
        public static void BillExportHorz(BillInfo info) { }
        public static void BillExportVertical(BillInfo info) { }
    }

    public class BillBatchImportForm : Form
    {
        public BillBatchImportForm(string moduleID, string caption) { }
    }
}
