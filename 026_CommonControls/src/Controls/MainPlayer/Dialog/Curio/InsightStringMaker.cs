/*
 * Renders a list of insights into a bound Paragraph's inlines and supplies the name comparer used
 * to order them. Convert expects the paragraph as the first value and a List of Insights as the
 * second. It clears the paragraph and sorts the list in place by name. For each insight it then
 * writes a bold name, its speech-to-text term count and its OCR term count on separate lines, with
 * a blank line between entries. The paragraph is filled as a side effect; the return value is the
 * paragraph on success, or an empty string when there is no list.
 */
using CurioAPI.Data.Summary;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;

namespace CommonControls.Controls.MainPlayer.Dialog.Curio
{
    public class Converts : IComparer<Insights>
        {
            public int Compare(Insights x, Insights y)
            {
                // A null name on either side counts as equal, so such insights get no defined
                // position among the others.
                if (x.name == null || y.name == null)
                {
                    return 0;
                }
                return x.name.CompareTo(y.name);
            }
        }


    public class InsightStringMaker: IMultiValueConverter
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

            // Binding order is paragraph first, insight list second; a null paragraph returns an
            // empty string here.
            List<CurioAPI.Data.Summary.Insights> insights = values[1] as List < CurioAPI.Data.Summary.Insights > ;          
            Paragraph paragraph = values[0] as Paragraph;
            if (paragraph == null)
            {
                return "";
            }
            InlineCollection inLines = paragraph.Inlines;
            inLines.Clear();

            if (insights != null)
            {
                Converts comp = new Converts(); 
                // Sorting changes the caller's list in place, so the bound source sees the new
                // order too.
                insights.Sort(comp.Compare);
                inLines.Clear();

                foreach (var master in insights)
                {

                    try
                    {
                        var ocr = master.ocrs;
                        var speechToText = master.speech_to_texts;

                        AddBoldToInlines(inLines, master.name);

                        AddRunToInlines(inLines, speechToText.ToString() + " terms found in Speech to text");
                        AddRunToInlines(inLines, ocr.ToString() + " terms found in visual text(OCR)");
                                              

                        inLines.Add(new LineBreak()); ;
                    }
                    catch(Exception ex)
                    {
                        // A failing entry ends the loop and the caught exception object becomes
                        // the returned value. Lines already written for earlier insights stay in
                        // the paragraph.
                        return ex;
                    }

                }
                return paragraph;                
            }
            else
            {

                // Without a list, the paragraph shows a placeholder message and the converter
                // still returns an empty string.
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
