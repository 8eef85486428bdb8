/*
 * Produces a validity verdict for a displayed metadata field from a multi-binding: true or false,
 * or null when no verdict should be shown. Integrated loudness fields are first checked against
 * the loudness work's algorithm. After that, every field passes through the analysis-state checks
 * and then the validator that the ValidationManager singleton selects.
 */
using System;
using System.Windows.Data;
using IXVELIO.ProgramPattern;
using CommonClass.Applications;
using IXVELIO.WPF.Bindings.Converters;
using static CommonControls.Code.MainPlayer.AudioLoudnessManager.AudioLoudnessManager;
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using CommonControls.Code.MainPlayer.AssetMetadataValidations;

namespace CommonControls.Controls.MainPlayer.AssetMetadata
{
    public class BOOL_IsValidatedConverter : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Gives null when the field, the work, a double value or the work's config algorithm is
        /// missing. Otherwise the AudioLoudnessManager singleton judges the loudness value under
        /// that algorithm.
        /// </summary>
        public static ValidateAudioTrackIntegratedLoudnessResult ValidateAudioTrackIntegratedLoudness(ObjectDisplay odc, LoudnessMeasurementWork work)
        {
            if (odc == null)
                return null;
            if (work == null)
                return null;
            var loudness = odc.value as double?;
            if (loudness == null)
                return null;
            var algorithm = work.Config?.Algorithm;
            if (algorithm == null)
                return null;

            return Singleton<AudioLoudnessManager>.Instance.ValidateAudioTrackIntegratedLoudness(loudness.Value, algorithm);
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bindings are the field, the custom flag, the analyzing flag and the
            // analysis-failed flag, plus an optional fifth loudness work.
            if (values.Length < 4)
                return null;
            var odc = values[0] as ObjectDisplay;
            if (odc == null)
                return null;
            var custom = values[1] as bool?;
            if (custom == null)
                return null;
            if(odc.path == "integrated_loudness")
            {
                // The loudness check runs before the analysis-state checks, so an invalid loudness
                // yields false even while analysis is running or has failed.
                var algorithm = values.Length > 4 ? values[4] as LoudnessMeasurementWork : null;
                var result = ValidateAudioTrackIntegratedLoudness(odc, algorithm);
                // A valid or null result falls through to the general checks below.
                if (result?.IsValid == false)
                    return false;
            }
            var isAnalyzing = values[2] as bool?;
            if (isAnalyzing == true)
                return null;
            var isAnalyzingFailed = values[3] as bool?;
            if (isAnalyzingFailed == true)
                return null;
            if (odc.value == null)
                return null;
            // When automatic validation of video metadata is enabled, non-custom fields get no
            // verdict here.
            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.AutomaticValidationOfVideoMetadata) && custom == false)
                return null;
            // The validator is chosen by the owning object, the field path and the custom flag
            // together.
            var validator = Singleton<ValidationManager>.Instance.GetValidator(odc.ownerObject, odc.path, custom.Value);
            if (validator == null)
                return null;
            return validator.isValid;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
