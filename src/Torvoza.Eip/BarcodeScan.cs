using System;
using System.Data;
using System.Windows.Forms;
using Torvoza.Common;

namespace Torvoza.Eip
{
    /// <summary>
    /// 条码扫描：条码框和数量框
    /// </summary>
    public class BarcodeScan : UserControl
    {
        public event EventHandler<EventArgs> ScanCompleted;
        public event EventHandler<CommonCustomerEventArgs> ScanPmBefore;

        public bool IsSupportPmMode { get; set; }
        public bool IsSupportNeatCodeMode { get; set; }
        public bool IsPmScan { get; private set; }
        public bool IsByNeatCodeScan { get; private set; }
        public int Quantity { get; private set; }
        public string GoodsNo { get; private set; }
        public string ColorID { get; private set; }
        public string LongNo { get; private set; }
        public string SizeFieldName { get; private set; }
        public DataRow PmRow { get; private set; }
        public DataRow Row { get; private set; }

        public void SwitchMode(KeyEventArgs e) { }
    }
}
