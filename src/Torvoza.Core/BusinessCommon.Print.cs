using System;
using System.Collections.Generic;
using System.Data;
using DevExpress.XtraBars;
using Torvoza.Common;
using Torvoza.Controls;
using Torvoza.Fgs.Agent;

namespace Torvoza.Core
{
    /// <summary>
    /// 单据打印
    /// </summary>
    public partial class BusinessCommon
    {
        public static void InitButtonItemPrint(string moduleID, ToolbarManager manager, ItemClickEventHandler preview, ItemClickEventHandler manage) { }
        public static void SetPrintManageButtonEnable(EditStatus status, PopupMenu menu) { }
        public static DataTable GetTemplateData(string moduleID) { return null; }
        public static void HidePriceFieldsValueByRightWhenPrint(DataSet ds, Dictionary<string, List<string>> fields) { }
        public static void BillPrintRePrintUpdate(DataSet ds, string moduleID, string billID) { }
    }
}
