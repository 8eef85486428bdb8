/*
 * Decides whether to show an in-progress indicator for an external subtitle's detected language.
 * The detectedLanguage field of an ExternalSubtitle owner must still be empty. The detection API
 * must be installed and text detection enabled. The subtitle's position in the metadata list is
 * then used as a track number to find its detection state, and the indicator shows only while that
 * state is STARTED.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Security.AccessControl;
using System.Windows.Data;
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.WPF.Bindings.Converters;
using static CommonControls.Code.MainPlayer.Data.AXPlayerController;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using static CommonControls.Code.MainPlayer.LanguageDetection.LanguageDetectionManager;
using static CommonControls.Code.MainPlayer.Data.AssetMetadata;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using IXVELIO.Object;

namespace CommonControls.Controls.MainPlayer.AssetMetadata
{
    public class Bool_ShowTextDetectedLanguageInProgressConverter : System.Windows.Data.IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            if (values.Count() <= 1)
                return false;
            var odc = values[0] as ObjectDisplay;
            if (odc == null)
                return false;
            var owner = odc.ownerObject;
            if (owner == null)
                return false;
            if (!(owner is CommonControls.Code.MainPlayer.Data.AssetMetadata.ExternalSubtitle))
                return false;
            if (odc.path != "detectedLanguage")
                return false;

            // A language already detected needs no indicator.
            if (odc.value != null)
                return false;
            var controller = AXPlayerController.Instance();
            if (controller.languageDetectionAPIInstalledState?.State != LanguageDetectionAPIInstalledState.StateCode.Installed)
                return false;
            if (!controller.enableTextLanguageDetect)
                return false;
            var metadata = AXPlayerController.Instance().assetMetadata;
            if (metadata == null)
                return false;
            // With no subtitles or no detection states recorded, there is nothing to look up, so
            // the result is false.
            if (metadata.externalSubtitles.IsNullOrEmpty())
                return false;
            if (controller.externalSubtitlesLanguageDetectionStates.IsNullOrEmpty())
                return false;
            var subtitle = (ExternalSubtitle)owner;
            // The list position serves as the track number; a subtitle that is not in the list
            // gives -1.
            var trackNo = metadata.externalSubtitles.FindIndex((ExternalSubtitle s) => { return s == subtitle; });
            // Only the first state recorded for that track number is used.
            var state = controller.externalSubtitlesLanguageDetectionStates.FirstOrDefault((ExternalSubtitlesLanguageDetectionState lds) => { return lds.TrackNo == trackNo; });
            if (state == null)
                return false;
            // Unlike the audio converter, only STARTED counts; a pending or other unfinished state
            // shows nothing.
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
