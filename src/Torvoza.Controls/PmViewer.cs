using System;
using System.Data;
using System.Windows.Forms;
using Torvoza.Common;

namespace Torvoza.Controls
{
    /// <summary>
    /// PM录单表格
    /// </summary>
    public class PmViewer : UserControl
    {
        public event EventHandler<CommonCustomerEventArgs> GetPmData;
        public event EventHandler<CommonCustomerEventArgs> PmValidateEditor;
        public event EventHandler<CommonCustomerEventArgs> PmSynchronizeToBillDetail;
        public event KeyEventHandler PmBeforeDeleteRow;

        public bool IsInit { get; set; }
        public DataTable DataSource { get; set; }
        public void PostEditor() { }
        public void MergeDataSource(DataRow pmRow) { }
    }
}
