/*
 * Exposes the player's settings and read-only figures on the WinForms ActiveX host as properties,
 * and each property forwards a get or set straight to the ocx object. Before forwarding, each
 * accessor throws AxHost.InvalidActiveXStateException if ocx is still null. AttachPlayer wires a
 * player object in directly: it makes the player ocx, creates the event multicaster and subscribes
 * the multicaster's handlers to the player's events. The internal RaiseOn methods pass an event on
 * to the matching handler field when one is subscribed. Values flow down from host code through a
 * property to ocx, and events flow up from the player toward the host's handlers. Nothing is
 * cached here: every read goes to ocx, so it reflects the player's state at that moment.
 */
namespace AxIrisVideoPlayerLib
{
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public partial class AxVideoPlayer : AxHost
    {
        /// <summary>
        /// Read-only like the other figures the control reports; its DispId continues that block.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(262)]
        public virtual string SDIActiveGraphicsAdapter
        {
            // There is no set accessor, so host code can only read this value. Each read goes to
            // ocx again, so two reads can differ if the player's value changes between them.
            get
            {
                // ocx is null until a player has been attached, so touching a property before then
                // throws instead of dereferencing null. The exception carries the property name
                // and whether a get or a set failed, and every accessor in this file repeats that
                // pattern.
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SDIActiveGraphicsAdapter", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.SDIActiveGraphicsAdapter;
            }
        }

        /// <summary>
        /// Settings forwarded like the others. Their DispIds are not known from the control's type
        /// library here, so they continue in sequence after the last known one (649) and must match
        /// the same numbers on _DVideoPlayer.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(650)]
        public virtual string ActiveAudioDeviceID
        {
            // The string travels both ways untouched: this wrapper does not trim it, check it
            // against the devices present, or turn null into an empty string.
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("ActiveAudioDeviceID", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.ActiveAudioDeviceID;
            }
            set
            {
                // The setter repeats the null check rather than sharing a helper, and it reports
                // PropertySet, so the exception tells a failed write apart from a failed read.
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("ActiveAudioDeviceID", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.ActiveAudioDeviceID = value;
            }
        }

        /// <summary>
        /// DesignerSerializationVisibility.Hidden keeps the WinForms designer from writing this
        /// property into generated form code, so its value is only ever set from code at run time.
        /// Every forwarded property here carries the same pair of attributes.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(651)]
        public virtual int AtmosMasterAlignFFOA
        {
            get
            {
                // The property name is a string literal, not nameof. Renaming the property
                // therefore means editing this literal in both accessors, or the exception will
                // keep naming the old member.
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AtmosMasterAlignFFOA", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.AtmosMasterAlignFFOA;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AtmosMasterAlignFFOA", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.AtmosMasterAlignFFOA = value;
            }
        }

        /// <summary>
        /// DispIds here run one per property in ordinal name order, from 650 through 751. A new
        /// property needs a number that no other member of the class uses. Moving properties around
        /// in the file does not change the number each one carries, because the number is written
        /// explicitly.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(652)]
        public virtual int AtmosMasterChannelConfig
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AtmosMasterChannelConfig", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.AtmosMasterChannelConfig;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AtmosMasterChannelConfig", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.AtmosMasterChannelConfig = value;
            }
        }

