/*
 * Exposes properties of the AxVideoPlayer control that pass each read and write straight through
 * to the ocx field. Every accessor follows the same two steps: it tests ocx for null and, if it is
 * null, throws AxHost.InvalidActiveXStateException carrying the property name and whether a get or
 * a set was attempted; otherwise it reads or assigns the member of the same name on ocx. The
 * wrapper stores nothing of its own, so ocx is the only shared state and each property works only
 * while ocx is non-null. Every property carries a DispId and is hidden from designer
 * serialization, so its value is set in code at run time rather than written into form code.
 */
namespace AxIrisVideoPlayerLib
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    ///Wrapper class for the .NET control that contains the OCX
    ///</summary>
    public partial class AxVideoPlayer : AxHost
    {
        /// <summary>
        /// DispId records the dispatch identifier for this member. In this class the identifiers
        /// run without gaps from 0x228 to 0x24c, one per property, so a property added to this run
        /// needs an identifier that is not already taken. The Hidden setting keeps the Windows
        /// Forms designer from writing this value into form code.
        /// </summary>
        [DispId(0x228)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual System.Int32 HDRVivid
        {
            // The getter keeps no copy of the value. Every call goes back to ocx, so it returns
            // whatever ocx reports at that moment.
            get
            {
                // Testing for null first means a missing ocx raises InvalidActiveXStateException
                // naming HDRVivid and marking the failed access as PropertyGet. Without the test,
                // the dereference would raise a NullReferenceException that names neither.
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("HDRVivid", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.HDRVivid;
            }
            // The setter makes one assignment and returns. Any effect of the new value happens
            // inside ocx, not in this wrapper.
            set
            {
                // PropertySet is passed here instead of PropertyGet, so a failure is reported as a
                // write. The value is neither checked nor clamped, so zero, negative or very large
                // integers all reach ocx unchanged.
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("HDRVivid", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.HDRVivid = value;
            }
        }

        /// <summary>
        /// The two attributes appear in either order from one property to the next. Their order has
        /// no effect on how they apply.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(0x229)]
        public virtual System.Int32 LoudnessMonitorFromInput
        {
            get
            {
                // This string literal is the only place the property name appears at run time. If
                // the property is renamed and this literal and the one in the setter are not
                // changed with it, the exception keeps reporting the old name.
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("LoudnessMonitorFromInput", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.LoudnessMonitorFromInput;
            }
            // Each accessor makes its own null test. A write that throws now can succeed on a
            // later call once ocx is non-null, and the wrapper does no retrying or queuing in
            // between.
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("LoudnessMonitorFromInput", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.LoudnessMonitorFromInput = value;
            }
        }

        /// <summary>
        /// Like every property here, this one is public virtual, so a derived class may override
        /// it. An override that skips the null test lets a NullReferenceException escape instead of
        /// the InvalidActiveXStateException callers get from this wrapper.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(0x22a)]
        public virtual System.Int32 AudioMeterFromInput
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioMeterFromInput", AxHost.ActiveXInvokeKind.PropertyGet); }
                // The Int32 is returned exactly as ocx gives it. The wrapper does not map,
                // validate or convert the result.
                return ocx.AudioMeterFromInput;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioMeterFromInput", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.AudioMeterFromInput = value;
            }
        }

        /// <summary>
        /// The property type must match the member of the same name on ocx, because the getter
        /// returns that member and the setter assigns to it directly. Changing Int32 here alone
        /// would not compile unless an implicit conversion covers the new type.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(0x22b)]
        public virtual System.Int32 AudioPhaseMeterFromInput
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioPhaseMeterFromInput", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.AudioPhaseMeterFromInput;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioPhaseMeterFromInput", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.AudioPhaseMeterFromInput = value;
            }
        }

        /// <summary>
        /// CaptionBrightnessPQ and CaptionBrightnessHLG below are separate members with consecutive
        /// DispIds. Setting one through this wrapper does not touch the other.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(0x22c)]
        public virtual System.Int32 CaptionBrightnessPQ
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("CaptionBrightnessPQ", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.CaptionBrightnessPQ;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("CaptionBrightnessPQ", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.CaptionBrightnessPQ = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(0x22d)]
        public virtual System.Int32 CaptionBrightnessHLG
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("CaptionBrightnessHLG", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.CaptionBrightnessHLG;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("CaptionBrightnessHLG", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.CaptionBrightnessHLG = value;
            }
        }

        /// <summary>
        /// The type is Int32 rather than bool, so any integer can be stored. The wrapper does not
        /// reduce the value to 0 or 1 or interpret it in any way.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(0x22e)]
        public virtual System.Int32 AutoTimecodeDefaultDropFrame
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AutoTimecodeDefaultDropFrame", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.AutoTimecodeDefaultDropFrame;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AutoTimecodeDefaultDropFrame", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.AutoTimecodeDefaultDropFrame = value;
            }
        }

        /// <summary>
        /// The type is UInt32, so a caller with an Int32 must cast. In an unchecked context, an int
        /// variable holding -1 becomes 4294967295 (0xFFFFFFFF), and the wrapper forwards that bit
        /// pattern unchanged.
        /// </summary>
        [DispId(0x22f)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual System.UInt32 HDROverlayColor
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("HDROverlayColor", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.HDROverlayColor;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("HDROverlayColor", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.HDROverlayColor = value;
            }
        }

        /// <summary>
        /// This property uses the same UInt32 type and pass-through as HDROverlayColor. The two are
        /// read and written independently.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(0x230)]
        public virtual System.UInt32 HDROverlayWarningColor
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("HDROverlayWarningColor", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.HDROverlayWarningColor;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("HDROverlayWarningColor", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.HDROverlayWarningColor = value;
            }
        }

        /// <summary>
        /// The wrapper does not remember a written value. A read straight after a write returns
        /// what ocx reports, with no check that it equals what was assigned.
        /// </summary>
        [DispId(0x231)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual System.Int32 FilterLineRangeGraph
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("FilterLineRangeGraph", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.FilterLineRangeGraph;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("FilterLineRangeGraph", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.FilterLineRangeGraph = value;
            }
        }

        /// <summary>
        /// DolbyEEnableDecoding and MuteDolbyEDecoding below are independent properties. The
        /// wrapper imposes no order between setting them, so any order that matters is left to the
        /// caller and ocx.
        /// </summary>
        [DispId(0x232)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual System.Int32 DolbyEEnableDecoding
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("DolbyEEnableDecoding", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.DolbyEEnableDecoding;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("DolbyEEnableDecoding", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.DolbyEEnableDecoding = value;
            }
        }

        [DispId(0x233)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual System.Int32 MuteDolbyEDecoding
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("MuteDolbyEDecoding", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.MuteDolbyEDecoding;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("MuteDolbyEDecoding", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.MuteDolbyEDecoding = value;
            }
        }

        /// <summary>
        /// Any Int32, including 0 or a negative number, is accepted and forwarded. No lower or
        /// upper bound is enforced here.
        /// </summary>
        [DispId(0x234)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual System.Int32 JPEG2000Threads
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("JPEG2000Threads", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.JPEG2000Threads;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("JPEG2000Threads", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.JPEG2000Threads = value;
            }
        }

        /// <summary>
        /// The setter has no try or catch, so any exception ocx raises during the assignment
        /// reaches the caller unchanged. A setter that returns normally means ocx accepted the call
        /// without throwing.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(0x235)]
        public virtual System.Int32 TeletextPageNumber
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("TeletextPageNumber", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.TeletextPageNumber;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("TeletextPageNumber", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.TeletextPageNumber = value;
            }
        }

        [DispId(0x236)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual System.Int32 EnableExtendedTimecodeFrameCount
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("EnableExtendedTimecodeFrameCount", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.EnableExtendedTimecodeFrameCount;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("EnableExtendedTimecodeFrameCount", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.EnableExtendedTimecodeFrameCount = value;
            }
        }

        /// <summary>
        /// UseSpeechGating is an Int32, while SpeechGating next is a Double. They are separate
        /// members, and the wrapper does not link them.
        /// </summary>
        [DispId(0x237)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual System.Int32 UseSpeechGating
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("UseSpeechGating", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.UseSpeechGating;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("UseSpeechGating", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.UseSpeechGating = value;
            }
        }

        /// <summary>
        /// The type is Double, so an Int32 argument converts implicitly; for example, 3 becomes
        /// 3.0. NaN and infinity also pass through the setter without any check.
        /// </summary>
        [DispId(0x238)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual System.Double SpeechGating
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SpeechGating", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.SpeechGating;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("SpeechGating", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.SpeechGating = value;
            }
        }

        /// <summary>
        /// Each loudness-related property here forwards one member of ocx. None of them reads or
        /// depends on another inside this wrapper.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(0x239)]
        public virtual System.Int32 DolbyLoudnessMode
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("DolbyLoudnessMode", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.DolbyLoudnessMode;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("DolbyLoudnessMode", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.DolbyLoudnessMode = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(0x23a)]
        public virtual System.Int32 LoudnessDecoderType
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("LoudnessDecoderType", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.LoudnessDecoderType;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("LoudnessDecoderType", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.LoudnessDecoderType = value;
            }
        }

        /// <summary>
        /// The null test, rather than the value, is the only condition under which this wrapper
        /// throws. Every Int32 threshold value is forwarded as given.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(0x23b)]
        public virtual System.Int32 DolbyLoudnessSpeechDetectionThreshold
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("DolbyLoudnessSpeechDetectionThreshold", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.DolbyLoudnessSpeechDetectionThreshold;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("DolbyLoudnessSpeechDetectionThreshold", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.DolbyLoudnessSpeechDetectionThreshold = value;
            }
        }

        [DispId(0x23c)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual System.Int32 DolbyLoudnessTruePeakDCBlock
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("DolbyLoudnessTruePeakDCBlock", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.DolbyLoudnessTruePeakDCBlock;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("DolbyLoudnessTruePeakDCBlock", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.DolbyLoudnessTruePeakDCBlock = value;
            }
        }

        [DispId(0x23d)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual System.Int32 DolbyLoudnessTruePeakEmphasis
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("DolbyLoudnessTruePeakEmphasis", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.DolbyLoudnessTruePeakEmphasis;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("DolbyLoudnessTruePeakEmphasis", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.DolbyLoudnessTruePeakEmphasis = value;
            }
        }

        /// <summary>
        /// The wrapper adds no locking and no marshalling between threads. Each get or set runs on
        /// the calling thread and touches ocx directly.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(0x23e)]
        public virtual System.Int32 LoudnessSpeakerConfig
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("LoudnessSpeakerConfig", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.LoudnessSpeakerConfig;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("LoudnessSpeakerConfig", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.LoudnessSpeakerConfig = value;
            }
        }

        [DispId(0x23f)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual System.Int32 EnableCompressedAudio
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("EnableCompressedAudio", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.EnableCompressedAudio;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("EnableCompressedAudio", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.EnableCompressedAudio = value;
            }
        }

        /// <summary>
        /// The UInt32 value is forwarded whole, and no bits are inspected or masked. For example,
        /// 0x1 | 0x4 combined by the caller reaches ocx as 0x5.
        /// </summary>
        [DispId(0x240)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual System.UInt32 CompressedAudioFlags
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("CompressedAudioFlags", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.CompressedAudioFlags;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("CompressedAudioFlags", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.CompressedAudioFlags = value;
            }
        }

        [DispId(0x241)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual System.Int32 EnableAlphaChannel
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("EnableAlphaChannel", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.EnableAlphaChannel;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("EnableAlphaChannel", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.EnableAlphaChannel = value;
            }
        }

        /// <summary>
        /// Reads and writes here follow the same null-test-then-forward pattern as the rest. No
        /// range is applied to the Int32 in either direction.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(0x242)]
        public virtual System.Int32 VectorscopeGraticulePercent
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("VectorscopeGraticulePercent", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.VectorscopeGraticulePercent;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("VectorscopeGraticulePercent", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.VectorscopeGraticulePercent = value;
            }
        }

        [DispId(0x243)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual System.Int32 DefaultColorRange
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("DefaultColorRange", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.DefaultColorRange;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("DefaultColorRange", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.DefaultColorRange = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(0x244)]
        public virtual System.Int32 DDPDrcMode
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("DDPDrcMode", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.DDPDrcMode;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("DDPDrcMode", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.DDPDrcMode = value;
            }
        }

        /// <summary>
        /// MaxFALL and MaxCLL below are both Double and are read and written independently. No
        /// relation between the two values is enforced here.
        /// </summary>
        [DispId(0x245)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual System.Double MaxFALL
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("MaxFALL", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.MaxFALL;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("MaxFALL", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.MaxFALL = value;
            }
        }

        /// <summary>
        /// Fractional values such as 1000.5 are kept as Double on the way to ocx. The wrapper does
        /// no rounding.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(0x246)]
        public virtual System.Double MaxCLL
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("MaxCLL", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.MaxCLL;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("MaxCLL", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.MaxCLL = value;
            }
        }

        /// <summary>
        /// The type is UInt64, which is 64 bits wide even in a 32-bit process, so a read always
        /// yields a ulong. A caller holding an IntPtr must convert explicitly, for example with
        /// (ulong)ptr.ToInt64(), because C# has no implicit conversion from IntPtr to ulong.
        /// </summary>
        [DispId(0x247)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual System.UInt64 AudioMeterWindowHandle
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioMeterWindowHandle", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.AudioMeterWindowHandle;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioMeterWindowHandle", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.AudioMeterWindowHandle = value;
            }
        }

        [DispId(0x248)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual System.Int32 EnableAudioMeter
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("EnableAudioMeter", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.EnableAudioMeter;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("EnableAudioMeter", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.EnableAudioMeter = value;
            }
        }

        /// <summary>
        /// Reading returns the full 32-bit value, and the wrapper offers no accessor for a single
        /// bit. A caller tests one bit by masking, for example (value &amp; 0x2) != 0.
        /// </summary>
        [DispId(0x249)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual System.UInt32 AudioMeterModeFlags
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioMeterModeFlags", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.AudioMeterModeFlags;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioMeterModeFlags", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.AudioMeterModeFlags = value;
            }
        }

        /// <summary>
        /// Like the other accessors, both the get and the set here reach ocx only after the null
        /// test passes. The exception names AudioMeterSize.
        /// </summary>
        [DispId(0x24a)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual System.Int32 AudioMeterSize
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioMeterSize", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.AudioMeterSize;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AudioMeterSize", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.AudioMeterSize = value;
            }
        }

        /// <summary>
        /// This property follows the same pattern as the others. Its DispId, 0x24b, is the
        /// second-to-last in the run, with DolbyEProgramFlags last at 0x24c.
        /// </summary>
        [DispId(0x24b)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual System.Int32 AxUtils
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AxUtils", AxHost.ActiveXInvokeKind.PropertyGet); }
                return ocx.AxUtils;
            }
            set
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("AxUtils", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.AxUtils = value;
            }
        }

        /// <summary>
        /// The type is Byte, so only 0 to 255 can be held. An int such as 300 needs an explicit
        /// cast: in an unchecked context the cast keeps the low 8 bits and passes 44 to ocx, while
        /// in a checked context it throws OverflowException before the setter runs.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(0x24c)]
        public virtual System.Byte DolbyEProgramFlags
        {
            get
            {
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("DolbyEProgramFlags", AxHost.ActiveXInvokeKind.PropertyGet); }
                // The byte returned is whatever ocx holds. The wrapper does not widen it or mask
                // it.
                return ocx.DolbyEProgramFlags;
            }
            set
            {
                // The setter repeats the getter's null test, passing PropertySet. After the
                // assignment, the byte is held only by ocx, not by the wrapper.
                if (ocx == null) { throw new AxHost.InvalidActiveXStateException("DolbyEProgramFlags", AxHost.ActiveXInvokeKind.PropertySet); }
                ocx.DolbyEProgramFlags = value;
            }
        }
    }
}
