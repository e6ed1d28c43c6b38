using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Mono.Data.Sqlite;

namespace Torvoza.Fgs.Agent
{
    /// <summary>
    /// SQLite 数据访问（取代原产品的 SQL Server）。参数按位置绑定为 @p0, @p1, …
    /// </summary>
    public static class DbHelper
    {
        /// <summary>
        /// 数据库文件路径，由宿主（App.config）或测试设置
        /// </summary>
        public static string DatabaseFile;

        /// <summary>
        /// 打开连接；数据库文件尚不存在时执行程序目录下的 schema.sql 建库
        /// </summary>
        public static SqliteConnection Open()
        {
            // The check must come before Open, because opening a missing file creates it.
            bool isNew = !File.Exists(DatabaseFile);
            SqliteConnection cn = new SqliteConnection("Data Source=" + DatabaseFile + ";Version=3");
            cn.Open();
            if (isNew)
                Execute(cn, File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(DbHelper).Assembly.Location), "schema.sql")));
            return cn;
        }

        public static DataTable Query(string sql, params object[] values)
        {
            return Fill(new DataTable(), sql, values);
        }

        /// <summary>
        /// 查询结果填入 dt（dt 中预先定义的列保持其类型）
        /// </summary>
        public static DataTable Fill(DataTable dt, string sql, params object[] values)
        {
            // A new connection per Fill, so consecutive calls do not share a transaction.
            using (SqliteConnection cn = Open())
            using (SqliteCommand cmd = Command(cn, sql, values))
                new SqliteDataAdapter(cmd).Fill(dt);
            return dt;
        }

        public static int Execute(string sql, params object[] values)
        {
            using (SqliteConnection cn = Open())
                return Execute(cn, sql, values);
        }

        public static object Scalar(string sql, params object[] values)
        {
            using (SqliteConnection cn = Open())
                return Scalar(cn, sql, values);
        }

        /// <summary>
        /// 在已打开的连接（及其事务）上执行
        /// </summary>
        public static int Execute(SqliteConnection cn, string sql, params object[] values)
        {
            using (SqliteCommand cmd = Command(cn, sql, values))
                return cmd.ExecuteNonQuery();
        }

        public static object Scalar(SqliteConnection cn, string sql, params object[] values)
        {
            using (SqliteCommand cmd = Command(cn, sql, values))
                return cmd.ExecuteScalar();
        }

        /// <summary>
        /// 插入 row：取表与行共有的列（AutoId 除外）；overrides 为成对的 列名, 值，优先于行中的值
        /// </summary>
        public static void InsertRow(SqliteConnection cn, string table, DataRow row, params object[] overrides)
        {
            List<string> names;
            // names and values come back in the same order, so the placeholders match by index.
            // Example: columns Goods_No and Quantity give INSERT INTO [T] ([Goods_No],[Quantity])
            // VALUES (@p0,@p1).
            List<object> values = RowValues(cn, table, row, overrides, out names);
            string[] ps = new string[names.Count];
            for (int i = 0; i < ps.Length; i++)
                ps[i] = "@p" + i;
            Execute(cn, "INSERT INTO [" + table + "] ([" + string.Join("],[", names) + "]) VALUES (" + string.Join(",", ps) + ")", values.ToArray());
        }

        /// <summary>
        /// 以 keyField = keyValue 更新该行其余的列（列的取法同 InsertRow）
        /// </summary>
        public static void UpdateRow(SqliteConnection cn, string table, DataRow row, string keyField, object keyValue)
        {
            List<string> names;
            // The key is passed as an override, so its value comes from keyValue rather than the
            // row. Example: names MasterPlanID, PlanDate, Remark with k = 0 give SET
            // [PlanDate]=@p1,[Remark]=@p2 WHERE [MasterPlanID]=@p0. The key's value stays at index
            // 0, so all the numbers line up.
            List<object> values = RowValues(cn, table, row, new object[] { keyField, keyValue }, out names);
            int k = names.IndexOf(keyField);
            List<string> sets = new List<string>();
            for (int i = 0; i < names.Count; i++)
                if (i != k) sets.Add("[" + names[i] + "]=@p" + i);
            Execute(cn, "UPDATE [" + table + "] SET " + string.Join(",", sets) + " WHERE [" + keyField + "]=@p" + k, values.ToArray());
        }

        private static List<object> RowValues(SqliteConnection cn, string table, DataRow row, object[] overrides, out List<string> names)
        {
            names = new List<string>();
            List<object> values = new List<object>();
            // table_info returns one row per column, in declaration order, so the generated column
            // lists follow the table's order.
            using (SqliteCommand cmd = Command(cn, "PRAGMA table_info([" + table + "])", new object[0]))
            using (SqliteDataReader rd = cmd.ExecuteReader())
                while (rd.Read())
                {
                    // Field 1 of a table_info row is the column name.
                    string name = rd.GetString(1);
                    int i = 0;
                    while (i < overrides.Length && !name.Equals(overrides[i])) i += 2;
                    // An override wins even for AutoId or for a column the row lacks. A column
                    // that is neither overridden nor in the row is left out, so an insert uses the
                    // table default and an update leaves the column unchanged.
                    if (i < overrides.Length)
                        values.Add(overrides[i + 1]);
                    else if (name != "AutoId" && row.Table.Columns.Contains(name))
                        values.Add(row[name]);
                    else
                        continue;
                    names.Add(name);
                }
            return values;
        }

        private static SqliteCommand Command(SqliteConnection cn, string sql, object[] values)
        {
            SqliteCommand cmd = new SqliteCommand(sql, cn);
            for (int i = 0; i < values.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            return cmd;
        }
    }
}
