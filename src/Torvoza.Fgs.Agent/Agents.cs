/*
 * Static data access over SQLite through DbHelper for master production plans and a few lookups. A
 * plan is a header row in MasterPlan, goods lines in MasterPlanGoods, detail lines in
 * MasterPlanDetail keyed by MasterPlanGoodsID, and optional PmDetail rows keyed by bill type and
 * bill ID. Load returns the three plan tables as a DataSet, and Save accepts a set with the same
 * table names and writes it back in one transaction. Values are always bound by position as @p0,
 * @p1 and so on, while table and column names are concatenated into the SQL text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Mono.Data.Sqlite;
using Torvoza.Common;

namespace Torvoza.Fgs.Agent
{
    /// <summary>
    /// 生产总计划单
    /// </summary>
    public static class MasterPlan
    {
        /// <summary>
        /// Shared FROM clause with alias m for the plan, u for the operator and p for the posting
        /// user; Load and Find depend on these aliases.
        /// </summary>
        private const string UserJoin = " FROM MasterPlan m LEFT JOIN Users u ON u.UserID=m.Operator LEFT JOIN Users p ON p.UserID=m.PostUser";

        /// <summary>
        /// 单据的主表、商品明细、尺码明细；id 为空或不存在时返回空表
        /// </summary>
        public static DataSet SelectByID(string id)
        {
            return Load(id, false);
        }

        /// <summary>
        /// 打印数据：另含制单人、审核人姓名及金额列
        /// </summary>
        public static DataSet GetPrintDataByID(string id)
        {
            return Load(id, true);
        }

        private static DataSet Load(string id, bool print)
        {
            DataSet ds = new DataSet();
            // A null id binds as DBNull, and "= NULL" matches no row, so the result is an empty
            // table rather than an error.
            ds.Tables.Add(DbHelper.Fill(new DataTable("MasterPlan"), "SELECT m.*" + (print ? ", u.UserName AS OperatorName, p.UserName AS PostUserName" : "") + UserJoin + " WHERE m.MasterPlanID=@p0", id));
            DataTable g = new DataTable("MasterPlanGoods");
            string amounts = "";
            // For the prefixes "", "Dp" and "Expected" this adds, for example, the column DpAmount
            // and the select term g.DpPrice*g.Quantity AS DpAmount. Each column is declared
            // decimal first because the computed expression has no declared SQLite type.
            if (print)
                foreach (string f in new string[] { "", "Dp", "Expected" })
                {
                    g.Columns.Add(f + "Amount", typeof(decimal));
                    amounts += ", g." + f + "Price*g.Quantity AS " + f + "Amount";
                }
            // Fill appends the query's columns after the three amount columns, which already sit
            // at positions 0 to 2. The loop below moves column 0 to the end three times, leaving
            // Amount, DpAmount and ExpectedAmount last and in that order. Rows come back in rowid
            // order, which is the order in which Save inserted them.
            ds.Tables.Add(DbHelper.Fill(g, "SELECT g.*, s.Goods_Name, s.Item, s.Pattern, s.Size_Class, p.Supply_Abv" + amounts + " FROM MasterPlanGoods g LEFT JOIN Goods s ON s.Goods_No=g.Goods_No LEFT JOIN Supply p ON p.Supply_No=g.Supply_No WHERE g.MasterPlanID=@p0 ORDER BY g.rowid", id));
            // 金额列（预先定义为 decimal）移到最后
            for (int i = 0; print && i < 3; i++)
                g.Columns[0].SetOrdinal(g.Columns.Count - 1);
            // Detail lines come with their color name, ordered by AutoId, which SQLite assigns
            // because InsertRow never writes AutoId.
            ds.Tables.Add(DbHelper.Fill(new DataTable("MasterPlanDetail"), "SELECT d.*, c.Color FROM MasterPlanDetail d LEFT JOIN Color c ON c.ColorID=d.ColorID WHERE d.MasterPlanID=@p0 ORDER BY d.AutoId", id));
            return ds;
        }

        /// <summary>
        /// 按条件（Key, Value）查询单据列表
        /// </summary>
        public static DataTable Find(DataSet filter)
        {
            // WHERE 1=1 lets every filter append " AND …" without a special case for the first
            // one. The Quantity subquery totals the goods lines and gives 0 for a plan that has
            // none.
            string sql = "SELECT m.MasterPlanID, m.PlanDate, m.Posted, m.GoodsDate, m.Operator, u.UserName AS OperatorName, m.PostUser, p.UserName AS PostUserName, m.Manual_ID, "
                + "IFNULL((SELECT SUM(Quantity) FROM MasterPlanGoods g WHERE g.MasterPlanID=m.MasterPlanID),0) AS Quantity, m.Flag, m.Remark" + UserJoin + " WHERE 1=1";
            List<object> values = new List<object>();
            foreach (DataRow r in filter.Tables[0].Rows)
            {
                string v = Convert.ToString(r["Value"]).Trim();
                // The placeholder number equals the count of values bound so far. Skipped rows and
                // unknown keys add no value, so the next placeholder stays in step; for example,
                // two matched filters bind @p0 and @p1.
                string p = "@p" + values.Count;
                if (v == "")
                    continue;
                // Keys are compared in lowercase, and unmatched keys are ignored.
                switch (Convert.ToString(r["Key"]).ToLower())
                {
                    case "masterplanid": sql += " AND m.MasterPlanID=" + p; values.Add(v); break;
                    // Substring match: a value of "12" binds "%12%".
                    case "manual_id": sql += " AND m.Manual_ID LIKE " + p; values.Add("%" + v + "%"); break;
                    // Convert.ToDateTime throws on text it cannot parse. Both sides are compared
                    // as yyyy-MM-dd text, so a plan dated on the boundary day still matches.
                    case "plandatefrom": sql += " AND date(m.PlanDate)>=" + p; values.Add(Convert.ToDateTime(v).ToString("yyyy-MM-dd")); break;
                    case "plandateto": sql += " AND date(m.PlanDate)<=" + p; values.Add(Convert.ToDateTime(v).ToString("yyyy-MM-dd")); break;
                    // Binds true only for "1"; a Posted value of NULL counts as not posted.
                    case "posted": sql += " AND IFNULL(m.Posted,0)=" + p; values.Add(v == "1"); break;
                }
            }
            // 合计列无声明类型，预先定义为 int
            DataTable dt = new DataTable();
            // Declared int first because the SUM subquery column has no declared type. Fill
            // appends the query's columns after it, so it is then moved to position 9, its place
            // in the SELECT list.
            dt.Columns.Add("Quantity", typeof(int));
            DbHelper.Fill(dt, sql + " ORDER BY m.MasterPlanID", values.ToArray());
            dt.Columns["Quantity"].SetOrdinal(9);
            return dt;
        }

        /// <summary>
        /// 保存整张单据（一个事务），不存没有货号的商品行及其尺码，修改时保留打印次数；新单编号 MP + yyyyMMdd + 3 位流水。返回单号
        /// </summary>
        public static string Save(DataSet ds, bool isModify, string billID, string userID)
        {
            // Only the first header row is saved; an empty MasterPlan table throws here before any
            // connection is opened.
            DataRow m = ds.Tables["MasterPlan"].Rows[0];
            string id = billID;
            using (SqliteConnection cn = DbHelper.Open())
            using (SqliteTransaction tr = cn.BeginTransaction())
            {
                if (isModify)
                {
                    // The stored print count is copied into the row first, so the update keeps the
                    // database value instead of the caller's.
                    m["PrintTimes"] = DbHelper.Scalar(cn, "SELECT PrintTimes FROM MasterPlan WHERE MasterPlanID=@p0", id);
                    DbHelper.UpdateRow(cn, "MasterPlan", m, "MasterPlanID", id);
                    // Every goods and detail line is deleted and then re-inserted below, within
                    // the same transaction.
                    DbHelper.Execute(cn, "DELETE FROM MasterPlanDetail WHERE MasterPlanID=@p0;DELETE FROM MasterPlanGoods WHERE MasterPlanID=@p0", id);
                }
                else
                {
                    // Numbering example: if the largest ID for today's prefix ends in "007",
                    // Substring(10) skips the 10-character prefix, 7 + 1 gives "008". When there
                    // is no match, MAX returns DBNull, which is not a string, so numbering starts
                    // at "001".
                    string prefix = "MP" + DateTime.Now.ToString("yyyyMMdd");
                    object max = DbHelper.Scalar(cn, "SELECT MAX(MasterPlanID) FROM MasterPlan WHERE MasterPlanID LIKE @p0", prefix + "___");
                    id = prefix + (max is string ? int.Parse(((string)max).Substring(10)) + 1 : 1).ToString("000");
                    string op = Convert.ToString(m["Operator"]);
                    // A new bill keeps its operator or falls back to userID, and always starts
                    // unposted, unfinished and with zero prints.
                    DbHelper.InsertRow(cn, "MasterPlan", m, "MasterPlanID", id, "Operator", op == "" ? userID : op, "Posted", false, "Flag", false, "PrintTimes", 0);
                }
                foreach (DataRow r in ds.Tables["MasterPlanGoods"].Select("Goods_No <> ''"))
                    DbHelper.InsertRow(cn, "MasterPlanGoods", r, "MasterPlanID", id);
                foreach (DataRow r in ds.Tables["MasterPlanDetail"].Rows)
                {
                    // A detail line is stored only if its MasterPlanGoodsID belongs to a goods row
                    // that has a goods number, so details of dropped goods rows are dropped with
                    // them.
                    if (ds.Tables["MasterPlanGoods"].Select("Goods_No <> '' AND MasterPlanGoodsID = '" + r["MasterPlanGoodsID"] + "'").Length > 0)
                        DbHelper.InsertRow(cn, "MasterPlanDetail", r, "MasterPlanID", id);
                }
                // PmDetail is optional. When the table is present, the bill's existing PM rows are
                // replaced; when it is absent, they are left as they are.
                if (ds.Tables.Contains("PmDetail"))
                {
                    DbHelper.Execute(cn, "DELETE FROM PmDetail WHERE PmBill=@p0 AND BillID=@p1", "MasterPlan", id);
                    foreach (DataRow r in ds.Tables["PmDetail"].Rows)
                        DbHelper.InsertRow(cn, "PmDetail", r, "PmBill", "MasterPlan", "BillID", id);
                }
                // If anything above throws, the transaction is disposed without a commit and rolls
                // back, so no partial bill is written.
                tr.Commit();
            }
            return id;
        }

        /// <summary>
        /// 审核
        /// </summary>
        public static void Post(string billID, string userID)
        {
            DbHelper.Execute("UPDATE MasterPlan SET Posted=1, PostUser=@p1, PostDate=@p2 WHERE MasterPlanID=@p0", billID, userID, DateTime.Now);
        }

        /// <summary>
        /// 删除单据及其商品、尺码、PM 明细
        /// </summary>
        public static void DeleteByID(string billID, string userID)
        {
            // A single batch inside BEGIN/COMMIT removes children before the header, where @p1 is
            // the PmBill value "MasterPlan" that Save writes.
            DbHelper.Execute("BEGIN;DELETE FROM MasterPlanDetail WHERE MasterPlanID=@p0;DELETE FROM MasterPlanGoods WHERE MasterPlanID=@p0;"
                + "DELETE FROM PmDetail WHERE PmBill=@p1 AND BillID=@p0;DELETE FROM MasterPlan WHERE MasterPlanID=@p0;COMMIT", billID, "MasterPlan");
        }

        /// <summary>
        /// 完成标记
        /// </summary>
        public static void FinishFlag(string billID, string userID)
        {
            DbHelper.Execute("UPDATE MasterPlan SET Flag=1 WHERE MasterPlanID=@p0", billID);
        }
    }

    /// <summary>
    /// 商品资料
    /// </summary>
    public static class Goods
    {
        /// <summary>
        /// 取商品的指定字段（逗号分隔，空为全部）；dt 未用
        /// </summary>
        public static DataTable Select(string goodsNo, DataTable dt, string fields)
        {
            return DbHelper.Query("SELECT " + (string.IsNullOrEmpty(fields) ? "*" : fields) + " FROM Goods WHERE Goods_No=@p0", goodsNo);
        }
    }

    /// <summary>
    /// 计划单（加工费、面料费）
    /// </summary>
    public static class Plan
    {
        public static DataTable SelectPlanByGoodsNo(string goodsNo)
        {
            return DbHelper.Query("SELECT * FROM Plan WHERE Goods_No=@p0", goodsNo);
        }
    }

    /// <summary>
    /// PM 录单明细
    /// </summary>
    public static class PmDetail
    {
        public static DataSet SelectPmDetailByID(PmBill bill, string id)
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(DbHelper.Fill(new DataTable("PmDetail"), "SELECT PmNo, Goods_No, ColorID, Long, Quantity, S1, S2, S3, S4, S5, S6, S7, S8, S9, S10 FROM PmDetail WHERE PmBill=@p0 AND BillID=@p1 ORDER BY AutoId", bill.ToString(), id));
            return ds;
        }
    }

    /// <summary>
    /// 通用查询（表名、字段名来自代码常量）
    /// </summary>
    public static class Generic
    {
        public static bool IsDeleted(string table, string idField, string id)
        {
            // Table and field names go inside square brackets; the ID is bound. The result is true
            // when no row has the ID.
            return Convert.ToInt64(DbHelper.Scalar("SELECT COUNT(*) FROM [" + table + "] WHERE [" + idField + "]=@p0", id)) == 0;
        }

        public static bool IsPosted(string table, string idField, string id)
        {
            // True only when the stored value comes back as a boxed bool true; a missing row gives
            // null and therefore false.
            return true.Equals(GetScaleData(table, idField, id, "Posted"));
        }

        /// <summary>
        /// 单个字段的值，无此行时为 null
        /// </summary>
        public static object GetScaleData(string table, string idField, string id, string field)
        {
            return DbHelper.Scalar("SELECT [" + field + "] FROM [" + table + "] WHERE [" + idField + "]=@p0", id);
        }

        public static DataTable SelectTableDataByID(string table, string fields, string keyField, string keyValue)
        {
            // fields is inserted unbracketed, so it can be "*" or a comma-separated list.
            return DbHelper.Query("SELECT " + fields + " FROM [" + table + "] WHERE [" + keyField + "]=@p0", keyValue);
        }

        /// <summary>
        /// 服务器日期：数据库在本机，即本机时间
        /// </summary>
        public static DateTime GetServerDate()
        {
            return DateTime.Now;
        }
    }
}
