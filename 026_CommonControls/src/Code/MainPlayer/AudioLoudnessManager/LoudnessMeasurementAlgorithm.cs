/*
 * Holds the settings for one loudness measurement algorithm as observable properties that raise
 * change notifications through the ObjectWithApplyDefaultValue base. Each setter returns early
 * when the new value equals the stored one, so listeners are told only about real changes. The
 * measurement type and the profile ID together decide the computed useCustomLoudnessProfile flag.
 * For that reason, both of those setters also raise a notification for the flag, so bound views
 * re-read it. The constructor fills the three object-valued settings, so a new instance starts
 * with none of them null.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using IXVELIO.Object;
using System;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.LoudnessProfile;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.LoudnessMonitor;

namespace CommonControls.Code.MainPlayer.AudioLoudnessManager
{
    public class LoudnessMeasurementAlgorithm : ObjectWithApplyDefaultValue
    {

        private string _loudnessMeasurementType;
        public string loudnessMeasurementType
        {
            get { return _loudnessMeasurementType; }
            set
            {
                // The comparison is ordinal and null-aware: assigning null when the field is
                // already null raises nothing.
                if (string.Equals(_loudnessMeasurementType, value, StringComparison.Ordinal)) return;
                _loudnessMeasurementType = value;
                // useCustomLoudnessProfile has no setter and is derived from this value, so its
                // notification has to be raised here by hand or bindings would show a stale flag.
                OnPropertyChanged("useCustomLoudnessProfile");
                OnPropertyChanged("loudnessMeasurementType");
            }
        }

        private LoudnessDecoderType _loudnessDecoderType;
        public LoudnessDecoderType loudnessDecoderType
        {
            get { return _loudnessDecoderType; }
            set
            {
                if (_loudnessDecoderType == value) return;
                _loudnessDecoderType = value;
                OnPropertyChanged("loudnessDecoderType");
            }
        }

        private LoudnessProfile.Parameters _customLoudnessProfileParams;
        public LoudnessProfile.Parameters customLoudnessProfileParams
        {
            get { return _customLoudnessProfileParams; }
            set
            {
                // object.Equals handles null on either side, so the first assignment from the
                // constructor always goes through and notifies.
                if (object.Equals(_customLoudnessProfileParams, value)) return;
                _customLoudnessProfileParams = value;
                OnPropertyChanged("customLoudnessProfileParams");
            }
        }

        private DolbyDialogueIntelligenceSetting _dolbyDialogueIntelligenceSetting;
        public DolbyDialogueIntelligenceSetting dolbyDialogueIntelligenceSetting
        {
            get { return _dolbyDialogueIntelligenceSetting; }
            set
            {
                if (object.Equals(_dolbyDialogueIntelligenceSetting, value)) return;
                _dolbyDialogueIntelligenceSetting = value;
                OnPropertyChanged("dolbyDialogueIntelligenceSetting");
            }
        }

        private int _loudnessProfileID;
        public int loudnessProfileID
        {
            get { return _loudnessProfileID; }
            set
            {
                if (_loudnessProfileID == value) return;
                _loudnessProfileID = value;
                // Like the measurement type, the profile ID feeds useCustomLoudnessProfile, so the
                // derived flag is announced before the ID itself.
                OnPropertyChanged("useCustomLoudnessProfile");
                OnPropertyChanged("loudnessProfileID");
            }
        }

        /// <summary>
        /// The flag is true for any type string that is not one of the public string constants in
        /// LoudnessMeasurementTypes, including null, whatever the profile ID is. For a known type
        /// it is true only when the ID is -1. For example, "EBU_R128" with ID 3 gives false,
        /// "EBU_R128" with ID -1 gives true, and an unlisted type gives true. GetAllTypes rebuilds
        /// its list by reflection on every read.
        /// </summary>
        public bool useCustomLoudnessProfile
        {
            get
            {
                if (!LoudnessMeasurementTypes.GetAllTypes().Contains(loudnessMeasurementType))
                {
                    return true;
                }
                return loudnessProfileID == -1;
            }
        }

        private Units _units;
        public Units units
        {
            get { return _units; }
            set
            {
                if (object.Equals(_units, value)) return;
                _units = value;
                OnPropertyChanged("units");
            }
        }

        private string _description;
        public string description
        {
            get { return _description; }
            set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal)) return;
                _description = value;
                OnPropertyChanged("description");
            }
        }

        /// <summary>
        /// These defaults go through the property setters, so each one raises its change
        /// notification during construction.
        /// </summary>
        public LoudnessMeasurementAlgorithm()
        {
            customLoudnessProfileParams = new LoudnessProfile.Parameters();
            dolbyDialogueIntelligenceSetting = new DolbyDialogueIntelligenceSetting();
            units = new Units();
        }
    }

}
