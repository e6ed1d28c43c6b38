using System;
using System.Data;
using System.Windows.Forms;
using Torvoza.Common;
using Torvoza.Controls;

namespace Torvoza.Core
{
    /// <summary>
    /// PM（配码包）录单
    /// </summary>
    public partial class BusinessControlComm
    {
        public static PmViewer InitPmViewerControl(Form form) { return null; }
        public static void BillSetPmDetail(DataSet ds, PmViewer viewer) { }
        public static void ResetPmViewer(PmViewer viewer) { }
        public static void SetPmGridViewControlEditStatus(PmViewer viewer, EditStatus status) { }
        public static void ClearPmDataWhenQuantityModify(DataTable oldSize, DataTable newSize, PmViewer viewer) { }
        public static bool IsClearPmDataWhenGoodsModify(string oldGoodsNo, string newGoodsNo, PmViewer viewer) { return true; }
        public static void ClearPmData(PmViewer viewer) { }
        public static bool IsClearPmDataByScan(PmViewer viewer) { return true; }
        public static bool CheckBillInputNotByPmMode(DataTable goods, PmViewer viewer) { return false; }
        public static void DeleteRowsFromGoodsDetailByPmViewer(KeyEventArgs e, DataTable goods, DataTable size, string goodsDetailIDField, PmViewer viewer) { }
    }

    /// <summary>
    /// PM数据与单据明细同步
    /// </summary>
    public static class PmController
    {
        public static void BillGetDataByPmScan(DataTable goods, DataTable size, DataRow pmRow, string billID, string billIDField, string goodsDetailIDField, ref DataRow goodsRow, ref DataRow sizeRow, ref bool isAddGoods) { }
        public static void PmDetailSynchronizeToBillDetail(DataTable goods, DataTable size, string billID, string billIDField, string goodsDetailIDField, CommonCustomerEventArgs e, Action<DataRow, string> newGoodsRow, string remark) { }
    }
}
