/*
 * Reads system settings straight from the database on each access, so nothing is cached. The size
 * count is the largest SizeNo in the Size table, capped at 10. Options are looked up by name in
 * the Options table, and GlobalRegent holds one shared instance for those lookups.
 */
using System;
using Torvoza.Common;
using Torvoza.Fgs.Agent;

namespace Regent
{
    /// <summary>
    /// 系统参数和尺码数
    /// </summary>
    public class CacheManager
    {
        /// <summary>
        /// 最大尺码数：Size表最大的SizeNo，最多10个
        /// </summary>
        public static int MaxSizeCount
        {
            // Example: a largest SizeNo of 12 gives 10, while one of 6 gives 6.
            get { return Math.Min(10, ConvertService.ConvertToInt(DbHelper.Scalar("SELECT MAX(SizeNo) FROM Size"))); }
        }

        /// <summary>
        /// Options表中的参数值，没有时为空
        /// </summary>
        public string GetOption(string name)
        {
            return ConvertService.ConvertToString(DbHelper.Scalar("SELECT Value FROM Options WHERE Name = @p0", name));
        }
    }
}

namespace Regent.Generic
{
    public static class GlobalRegent
    {
        public static readonly CacheManager CacheManager = new CacheManager();
    }
}