        /// <summary>
        /// Sample counts, frame numbers and offsets in this block are long. The setter assigns
        /// without a cast, so it compiles only while the ocx property accepts a long implicitly.
        /// Narrowing either side to int breaks the build rather than truncating silently.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(653)]
        public virtual long AtmosMasterLatencySamples
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AtmosMasterLatencySamples", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.AtmosMasterLatencySamples;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AtmosMasterLatencySamples", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.AtmosMasterLatencySamples = value;
            }
        }

        /// <summary>
        /// Modes and on/off switches throughout this block are plain int, not enums or bool, so any
        /// integer reaches the player. The wrapper does no range check and cannot reject an
        /// undefined mode number.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(654)]
        public virtual int AudioMeterMode
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioMeterMode", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.AudioMeterMode;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioMeterMode", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.AudioMeterMode = value;
            }
        }

        /// <summary>
        /// Max and Min are forwarded as two independent writes, and nothing here keeps Min at or
        /// below Max. Moving a range from -60..0 up to 10..20 by setting Min first passes through
        /// Min 10, Max 0. Setting Max first passes through -60..20, which stays ordered. Lowering a
        /// range works the other way round: set Min first.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(655)]
        public virtual int AudioMeterRangeMax
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioMeterRangeMax", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.AudioMeterRangeMax;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioMeterRangeMax", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.AudioMeterRangeMax = value;
            }
        }

        /// <summary>
        /// Each write goes to the player as soon as it is made. The in-between pair described for
        /// the Max/Min order is therefore visible to the player between the two assignments.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(656)]
        public virtual int AudioMeterRangeMin
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioMeterRangeMin", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.AudioMeterRangeMin;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioMeterRangeMin", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.AudioMeterRangeMin = value;
            }
        }

        /// <summary>
        /// A step of zero or a negative step is not rejected here; the int is forwarded exactly as
        /// given.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(657)]
        public virtual int AudioMeterRangeStep
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioMeterRangeStep", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.AudioMeterRangeStep;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioMeterRangeStep", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.AudioMeterRangeStep = value;
            }
        }

        /// <summary>
        /// The Red and Yellow levels are separate ints with no ordering enforced between them.
        /// Whatever relation the player expects between the two has to be kept by the caller, who
        /// also chooses the order of the writes.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(658)]
        public virtual int AudioMeterRedLevel
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioMeterRedLevel", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.AudioMeterRedLevel;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioMeterRedLevel", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.AudioMeterRedLevel = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(659)]
        public virtual int AudioMeterYellowLevel
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioMeterYellowLevel", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.AudioMeterYellowLevel;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioMeterYellowLevel", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.AudioMeterYellowLevel = value;
            }
        }

        /// <summary>
        /// Flag sets are uint, so all 32 bits are usable without sign handling. Each assignment
        /// hands over the whole mask. To change one bit, read the value, apply | or &amp; ~ for
        /// that bit, and write the result back. Assigning a lone flag constant sends a mask with
        /// every other bit zero.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(660)]
        public virtual uint AudioPhaseModeFlags
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioPhaseModeFlags", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.AudioPhaseModeFlags;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioPhaseModeFlags", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.AudioPhaseModeFlags = value;
            }
        }

        /// <summary>
        /// A plain int size forwarded without scaling; zero or negative sizes are not rejected by
        /// this wrapper.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(661)]
        public virtual int AudioPhaseSize
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioPhaseSize", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.AudioPhaseSize;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioPhaseSize", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.AudioPhaseSize = value;
            }
        }

        /// <summary>
        /// Window handles travel as ulong rather than IntPtr, so host code converts a
        /// Control.Handle itself, for example (ulong)panel.Handle.ToInt64(). The wrapper does not
        /// check that the handle names a live window.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(662)]
        public virtual ulong AudioPhaseWindowHandle
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioPhaseWindowHandle", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.AudioPhaseWindowHandle;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioPhaseWindowHandle", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.AudioPhaseWindowHandle = value;
            }
        }

        /// <summary>
        /// A signed long, so negative offsets pass through as they are; the wrapper applies no unit
        /// conversion in either direction.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(663)]
        public virtual long AudioStartOffset
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioStartOffset", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.AudioStartOffset;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioStartOffset", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.AudioStartOffset = value;
            }
        }

        /// <summary>
        /// This is the same independent Min/Max pair as the audio meter range. The same write order
        /// matters whenever both bounds move past each other.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(664)]
        public virtual int AudioWaveformRangeMax
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioWaveformRangeMax", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.AudioWaveformRangeMax;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioWaveformRangeMax", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.AudioWaveformRangeMax = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(665)]
        public virtual int AudioWaveformRangeMin
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioWaveformRangeMin", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.AudioWaveformRangeMin;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioWaveformRangeMin", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.AudioWaveformRangeMin = value;
            }
        }

        /// <summary>
        /// Show and Enable switches come back as whatever int the player stores. Code that reads
        /// one as a flag is better off testing for non-zero than comparing with 1, because the
        /// wrapper does not normalise the value.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(666)]
        public virtual int AudioWaveformShowInput
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioWaveformShowInput", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.AudioWaveformShowInput;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioWaveformShowInput", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.AudioWaveformShowInput = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(667)]
        public virtual int AudioWaveformShowLogScale
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioWaveformShowLogScale", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.AudioWaveformShowLogScale;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioWaveformShowLogScale", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.AudioWaveformShowLogScale = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(668)]
        public virtual ulong AudioWaveformWindowHandle
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioWaveformWindowHandle", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.AudioWaveformWindowHandle;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioWaveformWindowHandle", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.AudioWaveformWindowHandle = value;
            }
        }

        /// <summary>
        /// Forwarded like the other int switches; this wrapper gives no meaning to any particular
        /// value.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(669)]
        public virtual int CTCStartAsTCR
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("CTCStartAsTCR", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.CTCStartAsTCR;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("CTCStartAsTCR", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.CTCStartAsTCR = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(670)]
        public virtual int Deinterlacer
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("Deinterlacer", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.Deinterlacer;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("Deinterlacer", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.Deinterlacer = value;
            }
        }

        /// <summary>
        /// Enabling a scope is a separate write from giving it a window handle. This wrapper does
        /// not require the handle to be set first, so any order the player needs is the caller's to
        /// keep.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(671)]
        public virtual int EnableAudioPhase
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("EnableAudioPhase", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.EnableAudioPhase;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("EnableAudioPhase", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.EnableAudioPhase = value;
            }
        }

        /// <summary>
        /// The same applies to the waveform switch and AudioWaveformWindowHandle: two independent
        /// writes in whatever order the caller makes them.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(672)]
        public virtual int EnableAudioWaveform
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("EnableAudioWaveform", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.EnableAudioWaveform;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("EnableAudioWaveform", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.EnableAudioWaveform = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(673)]
        public virtual int EnableFrameSequenceXYZtoRGB
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("EnableFrameSequenceXYZtoRGB", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.EnableFrameSequenceXYZtoRGB;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("EnableFrameSequenceXYZtoRGB", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.EnableFrameSequenceXYZtoRGB = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(674)]
        public virtual int EnableSDIHDR
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("EnableSDIHDR", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.EnableSDIHDR;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("EnableSDIHDR", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.EnableSDIHDR = value;
            }
        }

        /// <summary>
        /// The vectorscope and waveform switches below pair with VectorscopeWindowHandle and
        /// WaveformWindowHandle in the same way, with no ordering enforced here.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(675)]
        public virtual int EnableVectorscope
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("EnableVectorscope", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.EnableVectorscope;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("EnableVectorscope", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.EnableVectorscope = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(676)]
        public virtual int EnableWaveform
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("EnableWaveform", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.EnableWaveform;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("EnableWaveform", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.EnableWaveform = value;
            }
        }

        /// <summary>
        /// A long, so frame numbers beyond the int range pass through intact.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(677)]
        public virtual long FirstFrameNumber
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("FirstFrameNumber", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.FirstFrameNumber;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("FirstFrameNumber", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.FirstFrameNumber = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(678)]
        public virtual int ForceInterlace
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("ForceInterlace", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.ForceInterlace;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("ForceInterlace", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.ForceInterlace = value;
            }
        }

        /// <summary>
        /// A double is forwarded bit for bit. Fractional rates fit, and NaN or infinity are not
        /// filtered here.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(679)]
        public virtual double FrameSequenceRateDefault
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("FrameSequenceRateDefault", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.FrameSequenceRateDefault;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("FrameSequenceRateDefault", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.FrameSequenceRateDefault = value;
            }
        }

        /// <summary>
        /// Drop-frame is a separate int from the default rate. Writing one does not touch the other
        /// in this wrapper.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(680)]
        public virtual int FrameSequenceRateDropFrame
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("FrameSequenceRateDropFrame", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.FrameSequenceRateDropFrame;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("FrameSequenceRateDropFrame", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.FrameSequenceRateDropFrame = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(681)]
        public virtual int FrameSequenceRateMode
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("FrameSequenceRateMode", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.FrameSequenceRateMode;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("FrameSequenceRateMode", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.FrameSequenceRateMode = value;
            }
        }

        /// <summary>
        /// Thread counts here, for Hevc and for ProRes are ints with no lower bound in this
        /// wrapper; zero or a negative count reaches the player as given.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(682)]
        public virtual int FrameSequenceThreads
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("FrameSequenceThreads", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.FrameSequenceThreads;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("FrameSequenceThreads", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.FrameSequenceThreads = value;
            }
        }

        /// <summary>
        /// An int index, whereas SDIActiveGraphicsAdapter above is a read-only string. The wrapper
        /// does no conversion between the two.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(683)]
        public virtual int FullScreenAdapter
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("FullScreenAdapter", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.FullScreenAdapter;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("FullScreenAdapter", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.FullScreenAdapter = value;
            }
        }

        /// <summary>
        /// An int percentage with no clamping here: 150 or -10 is forwarded exactly as written.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(684)]
        public virtual int HDRSplitScreenPercent
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("HDRSplitScreenPercent", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.HDRSplitScreenPercent;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("HDRSplitScreenPercent", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.HDRSplitScreenPercent = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(685)]
        public virtual int HevcThreads
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("HevcThreads", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.HevcThreads;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("HevcThreads", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.HevcThreads = value;
            }
        }

        /// <summary>
        /// The Max/Min pairs for strip passes and thresholds follow the same rule as the audio
        /// ranges. They are written one at a time with no ordering check, so choose the write order
        /// so the pair never inverts on the way.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(686)]
        public virtual int J2kAutoStripPassesMax
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("J2kAutoStripPassesMax", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.J2kAutoStripPassesMax;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("J2kAutoStripPassesMax", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.J2kAutoStripPassesMax = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(687)]
        public virtual int J2kAutoStripPassesMin
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("J2kAutoStripPassesMin", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.J2kAutoStripPassesMin;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("J2kAutoStripPassesMin", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.J2kAutoStripPassesMin = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(688)]
        public virtual int J2kAutoThresholdMax
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("J2kAutoThresholdMax", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.J2kAutoThresholdMax;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("J2kAutoThresholdMax", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.J2kAutoThresholdMax = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(689)]
        public virtual int J2kAutoThresholdMin
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("J2kAutoThresholdMin", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.J2kAutoThresholdMin;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("J2kAutoThresholdMin", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.J2kAutoThresholdMin = value;
            }
        }

        /// <summary>
        /// Jog mode and jog sensitivity are separate ints; changing the mode leaves the sensitivity
        /// value as it was in this wrapper.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(690)]
        public virtual int JogMode
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("JogMode", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.JogMode;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("JogMode", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.JogMode = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(691)]
        public virtual int JogSensitivity
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("JogSensitivity", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.JogSensitivity;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("JogSensitivity", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.JogSensitivity = value;
            }
        }

        /// <summary>
        /// The folder path is forwarded as given. The wrapper does not check that it exists, and it
        /// does not resolve a relative path against any base directory.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(692)]
        public virtual string LicenseFolder
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("LicenseFolder", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.LicenseFolder;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("LicenseFolder", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.LicenseFolder = value;
            }
        }

        /// <summary>
        /// Start, End and Mode for the line range are three separate properties, and no check here
        /// keeps Start at or below End. If both markers move, pick the write order that never
        /// inverts them, as with the Min/Max pairs.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(693)]
        public virtual int LineRangeEndMarker
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("LineRangeEndMarker", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.LineRangeEndMarker;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("LineRangeEndMarker", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.LineRangeEndMarker = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(694)]
        public virtual int LineRangeMarkerMode
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("LineRangeMarkerMode", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.LineRangeMarkerMode;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("LineRangeMarkerMode", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.LineRangeMarkerMode = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(695)]
        public virtual int LineRangeStartMarker
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("LineRangeStartMarker", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.LineRangeStartMarker;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("LineRangeStartMarker", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.LineRangeStartMarker = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(696)]
        public virtual int LockVideoToDesktop
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("LockVideoToDesktop", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.LockVideoToDesktop;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("LockVideoToDesktop", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.LockVideoToDesktop = value;
            }
        }

        /// <summary>
        /// This property has both accessors. The wrapper keeps no copy of what was written, so a
        /// later get returns the player's current value, not necessarily the one last set.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(697)]
        public virtual long NearestPosition
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("NearestPosition", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.NearestPosition;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("NearestPosition", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.NearestPosition = value;
            }
        }

        /// <summary>
        /// An int switch forwarded unchanged; whether it affects a playback already in progress is
        /// decided by the player, not here.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(698)]
        public virtual int PlayAfterBufferFull
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("PlayAfterBufferFull", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.PlayAfterBufferFull;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("PlayAfterBufferFull", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.PlayAfterBufferFull = value;
            }
        }

        /// <summary>
        /// Forwarded without unit conversion; zero and negative ints are not rejected here.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(699)]
        public virtual int PreCacheBufferSize
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("PreCacheBufferSize", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.PreCacheBufferSize;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("PreCacheBufferSize", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.PreCacheBufferSize = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(700)]
        public virtual int ProResThreads
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("ProResThreads", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.ProResThreads;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("ProResThreads", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.ProResThreads = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(701)]
        public virtual int SDIDigitalSDVanc
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SDIDigitalSDVanc", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.SDIDigitalSDVanc;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SDIDigitalSDVanc", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.SDIDigitalSDVanc = value;
            }
        }

        /// <summary>
        /// The genlock phases use different types: the H phase is a double and the V phase an int,
        /// so only the horizontal one can hold a fractional value.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(702)]
        public virtual double SDIGenlockHPhase
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SDIGenlockHPhase", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.SDIGenlockHPhase;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SDIGenlockHPhase", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.SDIGenlockHPhase = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(703)]
        public virtual int SDIGenlockSource
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SDIGenlockSource", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.SDIGenlockSource;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SDIGenlockSource", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.SDIGenlockSource = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(704)]
        public virtual int SDIGenlockVPhase
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SDIGenlockVPhase", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.SDIGenlockVPhase;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SDIGenlockVPhase", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.SDIGenlockVPhase = value;
            }
        }

        /// <summary>
        /// The H and V safe-marker percentages are independent ints. Setting one leaves the other
        /// as the player had it, and neither is clamped here.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(705)]
        public virtual int SafeMarkerPercentageH
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SafeMarkerPercentageH", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.SafeMarkerPercentageH;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SafeMarkerPercentageH", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.SafeMarkerPercentageH = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(706)]
        public virtual int SafeMarkerPercentageV
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SafeMarkerPercentageV", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.SafeMarkerPercentageV;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SafeMarkerPercentageV", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.SafeMarkerPercentageV = value;
            }
        }

        /// <summary>
        /// Width and Height are written in two calls, so the player sees the new width with the old
        /// height in between. ScaledMaintainAspect is a third, separate setting that this wrapper
        /// does not consult when forwarding either size.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(707)]
        public virtual int ScaledHeight
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("ScaledHeight", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.ScaledHeight;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("ScaledHeight", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.ScaledHeight = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(708)]
        public virtual int ScaledMaintainAspect
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("ScaledMaintainAspect", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.ScaledMaintainAspect;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("ScaledMaintainAspect", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.ScaledMaintainAspect = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(709)]
        public virtual int ScaledWidth
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("ScaledWidth", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.ScaledWidth;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("ScaledWidth", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.ScaledWidth = value;
            }
        }

        /// <summary>
        /// A uint forwarded unchanged. Unlike the ModeFlags members, nothing here indicates whether
        /// it is a mask or a single value, so the wrapper treats it as opaque.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(710)]
        public virtual uint ScalingMethod
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("ScalingMethod", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.ScalingMethod;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("ScalingMethod", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.ScalingMethod = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(711)]
        public virtual int ShowD10VANC
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("ShowD10VANC", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.ShowD10VANC;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("ShowD10VANC", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.ShowD10VANC = value;
            }
        }

        /// <summary>
        /// Error thresholds are doubles, so values such as 0.5 percent can be expressed; nothing
        /// here limits them to 0..100.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(712)]
        public virtual double SpectrascopeErrorThresholdPercent
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SpectrascopeErrorThresholdPercent", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.SpectrascopeErrorThresholdPercent;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SpectrascopeErrorThresholdPercent", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.SpectrascopeErrorThresholdPercent = value;
            }
        }

        /// <summary>
        /// Spectrascope, Vectorscope and Waveform each have their own Start/End/Mode line range,
        /// separate from LineRangeStartMarker and LineRangeEndMarker. Writing one set leaves the
        /// others unchanged in this wrapper.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(713)]
        public virtual int SpectrascopeLineRangeEnd
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SpectrascopeLineRangeEnd", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.SpectrascopeLineRangeEnd;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SpectrascopeLineRangeEnd", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.SpectrascopeLineRangeEnd = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(714)]
        public virtual int SpectrascopeLineRangeMode
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SpectrascopeLineRangeMode", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.SpectrascopeLineRangeMode;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SpectrascopeLineRangeMode", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.SpectrascopeLineRangeMode = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(715)]
        public virtual int SpectrascopeLineRangeStart
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SpectrascopeLineRangeStart", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.SpectrascopeLineRangeStart;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SpectrascopeLineRangeStart", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.SpectrascopeLineRangeStart = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(716)]
        public virtual int SpectrascopeShowErrors
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SpectrascopeShowErrors", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.SpectrascopeShowErrors;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SpectrascopeShowErrors", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.SpectrascopeShowErrors = value;
            }
        }

        /// <summary>
        /// The subtitle settings are independent ints and longs. Changing SubtitlesTrack does not
        /// reset any other subtitle property in this wrapper.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(717)]
        public virtual int SubtitlesBackgroundTransparency
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SubtitlesBackgroundTransparency", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.SubtitlesBackgroundTransparency;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SubtitlesBackgroundTransparency", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.SubtitlesBackgroundTransparency = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(718)]
        public virtual int SubtitlesDefaultFontSize
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SubtitlesDefaultFontSize", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.SubtitlesDefaultFontSize;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SubtitlesDefaultFontSize", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.SubtitlesDefaultFontSize = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(719)]
        public virtual int SubtitlesIgnorePosition
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SubtitlesIgnorePosition", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.SubtitlesIgnorePosition;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SubtitlesIgnorePosition", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.SubtitlesIgnorePosition = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(720)]
        public virtual int SubtitlesShowBackground
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SubtitlesShowBackground", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.SubtitlesShowBackground;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SubtitlesShowBackground", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.SubtitlesShowBackground = value;
            }
        }

        /// <summary>
        /// A signed long offset like AudioStartOffset, forwarded without conversion.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(721)]
        public virtual long SubtitlesStartOffset
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SubtitlesStartOffset", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.SubtitlesStartOffset;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SubtitlesStartOffset", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.SubtitlesStartOffset = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(722)]
        public virtual int SubtitlesTrack
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SubtitlesTrack", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.SubtitlesTrack;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SubtitlesTrack", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.SubtitlesTrack = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(723)]
        public virtual int SubtitlesUseCTC
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SubtitlesUseCTC", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.SubtitlesUseCTC;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SubtitlesUseCTC", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.SubtitlesUseCTC = value;
            }
        }

        /// <summary>
        /// Handled like LicenseFolder: the path string is forwarded without any existence or format
        /// check.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(724)]
        public virtual string TempFolder
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("TempFolder", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.TempFolder;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("TempFolder", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.TempFolder = value;
            }
        }

        /// <summary>
        /// An int track number passed straight through; the wrapper does not check it against the
        /// tracks the media actually has.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(725)]
        public virtual int TimecodeTrack
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("TimecodeTrack", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.TimecodeTrack;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("TimecodeTrack", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.TimecodeTrack = value;
            }
        }

        /// <summary>
        /// Like the Spectrascope threshold, a double with no clamping here.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(726)]
        public virtual double VectorscopeErrorThresholdPercent
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("VectorscopeErrorThresholdPercent", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.VectorscopeErrorThresholdPercent;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("VectorscopeErrorThresholdPercent", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.VectorscopeErrorThresholdPercent = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(727)]
        public virtual int VectorscopeLineRangeEnd
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("VectorscopeLineRangeEnd", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.VectorscopeLineRangeEnd;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("VectorscopeLineRangeEnd", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.VectorscopeLineRangeEnd = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(728)]
        public virtual int VectorscopeLineRangeMode
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("VectorscopeLineRangeMode", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.VectorscopeLineRangeMode;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("VectorscopeLineRangeMode", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.VectorscopeLineRangeMode = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(729)]
        public virtual int VectorscopeLineRangeStart
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("VectorscopeLineRangeStart", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.VectorscopeLineRangeStart;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("VectorscopeLineRangeStart", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.VectorscopeLineRangeStart = value;
            }
        }

        /// <summary>
        /// LogErrorInterval is an int, and zero or negative intervals are not rejected here.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(730)]
        public virtual int VectorscopeLogErrorInterval
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("VectorscopeLogErrorInterval", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.VectorscopeLogErrorInterval;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("VectorscopeLogErrorInterval", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.VectorscopeLogErrorInterval = value;
            }
        }

        /// <summary>
        /// The same whole-mask rule applies as for AudioPhaseModeFlags: read the value, change the
        /// bit, write it back.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(731)]
        public virtual uint VectorscopeModeFlags
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("VectorscopeModeFlags", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.VectorscopeModeFlags;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("VectorscopeModeFlags", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.VectorscopeModeFlags = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(732)]
        public virtual int VectorscopeShowErrors
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("VectorscopeShowErrors", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.VectorscopeShowErrors;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("VectorscopeShowErrors", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.VectorscopeShowErrors = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(733)]
        public virtual int VectorscopeSize
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("VectorscopeSize", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.VectorscopeSize;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("VectorscopeSize", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.VectorscopeSize = value;
            }
        }

        /// <summary>
        /// Uses the same ulong handle convention as the audio scope windows.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(734)]
        public virtual ulong VectorscopeWindowHandle
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("VectorscopeWindowHandle", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.VectorscopeWindowHandle;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("VectorscopeWindowHandle", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.VectorscopeWindowHandle = value;
            }
        }

        /// <summary>
        /// The Black and White thresholds are separate doubles with no ordering check between them.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(735)]
        public virtual double WaveformErrorBlackThresholdPercent
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("WaveformErrorBlackThresholdPercent", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.WaveformErrorBlackThresholdPercent;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("WaveformErrorBlackThresholdPercent", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.WaveformErrorBlackThresholdPercent = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(736)]
        public virtual double WaveformErrorWhiteThresholdPercent
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("WaveformErrorWhiteThresholdPercent", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.WaveformErrorWhiteThresholdPercent;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("WaveformErrorWhiteThresholdPercent", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.WaveformErrorWhiteThresholdPercent = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(737)]
        public virtual int WaveformLineRangeEnd
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("WaveformLineRangeEnd", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.WaveformLineRangeEnd;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("WaveformLineRangeEnd", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.WaveformLineRangeEnd = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(738)]
        public virtual int WaveformLineRangeMode
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("WaveformLineRangeMode", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.WaveformLineRangeMode;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("WaveformLineRangeMode", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.WaveformLineRangeMode = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(739)]
        public virtual int WaveformLineRangeStart
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("WaveformLineRangeStart", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.WaveformLineRangeStart;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("WaveformLineRangeStart", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.WaveformLineRangeStart = value;
            }
        }

        /// <summary>
        /// Uses the same interval type and lack of bounds as VectorscopeLogErrorInterval.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(740)]
        public virtual int WaveformLogErrorInterval
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("WaveformLogErrorInterval", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.WaveformLogErrorInterval;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("WaveformLogErrorInterval", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.WaveformLogErrorInterval = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(741)]
        public virtual uint WaveformModeFlags
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("WaveformModeFlags", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.WaveformModeFlags;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("WaveformModeFlags", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.WaveformModeFlags = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(742)]
        public virtual int WaveformShowErrors
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("WaveformShowErrors", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.WaveformShowErrors;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("WaveformShowErrors", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.WaveformShowErrors = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(743)]
        public virtual int WaveformSize
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("WaveformSize", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.WaveformSize;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("WaveformSize", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.WaveformSize = value;
            }
        }

        /// <summary>
        /// A ulong handle like the other scope windows; the wrapper forwards it without checking
        /// it.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(744)]
        public virtual ulong WaveformWindowHandle
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("WaveformWindowHandle", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.WaveformWindowHandle;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("WaveformWindowHandle", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.WaveformWindowHandle = value;
            }
        }

        /// <summary>
        /// A packed colour as a uint. Nothing here converts a System.Drawing.Color, so host code
        /// builds the uint in the channel layout the player expects.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(745)]
        public virtual uint WindowBackgroundColor
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("WindowBackgroundColor", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.WindowBackgroundColor;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("WindowBackgroundColor", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.WindowBackgroundColor = value;
            }
        }

        /// <summary>
        /// There are six per-channel values: a BlackOffset and a GainPercent for each of Red, Green
        /// and Blue. Each is an int written on its own, so changing one channel leaves the others
        /// unchanged in this wrapper.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(746)]
        public virtual int XyzBlueBlackOffset
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("XyzBlueBlackOffset", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.XyzBlueBlackOffset;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("XyzBlueBlackOffset", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.XyzBlueBlackOffset = value;
            }
        }

        /// <summary>
        /// GainPercent values are ints, so gains finer than one percent cannot be expressed through
        /// these properties.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(747)]
        public virtual int XyzBlueGainPercent
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("XyzBlueGainPercent", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.XyzBlueGainPercent;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("XyzBlueGainPercent", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.XyzBlueGainPercent = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(748)]
        public virtual int XyzGreenBlackOffset
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("XyzGreenBlackOffset", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.XyzGreenBlackOffset;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("XyzGreenBlackOffset", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.XyzGreenBlackOffset = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(749)]
        public virtual int XyzGreenGainPercent
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("XyzGreenGainPercent", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.XyzGreenGainPercent;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("XyzGreenGainPercent", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.XyzGreenGainPercent = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(750)]
        public virtual int XyzRedBlackOffset
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("XyzRedBlackOffset", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.XyzRedBlackOffset;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("XyzRedBlackOffset", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.XyzRedBlackOffset = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(751)]
        public virtual int XyzRedGainPercent
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("XyzRedGainPercent", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.XyzRedGainPercent;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("XyzRedGainPercent", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.XyzRedGainPercent = value;
            }
        }

        /// <summary>
        /// Where AxHost cannot create the control through COM (Mono has none), the constructor
        /// hands the player stand-in in here. This does for it what AttachInterfaces and CreateSink
        /// do for the COM control: the object becomes ocx, and the multicaster is joined to its
        /// events as the connection point would join it.
        /// </summary>
        private void AttachPlayer(IrisVideoPlayerLib.VideoPlayer player)
        {
            // ocx is set first, so every property above works as soon as events can start
            // arriving. A handler that reads a property inside the first callback finds ocx
            // already set rather than hitting the null check.
            this.ocx = player;
            // The multicaster must exist before the subscriptions below, because each one reads a
            // method from it. With eventMulticaster still null, the first += would throw
            // NullReferenceException before any event was wired.
            this.eventMulticaster = new AxVideoPlayerEventMulticaster(this);
            // Each player event is bound to the multicaster member of the same name, one for one.
            // A player event with no line here never reaches the host.
            player.TimecodeUpdateEvent += this.eventMulticaster.TimecodeUpdateEvent;
            player.CueCompleteEvent += this.eventMulticaster.CueCompleteEvent;
            player.StatusChangedEvent += this.eventMulticaster.StatusChangedEvent;
            player.NameDropperChangedEvent += this.eventMulticaster.NameDropperChangedEvent;
            player.SubtitleReceivedEvent += this.eventMulticaster.SubtitleReceivedEvent;
            player.PreProcessedSubtitleProgressEvent += this.eventMulticaster.PreProcessedSubtitleProgressEvent;
            player.AddLogEvent += this.eventMulticaster.AddLogEvent;
            player.AddTimelineEvent += this.eventMulticaster.AddTimelineEvent;
            player.LineRangeMarkerChangedEvent += this.eventMulticaster.LineRangeMarkerChangedEvent;
            player.LoudnessStatusChangedEvent += this.eventMulticaster.LoudnessStatusChangedEvent;
            player.LanguageDetectChangedEvent += this.eventMulticaster.LanguageDetectChangedEvent;
            player.MediaMatchEvent += this.eventMulticaster.MediaMatchEvent;
            // The Ex loudness event is subscribed separately from LoudnessStatusChangedEvent and
            // has its own Raise method and handler field further down.
            player.LoudnessStatusChangedEventEx += this.eventMulticaster.LoudnessStatusChangedEventEx;
            player.FileDurationChangedEvent += this.eventMulticaster.FileDurationChangedEvent;
        }

        /// <summary>
        /// Invokes the host's handler field only when something is subscribed. With no subscriber
        /// the event is dropped silently, and both sender and e are passed through unchanged.
        /// </summary>
        internal void RaiseOnCueCompleteEvent(object sender, _DVideoPlayerEvents_CueCompleteEventEvent e)
        {
            // Runs on the thread that raised the player event; nothing here invokes onto the
            // control's UI thread, so handlers that touch other controls must marshal the call
            // themselves.
            if ((this.cueCompleteEventHandler != null))
            {
                // A handler that throws propagates out of this method to its caller, since nothing
                // here catches it. With several subscribers, the delegate runs them in
                // subscription order and stops at the first exception.
                this.cueCompleteEventHandler(sender, e);
            }
        }

        /// <summary>
        /// Same shape as the cue-complete path: a null field means no subscriber, and the event is
        /// ignored.
        /// </summary>
        internal void RaiseOnStatusChangedEvent(object sender, _DVideoPlayerEvents_StatusChangedEventEvent e)
        {
            if ((this.statusChangedEventHandler != null))
            {
                this.statusChangedEventHandler(sender, e);
            }
        }

        internal void RaiseOnNameDropperChangedEvent(object sender, _DVideoPlayerEvents_NameDropperChangedEventEvent e)
        {
            if ((this.nameDropperChangedEventHandler != null))
            {
                this.nameDropperChangedEventHandler(sender, e);
            }
        }

        internal void RaiseOnSubtitleReceivedEvent(object sender, _DVideoPlayerEvents_SubtitleReceivedEventEvent e)
        {
            if ((this.subtitleReceivedEventHandler != null))
            {
                this.subtitleReceivedEventHandler(sender, e);
            }
        }

        internal void RaiseOnPreProcessedSubtitleProgressEvent(object sender, _DVideoPlayerEvents_PreProcessedSubtitleProgressEventEvent e)
        {
            if ((this.preProcessedSubtitleProgressEventHandler != null))
            {
                this.preProcessedSubtitleProgressEventHandler(sender, e);
            }
        }

        /// <summary>
        /// Log entries follow the same path. This method keeps no copy of e, so anything a handler
        /// needs later must be taken from e during the call.
        /// </summary>
        internal void RaiseOnAddLogEvent(object sender, _DVideoPlayerEvents_AddLogEventEvent e)
        {
            if ((this.addLogEventHandler != null))
            {
                this.addLogEventHandler(sender, e);
            }
        }

        internal void RaiseOnAddTimelineEvent(object sender, _DVideoPlayerEvents_AddTimelineEventEvent e)
        {
            if ((this.addTimelineEventHandler != null))
            {
                this.addTimelineEventHandler(sender, e);
            }
        }

        internal void RaiseOnLineRangeMarkerChangedEvent(object sender, _DVideoPlayerEvents_LineRangeMarkerChangedEventEvent e)
        {
            if ((this.lineRangeMarkerChangedEventHandler != null))
            {
                this.lineRangeMarkerChangedEventHandler(sender, e);
            }
        }

        internal void RaiseOnLoudnessStatusChangedEvent(object sender, _DVideoPlayerEvents_LoudnessStatusChangedEventEvent e)
        {
            if ((this.loudnessStatusChangedEventHandler != null))
            {
                this.loudnessStatusChangedEventHandler(sender, e);
            }
        }

        internal void RaiseOnLanguageDetectChangedEvent(object sender, _DVideoPlayerEvents_LanguageDetectChangedEventEvent e)
        {
            if ((this.languageDetectChangedEventHandler != null))
            {
                this.languageDetectChangedEventHandler(sender, e);
            }
        }

        internal void RaiseOnMediaMatchEvent(object sender, _DVideoPlayerEvents_MediaMatchEventEvent e)
        {
            if ((this.mediaMatchEventHandler != null))
            {
                this.mediaMatchEventHandler(sender, e);
            }
        }

        /// <summary>
        /// Raises the Ex variant through its own field, loudnessStatusChangedExEventHandler, whose
        /// name puts Ex before EventHandler unlike the method name. Subscribers to the plain
        /// loudness event do not receive this one.
        /// </summary>
        internal void RaiseOnLoudnessStatusChangedEventEx(object sender, _DVideoPlayerEvents_LoudnessStatusChangedEventExEvent e)
        {
            if ((this.loudnessStatusChangedExEventHandler != null))
            {
                this.loudnessStatusChangedExEventHandler(sender, e);
            }
        }

        /// <summary>
        /// The last Raise method follows the same pattern: the duration-change handler runs only if
        /// the field is set, with the player's sender and arguments as given.
        /// </summary>
        internal void RaiseOnFileDurationChangedEvent(object sender, _DVideoPlayerEvents_FileDurationChangedEventEvent e)
        {
            if ((this.fileDurationChangedEventHandler != null))
            {
                this.fileDurationChangedEventHandler(sender, e);
            }
        }
    }
}
