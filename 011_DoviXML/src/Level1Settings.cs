using IXVELIO.Util;

namespace DoviXML
{
    /// <summary>
    /// This class stores the Level 1 settings to allow checking between them and allow removal of trims if consecutive values are found.
    /// </summary>
    class Level1Settings
    {

        /// <summary>
        /// The three entries are kept in min, max, avg order as stated for the setter, and compared
        /// by index, so the order must match the input.
        /// </summary>
        private double[] imageCharacters { get; set; }
        public int count { get; set; }
        public int consecutiveCount { get; set; }

        /// <summary>
        /// Construcotr for the Level1Settings class
        /// </summary>
        public Level1Settings()
        {
            imageCharacters = new double[3];
        }


        /// <summary>
        /// Sets the imageCharacters array to be the same as the provided array
        /// </summary>
        /// <param name="imageCharactersToSet">min, max and avg for this slot in PQ encoding</param>
        public void SetImageCharacters(double[] imageCharactersToSet)
        {
            // Input with any length other than three is ignored, so the previous values and
            // counters remain.
            if (imageCharactersToSet.Length == 3)
            {
                for (int i = 0; i < imageCharactersToSet.Length; i++)
                {
                    imageCharacters[i] = imageCharactersToSet[i];
                }
                count = 1;
                consecutiveCount = 1;
            }
        }

        /// <summary>
        /// Checks all the values of the exisitng trims against the values of the array provided and stores arbitary values if equal
        /// </summary>
        /// <param name="imageCharactersToCheck">Image characters to check equality against</param>
        /// <returns></returns>
        public bool UpdateCountIfSettingsSame(double[] imageCharactersToCheck, double[] prevImageCharacters)
        {
            bool retVal = false;

            // All three statistics must match to three places. A match on min and max alone does
            // not count.
            if (imageCharactersToCheck.Length == 3 &&
                Maths.CompareDoubles(imageCharactersToCheck[0], imageCharacters[0], 3) &&
                Maths.CompareDoubles(imageCharactersToCheck[1], imageCharacters[1], 3) &&
                Maths.CompareDoubles(imageCharactersToCheck[2], imageCharacters[2], 3))
            {
                retVal = true;
                count += 1;
                // A null previous value, as for the first slot, resets the run instead of
                // extending it.
                if (prevImageCharacters != null && prevImageCharacters.Length == 3 && Maths.CompareDoubles(imageCharactersToCheck[0], prevImageCharacters[0], 3) &&
                    Maths.CompareDoubles(imageCharactersToCheck[1], prevImageCharacters[1], 3) &&
                    Maths.CompareDoubles(imageCharactersToCheck[2], prevImageCharacters[2], 3))
                {
                    consecutiveCount += 1;
                }
                else
                {
                    // The match is against the stored values but not the immediately previous
                    // slot, so count has grown while the run restarts at one.
                    consecutiveCount = 1;
                }
            }

            return retVal;
        }

    }
}
