using System;

namespace CommonControls.Controls.MainPlayer.Timeline
{
    /// <summary>
    /// Tolerant double comparisons for the tick snapping in Util.SnapToTick: two values count as
    /// equal when they differ by no more than a few units of rounding error relative to their size.
    /// </summary>
    internal static class DoubleUtil
    {
        // Smallest e such that 1.0 + e != 1.0.
        internal const double DBL_EPSILON = 2.2204460492503131e-016;

        public static bool AreClose(double value1, double value2)
        {
            if (value1 == value2) return true;
            double eps = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * DBL_EPSILON;
            double delta = value1 - value2;
            return (-eps < delta) && (eps > delta);
        }

        public static bool GreaterThan(double value1, double value2)
        {
            return (value1 > value2) && !AreClose(value1, value2);
        }

        public static bool GreaterThanOrClose(double value1, double value2)
        {
            return (value1 > value2) || AreClose(value1, value2);
        }
    }
}
