/*
 * Decides whether to show an in-progress indicator for an audio track's detected language. The
 * indicator appears only for the detected_language field of an Audio owner that has no value yet.
 * The language detection API must also be installed, and detection must be enabled and not yet
 * completed.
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
    public class Bool_ShowDetectedLanguageInProgressConverter : System.Windows.Data.IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // At least two bindings are needed, although only the first is read.
            if (values.Count() <= 1)
                return false;

            var odc = values[0] as ObjectDisplay;
            if (odc == null)
                return false;
            var owner = odc.ownerObject;
            if (owner == null)
                return false;
            if (!(owner is CommonControls.Code.MainPlayer.Data.AssetMetadata.Audio))
                return false;
            if (odc.path != "detected_language")
                return false;

            // A detected language already being present means nothing is in progress.
            if (odc.value != null)
                return false;
            var controller = AXPlayerController.Instance();
            // A missing installed-state object counts as not installed.
            if (controller.languageDetectionAPIInstalledState?.State != LanguageDetectionAPIInstalledState.StateCode.Installed)
                return false;
            // Any state other than COMPLETED counts as in progress here, not just a started one.
            if (controller.EnableLanguageDetect && controller.languageDetectionState != LanguageDetectionState.COMPLETED)
                return true;
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
