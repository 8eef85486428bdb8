/*
 * Exposes settings and read-only status values of a hosted ActiveX video player to .NET code as
 * typed properties. Every accessor takes the same path: it checks the shared ocx field, throws
 * AxHost.InvalidActiveXStateException naming the property and the kind of access when that field
 * is null, and otherwise reads or writes the same-named member on ocx. Values pass through
 * unchanged and nothing is cached, so each read asks the control again and each write reaches it
 * at once. Members with DispId 626 to 649 have getters and setters, while those with DispId 200 to
 * 220 have only getters.
 */
namespace AxIrisVideoPlayerLib {


    public partial class AxVideoPlayer : System.Windows.Forms.AxHost {
        
        /// <summary>
        /// DesignerSerializationVisibility.Hidden stops the Windows Forms designer from writing
        /// this value into generated initialization code, so a value seen at design time is not
        /// persisted with the form. DispId binds the member to a fixed dispatch id. This same pair
        /// of attributes is repeated on every property in the class.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(626)]
        public virtual uint AudioWaveformColor1 {
            // Nothing is cached on this side: every get calls into the control. Two reads in a row
            // are therefore not guaranteed to match if the control changes the value between them.
            get {
                // The null check comes before any use of ocx. A call made before ocx is assigned
                // then fails with a descriptive InvalidActiveXStateException instead of a
                // NullReferenceException thrown deeper in the call.
                if ((this.ocx == null)) {
                    // The exception carries the property name and ActiveXInvokeKind.PropertyGet,
                    // so a handler can tell which member failed and that it was a read.
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioWaveformColor1", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // The uint is returned exactly as the control gives it. It is not converted to
                // System.Drawing.Color or to any other type here.
                return this.ocx.AudioWaveformColor1;
            }
            // The setter runs the same guard as the getter. A write attempted before ocx exists
            // throws, and the value is dropped rather than kept to be applied later.
            set {
                if ((this.ocx == null)) {
                    // PropertySet here, against PropertyGet in the getter, lets a handler tell a
                    // failed write from a failed read of the same property.
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioWaveformColor1", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                // Any uint, including 0 and uint.MaxValue, is forwarded without a range check. No
                // validation of the value is applied in this wrapper.
                this.ocx.AudioWaveformColor1 = value;
            }
        }
        
        /// <summary>
        /// Same shape as AudioWaveformColor1 but with its own dispatch id. Setting one of the two
        /// color members does not touch the other in this wrapper.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(627)]
        public virtual uint AudioWaveformColor2 {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioWaveformColor2", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AudioWaveformColor2;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioWaveformColor2", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.AudioWaveformColor2 = value;
            }
        }
        
        /// <summary>
        /// Typed as int rather than bool, so callers pass and receive integers. This wrapper gives
        /// no meaning to particular numbers and forwards any int it is given.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(628)]
        public virtual int AudioWaveformShowLoudnessOverlay {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioWaveformShowLoudnessOverlay", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AudioWaveformShowLoudnessOverlay;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioWaveformShowLoudnessOverlay", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                // No clamping is done: a negative or very large int reaches the control unchanged.
                this.ocx.AudioWaveformShowLoudnessOverlay = value;
            }
        }
        
        /// <summary>
        /// The int is not bounds-checked here. A value such as -1 or 1000 is forwarded as given, so
        /// any limit has to be enforced by the caller or the control.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(629)]
        public virtual int AudioWaveformDecimalPlaces {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioWaveformDecimalPlaces", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AudioWaveformDecimalPlaces;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioWaveformDecimalPlaces", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.AudioWaveformDecimalPlaces = value;
            }
        }
        
