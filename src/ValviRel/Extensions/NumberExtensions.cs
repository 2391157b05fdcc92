/*
 * Extension helpers that clamp int and double values into bounds and return the English ordinal
 * suffix for a day of the month.
 */
using System;
using System.Linq;

namespace ValviRel.Extensions
{
    public static class NumberExtensions
    {
        public static int AtLeast(this int num, int min)
        {
            return Math.Max(num, min);
        }

        public static int AtMost(this int num, int max)
        {
            return Math.Min(num, max);
        }

        /// <summary>
        /// Max is applied first and Min last, so when min exceeds max the result is max; Limit(5,
        /// 10, 3) gives 3.
        /// </summary>
        public static int Limit(this int num, int min, int max)
        {
            return Math.Min(Math.Max(num, min), max);
        }

        public static double Limit(this double num, double min, double max)
        {
            return Math.Min(Math.Max(num, min), max);
        }

        /// <summary>
        /// Returns only the suffix, not the number; 11, 12 and 13 fall through to "th" because only
        /// 1/21/31, 2/22 and 3/23 are matched.
        /// </summary>
        public static string Ordinalize(this int day)
        {
            if (day == 1 || day == 21 || day == 31)
                return "st";

            if (day == 2 || day == 22)
                return "nd";

            if (day == 3 || day == 23)
                return "rd";

            return "th";
        }
    }
}
