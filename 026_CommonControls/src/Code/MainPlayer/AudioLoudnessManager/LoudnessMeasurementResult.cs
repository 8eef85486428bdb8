/*
 * Holds the figures produced by one loudness measurement, as nullable doubles that stay null until
 * a value is known. The true-peak and sample-peak totals are not stored. They are computed as the
 * maximum of the matching per-channel peak lists. The setters of those lists therefore also
 * announce the derived totals. Description, ValidationRule and unit attributes on each figure
 * carry its display label, its validation rule type and its unit marker.
 */
using CommonControls.Code.MainPlayer.AssetMetadataValidations;
using static CommonControls.Code.MainPlayer.Data.AssetMetadata;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Json = CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.AudioWaveformLoudnessLevelsJsonResult;
using PeakValue = CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.AudioWaveformLoudnessLevelsJsonResult.Track.PeakValue;

namespace CommonControls.Code.MainPlayer.AudioLoudnessManager
{
    public class LoudnessMeasurementResult : ObjectWithApplyDefaultValue
    {
        private string _algorithum;
        public string algorithum
        {
            get { return _algorithum; }
            set
            {
                if (string.Equals(_algorithum, value, StringComparison.Ordinal)) return;
                _algorithum = value;
                OnPropertyChanged("algorithum");
            }
        }

        private double? _integrated;
        /// <summary>
        /// The attribute stack supplies a label, LoudnessDoubleRule as the validation rule type,
        /// and a loudness unit marker. The peak figures use LoudnessDBUnit and range uses
        /// LoudnessRangeUnit instead.
        /// </summary>
        [Description("Integrated")]
        [ValidationRule(typeof(LoudnessDoubleRule))]
        [LoudnessUnit]
        public double? integrated
        {
            get { return _integrated; }
            set
            {
                // Nullable.Equals treats two nulls as equal and a null and a number as different,
                // so clearing a set value notifies.
                if (Nullable.Equals(_integrated, value)) return;
                _integrated = value;
                OnPropertyChanged("integrated");
            }
        }

        private double? _range;
        [Description("Loudness Range")]
        [ValidationRule(typeof(LoudnessDoubleRule))]
        [LoudnessRangeUnit]
        public double? range
        {
            get { return _range; }
            set
            {
                if (Nullable.Equals(_range, value)) return;
                _range = value;
                OnPropertyChanged("range");
            }
        }

        private double? _maxMomentary;
        [Description("Momentary Max")]
        [ValidationRule(typeof(LoudnessDoubleRule))]
        [LoudnessUnit]
        public double? maxMomentary
        {
            get { return _maxMomentary; }
            set
            {
                if (Nullable.Equals(_maxMomentary, value)) return;
                _maxMomentary = value;
                OnPropertyChanged("maxMomentary");
            }
        }

        private double? _maxShortTerm;
        [Description("Short Term Max")]
        [ValidationRule(typeof(LoudnessDoubleRule))]
        [LoudnessUnit]
        public double? maxShortTerm
        {
            get { return _maxShortTerm; }
            set
            {
                if (Nullable.Equals(_maxShortTerm, value)) return;
                _maxShortTerm = value;
                OnPropertyChanged("maxShortTerm");
            }
        }

        [Description("True Peak")]
        [ValidationRule(typeof(LoudnessDoubleRule))]
        [LoudnessDBUnit]
        public double? truePeak
        {
            get
            {
                // With no channel peaks the total stays null instead of throwing from Max on an
                // empty list. With channel values -1.2 and -0.4, the total is -0.4.
                if (truePeaksForChannels.IsNullOrEmpty()) return null;
                return truePeaksForChannels.Max(tp => tp.value);
            }
        }

        private List<Json.Track.PeakValue> _truePeaksForChannels;
        [Description("True Peak (Channel)")]
        [LoudnessDBUnit]
        public List<Json.Track.PeakValue> truePeaksForChannels
        {
            get { return _truePeaksForChannels; }
            set
            {
                if (object.Equals(_truePeaksForChannels, value)) return;
                _truePeaksForChannels = value;
                // truePeak has no backing field and is read from this list, so it is announced
                // together with the list.
                OnPropertyChanged("truePeak");
                OnPropertyChanged("truePeaksForChannels");
            }
        }

        [Description("Sample Peak")]
        [ValidationRule(typeof(LoudnessDoubleRule))]
        [LoudnessDBUnit]
        public double? samplePeak
        {
            get
            {
                // This works the same way as truePeak, over the sample-peak list.
                if (samplePeaksForChannels.IsNullOrEmpty()) return null;
                return samplePeaksForChannels.Max(tp => tp.value);
            }
        }

        private List<Json.Track.PeakValue> _samplePeaksForChannels;
        [Description("Sample Peak (Channel)")]
        [LoudnessDBUnit]
        public List<Json.Track.PeakValue> samplePeaksForChannels
        {
            get { return _samplePeaksForChannels; }
            set
            {
                if (object.Equals(_samplePeaksForChannels, value)) return;
                _samplePeaksForChannels = value;
                // This keeps the derived samplePeak binding in step with the list.
                OnPropertyChanged("samplePeak");
                OnPropertyChanged("samplePeaksForChannels");
            }
        }

        private double? _integratedSpeechGating;
        [Description("Integrated Speech Gating")]
        [ValidationRule(typeof(LoudnessDoubleRule))]
        [LoudnessUnit]
        public double? integratedSpeechGating
        {
            get { return _integratedSpeechGating; }
            set
            {
                if (Nullable.Equals(_integratedSpeechGating, value)) return;
                _integratedSpeechGating = value;
                OnPropertyChanged("integratedSpeechGating");
            }
        }
    }
}
