/*
 * Decides whether a subtitle context-menu item is enabled. It returns false until the shared
 * player controller reports it is loaded, and false when fewer than three bound values arrive.
 * Only the third value is inspected: when it is a subtitle-track collection and the parameter is
 * not 1, at least one text-based caption track is required.
 */
using CommonControls.Code.MainPlayer.Data;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.ContextMenus
{
    public class BOOL_SubtitleMenuItemIsEnabled : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (AXPlayerController.Instance().isLoaded == false)
                return false;

            if (values.Count() < 3)
                return false;

            var i_SubtitleTracks = values[2] as System.Collections.ObjectModel.ObservableCollection<SubtitleTrackDetails>;
            if (i_SubtitleTracks != null)
            {
                // A null parameter converts to 0, so it also requires a caption track. A third
                // value of any other type skips the check and yields true.
                if (System.Convert.ToInt16(parameter) != 1)
                {
                    if ((i_SubtitleTracks.Where(x => x.TrackType == SubtitleTrackDetails.TrackTypeEnum.TEXT_BASED_CAPTION)).Count() == 0)
                        return false;
                }
            }

            return true;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
