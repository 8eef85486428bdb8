/*
 * Reports whether a name dropper entry sits exactly on a given frame. It takes the entry and the
 * frame number as its two values and returns true only when the entry's FrameNo equals that frame.
 * Any other count of values, a non-entry, or a frame that is not a boxed long gives false.
 */
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.DataTypeHandle;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.NameDropper
{
    public class Bool_IsNameDropperDataMatchCurrentFrameNoConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.IsNullOrEmpty()) { return false; }
            if (values.Count() != 2) { return false; }

            var nameDropperData = values[0] as AXPlayerWrapper.NameDropperData;
            if (nameDropperData == null) { return false; }

            // The cast succeeds only for a boxed long, so an int frame value yields false.
            var frameNo = values[1] as long?;
            if (!frameNo.HasValue) { return false; }

            return (nameDropperData.FrameNo == frameNo);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
