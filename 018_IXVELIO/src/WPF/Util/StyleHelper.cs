/*
 * Builds a new style that derives from a base style and then copies in the setters and triggers of
 * a second style, including those inherited through its BasedOn chain. baseStyle must not be null.
 */
using System.Windows;

namespace IXVELIO.WPF.Util
{
    /// <summary>
    /// https://stackoverflow.com/questions/6172723/combining-a-default-style-in-wpf-with-a-custom-style
    /// </summary>
    public class StyleHelper
    {
        public static Style GetMergedStyle(Style baseStyle, Style mergeStyle)
        {
            Style newStyle = new Style(baseStyle.TargetType, baseStyle);
            if (mergeStyle == null)
            {
                return newStyle;
            }

            MergeStyles(newStyle, mergeStyle);

            return newStyle;
        }

        private static void MergeStyles(Style style, Style mergeStyle)
        {
            // The merge style's ancestors are copied first, so setters and triggers go in from the
            // root of its BasedOn chain down to the merge style itself.
            if (mergeStyle.BasedOn != null)
                MergeStyles(style, mergeStyle.BasedOn);
            foreach (SetterBase setterBase in mergeStyle.Setters)
                style.Setters.Add(setterBase);
            foreach (TriggerBase trigger in mergeStyle.Triggers)
                style.Triggers.Add(trigger);
        }
    }
}
