using System;
using System.Data;
using Torvoza.Common;

namespace Torvoza.Core
{
    /// <summary>
    /// 条码扫描录单
    /// </summary>
    public partial class BusinessCommon
    {
        public static void BillGetDataByBarcodeScan(DataTable goods, DataTable size, DataRow scanRow, bool isByNeatCode, string billID, string billIDField, string goodsDetailIDField, ref DataRow goodsRow, ref DataRow sizeRow, ref bool isAddGoods) { }
    }
}
