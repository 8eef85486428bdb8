using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace IXVELIO.WPF.Bindings.Converters
{
    /// <summary>
    /// <para>Bind values: "Name + MatchText"</para>
    /// <para>Bind TextBlockObj: Specify which TextBlock to operate on.</para>
    /// <para>Bind Value: Value to match against.</para>
    /// <para><see cref="TextBlock.Inlines"/> Requirement: The method does not parse the text.
    ///   That means that you would need to overload the method. </para>
    /// <para>Specification: The inlines collection must already exist (even if empty) before using the "Highlighatble Text Block",
    ///   as an existing collection is altered as per the text replacements in the text.</para>
    ///<code>
    ///    Example/Illustration: #cc1a1a = Red Colour
    ///    If Inlines.Text = "Alberto" and MatchText = "bert" thent eh result is: Al#cc1a1abert#cc1a1ao.
    ///    So basically a RegEx where the pattern is to find any matching text in the textblock and a replace
    ///    to add the formatting - probably by creating a new instance of TextBlock on the fly.</code>
    ///<para> TextBlock to fill: 'Name / DataContext.DataSource'</para>
    ///<para> Matching Word. : 'BindMatchingN' </para>
    ///<para>BindMatchNumber: 1 {Default} Indicated which match number this binding represents. 
    ///               This allows the results to identify which matched entry is the
    ///               currect one.</para>
    /// </summary>
    public class TextBlockHighlightTextConverter : IMultiValueConverter
    {
        /// <summary>
        /// Foreground of every search match except the current one.
        /// </summary>
        public SolidColorBrush matchedTextColour { get; set; }
        /// <summary>
        /// Foreground of the match whose running count equals the requested match number.
        /// </summary>
        public SolidColorBrush currentMatchedTextColour { get; set; }
        /// <summary>
        /// Default background for keyword runs; a BackgroundProperties colour replaces it in
        /// BuildText.
        /// </summary>
        public SolidColorBrush backgroundMatchedTextColour { get; set; }

        #region < Background Methods >

        /// <summary>
        /// Appends only the matched keyword runs, not the text between them; it does nothing unless
        /// the collection already starts with a Run.
        /// </summary>
        private void BuildBackgroundText(InlineCollection inlines, string sFullText, string sBackgroundText, ref int iMatches)
        {
            if (string.IsNullOrEmpty(sBackgroundText))
                return;

            if (inlines != null && inlines.Count > 0 && inlines.ElementAt(0) is Run)
            {
                // The search uses the trimmed word but the cut below uses the untrimmed length, so
                // padded keywords take in extra characters.
                int idxPrev = sFullText.IndexOf(sBackgroundText.Trim(), StringComparison.OrdinalIgnoreCase);

                // If any matches, recurse!!!!
                if (idxPrev >= 0)
                {
                    // iMatches is passed by ref so the count carries on through recursion.
                    iMatches++;

                    inlines.Add(new Run { Text = sFullText.Substring(idxPrev, sBackgroundText.Length),
                        Background = backgroundMatchedTextColour });

                    // work out what's left and recurse
                    idxPrev = idxPrev + sBackgroundText.Length;
                    if (idxPrev >= sFullText.Length)
                    {
                        return;
                    }
                    else
                    {
                        // Recurses on the remainder after the match, so each occurrence gets its
                        // own run.
                        BuildBackgroundText(inlines, sFullText.Substring(idxPrev), sBackgroundText, ref iMatches);
                    }
                }
            }
        }
        #endregion

        #region < BuildText core engine - stripped of RegEx for better docs on this list>

        /// <summary>
        /// Characters that delimit a whole background word.
        /// </summary>
        private char[] wordBreakChar = new char[] { ' ', '\n', '\t' };

        /// <summary>
        /// Splits the text into Runs: search matches become bold and coloured, whole keywords get a
        /// background, and the rest is left plain. It recurses on the text after each match, so the
        /// nesting depth grows with the number of matches.
        /// </summary>
        private void BuildText(InlineCollection inlines, string sFullText, string sMatchText,
            List<BackgroundProperties> sBackgroundMatchText, int iMatchNumber, ref int iMatches)
		{
			// 1. "Null/Empty" Matched Text exist - add the original and drop out
            if (string.IsNullOrEmpty(sMatchText))
            {
                // With no search text and no keywords, the whole text stays a single plain run.
                if (sBackgroundMatchText == null || sBackgroundMatchText.Count == 0)
                {
                    inlines.Add(new Run { Text = sFullText });
                    return;
                }
			}

            if (sFullText != null)
            {
                //2. Initialize Variables. 
                int idxMatchedTextStart = -1;
                // Stays -1 unless a keyword is found as a whole word.
                int idxBackgroundTextStart = -1;

                if (!string.IsNullOrWhiteSpace(sMatchText))
                {
                    idxMatchedTextStart = sFullText.IndexOf(sMatchText.Trim(), StringComparison.OrdinalIgnoreCase);
                }
                string matchedBackgroundTextWord = null;
                // The default brush, replaced by the colour of the chosen keyword.
                Brush backgroundMatchedTextColourBrush = this.backgroundMatchedTextColour;

				// 2. Find the Index of the first text to be hightlighted with background.
				if (sBackgroundMatchText != null)
                {
                    // a. Loop {BackgroundProperties[] Word, Colour}.
                    for (int i = sBackgroundMatchText.Count - 1; i >= 0 ; i--)
                    {
                        // Walks backwards so RemoveAt does not shift the entries still to be
                        // visited.
                        if (sBackgroundMatchText[i] != null)
                        {
                            // Only the first occurrence is checked; a keyword that first appears
                            // inside a longer word is skipped for this pass even if a later
                            // occurrence stands alone.
                            int sprevious = sFullText.IndexOf(sBackgroundMatchText[i].word.Trim(), StringComparison.OrdinalIgnoreCase);

                            if (sprevious == -1)
                            {
                                // This removes the keyword from the caller's list as well: it will
                                // not occur in the remaining text either, so the recursive calls
                                // skip it.
                                sBackgroundMatchText.RemoveAt(i);
                                continue;
                            }
							// b. Store the closet word highlighted.
							// if < - the current background index is higher.
							else if (sprevious < idxBackgroundTextStart || idxBackgroundTextStart == -1)
                            {
                                // Expanding the substring length to check validity.
                                // [0...PositionOfWord....PositionOfWord + LengthOfWord].
                                int lenIndex = sprevious + sBackgroundMatchText[i].word.Length;
								
								// If match at start of string OR preceding character is a whitespace or return {\n}.
								if (sprevious == 0 || wordBreakChar.Contains(sFullText[sprevious - 1]))
								{
									// && If Match at END of string OR following character is a whitespace or return {\n}.
									if (lenIndex == sFullText.Length || (lenIndex < sFullText.Length && wordBreakChar.Contains(sFullText[lenIndex])))
									{
										// Keeps the earliest whole-word keyword; "cat" in "cat
										// tree" qualifies, but "cat" in "cats" does not.
										idxBackgroundTextStart = sprevious;
										matchedBackgroundTextWord = sBackgroundMatchText[i].word;
                                        // BrushConverter accepts colour names or hex strings; an
                                        // invalid string throws, and Convert catches that and
                                        // leaves the runs built so far.
                                        backgroundMatchedTextColourBrush = (Brush)(new System.Windows.Media.BrushConverter().ConvertFromString(sBackgroundMatchText[i].color));

                                    }
								}
							}
                        }
                    }
                }

                // Base on Conditions.
                bool bCoreAlgo = false;

                // 3. Compare Starting position compare between Match case and Background case. 'bEnd < bStart'
                if ((idxMatchedTextStart >= 0) && (idxBackgroundTextStart >= 0))
                {
                    // Block 1.0: When eg. Matched Text (DauKTADatas) contains search word (DauKTA).
                    // Example: [Search: Matched Text]               (Background): (Match Word)
                    // [DauKTADatas]                       (Search Text)     (DauKTA)  
                    // [DauKTADatas]                       (Search Text)      (DauKTA)
                    // [DauKTADatas]                       (Search Text)  (DauKTA)

                    int aEnd, bEnd;
                    // Inclusive end indexes: a 4-letter match at 2 ends at 5.
                    aEnd = idxMatchedTextStart + sMatchText.Trim().Length - 1;
                    // Inclusive end of the keyword, compared against aEnd to find overlaps.
                    bEnd = idxBackgroundTextStart + matchedBackgroundTextWord.Length - 1;

                    // The search match starts first and ends inside the keyword: match "ab" at 0
                    // and keyword "bcd" at 1 give runs "a", "b" (bold, with background) and "cd"
                    // (background).
                    if (idxMatchedTextStart <= idxBackgroundTextStart && (aEnd >= idxBackgroundTextStart)
                        && (aEnd <= bEnd))
                    {
                        // Do the standard text highlight for the first part
                        iMatches++;
                        // Add "The text before the start of the selectable part" Iff. any (expanded wildcard).
                        inlines.Add(new Run { Text = sFullText.Substring(0, idxMatchedTextStart) });
                        // How far to [ 'the end of' Background Text Start] 
                        int bRunUntil = idxBackgroundTextStart - idxMatchedTextStart;

                        // From start of Text to Selectable part..
                        Brush brush = matchedTextColour;

                        //=====< Uses X colour if critera < = > >
                        if (iMatches == iMatchNumber)
                        {
                            // Only the occurrence whose running count equals the requested number
                            // gets the current-match colour.
                            brush = currentMatchedTextColour;
                        }

                        // Matched Text Substring.
                        inlines.Add(new Run
                        {
                            Text = sFullText.Substring(idxMatchedTextStart, bRunUntil),
                            FontWeight = FontWeights.Bold,
                            Foreground = brush
                        });

                        // Background Matched : [Op1] :: [DauK] <- padding. 
                        int aRemainingLen = sMatchText.Trim().Length - bRunUntil;
                        // aRemainingLen is the overlap length, measured with the trimmed search
                        // text that was found.
                        inlines.Add(new Run
                        {
                            Text = sFullText.Substring(idxBackgroundTextStart, aRemainingLen),
                            FontWeight = FontWeights.Bold,
                            Foreground = brush,
                            Background = backgroundMatchedTextColourBrush
                        });

                        // The tail of the keyword that lies outside the search match.
                        inlines.Add(new Run
                        {
                            Text = sFullText.Substring(idxBackgroundTextStart + aRemainingLen,
                           matchedBackgroundTextWord.Length - aRemainingLen),
                            Background = backgroundMatchedTextColourBrush
                        });

                        // Get rest of text & repeat ...
                        var idxInsertEndStart = idxBackgroundTextStart + matchedBackgroundTextWord.Length;
                        // Continues after the keyword, which ends at or after the search match, so
                        // nothing is shown twice.
                        BuildText(inlines, sFullText.Substring(idxInsertEndStart),
                            sMatchText, sBackgroundMatchText, iMatchNumber, ref iMatches);

                        // Marks this position as handled so the single-highlight branch below is
                        // skipped.
                        bCoreAlgo = true;
                    }
                    // Block 2.0: When eg. Background Text (DauK) contains search word (DauKTA)
                    // [Search: Matched Text]               (Background): (Match Word)
                    // [DauKTADatas]                       (DauKTA)        (Search Text)
                        else if (idxMatchedTextStart >= idxBackgroundTextStart && (bEnd >= idxMatchedTextStart) && (bEnd <= aEnd))
                    {
                        // Increment Match.
                        iMatches++;

                        // Display from start of text to extracted: {DauK} <- matched word..
                        inlines.Add(new Run { Text = sFullText.Substring(0, idxBackgroundTextStart) });

                        // Length of 'Display from start of text to extracted: {DauKT} <-  Matched Text'.
                        int aRemainingLen = idxMatchedTextStart - idxBackgroundTextStart;

                        // Depending on [1>= {DauK} | {DauKT} <- Search text... 
                        //              2>= {DauK} | {TA} <- Search text]
                        inlines.Add(new Run { Text = sFullText.Substring(idxBackgroundTextStart, aRemainingLen),
                            Background = backgroundMatchedTextColourBrush});

                        // Begin Search Text - highlight all search text.
                        Brush brush = matchedTextColour;
                        // Only the occurrence whose running count equals the requested number gets
                        // the current-match colour.
                        if (iMatches == iMatchNumber)
                        {
                            brush = currentMatchedTextColour;
                        }

                        // Extract 'rest of word': [Search Length - Length of first Highlight]
                        int restTextToHighlight = matchedBackgroundTextWord.Length - aRemainingLen;
                        // Overlap part: from the search start to the keyword end, both bold and
                        // with background.
                        inlines.Add(new Run
                        {
                            Text = sFullText.Substring(idxBackgroundTextStart + aRemainingLen,
                            restTextToHighlight),
                            FontWeight = FontWeights.Bold,
                            Foreground = brush,
                            Background = backgroundMatchedTextColourBrush
                        });

                        // Extract 'rest of Search Text: ['rest'] + OrginalEnd[Match Text - rest]
                        inlines.Add(new Run
                        {
                            Text = sFullText.Substring(idxBackgroundTextStart + matchedBackgroundTextWord.Length,
                            sMatchText.Trim().Length - restTextToHighlight),
                            Foreground = brush
                        });

                        // Loop remainder + Search Text + match numbers + Matches count
                        var posStart = idxMatchedTextStart + sMatchText.Trim().Length;
                        // The keyword ends inside the search match, so it continues after the
                        // search match.
                        BuildText(inlines, sFullText.Substring(posStart), sMatchText,
                             sBackgroundMatchText, iMatchNumber, ref iMatches);
                        // Marks this position as handled so the single-highlight branch below is
                        // skipped.
                        bCoreAlgo = true;
                    }
                }
                // Just search text exist.
                if (!bCoreAlgo)
                {

                    //3.
                    if ((idxMatchedTextStart >= 0) || (idxBackgroundTextStart >= 0))
                    {
                        // Counted even when only a keyword is found, so keyword occurrences also
                        // shift which search match is treated as current.
                        iMatches++;

                        // Add the bits before and after our found text
                        int iTextAfter = 0;

                        // first part i.e. the text up to the word.
                        if (idxMatchedTextStart >= 0 && (idxBackgroundTextStart < 0 || idxMatchedTextStart < idxBackgroundTextStart))
                        {
                            // When both are found without overlap, the earlier one is emitted here
                            // and the other is found again in the remainder.
                            inlines.Add(new Run { Text = sFullText.Substring(0, idxMatchedTextStart) });

                            // Apply Current Match-Number-Colour if in the match position
                            if (iMatches == iMatchNumber)
                            {
                                inlines.Add(new Run
                                {
                                    Text = sFullText.Substring(idxMatchedTextStart, sMatchText.Trim().Length),
                                    FontWeight = FontWeights.Bold,
                                    Foreground = currentMatchedTextColour
                                });
                            }
                            else
                            {
                                inlines.Add(new Run
                                {
                                    Text = sFullText.Substring(idxMatchedTextStart, sMatchText.Trim().Length),
                                    FontWeight = FontWeights.Bold,
                                    Foreground = matchedTextColour
                                });
                            }
                            // Position just after the match, where the next recursive call starts.
                            iTextAfter = idxMatchedTextStart + sMatchText.Trim().Length;
                        }
                        else if (idxBackgroundTextStart >= 0)
                        {
                            // Reached when there is no search match before the keyword.
                            inlines.Add(new Run { Text = sFullText.Substring(0, idxBackgroundTextStart) });
                            inlines.Add(new Run { Text = sFullText.Substring(idxBackgroundTextStart, matchedBackgroundTextWord.Length), Background = backgroundMatchedTextColourBrush });
                            // Position just after the keyword, where the next recursive call
                            // starts.
                            iTextAfter = idxBackgroundTextStart + matchedBackgroundTextWord.Length;
                        }

                        // The rest of the text, after which we now recurse.
                        if (iTextAfter >= sFullText.Length)
                        {
                            // Nothing remains after the match, so recursion stops here.
                            return;
                        }
                        else // recurse with the remainder of the string
                        {
                            // Recursing on a substring restarts the indexes from zero for the next
                            // match.
                            BuildText(inlines, sFullText.Substring(iTextAfter), sMatchText, sBackgroundMatchText, iMatchNumber, ref iMatches);
                        }
                    }
                    else	// no more matches - dump the rest!...
                    {
                        // No match of either kind remains, so the rest of the text goes in as one
                        // plain run.
                        inlines.Add(new Run { Text = sFullText });
                        return;
                    }
                }
            }
            else
            {
                // Ensure we still have the final bit of text to be dumped (even if there are no more matches).
                inlines.Add(new Run { Text = sFullText });
            }
        }
        #endregion

        #region IMultiValueConverter Members
        /// <summary>
        /// The order is fixed: [0] the TextBlock, [1] the current match number, [2] the full text,
        /// [3] the search text, and optionally [4] a List of BackgroundProperties.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns the same TextBlock, with its Inlines replaced, rather than a new value.
            TextBlock targetTextBlock = values[0] as TextBlock;

            try
            {
                // Perform matching and replace original Text-Block with 'marked up one'.
                if (values[1] != DependencyProperty.UnsetValue && values[1] != null)
                {
                    // If the match number is missing, the TextBlock is returned unchanged.
                    int iMatchNumber = System.Convert.ToInt32(values[1]);

                    if (targetTextBlock != null)
                    {
                        // The old runs are cleared first, so repeated conversions do not pile up.
                        targetTextBlock.Inlines.Clear();

                        string sTextToFill = values[2] as string;      // this is BindTextToFill
                        string sWhatTomatch = values[3] as string;  // this is BindMatchTextTo
                        List<BackgroundProperties> backgroundlist = null;

                        if (values.Count() > 4)
                        {
                           List<BackgroundProperties> backgroundcolour = values[4] as List<BackgroundProperties>;

                            if (backgroundcolour != null && backgroundcolour.Count > 0)
                            {
                                // Copied because BuildText removes keywords it cannot find; this
                                // keeps the bound list intact.
                                backgroundlist = new List<BackgroundProperties>();
                                foreach (BackgroundProperties list in backgroundcolour)
                                {
                                    backgroundlist.Add(list);
                                }
                            }
                        }

                        // The numbering of matches starts at 1 in each conversion.
                        int iMatches = 0;

                        BuildText(targetTextBlock.Inlines, sTextToFill, sWhatTomatch, backgroundlist, iMatchNumber, ref iMatches);
                    }
                }
            }
            catch (Exception)
            { }

            // return the control in any event..
            return targetTextBlock;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }

    /// <summary>
    /// The keyword to highlight and its colour string, which BrushConverter must be able to parse.
    /// </summary>
    public class BackgroundProperties
    {
        public string word { get; set; }
        public string color { get; set; }
    }
}
