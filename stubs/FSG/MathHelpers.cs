// Stands in for the maker's math helpers (FSG.Util.Helpers).
using System;

namespace FSG.Util.Helpers
{
    public static class MathHelpers
    {
        /// <summary>
        /// The multiple of multiple nearest to value, halves away from zero.
        /// </summary>
        public static int Round(int value, int multiple)
        {
            return (int)Math.Round((double)value / multiple, MidpointRounding.AwayFromZero) * multiple;
        }
    }
}
