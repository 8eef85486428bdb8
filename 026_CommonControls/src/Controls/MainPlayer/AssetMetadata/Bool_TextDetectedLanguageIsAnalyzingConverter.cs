/*
 * Reports whether language detection is currently running for the external subtitle that owns a
 * displayed field. It does not check the field path, the field's value or whether the detection
 * API is installed, so any field of a subtitle can show true. The subtitle's index in the metadata
 * list serves as the track number for finding its detection state.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Security.AccessControl;
using System.Windows.Data;
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF.Bindings.Converters;
using static CommonControls.Code.MainPlayer.Data.AXPlayerController;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;

namespace CommonControls.Controls.MainPlayer.AssetMetadata
{
    public class Bool_TextDetectedLanguageIsAnalyzingConverter : System.Windows.Data.IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // Null or empty bindings give false; only the first value is read.
            if (values.IsNullOrEmpty())
                return false;
            var odc = values[0] as ObjectDisplay;
            if (odc == null)
                return false;
            // Any owner that is not an ExternalSubtitle, including a null owner, gives false.
            var subtitle = odc.ownerObject as CommonControls.Code.MainPlayer.Data.AssetMetadata.ExternalSubtitle;
            if (subtitle == null)
                return false;
            var controller = AXPlayerController.Instance();
            // With text language detection disabled, the result is false whatever state is
            // recorded.
            if (!controller.enableTextLanguageDetect)
                return false;
            var metadata = controller.assetMetadata;
            if (metadata == null)
                return false;
            if (metadata.externalSubtitles == null)
                return false;
            // The subtitle's index in the metadata list, or -1 if it is absent, is matched against
            // each state's TrackNo.
            var trackNo = metadata.externalSubtitles.FindIndex((CommonControls.Code.MainPlayer.Data.AssetMetadata.ExternalSubtitle s) => { return s == subtitle; });
            var state = controller.externalSubtitlesLanguageDetectionStates.FirstOrDefault((ExternalSubtitlesLanguageDetectionState lds) => { return lds.TrackNo == trackNo; });
            if (state == null)
                return false;
            // Only a STARTED state counts as analyzing; a completed or other state gives false.
            if (state.State == LanguageDetectionState.STARTED)
                return true;
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
