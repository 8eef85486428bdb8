/*
 * Chooses a tree item's style by the item's type: Category items get CategroyItemStyle, and every
 * other item, including null, gets SeriesItemStyle.
 */
using CommonControls.Controls.MainPlayer.Timeline.Data;
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.Timeline
{
    public class TimelineTreeItemStyleSelector : StyleSelector
    {
        public Style CategroyItemStyle { get; set; }
        public Style SeriesItemStyle { get; set; }
        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is not Category)
            {
                return SeriesItemStyle;
            }

            return CategroyItemStyle;
        }
    }
}
