/*
 * Keeps one Level 8 value set (six trim, six saturation and six hue values plus mid contrast bias
 * and highlight clipping) and counts how often later sets match it. A caller first stores a set
 * with either SetLevel8 overload, which resets both counters to 1. It then passes each further set
 * to UpdateCountIfSettingsSame together with the set just before it. A match against the stored
 * values raises count, while consecutiveCount grows only while the set also matches its
 * predecessor and falls back to 1 otherwise. Every value comparison goes through
 * Maths.CompareDoubles with 3 as its third argument.
 */
using IXVELIO.Util;
namespace DoviXML
{
    /// <summary>
    /// This class stores the Level 8 settings to allow checking between them and allow removal of Level8 metadata if consecutive values are found.
    /// </summary>
    class Level8Settings
    {
        /// <summary>
        /// The three arrays get six elements in the constructor and only their elements are written
        /// afterwards, so their lengths stay at six for instances built here.
        /// </summary>
        private double[] trim { get; set; }
        private double midContrastBias { get; set; }
        private double highlightClipping { get; set; }

        private double[] saturationVectorField { get; set; }

        private double[] hueVectorField { get; set; }

        /// <summary>
        /// Number of sets matching the stored one since the last successful SetLevel8, counting the
        /// stored set itself; it stays 0 until SetLevel8 succeeds.
        /// </summary>
        public int count { get; set; }
        /// <summary>
        /// Length of the current run of matching sets in which each equals its predecessor; a
        /// matching set that differs from its predecessor restarts the run at 1.
        /// </summary>
        public int consecutiveCount { get; set; }

        /// <summary>
        /// Construcotr for the Level8Settings class
        /// </summary>
        public Level8Settings()
        {
            trim = new double[6];
            saturationVectorField = new double[6];
            hueVectorField = new double[6];
        }

        /// <summary>
        /// Sets the contained values from the level8 object provided
        /// </summary>
        /// <param name="level8"></param>
        public void SetLevel8(Level8Settings level8)
        {
            // Values are copied only when all three source arrays hold six elements; otherwise
            // nothing changes, counters included. Reading the other instance's private members
            // works because it is the same class.
            if (level8.trim.Length == 6 && level8.saturationVectorField.Length == 6 && level8.hueVectorField.Length == 6)
            {
                // Copying element by element keeps this instance's own arrays, so later writes to
                // the source's arrays do not alter the stored values.
                for (int i = 0; i < level8.trim.Length; i++)
                {
                    trim[i] = level8.trim[i];
                }
                for (int i = 0; i < level8.saturationVectorField.Length; i++)
                {
                    saturationVectorField[i] = level8.saturationVectorField[i];
                }
                for (int i = 0; i < level8.hueVectorField.Length; i++)
                {
                    hueVectorField[i] = level8.hueVectorField[i];
                }
                midContrastBias = level8.midContrastBias;
                highlightClipping = level8.highlightClipping;
                // Storing a set counts it as its own first occurrence and as the first member of a
                // run.
                count = 1;
                consecutiveCount = 1;
            }
        }

        /// <summary>
        /// Sets the contained values from the inputs provided
        /// </summary>
        /// <param name="trimToSet"></param>
        /// <param name="dblMidContrastBiasToSet"></param>
        /// <param name="dblHighlightClippingToSet"></param>
        /// <param name="saturationVectorFieldToSet"></param>
        /// <param name="hueVectorFieldToSet"></param>
        public void SetLevel8(double[] trimToSet, double dblMidContrastBiasToSet, double dblHighlightClippingToSet, double[] saturationVectorFieldToSet,
            double[] hueVectorFieldToSet)
        {
            // Same length guard as the other overload; a null array here throws instead of being
            // skipped.
            if (trimToSet.Length == 6 && saturationVectorFieldToSet.Length == 6 && hueVectorFieldToSet.Length == 6)
            {
                // The caller's arrays are copied, not kept, so the caller may reuse them after
                // this returns.
                for (int i = 0; i < trimToSet.Length; i++)
                {
                    trim[i] = trimToSet[i];
                }
                for (int i = 0; i < saturationVectorFieldToSet.Length; i++)
                {
                    saturationVectorField[i] = saturationVectorFieldToSet[i];
                }
                for (int i = 0; i < hueVectorFieldToSet.Length; i++)
                {
                    hueVectorField[i] = hueVectorFieldToSet[i];
                }
                midContrastBias = dblMidContrastBiasToSet;
                highlightClipping = dblHighlightClippingToSet;
                count = 1;
                consecutiveCount = 1;
            }
        }

