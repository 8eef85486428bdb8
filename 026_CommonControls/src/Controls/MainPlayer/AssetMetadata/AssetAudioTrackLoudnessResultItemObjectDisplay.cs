/*
 * Wraps an ObjectDisplay so a UI entry can also carry an optional loudness field selector and a
 * LoudnessMeasurementWork. Both properties notify only when the stored value actually changes.
 * CastFromObjectDisplay builds a new instance by assigning every base field of an existing
 * ObjectDisplay. It then hands the copy to
 * ObjectDisplayCollection_FromObjectConverter.AttachMonitorDependencyObjectPropertyChanged before
 * returning it.
 */
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using IXVELIO.WPF.Bindings.Converters;
using System;

namespace CommonControls.Controls.MainPlayer.AssetMetadata
{
    public class AssetAudioTrackLoudnessResultItemObjectDisplay : ObjectDisplay
    {
        public enum FieldType
        {
            Mode, Integrated, TruePeak, SamplePeak
        }

        /// <summary>
        /// Null until set, meaning no field of the loudness result has been chosen yet.
        /// </summary>
        private FieldType? _fieldType;
        public FieldType? fieldType
        {
            get
            {
                return _fieldType;
            }

            set
            {
                // Nullable enum equality, so assigning the same field, or null over null, raises
                // no PropertyChanged.
                if (_fieldType == value)
                {
                    return;
                }


                _fieldType = value;
                OnPropertyChanged(nameof(fieldType));
            }
        }

        private LoudnessMeasurementWork _loudnessMeasurementWork;
        public LoudnessMeasurementWork loudnessMeasurementWork
        {
            get
            {
                return _loudnessMeasurementWork;
            }

            set
            {
                // Object.Equals covers null on either side, so clearing an already-null work is a
                // no-op.
                if (Object.Equals(_loudnessMeasurementWork, value))
                {
                    return;
                }


                _loudnessMeasurementWork = value;
                OnPropertyChanged(nameof(loudnessMeasurementWork));
            }
        }

        public static AssetAudioTrackLoudnessResultItemObjectDisplay
            CastFromObjectDisplay(ObjectDisplay od)
        {
            // Only the base fields are transferred here; fieldType and loudnessMeasurementWork on
            // the copy start as null and must be set by the caller afterwards.
            AssetAudioTrackLoudnessResultItemObjectDisplay copyTarget =
                new AssetAudioTrackLoudnessResultItemObjectDisplay
                {
                    displayName = od.displayName,
                    path = od.path,
                    value = od.value,
                    valueDisplay = od.valueDisplay,
                    ownerObject = od.ownerObject,
                    attrs = od.attrs,
                    extData = od.extData,
                    extData2 = od.extData2,
                    monitorDependencyObject = od.monitorDependencyObject
                };
            // Runs after every field is assigned, so the helper sees the copied
            // monitorDependencyObject rather than an empty one.
            ObjectDisplayCollection_FromObjectConverter.AttachMonitorDependencyObjectPropertyChanged(copyTarget);

            return copyTarget;
        }
    }
}
