/*
 * Query panel for master production plans: it lays out pairs of captions and editors for the plan
 * date range, bill number, manual number and posted state. GetFilter turns each filled-in field
 * into a Key/Value row of the data set built by BusinessCommon.GetFilterDataSet. MasterPlan.Find
 * reads that same shape and matches the lowercase keys written here, ignoring any key it does not
 * handle, such as "__userno". Empty fields add no row, so they do not narrow the query.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Torvoza.Common;
using Torvoza.Core;

namespace Torvoza.Eip
{
    /// <summary>
    /// 主生产计划单查询条件：计划日期从/到、单号、手工单号、审核
    /// </summary>
    public class MasterPlanFilter : UserControl
    {
        private DateEdit deDateFrom = new DateEdit();
        private DateEdit deDateTo = new DateEdit();
        private TextEdit txtMasterPlanID = new TextEdit();
        private TextEdit txtManual_ID = new TextEdit();
        private ComboBox cboPosted = new ComboBox();

        public DataTable dtFilter { get; set; }
        public DataSet FilterData { get; set; }
        public bool EnableIXtraResizeableControlInterfaceProxy { get; set; }
        public string ModuleID { get; set; }
        public string UserID { get; set; }

        public MasterPlanFilter()
        {
            TableLayoutPanel panel = new TableLayoutPanel();
            panel.Dock = DockStyle.Fill;
            // Six columns hold three caption/editor pairs per row, so the ten controls added below
            // form two rows: date from, date to and bill number first, then manual number and
            // posted state.
            panel.ColumnCount = 6;
            this.cboPosted.DropDownStyle = ComboBoxStyle.DropDownList;
            // Index 0 means no filter, 1 means posted only and 2 means unposted only; GetFilter
            // depends on this order.
            this.cboPosted.Items.AddRange(new object[] { "全部", "已审核", "未审核" });
            this.cboPosted.SelectedIndex = 0;
            this.deDateFrom.Name = "deDateFrom";
            this.deDateTo.Name = "deDateTo";
            this.txtMasterPlanID.Name = "txtBillID";
            this.txtManual_ID.Name = "txtManualID";
            this.cboPosted.Name = "cboPosted";
            string[] captions = new string[] { "计划日期从", "到", "单号", "手工单号", "审核" };
            Control[] controls = new Control[] { this.deDateFrom, this.deDateTo, this.txtMasterPlanID, this.txtManual_ID, this.cboPosted };
            // Captions and controls are paired by index, so both arrays must stay the same length
            // and order.
            for (int i = 0; i < controls.Length; i++)
            {
                panel.Controls.Add(new Label() { Text = captions[i], AutoSize = true, Anchor = AnchorStyles.Right });
                controls[i].Dock = DockStyle.Fill;
                panel.Controls.Add(controls[i]);
            }
            this.Controls.Add(panel);
        }

        /// <summary>
        /// 查询条件：GetFilterDataSet的键值表
        /// </summary>
        public DataSet GetFilter()
        {
            // Rows are added to the first table of the returned set; Find reads only that table.
            DataSet ds = BusinessCommon.GetFilterDataSet();
            DataTable dt = ds.Tables[0];
            BusinessCommon.AddFilter("__userno", GlobalObject.UserID, dt);
            // A date is added only once a value is picked, because an empty DateEdit has a null
            // EditValue. It is sent as yyyy-MM-dd text, which Find parses again with
            // Convert.ToDateTime.
            if (this.deDateFrom.EditValue != null) BusinessCommon.AddFilter("plandatefrom", this.deDateFrom.DateTime.ToString("yyyy-MM-dd"), dt);
            if (this.deDateTo.EditValue != null) BusinessCommon.AddFilter("plandateto", this.deDateTo.DateTime.ToString("yyyy-MM-dd"), dt);
            // Text is trimmed, so input made only of spaces adds no filter.
            if (this.txtMasterPlanID.Text.Trim().Length > 0) BusinessCommon.AddFilter("masterplanid", this.txtMasterPlanID.Text.Trim(), dt);
            if (this.txtManual_ID.Text.Trim().Length > 0) BusinessCommon.AddFilter("manual_id", this.txtManual_ID.Text.Trim(), dt);
            // Example: selecting the unposted item (index 2) sends "0", and Find then keeps the
            // bills whose IFNULL(Posted,0) equals false.
            if (this.cboPosted.SelectedIndex > 0) BusinessCommon.AddFilter("posted", this.cboPosted.SelectedIndex == 1 ? "1" : "0", dt);
            return ds;
        }
    }
}
