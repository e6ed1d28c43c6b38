/*
 * Wraps one BarcodeScan control that fills this control; it is enabled only in edit mode, and
 * shortcut keys are passed to it to switch the input mode.
 */
using System;
using System.Windows.Forms;

namespace Torvoza.Eip
{
    /// <summary>
    /// 商品录入栏：条码扫描，新增和修改时可用
    /// </summary>
    public class GoodsIntegrateInputer : UserControl
    {
        /// <summary>
        /// Public, so the owning form can reach the scanner directly; the constructor docks it to
        /// fill the whole control.
        /// </summary>
        public BarcodeScan barcodeScan1 = new BarcodeScan();

        public GoodsIntegrateInputer()
        {
            this.barcodeScan1.Dock = DockStyle.Fill;
            this.Controls.Add(this.barcodeScan1);
        }

        public bool UseBoxScan { get; set; }

        public void SetControlStatus(bool edit)
        {
            this.barcodeScan1.Enabled = edit;
        }

        /// <summary>
        /// 快捷键切换录入方式
        /// </summary>
        public void SwitchInput(KeyEventArgs e)
        {
            this.barcodeScan1.SwitchMode(e);
        }
    }
}
