/*
 * Expresses the subtitle menu rule as visibility. It returns Collapsed until the shared player
 * controller is loaded. It also returns Collapsed when the third bound value is a subtitle-track
 * collection, the parameter is not 1, and no text-based caption track exists; otherwise it returns
 * Visible.
 */
using CommonControls.Code.MainPlayer.Data;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.ContextMenus
{
    public class Visible_SubtitleMenuItemIsEnabled : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (AXPlayerController.Instance().isLoaded == false)
                return Visibility.Collapsed;

            if (values.Count() < 3)
                return false;

            var i_SubtitleTracks = values[2] as System.Collections.ObjectModel.ObservableCollection<SubtitleTrackDetails>;
            if (i_SubtitleTracks != null)
            {
                // A null parameter converts to 0 and so takes the caption-track check; only
                // parameter 1 skips it.
                if (System.Convert.ToInt16(parameter) != 1)
                {
                    if ((i_SubtitleTracks.Where(x => x.TrackType == SubtitleTrackDetails.TrackTypeEnum.TEXT_BASED_CAPTION)).Count() == 0)
                        return Visibility.Collapsed;
                }
            }

            return Visibility.Visible;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
