/*
 * Builds a caption listing an audio asset's channel labels, such as "Channels : L, R". It takes
 * the element showing the audio and the audio object from a multi-binding. It finds the
 * composition playlist through the DataContext of the nearest ancestor named "CPL_Wrapper". It
 * then asks that playlist for the label sub-descriptors matching the audio's source encoding. Any
 * missing step yields null, so the binding shows nothing.
 */
using System;

using System.Linq;
using System.Windows;
using System.Windows.Data;

using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF.Transversing;

using CommonControls.Code.IMF.Datas;

namespace CommonControls.Controls.MainPlayer.PackageReader.PackageReaderGrid.Converters
{
    public class STRING_ChannelLayoutsFromAssetConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Count() != 2) return null;
            var fe_audio = values[0] as FrameworkElement;
            if (fe_audio == null) return null;
            // The playlist is not passed in; it comes from the visual tree, so the converter only
            // works inside a template placed under an element with this name.
            var fe_cpl = fe_audio.FindParentByName<FrameworkElement>("CPL_Wrapper");
            if (fe_cpl == null) return null;
            var cpl = fe_cpl.DataContext as CPL<Code.IMF.Datas.Segment>;
            if (cpl == null) return null;

            var audio = values[1] as Audio;
            if (audio == null) return null;

            var chlSubs = cpl.GetAudioChannelLabelSubDescriptors(audio.SourceEncoding);
            if (chlSubs.IsNullOrEmpty()) return null;

            // Descriptors with an empty tag symbol are dropped so the list has no blank entries;
            // if none remain, null is returned rather than a bare "Channels : ".
            var chlSubs_not_null = chlSubs.Where(a => !StringExtensions.IsNullOrEmpty(a.MCATagSymbol_WithoutGroupName, false));
            if (chlSubs_not_null.IsNullOrEmpty()) return null;

            return $"Channels : {chlSubs_not_null.Select(a => a.MCATagSymbol_WithoutGroupName).sJoin(", ")}";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
