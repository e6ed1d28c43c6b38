namespace Torvoza.Common
{
    /// <summary>
    /// 单据编辑状态
    /// </summary>
    public enum EditStatus
    {
        Browse,
        New,
        Modify
    }

    /// <summary>
    /// PM录单所属单据（PmDetail.PmBill）
    /// </summary>
    public enum PmBill
    {
        MasterPlan
    }
}
