using System;
using System.Data;
using System.Windows.Forms;

namespace Torvoza.Eip.ReportManager
{
    public class ModuleBillPrintManageForm : Form
    {
        public string ModuleID { get; set; }
        public DataSet DesignDataSource1 { get; set; }
    }

    public static class SizeManager
    {
        public static void Preview(string fileName, DataSet data) { }
        public static void DesignReport(string fileName, DataSet data) { }
    }
}
