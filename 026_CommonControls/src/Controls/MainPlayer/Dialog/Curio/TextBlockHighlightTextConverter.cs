/*
 * Multi-value converter that rebuilds a TextBlock's Inlines to highlight text. Occurrences of a
 * search string are shown bold in a match colour, and occurrences of tag words get a background or
 * custom colours. Convert unpacks the bound values and hands them to BuildText. BuildText finds
 * the nearest search hit and the nearest whole-word tag, emits plain, bold and coloured Runs up to
 * and including them, and recurses on the rest. A counter passed by ref numbers the hits in order,
 * so the hit equal to the requested match number gets currentMatchedTextColour. The converter
 * returns the TextBlock itself, with its Inlines changed as a side effect.
 */
using CommonControls.Code.MainPlayer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace CommonControls.Controls.MainPlayer.Dialog.Curio
{
    public class TextBlockHighlightTextConverter : IMultiValueConverter
    {
        /// <summary>
        /// Foreground for every search hit except the current one, which uses
        /// currentMatchedTextColour; backgroundMatchedTextColour is the default background for tag
        /// words.
        /// </summary>
        public SolidColorBrush matchedTextColour { get; set; }
        public SolidColorBrush currentMatchedTextColour { get; set; }
        public SolidColorBrush backgroundMatchedTextColour { get; set; }

        /// <summary>
        /// Appends one background Run for each case-insensitive occurrence of the trimmed text,
        /// recursing on the remainder after each hit and counting hits in iMatches. Text between
        /// hits is not appended, and nothing happens unless the first inline is already a Run.
        /// Example: "abXYabXY" with "xy" adds "XY" at index 2, recurses on "abXY", adds "XY" again,
        /// then stops because the next start, 4, reaches the end; iMatches ends at 2.
        /// </summary>
        private void BuildBackgroundText(InlineCollection inlines, String sFullText, String sBackgroundText, ref int iMatches)
        {
            if (String.IsNullOrEmpty(sBackgroundText))
                return;
            if (inlines != null && inlines.Count > 0 && inlines.ElementAt(0) is Run)
            {
                int iIndex = sFullText.IndexOf(sBackgroundText.Trim(), StringComparison.OrdinalIgnoreCase);
                if (iIndex >= 0)
                {
                    iMatches++;
                    inlines.Add(new Run() { Text = sFullText.Substring(iIndex, sBackgroundText.Length), Background = backgroundMatchedTextColour });
                    int iStartAdd = iIndex + sBackgroundText.Length;
                    if (iStartAdd >= sFullText.Length)
                        return;
                    BuildBackgroundText(inlines, sFullText.Substring(iStartAdd), sBackgroundText, ref iMatches);
                }
            }
        }

        /// <summary>
        /// Returns the first whole-word occurrence of the word, or the first occurrence when none
        /// stands alone.
        /// </summary>
        private static int IndexOfWord(String sText, String sWord, char[] wordBreakChar)
        {
            // A hit counts as a whole word when each side is a text edge or one of the break
            // characters; its end is measured with the untrimmed word length. For "category cat"
            // and "cat", the hit at 0 is followed by 'e', so the search moves on to 9. That hit
            // follows a space and ends the text, so 9 is returned.
            String sTrimmed = sWord.Trim();
            int iFirst = sText.IndexOf(sTrimmed, StringComparison.OrdinalIgnoreCase);
            for (int iIndex = iFirst; iIndex >= 0 && iIndex < sText.Length; iIndex = sText.IndexOf(sTrimmed, iIndex + 1, StringComparison.OrdinalIgnoreCase))
            {
                int endIndex = iIndex + sWord.Length;
                if ((iIndex == 0 || wordBreakChar.Contains(sText[iIndex - 1])) && (endIndex == sText.Length || (endIndex < sText.Length && wordBreakChar.Contains(sText[endIndex]))))
                    return iIndex;
            }
            // When there is no whole-word hit, falls back to the first raw hit, or -1 when the
            // word is absent; BuildText checks the boundaries again before using it.
            return iFirst;
        }

        /// <summary>
        /// Recursive worker. iMatches counts every emitted hit, search or tag, across the
        /// recursion. iCurrentBackgroundTextMatches counts the tag hits emitted so far, and
        /// iBackgroundTextMatches is the tag hit ordinal, counted from 0, that receives the tag's
        /// own colours. sBackgroundMatchText is edited in place: tags absent from the remaining
        /// text are removed, so deeper calls skip them.
        /// </summary>
        private void BuildText(InlineCollection inlines, String sFullText, String sMatchText, List<tagProperties> sBackgroundMatchText, int iMatchNumber, ref int iMatches, int iCurrentBackgroundTextMatches, int iBackgroundTextMatches)
        {
            int iBackgroundMatchesInner = iCurrentBackgroundTextMatches;
            if (sMatchText != null)
                sMatchText = sMatchText.Trim();
            // Nothing to highlight: the whole text becomes one plain Run, which also ends the
            // recursion.
            if ((String.IsNullOrEmpty(sMatchText) && (sBackgroundMatchText == null || sBackgroundMatchText.Count == 0)))
            {
                inlines.Add(new Run() { Text = sFullText });
                return;
            }
            if (sFullText != null)
            {
                int iIndexMatchText = -1;
                if (!String.IsNullOrEmpty(sMatchText))
                    iIndexMatchText = sFullText.IndexOf(sMatchText.Trim(), StringComparison.OrdinalIgnoreCase);

                // Space, line feed and tab delimit words for tag matching.
                char[] wordBreakChar = { (char)0x20, (char)0x0A, (char)0x09 };
                int iIndexMatchBackgroundText = -1;
                String sSelectedBackgroundMatchText = null;
                Brush sBackgroundMatchedTextColour=backgroundMatchedTextColour;
                Brush sForegroundMatchedTextColour = null;
                // Scans the tags from last to first and keeps the earliest whole-word position. On
                // a tie, the strict comparison keeps the tag found first, which is the one later
                // in the list.
                if (sBackgroundMatchText != null)
                {
                    for (int i = sBackgroundMatchText.Count -1; i >= 0; i--)
                    {
                        if (sBackgroundMatchText[i] != null)
                        {
                            int iIndex = IndexOfWord(sFullText, sBackgroundMatchText[i].word, wordBreakChar);
                            // Removing while iterating backwards keeps the remaining indexes
                            // valid.
                            if (iIndex == -1)
                                sBackgroundMatchText.RemoveAt(i);
                            else if (iIndex <  iIndexMatchBackgroundText || iIndexMatchBackgroundText == -1)
                            {
                                int endIndex = iIndex + sBackgroundMatchText[i].word.Length;
                                // IndexOfWord may return a partial-word hit, so only positions
                                // bounded on both sides by a text edge or a break character are
                                // accepted.
                                if (iIndex == 0 || wordBreakChar.Contains(sFullText[iIndex - 1]))
                                {
                                    if (endIndex == sFullText.Length || (endIndex < sFullText.Length && wordBreakChar.Contains(sFullText[endIndex])))
                                    {
                                        iIndexMatchBackgroundText = iIndex;
                                        sSelectedBackgroundMatchText = sBackgroundMatchText[i].word;
                                        sBackgroundMatchedTextColour = backgroundMatchedTextColour;
                                        sForegroundMatchedTextColour = null;
                                        // Only the tag hit whose ordinal equals the requested one
                                        // gets the tag's parsed backcolor and forecolor strings,
                                        // or the default background when backcolor is null. Every
                                        // other tag hit gets no background.
                                        if (iCurrentBackgroundTextMatches == iBackgroundTextMatches)
                                        {
                                            if (sBackgroundMatchText[i].backcolor != null)
                                                sBackgroundMatchedTextColour = (Brush)new BrushConverter().ConvertFromString(sBackgroundMatchText[i].backcolor);
                                            if (sBackgroundMatchText[i].forecolor != null)
                                                sForegroundMatchedTextColour = (Brush)new BrushConverter().ConvertFromString(sBackgroundMatchText[i].forecolor);
                                        }
                                        else
                                            sBackgroundMatchedTextColour = null;
                                        // The tag hit ordinal for the recursive call advances by
                                        // one once any tag is chosen, however many candidates were
                                        // compared.
                                        iBackgroundMatchesInner = iCurrentBackgroundTextMatches + 1;
                                    }
                                }
                            }
                        }
                    }
                }
                // When both a search hit and a tag are found, two overlap shapes are split into
                // separate Runs; any other layout falls through to the single-hit branch below.
                bool bBothFound = false;
                if (iIndexMatchText >= 0 && iIndexMatchBackgroundText >= 0)
                {
                    // End positions are inclusive, hence the minus one.
                    int endIndexMatchText = iIndexMatchText + sMatchText.Length - 1;
                    int endIndexMatchBackgroundText = iIndexMatchBackgroundText + sSelectedBackgroundMatchText.Length - 1;
                    // Search starts first and ends inside the tag. For "ab cd" with search "b c"
                    // and tag "cd", the search spans 1..3 and the tag 3..4. That gives the runs
                    // "a", bold "b ", bold "c" on the tag background, and "d" on the tag
                    // background, then recursion on the empty rest.
                    if (iIndexMatchText <= iIndexMatchBackgroundText && endIndexMatchText >= iIndexMatchBackgroundText && endIndexMatchText <= endIndexMatchBackgroundText)
                    {
                        iMatches++;
                        inlines.Add(new Run() { Text = sFullText.Substring(0, iIndexMatchText) });
                        int iLeadingMatchOnlyInText = iIndexMatchBackgroundText - iIndexMatchText;
                        Brush fTextBrush = matchedTextColour;
                        if (iMatches == iMatchNumber)
                            fTextBrush = currentMatchedTextColour;
                        inlines.Add(new Run() { Text = sFullText.Substring(iIndexMatchText, iLeadingMatchOnlyInText), FontWeight = FontWeights.Bold, Foreground = fTextBrush });
                        int iBackgroundMatchedOnlyMatchedText = sMatchText.Length - iLeadingMatchOnlyInText;
                        inlines.Add(new Run() { Text = sFullText.Substring(iIndexMatchBackgroundText, iBackgroundMatchedOnlyMatchedText), FontWeight = FontWeights.Bold, Foreground = fTextBrush, Background = sBackgroundMatchedTextColour });
                        inlines.Add(new Run() { Text = sFullText.Substring(iIndexMatchBackgroundText + iBackgroundMatchedOnlyMatchedText, sSelectedBackgroundMatchText.Length - iBackgroundMatchedOnlyMatchedText), Background = sBackgroundMatchedTextColour });
                        int iStartAdd = iIndexMatchBackgroundText + sSelectedBackgroundMatchText.Length;
                        BuildText(inlines, sFullText.Substring(iStartAdd), sMatchText, sBackgroundMatchText, iMatchNumber, ref iMatches, iBackgroundMatchesInner, iBackgroundTextMatches);
                        bBothFound = true;
                    }
                    else if (iIndexMatchText >= iIndexMatchBackgroundText && endIndexMatchBackgroundText >= iIndexMatchText && endIndexMatchText >= endIndexMatchBackgroundText)
                    {
                        // Tag starts first and the search hit ends at or past the tag's end. The
                        // runs are the tag-only lead, the bold overlap on the tag background and
                        // the bold search-only tail, then recursion continues after the search
                        // hit.
                        iMatches++;
                        inlines.Add(new Run() { Text = sFullText.Substring(0, iIndexMatchBackgroundText) });
                        int iLeadingMatchOnlyInBackgroundText = iIndexMatchText - iIndexMatchBackgroundText;
                        inlines.Add(new Run() { Text = sFullText.Substring(iIndexMatchBackgroundText, iLeadingMatchOnlyInBackgroundText), Background = sBackgroundMatchedTextColour });
                        Brush fTextBrush = matchedTextColour;
                        if (iMatches == iMatchNumber)
                            fTextBrush = currentMatchedTextColour;
                        int iBackgroundMatchedOnlyMatchedText = sSelectedBackgroundMatchText.Length - iLeadingMatchOnlyInBackgroundText;
                        inlines.Add(new Run() { Text = sFullText.Substring(iIndexMatchText, iBackgroundMatchedOnlyMatchedText), FontWeight = FontWeights.Bold, Foreground = fTextBrush, Background = sBackgroundMatchedTextColour });
                        inlines.Add(new Run() { Text = sFullText.Substring(iIndexMatchBackgroundText + sSelectedBackgroundMatchText.Length, sMatchText.Length - iBackgroundMatchedOnlyMatchedText), Foreground = fTextBrush });
                        int iStartAdd = iIndexMatchText + sMatchText.Length;
                        BuildText(inlines, sFullText.Substring(iStartAdd), sMatchText, sBackgroundMatchText, iMatchNumber, ref iMatches, iBackgroundMatchesInner, iBackgroundTextMatches);
                        bBothFound = true;
                    }
                }
                if (!bBothFound)
                {
                    // Only one hit is placed per call. A search hit takes priority, and everything
                    // before it, including any earlier tag word, becomes the plain prefix Run.
                    if (iIndexMatchText >= 0 || iIndexMatchBackgroundText >= 0)
                    {
                        iMatches++;
                        int iStartAdd = 0;
                        if (iIndexMatchText >= 0)
                        {
                            inlines.Add(new Run() { Text = sFullText.Substring(0, iIndexMatchText) });
                            if (iMatches == iMatchNumber)
                                inlines.Add(new Run() { Text = sFullText.Substring(iIndexMatchText, sMatchText.Length), FontWeight = FontWeights.Bold, Foreground = currentMatchedTextColour });
                            else
                                inlines.Add(new Run() { Text = sFullText.Substring(iIndexMatchText, sMatchText.Length), FontWeight = FontWeights.Bold, Foreground = matchedTextColour });
                            iStartAdd = iIndexMatchText + sMatchText.Length;
                        }
                        else
                        {
                            // A tag with its own forecolor is drawn in that colour; otherwise only
                            // its background is set, which is null for tag hits other than the
                            // requested one.
                            if (sForegroundMatchedTextColour != null)
                            {
                                inlines.Add(new Run() { Text = sFullText.Substring(0, iIndexMatchBackgroundText) });
                                inlines.Add(new Run() { Text = sFullText.Substring(iIndexMatchBackgroundText, sSelectedBackgroundMatchText.Length), Foreground= sForegroundMatchedTextColour, Background = sBackgroundMatchedTextColour });
                            }
                            else
                            {
                                inlines.Add(new Run() { Text = sFullText.Substring(0, iIndexMatchBackgroundText) });
                                inlines.Add(new Run() { Text = sFullText.Substring(iIndexMatchBackgroundText, sSelectedBackgroundMatchText.Length), Background = sBackgroundMatchedTextColour });
                            }
                            iStartAdd = iIndexMatchBackgroundText + sSelectedBackgroundMatchText.Length;
                        }
                        // Stopping when the hit reaches the end avoids recursing on an empty
                        // remainder.
                        if (iStartAdd >= sFullText.Length)
                            return;
                        BuildText(inlines, sFullText.Substring(iStartAdd), sMatchText, sBackgroundMatchText, iMatchNumber, ref iMatches, iBackgroundMatchesInner, iBackgroundTextMatches);
                    }
                    else
                        inlines.Add(new Run() { Text = sFullText });
                }
            }
            else
                inlines.Add(new Run() { Text = sFullText });
        }

        #region Interface implementation
        /// <summary>
        /// values[0] is the TextBlock to fill, values[1] the 1-based number of the current hit,
        /// values[2] the text and values[3] the search string. The optional values[4] is a tag
        /// list, and the optional values[5] is one extra tag whose matchnumber picks which tag hit
        /// gets its own colours.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            TextBlock textBlock = values[0] as TextBlock;

            try
            {
                // Without a match number, the TextBlock keeps its existing Inlines.
                if (values[1] != DependencyProperty.UnsetValue && values[1] != null)
                {
                    int iMatchNumber = System.Convert.ToInt32(values[1]);
                    if (textBlock != null)
                    {
                        textBlock.Inlines.Clear();
                        String sFullText = values[2] as String;
                        String sMatchText = values[3] as String;
                        List<tagProperties> sBackgroundMatchText = null;
                        int iCurrentBackgroundTextMatches = 0;
                        if (values.Count() > 4)
                        {
                            // The tags are copied into a new list because BuildText removes
                            // entries from the list it is given.
                            List<tagProperties> sPreviousBackgroundMatchText = values[4] as List<tagProperties>;
                            if (sPreviousBackgroundMatchText != null && sPreviousBackgroundMatchText.Count > 0)
                            {
                                if (sBackgroundMatchText == null)
                                    sBackgroundMatchText = new List<tagProperties>();
                                foreach (tagProperties tag in sPreviousBackgroundMatchText)
                                    sBackgroundMatchText.Add(tag);
                            }
                            if (values.Count()>5)
                            {
                                tagProperties sTag = values[5] as tagProperties;
                                if (sTag != null)
                                {
                                    if (sBackgroundMatchText == null)
                                        sBackgroundMatchText = new List<tagProperties>();
                                    sBackgroundMatchText.Add(sTag);
                                    iCurrentBackgroundTextMatches = sTag.matchnumber;
                                }
                            }
                        }
                        int iMatches = 0;
                        // Tag hit counting starts at 0, and the extra tag's matchnumber, or 0 when
                        // there is none, is the target ordinal.
                        BuildText(textBlock.Inlines, sFullText, sMatchText, sBackgroundMatchText, iMatchNumber, ref iMatches, 0, iCurrentBackgroundTextMatches);
                    }
                }
            }
            catch (Exception)
            {

            }
            // Any exception is swallowed, so the TextBlock is returned with whatever Inlines were
            // built before the failure.
            return textBlock;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way conversion is supported.
            throw new NotImplementedException();
        }

        #endregion
    }
}