        /// <summary>
        /// Checks all the values of the exisitng Level8 values against the values of the array provided and stores arbitary values if equal
        /// </summary>
        /// <param name="level8ToCheck">Level8 values to check equality against</param>
        /// <param name="prevLevel8">Level8Settings object that contains the l8 settings of the upstream slot</param>
        /// <returns></returns>
        public bool UpdateCountIfSettingsSame(Level8Settings level8ToCheck, Level8Settings prevLevel8)
        {
            // Example: after SetLevel8(A), checking A with previous A gives count 2 and
            // consecutiveCount 2. Checking A again with previous B gives count 3 and
            // consecutiveCount 1. Checking B then returns false and leaves them at 3 and 1.
            bool retVal = false;

            // The set must match all twenty stored values; the && chain stops at the first
            // mismatch, and a mismatch leaves both counters untouched. A null level8ToCheck throws
            // here.
            if (level8ToCheck.trim.Length == 6 && level8ToCheck.saturationVectorField.Length == 6 && level8ToCheck.hueVectorField.Length == 6 && 
                Maths.CompareDoubles(level8ToCheck.trim[0], trim[0], 3) &&
                Maths.CompareDoubles(level8ToCheck.trim[1], trim[1], 3) &&
                Maths.CompareDoubles(level8ToCheck.trim[2], trim[2], 3) &&
                Maths.CompareDoubles(level8ToCheck.trim[3], trim[3], 3) &&
                Maths.CompareDoubles(level8ToCheck.trim[4], trim[4], 3) &&
                Maths.CompareDoubles(level8ToCheck.trim[5], trim[5], 3) &&
                Maths.CompareDoubles(level8ToCheck.saturationVectorField[0], saturationVectorField[0], 3) &&
                Maths.CompareDoubles(level8ToCheck.saturationVectorField[1], saturationVectorField[1], 3) &&
                Maths.CompareDoubles(level8ToCheck.saturationVectorField[2], saturationVectorField[2], 3) &&
                Maths.CompareDoubles(level8ToCheck.saturationVectorField[3], saturationVectorField[3], 3) &&
                Maths.CompareDoubles(level8ToCheck.saturationVectorField[4], saturationVectorField[4], 3) &&
                Maths.CompareDoubles(level8ToCheck.saturationVectorField[5], saturationVectorField[5], 3) &&
                Maths.CompareDoubles(level8ToCheck.hueVectorField[0], hueVectorField[0], 3) &&
                Maths.CompareDoubles(level8ToCheck.hueVectorField[1], hueVectorField[1], 3) &&
                Maths.CompareDoubles(level8ToCheck.hueVectorField[2], hueVectorField[2], 3) &&
                Maths.CompareDoubles(level8ToCheck.hueVectorField[3], hueVectorField[3], 3) &&
                Maths.CompareDoubles(level8ToCheck.hueVectorField[4], hueVectorField[4], 3) &&
                Maths.CompareDoubles(level8ToCheck.hueVectorField[5], hueVectorField[5], 3) &&
                Maths.CompareDoubles(level8ToCheck.midContrastBias, midContrastBias, 3) &&
                Maths.CompareDoubles(level8ToCheck.highlightClipping, highlightClipping, 3))
            {
                retVal = true;
                count += 1;
                // A null prevLevel8, or one whose arrays are not six long, counts as a break in
                // the run rather than an error.
                if (prevLevel8 != null && prevLevel8.trim.Length == 6 && prevLevel8.saturationVectorField.Length == 6 && prevLevel8.hueVectorField.Length == 6 &&
                Maths.CompareDoubles(level8ToCheck.trim[0], prevLevel8.trim[0], 3) &&
                Maths.CompareDoubles(level8ToCheck.trim[1], prevLevel8.trim[1], 3) &&
                Maths.CompareDoubles(level8ToCheck.trim[2], prevLevel8.trim[2], 3) &&
                Maths.CompareDoubles(level8ToCheck.trim[3], prevLevel8.trim[3], 3) &&
                Maths.CompareDoubles(level8ToCheck.trim[4], prevLevel8.trim[4], 3) &&
                Maths.CompareDoubles(level8ToCheck.trim[5], prevLevel8.trim[5], 3) &&
                Maths.CompareDoubles(level8ToCheck.saturationVectorField[0], prevLevel8.saturationVectorField[0], 3) &&
                Maths.CompareDoubles(level8ToCheck.saturationVectorField[1], prevLevel8.saturationVectorField[1], 3) &&
                Maths.CompareDoubles(level8ToCheck.saturationVectorField[2], prevLevel8.saturationVectorField[2], 3) &&
                Maths.CompareDoubles(level8ToCheck.saturationVectorField[3], prevLevel8.saturationVectorField[3], 3) &&
                Maths.CompareDoubles(level8ToCheck.saturationVectorField[4], prevLevel8.saturationVectorField[4], 3) &&
                Maths.CompareDoubles(level8ToCheck.saturationVectorField[5], prevLevel8.saturationVectorField[5], 3) &&
                Maths.CompareDoubles(level8ToCheck.hueVectorField[0], prevLevel8.hueVectorField[0], 3) &&
                Maths.CompareDoubles(level8ToCheck.hueVectorField[1], prevLevel8.hueVectorField[1], 3) &&
                Maths.CompareDoubles(level8ToCheck.hueVectorField[2], prevLevel8.hueVectorField[2], 3) &&
                Maths.CompareDoubles(level8ToCheck.hueVectorField[3], prevLevel8.hueVectorField[3], 3) &&
                Maths.CompareDoubles(level8ToCheck.hueVectorField[4], prevLevel8.hueVectorField[4], 3) &&
                Maths.CompareDoubles(level8ToCheck.hueVectorField[5], prevLevel8.hueVectorField[5], 3) &&
                Maths.CompareDoubles(level8ToCheck.midContrastBias, prevLevel8.midContrastBias, 3) &&
                Maths.CompareDoubles(level8ToCheck.highlightClipping, prevLevel8.highlightClipping, 3))
                {
                    // The run grows only when both the stored set and the preceding set match, so
                    // the same set reappearing after a different one starts a new run.
                    consecutiveCount += 1;
                }
                else
                {
                    consecutiveCount = 1;
                }
            }

            // True means the set matches the stored one, whether or not it continued a run.
            return retVal;
        }
    }
}
