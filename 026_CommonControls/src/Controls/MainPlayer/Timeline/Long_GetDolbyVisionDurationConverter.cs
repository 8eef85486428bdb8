/*
 * Reads the first value of a multi-binding and, when it is a DolbyVisionMarkerData carrying
 * DolbyVisionParams, yields that params object's Duration. Every other input yields null: an empty
 * or null value array, a first value of another type, or missing params.
 */
using CommonControls.Code.MainPlayer.DolbyVision;
using static CommonControls.Code.MainPlayer.DolbyVision.DolbyVisionManager;
using IXVELIO.DataTypeHandle;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.Timeline
{
    public class Long_GetDolbyVisionDurationConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.IsNullOrEmpty())
            {
                return null;
            }

            if (values.Count() < 1)
            {
                return null;
            }

            // The pattern match also rejects a null first element, so the next check only has to
            // guard the params.
            if (values[0] is not DolbyVisionMarkerData dolbyVisionMarkerData)
            {
                return null;
            }

            DolbyVisionParams dolbyVisionParams = dolbyVisionMarkerData.DolbyVisionParams;
            if (dolbyVisionParams == null)
            {
                return null;
            }

            return dolbyVisionParams.Duration;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The binding is one-way, and converting back always throws NotImplementedException.
            throw new NotImplementedException();
        }
    }
}
