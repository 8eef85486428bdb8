/*
 * Renders a Technical metadata object into a bound Paragraph as labeled lines: size and file type
 * first, then indented video and audio sections when present. Convert needs exactly two values,
 * the paragraph first and the Technical object second. Unset bindings give null. A wrong count or
 * a first value that is not a paragraph returns that value cast to Paragraph, without changes.
 * Labels are written in bold with no line break, and the value run that follows ends the line, so
 * each label and its value share one line.
 */
using CurioAPI.Data.Summary;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;

namespace CommonControls.Controls.MainPlayer.Dialog.Curio
{
    public class TechnicalStringMaker : IMultiValueConverter
    {

        /// <summary>
        /// Unlike the helper in the other string makers, this one never adds a line break. The
        /// caller relies on the next value run, or an explicit break, to end the line.
        /// </summary>
        private void AddBoldToInlines(InlineCollection inlines, string sText)
        {
            Bold bold = new Bold();
            bold.Inlines.Add(sText);
            inlines.Add(bold);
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

            // Both values are indexed before any count check, so the method assumes at least two
            // values. When either binding has not resolved yet, it returns null and leaves the
            // paragraph as it was.
            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue )
            {
                return null;
            }
            else if (values.Count() > 0)
            {
                var paragraph = values[0] as Paragraph;

                // With a count other than two, this returns the paragraph, or null when the first
                // value is not one, without clearing it.
                if (values.Count() != 2 || paragraph == null)
                {
                    return paragraph;
                }

                Technical technical = values[1] as Technical;
                InlineCollection inLines = paragraph.Inlines;
                inLines.Clear();
                if (technical != null)
                {
                    inLines.Clear();
                    // Each pair below writes a bold label and then its value run with a break, so
                    // "Size : " and the size text end up on one line.
                    AddBoldToInlines(inLines, "Size : ");
                    AddRunToInlines(inLines, technical.size, true);
                    AddBoldToInlines(inLines, "File Type : ");
                    AddRunToInlines(inLines, technical.file_type, true);
                    if (technical.video != null)
                    {
                        AddBoldToInlines(inLines, "Video- ");
                        // Section headers need an explicit break because the bold helper adds
                        // none.
                        inLines.Add(new LineBreak()); ;
                        // The leading spaces inside the label indent the video fields under their
                        // header, and the audio fields use the same spacing.
                        AddBoldToInlines(inLines, "         Resolution : ");
                        AddRunToInlines(inLines, technical.video.resolution, true);
                        AddBoldToInlines(inLines, "         Video Duration : ");
                        AddRunToInlines(inLines, technical.video.duration_time, true);
                        AddBoldToInlines(inLines, "         Aspect Ratio : ");
                        AddRunToInlines(inLines, technical.video.aspect_ratio, true);
                        AddBoldToInlines(inLines, "         Frame Rate : ");
                        // Fields that are not strings are formatted with ToString. A null video or
                        // audio object skips its whole section.
                        AddRunToInlines(inLines, technical.video.frame_rate.ToString(), true);
                        AddBoldToInlines(inLines, "         Container : ");
                        AddRunToInlines(inLines, technical.video.container, true);
                        AddBoldToInlines(inLines, "         Chroma Subsampling : ");
                        AddRunToInlines(inLines, technical.video.chroma_subsampling, true);
                        AddBoldToInlines(inLines, "         Bit Rate : ");
                        AddRunToInlines(inLines, technical.video.bit_rate.ToString(), true);
                    }
                    if (technical.audio != null)
                    {
                        AddBoldToInlines(inLines, "Audio- ");
                        inLines.Add(new LineBreak()); ;
                        AddBoldToInlines(inLines, "         Audio Duration Time : ");
                        AddRunToInlines(inLines, technical.audio.duration_time, true);
                        AddBoldToInlines(inLines, "         Audio Channels : ");
                        AddRunToInlines(inLines, technical.audio.channels.ToString(), true);
                        AddBoldToInlines(inLines, "         Codec : ");
                        AddRunToInlines(inLines, technical.audio.codec, true);
                        AddBoldToInlines(inLines, "         True Peak DBFS : ");
                        AddRunToInlines(inLines, technical.audio.true_peak_dbfs.ToString(), true);
                        AddBoldToInlines(inLines, "         Audio Format : ");
                        AddRunToInlines(inLines, technical.audio.format, true);
                        AddBoldToInlines(inLines, "         Audio Bit Rate : ");
                        AddRunToInlines(inLines, technical.audio.bit_rate.ToString(), true);                        
                    }
                    return "";
                }
                else
                {
                    // Without a Technical object, the paragraph shows a placeholder line instead.
                    AddRunToInlines(inLines, "This Item doesn't contain any Data to display here");
                    return "";
                    
                }
            }
            return "";

        }



        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
