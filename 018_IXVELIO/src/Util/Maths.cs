/*
 * Static numeric helpers with no shared state: a Euclidean highest common factor, extension
 * methods that scale a double into unit-prefixed text, a byte-size formatter, a digit counter,
 * expression evaluation through DataTable.Compute, half-up rounding and a fixed-place comparison
 * of doubles. FormatInUnitsForBitRate delegates to FormatInUnits, and ComputeOrDefault wraps
 * Compute.
 */
using System;
using IXVELIO.DataTypeHandle;

namespace IXVELIO.Util
{
    public static class Maths
    {
        public static Int32 FindHCF(Int32 m, Int32 n)
        {
            Int32 remainder;

            // Euclid's algorithm: 12 and 18 swap to 18, 12, then become 12, 6, and 6 is returned;
            // a zero argument makes the modulo throw DivideByZeroException.
            if (m < n)
            {
                Int32 t = m; m = n; n = t;
            }
            while (true)
            {
                remainder = m % n;
                if (remainder == 0)
                    return n;

                m = n;
                n = remainder;
            }
        }

        public static String FormatInUnitsForBitRate(this Double value, String finalStrFmt = "{0:0.##} {1}", String[] unit = null)
        {
            if (unit == null)
            {
                // These units step by 1000 and use a lowercase k, as bit rates do.
                unit = new string[] { "", "k", "M", "G", "T", "P" };
            }

            return FormatInUnits(value, finalStrFmt, 1000, unit);
        }

        public static String FormatInUnits(this Double value, String finalStrFmt = "{0:0.##} {1}", int stepSize = 1024, String[] unit = null)
        {
            double prevFormattedValue = value;

            if (unit == null)
            {
                unit = new string[] { "", "K", "M", "G", "T", "P" };
            }

            // Number of iterations needed, we don't want to exceed PB
            // (unit could be user defined array so the length could vary)

            int i = 0;
            // With the defaults, 1536 is divided once to 1.5 at index 1 and formats as "1.5 K".
            for (i = 0; i < unit.Length && value >= stepSize; ++i)
            {
                value /= stepSize;

                prevFormattedValue = value;
            }
            if (i >= unit.Length)
            {
                i = unit.Length - 1;
            }

            return String.Format(finalStrFmt, prevFormattedValue, unit[i]);
        }

        public static int GetDigitCount(int number)
        {
            int nDigit = 0;
            // A do-while, so zero still counts as one digit; 123 goes 12, 1, 0 for a count of 3.
            do
            {
                number /= 10;
                nDigit++;
            }
            while (number > 0);

            return nDigit;
        }

        public static String ConvertDigitalUnitsFromBytes(long lFileSize)
        {
            // http://www.tech-recipes.com/rx/1353/c_displaying_the_file_size_of_a_file_in_human_friendly_form/
            long lGigaByte = 1073741824;
            long lMegaByte = 1048576;
            long lKiloByte = 1024;
            // Binary thresholds are checked from the largest down: 1536 gives "1.50 kB" and 1023
            // gives "1023 bytes".
            if (lFileSize >= lGigaByte)
            {
                //GByte
                double nTotalMByte = (double)lFileSize / lGigaByte;
                return String.Format("{0:0.00}", nTotalMByte) + " GB";
            }
            else if (lFileSize >= lMegaByte)
            {
                //MByte
                double nTotalMByte = (double)lFileSize / lMegaByte;
                return String.Format("{0:0.00}", nTotalMByte) + " MB";
            }
            else if (lFileSize >= lKiloByte)
            {

                //KByte
                double nTotalKByte = (double)lFileSize / lKiloByte;
                return String.Format("{0:0.00}", nTotalKByte) + " kB";
            }
            else
            {
                //Byte
                return lFileSize.ToString() + " bytes";
            }
        }

        public static object Compute(string sExpression)
        {
            // from http://stackoverflow.com/questions/4845241/calculate-mathematical-expressions-with-strings-in-c-sharp-or-vb-net/25786586#25786586
            var t = new System.Data.DataTable();
            // The type of the boxed result depends on the expression.
            return t.Compute(sExpression, "");
        }

        public static T ComputeOrDefault<T>(string sExpression)
        {
            try
            {
                // Unboxing needs the exact stored type, so a mismatched T yields default(T), the
                // same as an invalid expression does.
                return (T)Compute(sExpression);
            }
            catch (Exception)
            {

            }

            return default(T);
        }

        public static int Round(double dblNumberToRound)
        {
            // Casting truncates toward zero, so 2.5 gives 3 but -2.5 gives -2.
            return (Int32)(dblNumberToRound + 0.5);
        }

        // from http://stackoverflow.com/questions/8466484/comparing-double-numbers-c-sharp
        public static bool CompareDoubles(double dblNumber1, double dblNumber2, int iNumDP = 3)
        {
            // Math.Round rounds halves to even; both results are then printed in the same N format
            // and compared as text, so at three places 1.0004 and 1.0001 both give 1.000 and
            // match.
            double dblRounded1 = Math.Round(dblNumber1, iNumDP);
            double dblRounded2 = Math.Round(dblNumber2, iNumDP);
            string str1, str2;
            // if 'iNumDP' is 5, then 'N5'
            str1 = dblRounded1.ToString("N" + iNumDP);
            str2 = dblRounded2.ToString("N" + iNumDP);
            return (str1 == str2);
        }
    }
}
