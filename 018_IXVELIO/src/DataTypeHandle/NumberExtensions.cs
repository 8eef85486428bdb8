/*
 * Counts the integer digits of a double and rounds a value up at its leading digit.
 */
using System;

namespace IXVELIO.DataTypeHandle
{
    public static class NumberExtensions
    {
        public static int CountDigits(this double num)
        {
            int digits = 0;

            if (double.IsInfinity(num))
                return digits;

            // Values below 1, including zero, negatives and NaN, give 0 digits; 345 gives 3.
            while (num >= 1)
            {
                digits++;
                num /= 10;
            }

            return digits;
        }

        public static double CeilingForNeareastMaxDigit(this double value)
        {
            // The first power of ten not above the value decides the result: 345 has 3 digits, so
            // p=100 and the result is ceil(3.45)*100=400. Values below 10 come back unchanged.
            for(var digitsCount = CountDigits(value) - 1; digitsCount > 0; digitsCount--)
            {
                var p = Math.Pow(10, digitsCount); // p is 10 power of digitsCount

                if (value >= p)
                { 
                    value = Math.Ceiling(value / p) * p;
                    break;
                }
            }

            return value;
        }
    }
}