        /// <summary>
        /// A string member. The getter returns whatever string reference the control supplies,
        /// without checking it for null or empty, so callers should handle both before using the
        /// text.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(630)]
        public virtual string LoudnessMeasurementUnit {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("LoudnessMeasurementUnit", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.LoudnessMeasurementUnit;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("LoudnessMeasurementUnit", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                // The setter forwards value without a null or empty check. Assigning null sends
                // null to the control, and only ocx itself is guarded.
                this.ocx.LoudnessMeasurementUnit = value;
            }
        }
        
        /// <summary>
        /// A separate string from LoudnessMeasurementUnit with its own dispatch id. Changing one of
        /// the two does not change the other in this wrapper.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(631)]
        public virtual string LoudnessRangeUnit {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("LoudnessRangeUnit", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.LoudnessRangeUnit;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("LoudnessRangeUnit", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.LoudnessRangeUnit = value;
            }
        }
        
        /// <summary>
        /// The int is passed straight through. Because this member is virtual, like every member in
        /// the class, a derived class can override it to validate or log values before they reach
        /// the control.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(632)]
        public virtual int DolbyVisionStreamEnableDecoding {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DolbyVisionStreamEnableDecoding", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.DolbyVisionStreamEnableDecoding;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DolbyVisionStreamEnableDecoding", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.DolbyVisionStreamEnableDecoding = value;
            }
        }
        
        /// <summary>
        /// The horizontal and vertical positions are separate members. Setting both therefore takes
        /// two calls into the control, each with its own null check, and there is no single call
        /// that moves both.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(633)]
        public virtual int AudioWaveformHorzScrollPos {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioWaveformHorzScrollPos", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AudioWaveformHorzScrollPos;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioWaveformHorzScrollPos", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                // The position is forwarded as given, negatives included. Nothing here clamps it
                // to the waveform's extent.
                this.ocx.AudioWaveformHorzScrollPos = value;
            }
        }
        
