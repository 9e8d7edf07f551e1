using System;

namespace Utils.Extensions
{
    /// <summary>
    /// Extension methods for floating point/int parsing/formatting.
    /// </summary>
    public static class NumbersExtensions
    {
        /// <summary>
        /// Rounds the specified double value to a specified precision.
        /// </summary>
        /// <param name="value">The double value.</param>
        /// <param name="precision">The precision.</param>
        /// <returns>Rounded value.</returns>
        public static double Round(this double value, double precision)
        {
            // Snaps to the nearest multiple of precision, with halves going to the even multiple.
            // For example, 2.5 with 1 gives 2, and 7.3 with 0.5 gives 7.5.
            return Math.Round(value / precision, MidpointRounding.ToEven) * precision;
        }

        /// <summary>
        /// Rounds the specified double value to a specified int precision and returns it as int.
        /// </summary>
        /// <param name="value">The double value.</param>
        /// <param name="precision">The precision.</param>
        /// <returns>Rounded int value.</returns>
        public static int Round(this double value, int precision)
        {
            // Here value / precision is a double division, since value is a double. The product is
            // truncated to int, which only matters for fractional results.
            return (int)(Math.Round(value / precision, MidpointRounding.ToEven) * precision);
        }

        /// <summary>
        /// Rounds the specified int value to a specified double precision and returns it as double.
        /// </summary>
        /// <param name="value">The int value.</param>
        /// <param name="precision">The precision.</param>
        /// <returns>Rounded double value.</returns>
        public static double Round(this int value, double precision)
        {
            // An int divided by a double is a floating-point division. For example, 7 with 2.5
            // gives 2.8, which rounds to 3 and returns 7.5.
            return Math.Round(value / precision, MidpointRounding.ToEven) * precision;
        }
        
        /// <summary>
        /// Rounds the specified int value to a specified int precision and returns it as int.
        /// </summary>
        /// <param name="value">The int value.</param>
        /// <param name="precision">The precision.</param>
        /// <returns>Rounded int value.</returns>
        public static int Round(this int value, int precision)
        {
            // The casts to double stop integer division from truncating. For example, 25 with 10
            // gives 2.5, which rounds to 2 and returns 20, while 35 gives 40.
            return (int)(Math.Round((double)value / (double)precision, MidpointRounding.ToEven) * precision);
        }
        
        
    }
}
