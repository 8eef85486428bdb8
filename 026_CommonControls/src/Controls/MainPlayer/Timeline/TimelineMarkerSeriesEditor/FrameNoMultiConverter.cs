/*
 * Converts a timeline position in a multi-binding to the frame number shown to the user, and back.
 * Convert keeps the incoming values array, and ConvertBack returns that same array with only its
 * first slot replaced, so ConvertBack depends on an earlier Convert call.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Controls.MainPlayer.Timeline.TimelineMarkerSeriesEditor
{
    public class FrameNoMultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// This is the same array instance as the last Convert input, and ConvertBack writes into
        /// it rather than into a copy.
        /// </summary>
        object[] prevValues;

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            prevValues = values;
            if (EnumerableExtensions.IsNullOrEmpty(values) == false)
            {
                System.Nullable<double> position = values[0] as System.Nullable<double>;
                if (position.HasValue == false)
                    return null;

                // The position is first snapped to the nearest frame, then mapped to the display
                // numbering.
                return AXPlayerController.Instance().GetDisplayFrameNo(Util.GetPlayPosition(position.Value));
            }
            return null;
        }


        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            object[] returnValues = prevValues;
            if (EnumerableExtensions.IsNullOrEmpty(returnValues) == false)
            {
                System.Nullable<long> originalValue = value as System.Nullable<long>;
                if (originalValue.HasValue == false)
                {
                    returnValues[0] = null;
                }
                else
                {
                    long newFrameNo = AXPlayerController.Instance().GetFrameNoFromDisplayFrameNo(originalValue.Value);
                    returnValues[0] = newFrameNo;
                }                
            }
            return returnValues;
        }
    }
}
