/*
 * Defines the keys under which the audio loudness meter's XAML resources are stored. Each key
 * pairs this type with a string id, and markup resolves a resource only when both match. Renaming
 * an id here therefore needs the same change wherever that resource is defined or referenced.
 */
using IXVELIO.ProgramPattern;
using System.Windows;

namespace CommonControls.Controls.MainPlayer.AudioLoudnessMeter
{
    public static class ResourceKeys
    {
        /// <summary>
        /// The only key named as a color; the rest name styles for meter values, the freeze button,
        /// loudness measurement controls and peak tooltips.
        /// </summary>
        public static readonly ComponentResourceKey
            TargetLoudnessGridlineColor = new ComponentResourceKey(typeof(ResourceKeys), "TargetLoudnessGridlineColor");

        public static readonly ComponentResourceKey
            MeterValueBlockStyle = new ComponentResourceKey(typeof(ResourceKeys), "MeterValueBlockStyle");
        public static readonly ComponentResourceKey
            MeterValuesDisplayStyle = new ComponentResourceKey(typeof(ResourceKeys), "MeterValuesDisplayStyle");
        public static readonly ComponentResourceKey
            FreezeButtonIconStyle = new ComponentResourceKey(typeof(ResourceKeys), "FreezeButtonIconStyle");
        public static readonly ComponentResourceKey
            LoudnessMeasurementTagStyle = new ComponentResourceKey(typeof(ResourceKeys), "LoudnessMeasurementTagStyle");
        public static readonly ComponentResourceKey
           LoudnessMeasurementComboBoxStyle = new ComponentResourceKey(typeof(ResourceKeys), "LoudnessMeasurementComboBoxStyle");
        public static readonly ComponentResourceKey
           LoudnessMeasurementWorkDisplayStyle = new ComponentResourceKey(typeof(ResourceKeys), "LoudnessMeasurementWorkDisplayStyle");
        public static readonly ComponentResourceKey
            LoudnessMeasurementParametersTooltipStyle = new ComponentResourceKey(typeof(ResourceKeys), "LoudnessMeasurementParametersTooltipStyle");
        public static readonly ComponentResourceKey
            TruePeakTooltipStyle = new ComponentResourceKey(typeof(ResourceKeys), "TruePeakTooltipStyle");
        public static readonly ComponentResourceKey
            SamplePeakTooltipStyle = new ComponentResourceKey(typeof(ResourceKeys), "SamplePeakTooltipStyle");
    }
}
