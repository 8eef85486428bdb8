/*
 * Supplies three one-way WPF binding converters for the player's Dolby Vision and Encompass
 * displays, and each ConvertBack throws NotImplementedException. One joins a list of doubles into
 * a string. One picks the trim for the target display currently selected in the shared
 * controller's Dolby Vision manager. One colours an Encompass marker by its segment pair index.
 * Each returns null when its input is missing or of the wrong type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using IXVELIO.DataTypeHandle;
using static CommonControls.Code.MainPlayer.DolbyVision.Data.Shot;
using CommonControls.Controls.MainPlayer.PlayerControl;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Encompass;
using CommonControls.Code.MainPlayer.DolbyVision;

namespace CommonControls.Controls.MainPlayer.PlayerControl
{
    #region String_DolbyVisionArrayValueJoinConverter
    public class String_DolbyVisionArrayValueJoinConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything other than a List<double>, null included, yields null rather than an empty
            // string.
            if((value is List<double>) == false)
            { return null; }
            List<double> arrayValues = value as List<double>;
            // Each value is formatted with double.ToString(), which uses the current thread
            // culture rather than the culture argument, and the strings are joined with ", " by
            // sJoin.
            return arrayValues
                .Select(a => a.ToString())
                .sJoin(", ");
        }
        public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    #endregion
    #region Trim_DolbyVisionFrameTrimDataConverter
    public class Trim_DolbyVisionFrameTrimDataConverter : IMultiValueConverter
    {
        public Object Convert(Object[] values, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            if(values.IsNullOrEmpty())
            { return null; }

            // Only the first bound value is read; a change in any other bound value still reruns
            // the conversion.
            List<TrimData> TrimDataList = values[0] as List<TrimData>;
            if(TrimDataList.IsNullOrEmpty())
            { return null; }
            DolbyVisionManager axController = AXPlayerController.instance.dolbyVisionMgr;


            if(axController.SelectedTargetDisplay == null)
            { return null; }

            // The first record whose TargetDisplayID equals the selected display's ID wins, and
            // later duplicates are ignored.
            var trimData = TrimDataList.FirstOrDefault(t => t.TargetDisplayID == axController.SelectedTargetDisplay.ID);
            if(trimData == null)
            { return null; }

            return trimData.Trim;
        }

        public object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    #endregion
    #region EncompassSegmentPairColorConverter
    public class EncompassSegmentPairColorConverter : IValueConverter
    {
        /// <summary>
        /// Shared palette of six opaque colours that segment pair indexes cycle through in order.
        /// </summary>
        public static List<Color> colors = new List<Color>
        {
            ((Color)ColorConverter.ConvertFromString("#ff0000ff")),
            ((Color)ColorConverter.ConvertFromString("#ff00ff00")),
            ((Color)ColorConverter.ConvertFromString("#ffff0000")),
            ((Color)ColorConverter.ConvertFromString("#ffffff00")),
            ((Color)ColorConverter.ConvertFromString("#ffff00ff")),
            ((Color)ColorConverter.ConvertFromString("#ff00ffff"))
        };

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var marker = value as Controls.MainPlayer.Markers.Markers.Marker;
            if(marker == null)
            { return null; }
            var extData = marker.extData as EncompassManager.EncompassMetadataMarkerData;
            if(extData == null)
            { return null; }
            // Indexes wrap modulo the palette size: with six colours, SegmentPairIndex 7 gives 7 %
            // 6 = 1, the same colour as index 1.
            int index = extData.SegmentPairIndex;
            index %= colors.Count;
            return new SolidColorBrush(colors[index]);
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    #endregion
}
