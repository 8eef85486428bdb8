/*
 * Renders a list of Common summary entries into a bound Paragraph, each as a bold name followed by
 * how much of the video it appears in. Convert takes the paragraph first and the list second,
 * clears the paragraph, and appends one block per entry. The text lives in the paragraph's
 * inlines, while the converter itself returns an empty string, or null after a failure. A null
 * entry writes a prompt message without a line break instead of a block.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;

namespace CommonControls.Controls.MainPlayer.Dialog.Curio
{
    public class StringMaker : IMultiValueConverter
    {
      
        private void AddBoldToInlines(InlineCollection inlines, string sText, bool bAddLineBreak = true)
        {
            Bold bold = new Bold();
            bold.Inlines.Add(sText);
            inlines.Add(bold);
            if (bAddLineBreak)
            {
                inlines.Add(new LineBreak()); ;
            }
        }

        private void AddRunToInlines(InlineCollection inlines, string sText, bool bAddLineBreak = true)
        {
            Run run = new Run();
            run.Text = sText;
            inlines.Add(run);
            if (bAddLineBreak)
            {
                inlines.Add(new LineBreak()); ;
            }
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            List< CurioAPI.Data.Summary.Common> commons = values[1] as List<CurioAPI.Data.Summary.Common>;
            // Binding order is paragraph first, list second; a non-paragraph first value returns
            // an empty string here.
            Paragraph paragraph = values[0] as Paragraph;
            if (paragraph == null)
            {
                return "";
            }
            InlineCollection inLines = paragraph.Inlines;
            inLines.Clear();
            if (commons!=null)
            {
                inLines.Clear();
                foreach (var master in commons)
                {
                    if (master != null)
                    {
                        try
                        {
                            // appearances is read as a fraction of the video and turned into a
                            // percent rounded to two decimals. For example, 0.12345 becomes 12.35
                            // and 0.0042 becomes 0.42.
                            double appearences = Math.Round(System.Convert.ToDouble(master.appearances) * 100, 2);
                            // Percentages above 1 are shown as whole numbers, so 12.35 shows as
                            // 12. Smaller ones keep two decimals, so 0.42 does not collapse to 0.
                            if (appearences > 1)
                            {
                                double rounded = Math.Round(appearences);
                                AddBoldToInlines(inLines, master.name);
                                AddRunToInlines(inLines, "Appears " + rounded.ToString() + " % in video");
                                inLines.Add(new LineBreak()); ;
                            
                            }
                            else
                            {
                                AddBoldToInlines(inLines, master.name); 
                                AddRunToInlines(inLines, "Appears " + appearences.ToString() + " % in video");
                                inLines.Add(new LineBreak()); ;
                            }
                        }
                        catch (Exception ex)
                        {
                            // If appearances cannot be converted to a number, the converter stops
                            // and returns null, leaving earlier blocks in place.
                            return null;
                        }

                    }
                    else
                    {
                        AddRunToInlines(inLines, "There is Nothing to display or Please Select the video", false);
                    }

                }
                return "";
            }
            else
            {
                AddRunToInlines(inLines, "This Item doesn't contain any Data to display here");
                return "";
            }
           
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