        /// <summary>
        /// The vertical counterpart of AudioWaveformHorzScrollPos. Reading it straight after
        /// setting the horizontal position costs a separate call into the control.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(634)]
        public virtual int AudioWaveformVertScrollPos {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioWaveformVertScrollPos", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AudioWaveformVertScrollPos;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioWaveformVertScrollPos", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.AudioWaveformVertScrollPos = value;
            }
        }
        
        /// <summary>
        /// The getter returns the control's current int, not the last value written through this
        /// setter, since no copy is kept on the .NET side.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(635)]
        public virtual int EnableLanguageDetect {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("EnableLanguageDetect", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.EnableLanguageDetect;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("EnableLanguageDetect", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.EnableLanguageDetect = value;
            }
        }
        
        /// <summary>
        /// One of several loudness-related members, each with its own dispatch id. The wrapper
        /// imposes no order among them, so any sequence of assignments the control needs is up to
        /// the caller.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(636)]
        public virtual int EnableAudioTrackLoudnessMeasurement {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("EnableAudioTrackLoudnessMeasurement", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.EnableAudioTrackLoudnessMeasurement;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("EnableAudioTrackLoudnessMeasurement", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.EnableAudioTrackLoudnessMeasurement = value;
            }
        }
        
        /// <summary>
        /// Although its name reads like an action, this is declared as an int property with both a
        /// getter and a setter. Callers therefore assign a value rather than call a method.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(637)]
        public virtual int StartAudioTrackMeasurements {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("StartAudioTrackMeasurements", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.StartAudioTrackMeasurements;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("StartAudioTrackMeasurements", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.StartAudioTrackMeasurements = value;
            }
        }
        
        /// <summary>
        /// The double is forwarded unchanged. NaN, infinities and negative numbers are not filtered
        /// here, so 1.5 and double.NaN both reach the control as given.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(638)]
        public virtual double PlayBuffersTimeSeconds {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PlayBuffersTimeSeconds", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.PlayBuffersTimeSeconds;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PlayBuffersTimeSeconds", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.PlayBuffersTimeSeconds = value;
            }
        }
        
        /// <summary>
        /// Typed as double, and the wrapper enforces no 0 to 100 span. A value such as 150.0 or
        /// -5.0 is passed on unchanged.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(639)]
        public virtual double MediaMatchLogThresholdPercent {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("MediaMatchLogThresholdPercent", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.MediaMatchLogThresholdPercent;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("MediaMatchLogThresholdPercent", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.MediaMatchLogThresholdPercent = value;
            }
        }
        
        /// <summary>
        /// Independent of MediaMatchLogThresholdPercent. No relation between the two thresholds is
        /// checked here, so any pair of doubles is accepted in either order of assignment.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(640)]
        public virtual double MediaMatchDiffThresholdPercent {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("MediaMatchDiffThresholdPercent", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.MediaMatchDiffThresholdPercent;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("MediaMatchDiffThresholdPercent", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.MediaMatchDiffThresholdPercent = value;
            }
        }
        
        /// <summary>
        /// An int flag forwarded without interpretation. Reads return the control's value, not a
        /// remembered copy of the last write.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(641)]
        public virtual int MediaMatchLogEnable {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("MediaMatchLogEnable", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.MediaMatchLogEnable;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("MediaMatchLogEnable", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.MediaMatchLogEnable = value;
            }
        }
        
        /// <summary>
        /// Set separately from MediaMatchLogEnable. Changing one of the two media-match flags
        /// leaves the other as the control holds it.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(642)]
        public virtual int MediaMatchSyncEnable {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("MediaMatchSyncEnable", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.MediaMatchSyncEnable;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("MediaMatchSyncEnable", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.MediaMatchSyncEnable = value;
            }
        }
        
        /// <summary>
        /// Same guarded pass-through of an int. A null ocx makes both the getter and the setter
        /// throw before any value is exchanged.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(643)]
        public virtual int ShowMixerOutputOnAudioInput {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ShowMixerOutputOnAudioInput", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.ShowMixerOutputOnAudioInput;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ShowMixerOutputOnAudioInput", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.ShowMixerOutputOnAudioInput = value;
            }
        }
        
        /// <summary>
        /// An int forwarded as is. This member and AudioWaveformShowLoudnessOverlay are separate
        /// dispatch ids, so toggling one does not alter the other here.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(644)]
        public virtual int AudioWaveformAutoAnalyseLoudness {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioWaveformAutoAnalyseLoudness", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AudioWaveformAutoAnalyseLoudness;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioWaveformAutoAnalyseLoudness", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.AudioWaveformAutoAnalyseLoudness = value;
            }
        }
        
        /// <summary>
        /// Another int loudness switch with its own dispatch id. No coupling to
        /// EnableAudioTrackLoudnessMeasurement is enforced in this wrapper.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(645)]
        public virtual int AudioLoudnessMeasureTrackEnable {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioLoudnessMeasureTrackEnable", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AudioLoudnessMeasureTrackEnable;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioLoudnessMeasureTrackEnable", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.AudioLoudnessMeasureTrackEnable = value;
            }
        }
        
        /// <summary>
        /// A raw int mode. No enum maps the numbers on this side, so callers pass integers and
        /// unknown values are not rejected before reaching the control.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(646)]
        public virtual int StereoscopicDisplayMode {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("StereoscopicDisplayMode", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.StereoscopicDisplayMode;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("StereoscopicDisplayMode", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.StereoscopicDisplayMode = value;
            }
        }

        /// <summary>
        /// Held as an int, unlike the double PlayBuffersTimeSeconds. C# will not convert double to
        /// int implicitly, so a fractional value needs an explicit cast, and (int)2.5 gives 2
        /// because the cast truncates.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(647)]
        public virtual int StreamMinBufferTime {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("StreamMinBufferTime", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.StreamMinBufferTime;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("StreamMinBufferTime", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.StreamMinBufferTime = value;
            }
        }

        /// <summary>
        /// An int forwarded unchanged, with the same null guard on get and set as the other stream
        /// timing members.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(648)]
        public virtual int StreamUpdateTime {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("StreamUpdateTime", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.StreamUpdateTime;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("StreamUpdateTime", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.StreamUpdateTime = value;
            }
        }

        /// <summary>
        /// Zero and negative values are not special-cased here. Their effect is decided entirely by
        /// the control.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(649)]
        public virtual int StreamStartTimeout {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("StreamStartTimeout", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.StreamStartTimeout;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("StreamStartTimeout", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.StreamStartTimeout = value;
            }
        }

        /// <summary>
        /// From here on, members have only a getter, so assigning them from C# is a compile-time
        /// error. Their dispatch ids run from 200 to 220.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(200)]
        public virtual int FrameWidth {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FrameWidth", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Width comes back as an int. A ratio with FrameHeight computed in integer
                // arithmetic truncates: 1920 / 1080 gives 1. Convert to double first, and 1920.0 /
                // 1080 gives about 1.778.
                return this.ocx.FrameWidth;
            }
        }
        
        /// <summary>
        /// Read separately from FrameWidth. The two sizes come from two calls into the control and
        /// are not taken as one snapshot.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(201)]
        public virtual int FrameHeight {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FrameHeight", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.FrameHeight;
            }
        }
        
        /// <summary>
        /// A double read directly from the control. It is not computed from FrameWidth and
        /// FrameHeight here, so it need not equal their ratio.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(202)]
        public virtual double DisplayAspect {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DisplayAspect", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.DisplayAspect;
            }
        }
        
        /// <summary>
        /// Returned as a long, so counts above int.MaxValue (2147483647) fit. Storing it in an int
        /// needs an explicit cast, which can silently lose the high bits in an unchecked context.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(203)]
        public virtual long TotalFrames {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TotalFrames", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.TotalFrames;
            }
        }
        
        /// <summary>
        /// A raw int with no mapping to named values in this wrapper. Callers compare the integer
        /// themselves.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(204)]
        public virtual int Interlaced {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Interlaced", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.Interlaced;
            }
        }
        
        /// <summary>
        /// A double. Dividing TotalFrames by it, for example 1500 / 25.0, gives 60.0. A reading of
        /// 0.0 gives positive infinity for a nonzero count and NaN for a zero count, rather than
        /// throwing.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(205)]
        public virtual double FrameRate {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FrameRate", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.FrameRate;
            }
        }
        
        /// <summary>
        /// Audio format values such as this one, AudioSampling and AudioDepth are separate int
        /// reads. Reading all three takes three calls, with no shared snapshot.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(206)]
        public virtual int AudioInputChannels {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioInputChannels", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AudioInputChannels;
            }
        }
        
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(207)]
        public virtual int AudioSampling {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioSampling", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AudioSampling;
            }
        }
        
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(208)]
        public virtual int AudioDepth {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioDepth", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AudioDepth;
            }
        }
        
        /// <summary>
        /// A raw int state. No caching happens here, so callers should read it again when they need
        /// the current value rather than rely on an earlier copy.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(209)]
        public virtual int PlayState {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PlayState", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.PlayState;
            }
        }
        
        /// <summary>
        /// Queue counts are read fresh on each access. Comparing VideoBuffersQueued with
        /// AudioBuffersQueued compares values taken at two slightly different moments.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(210)]
        public virtual int VideoBuffersQueued {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VideoBuffersQueued", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.VideoBuffersQueued;
            }
        }
        
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(211)]
        public virtual int AudioBuffersQueued {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioBuffersQueued", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AudioBuffersQueued;
            }
        }
        
        /// <summary>
        /// Unsigned, so the value is never negative. Subtracting an earlier reading from a later
        /// one as uint in an unchecked context wraps when the later one is smaller: 3u - 5u gives
        /// 4294967294. Compare the values before subtracting, or widen them to long.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(212)]
        public virtual uint VideoFramesDropped {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VideoFramesDropped", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.VideoFramesDropped;
            }
        }
        
        /// <summary>
        /// The same unsigned-arithmetic care applies as for VideoFramesDropped. This counter is a
        /// separate member and is read in its own call.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(213)]
        public virtual uint AudioFramesDropped {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioFramesDropped", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AudioFramesDropped;
            }
        }
        
        /// <summary>
        /// A third independent uint counter. Summing all three dropped-frame counts as uint can
        /// wrap past uint.MaxValue, so widen them to long or ulong before adding.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(214)]
        public virtual uint SDIFramesDropped {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SDIFramesDropped", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.SDIFramesDropped;
            }
        }
        
        /// <summary>
        /// Returned as one string, exactly as the control provides it. No parsing or splitting into
        /// a collection happens here, so any structure inside the text has to be handled by the
        /// caller.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(215)]
        public virtual string FilePropertyList {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FilePropertyList", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.FilePropertyList;
            }
        }
        
        /// <summary>
        /// An int count read on each access. Loops driven by it should read it once, so the bound
        /// stays the same across iterations.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(216)]
        public virtual int TimecodePhysicalTrackCount {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TimecodePhysicalTrackCount", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.TimecodePhysicalTrackCount;
            }
        }
        
        /// <summary>
        /// A read-only string passed through untouched. The wrapper does not check it for null or
        /// empty.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(217)]
        public virtual string HostID {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("HostID", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.HostID;
            }
        }
        
        /// <summary>
        /// Returned unchanged, so a caller should handle null or empty before treating the value as
        /// a path.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(218)]
        public virtual string PlayingVideoFile {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PlayingVideoFile", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.PlayingVideoFile;
            }
        }
        
        /// <summary>
        /// Read in a separate call from PlayingVideoFile. Two reads made one after another may
        /// reflect different moments of the control's state.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(219)]
        public virtual string PlayingAudioFile {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PlayingAudioFile", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.PlayingAudioFile;
            }
        }
        
        /// <summary>
        /// The last of the read-only strings. It follows the same rule as the others: a null ocx
        /// throws, and otherwise the control's string is returned as is.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispId(220)]
        public virtual string PlayingCaptionFile {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PlayingCaptionFile", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.PlayingCaptionFile;
            }
        }
    }
}
