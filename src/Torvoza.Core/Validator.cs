/*
 * Carries the settings for bill validation and, before saving, checks that the main table has a
 * row and that the bill date control holds a date, moving focus to that control when the check
 * fails.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Torvoza.Common;

namespace Torvoza.Core
{
    public enum ValidatorType
    {
        Save,
        Post
    }

    /// <summary>
    /// 单据验证参数
    /// </summary>
    public class ValidatorParameters
    {
        public string ModuleID { get; set; }
        public Form Form { get; set; }
        public DataSet DsMain { get; set; }
        public string LanguageModuleID { get; set; }
        public string BillDateControlName { get; set; }
        public ValidatorType ValidatorType { get; set; }
        public string BillIDField { get; set; }
        public string BillID { get; set; }
        public string MainTable { get; set; }
        public bool IsJzModify { get; set; }
        public EditStatus CurrentEditStatus { get; set; }
    }

    /// <summary>
    /// 单据验证
    /// </summary>
    public static class Validator
    {
        /// <summary>
        /// 单据日期不能为空，否则提示并把焦点放到日期控件
        /// </summary>
        public static bool ValidateForSave(ValidatorParameters parm, DataTable main)
        {
            Control[] found = parm.Form.Controls.Find(parm.BillDateControlName, true);
            // Passes when the main table has rows and either no date control is found or its value
            // converts to something other than DateTime.MinValue. An empty main table always
            // fails. A control that is found is cast to BaseEdit.
            if (main.Rows.Count > 0 && (found.Length == 0 || ConvertService.ConvertToDateTime(((DevExpress.XtraEditors.BaseEdit)found[0]).EditValue) != DateTime.MinValue)) return true;
            BusinessCommon.ShowMessage(LanguageManager.GetLanguage(parm.LanguageModuleID, "BillDateIsEmpty", "单据日期不能为空！"), "");
            // Focus moves only when the date control exists, so a failure caused by an empty main
            // table alone just shows the message.
            if (found.Length > 0) found[0].Focus();
            return false;
        }
    }
}
