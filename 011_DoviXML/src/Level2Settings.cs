using IXVELIO.Util;

namespace DoviXML
{
    /// <summary>
    /// This class stores the Level 2 settings to allow checking between them and allow removal of trims if consecutive values are found.
    /// </summary>
    class Level2Settings
    {

        /// <summary>
        /// Nine trim values per slot; every check below relies on exactly nine.
        /// </summary>
        private double[] trim { get; set; }
        public int count { get; set; }
        public int consecutiveCount { get; set; }

        /// <summary>
        /// Unlike count and consecutiveCount, this is never reset by SetTrims, so it keeps the
        /// longest run seen across repeated Set calls on the same object.
        /// </summary>
        public int maxConsecutiveCount { get; set; }

        /// <summary>
        /// Construcotr for the Level2Settings class
        /// </summary>
        public Level2Settings()
        {
            trim = new double[9];
        }


        /// <summary>
        /// Sets the trim array to be the same as the provided trim array
        /// </summary>
        /// <param name="trimToSet">Trim values for this slot</param>
        public void SetTrims(double[] trimToSet)
        {
            // Arrays not nine long are ignored, leaving the existing trims and counters unchanged.
            if (trimToSet.Length == 9)
            {
                for (int i = 0; i < trimToSet.Length; i++)
                {
                    trim[i] = trimToSet[i];
                }
                count = 1;
                consecutiveCount = 1;
            }
        }

        /// <summary>
        /// Checks all the values of the exisitng trims against the values of the array provided and stores arbitary values if equal
        /// </summary>
        /// <param name="trimToCheck">Trim values to check equality against</param>
        /// <param name="prevTrim">Trim values of the slot preceding this one</param>
        /// <returns></returns>
        public bool UpdateCountIfSettingsSame(double[] trimToCheck, double[] prevTrim)
        {
            bool retVal = false;

            // All nine values must agree to three places with the stored trims, otherwise nothing
            // is counted and false is returned.
            if (trimToCheck.Length == 9 &&
                Maths.CompareDoubles(trimToCheck[0], trim[0], 3) &&
                Maths.CompareDoubles(trimToCheck[1], trim[1], 3) &&
                Maths.CompareDoubles(trimToCheck[2], trim[2], 3) &&
                Maths.CompareDoubles(trimToCheck[3], trim[3], 3) &&
                Maths.CompareDoubles(trimToCheck[4], trim[4], 3) &&
                Maths.CompareDoubles(trimToCheck[5], trim[5], 3) && 
                Maths.CompareDoubles(trimToCheck[6], trim[6], 3) &&
                Maths.CompareDoubles(trimToCheck[7], trim[7], 3) &&
                Maths.CompareDoubles(trimToCheck[8], trim[8], 3))
            {
                retVal = true;
                count += 1;
                // A null prevTrim is treated as a break in the run. The first slot therefore
                // always starts a run of one.
                if (prevTrim != null && prevTrim.Length == 9 && Maths.CompareDoubles(trimToCheck[0], prevTrim[0], 3) &&
                    Maths.CompareDoubles(trimToCheck[1], prevTrim[1], 3) &&
                    Maths.CompareDoubles(trimToCheck[2], prevTrim[2], 3) &&
                    Maths.CompareDoubles(trimToCheck[3], prevTrim[3], 3) &&
                    Maths.CompareDoubles(trimToCheck[4], prevTrim[4], 3) &&
                    Maths.CompareDoubles(trimToCheck[5], prevTrim[5], 3) &&
                    Maths.CompareDoubles(trimToCheck[6], prevTrim[6], 3) &&
                    Maths.CompareDoubles(trimToCheck[7], prevTrim[7], 3) &&
                    Maths.CompareDoubles(trimToCheck[8], prevTrim[8], 3))
                {
                    consecutiveCount += 1;
                    // Runs of 1, 2, 3, then a break, then 1, 2 leave maxConsecutiveCount at 3
                    // while consecutiveCount ends at 2.
                    if (consecutiveCount > maxConsecutiveCount)
                    {
                        maxConsecutiveCount = consecutiveCount;
                    }
                }
                else
                {
                    consecutiveCount = 1;
                }
            }

            return retVal;
        }

    }
}
