/*
 * Tracks one loudness measurement job: a numeric ID, the configuration it runs with, its result,
 * and a separate observable state for status and percentage progress. All setters notify only when
 * the value actually changes. The state starts as a new object instead of null, so its status and
 * progress can be set right away.
 */
using IXVELIO.Object;
namespace CommonControls.Code.MainPlayer.AudioLoudnessManager
{
    public class LoudnessMeasurementWorkState : ObjectWithApplyDefaultValue
    {
        private LoudnessMeasurementWorkStatus _status;
        public LoudnessMeasurementWorkStatus Status
        {
            get { return _status; }
            set
            {
                // Status and progress notify independently, so a listener can react to a status
                // change without a progress change, and the other way round.
                if (_status == value) return;
                _status = value;
                OnPropertyChanged("Status");
            }
        }

        private int _percentCompleted;
        public int PercentCompleted
        {
            get { return _percentCompleted; }
            set
            {
                if (_percentCompleted == value) return;
                _percentCompleted = value;
                OnPropertyChanged("PercentCompleted");
            }
        }
    }

    public class LoudnessMeasurementWork : ObjectWithApplyDefaultValue
    {
        /// <summary>
        /// The ulong ID starts at zero until one is assigned, and equal assignments raise nothing.
        /// </summary>
        private ulong _idFromOCX;
        public ulong IDFromOCX
        {
            get { return _idFromOCX; }
            set
            {
                if (_idFromOCX == value) return;
                _idFromOCX = value;
                OnPropertyChanged("IDFromOCX");
            }
        }

        private LoudnessMeasurementConfig _config;
        public LoudnessMeasurementConfig Config
        {
            get { return _config; }
            set
            {
                if (object.Equals(_config, value)) return;
                _config = value;
                OnPropertyChanged("Config");
            }
        }

        private LoudnessMeasurementResult _result;
        public LoudnessMeasurementResult Result
        {
            get { return _result; }
            set
            {
                if (object.Equals(_result, value)) return;
                _result = value;
                OnPropertyChanged("Result");
            }
        }

        /// <summary>
        /// Replacing the whole state object raises State, but changes made inside the existing
        /// object raise only that object's own notifications.
        /// </summary>
        private LoudnessMeasurementWorkState _state = new LoudnessMeasurementWorkState();
        public LoudnessMeasurementWorkState State
        {
            get { return _state; }
            set
            {
                if (object.Equals(_state, value)) return;
                _state = value;
                OnPropertyChanged("State");
            }
        }
    }
}
