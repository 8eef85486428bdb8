/*
 * Exposes the live status readings of a hosted ActiveX video player control, one writable options
 * value, and the subscribe and unsubscribe accessors for seven of the control's events, all on a
 * Windows Forms AxHost wrapper. Every property accessor first checks the shared ocx reference.
 * When ocx is null, the accessor throws AxHost.InvalidActiveXStateException, naming the member and
 * whether a get or a set was attempted. Otherwise it forwards to the same-named member on ocx with
 * no caching or conversion. The event accessors each keep their subscribers in their own delegate
 * field and replace that field through a compare-and-swap retry loop, so concurrent subscribes and
 * unsubscribes never overwrite each other's changes.
 */
namespace AxIrisVideoPlayerLib
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;

    public partial class AxVideoPlayer : AxHost
    {
        /// <summary>
        /// The DispId value is the dispatch identifier that COM automation uses to find this
        /// member. The Hidden visibility keeps the Windows Forms designer from writing the value
        /// into generated form code, so none of these runtime readings is saved with a form.
        /// </summary>
        [DispId(0xdd), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int CPUUsage
        {
            // There is no setter, so assigning CPUUsage does not compile. The value comes from the
            // control on every access.
            get
            {
                // ocx is the reference to the underlying control, shared by every accessor in this
                // class. It is tested on each call because nothing in the getter can assume it has
                // been assigned.
                if (this.ocx == null)
                {
                    // Passing the member name and PropertyGet makes the exception identify exactly
                    // which read was attempted while no control was attached.
                    throw new AxHost.InvalidActiveXStateException("CPUUsage", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Nothing is cached, so two reads in a row can return different numbers while the
                // control is running.
                return this.ocx.CPUUsage;
            }
        }

        /// <summary>
        /// DropFrame, like the other int readings here, reaches the caller exactly as the control
        /// returns it. The wrapper applies no range check, so a negative or sentinel value passes
        /// through unchanged.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0xeb)]
        public virtual int DropFrame
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("DropFrame", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.DropFrame;
            }
        }

        /// <summary>
        /// DropFrameCTC has a different DispId from DropFrame and is fetched by a separate call.
        /// Reading both gives two independent snapshots that need not come from the same instant.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0xee)]
        public virtual int DropFrameCTC
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("DropFrameCTC", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.DropFrameCTC;
            }
        }

        /// <summary>
        /// If ocx is null, reading FilesLoaded throws instead of returning zero. A zero result
        /// therefore always comes from the control itself.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0xed)]
        public virtual int FilesLoaded
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("FilesLoaded", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.FilesLoaded;
            }
        }

        /// <summary>
        /// GraphicsAdapters is forwarded unchanged. A value of zero is handed back as is and is not
        /// treated as an error by this wrapper.
        /// </summary>
        [DispId(0xde), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int GraphicsAdapters
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("GraphicsAdapters", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.GraphicsAdapters;
            }
        }

        /// <summary>
        /// SDIActive is typed int rather than bool. Callers compare it against whatever values the
        /// control produces, because the wrapper converts nothing.
        /// </summary>
        [DispId(0xec), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int SDIActive
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SDIActive", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.SDIActive;
            }
        }

        /// <summary>
        /// LicensedOptions is the only property in this file with a setter. It is a 64-bit unsigned
        /// value, so all 64 bits travel both ways without any sign handling.
        /// </summary>
        [DispId(0xdf), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual ulong LicensedOptions
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("LicensedOptions", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.LicensedOptions;
            }
            // The setter writes straight through to the control and stores nothing locally. A
            // later get returns whatever the control then reports.
            set
            {
                if (this.ocx == null)
                {
                    // PropertySet, rather than PropertyGet, records in the exception that an
                    // assignment was attempted while ocx was null. The assigned value is discarded
                    // in that case.
                    throw new AxHost.InvalidActiveXStateException("LicensedOptions", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.LicensedOptions = value;
            }
        }

        /// <summary>
        /// LicenseIsPermanent is an int read, not a bool. The wrapper passes through whatever value
        /// the control uses.
        /// </summary>
        [DispId(0xfa), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int LicenseIsPermanent
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("LicenseIsPermanent", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.LicenseIsPermanent;
            }
        }

        /// <summary>
        /// Percentage readings such as LoadAudioWaveformPercent are forwarded unclamped, and the
        /// wrapper enforces no range on them. Polling them is the only way to follow progress shown
        /// here.
        /// </summary>
        [DispId(0xe9), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int LoadAudioWaveformPercent
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("LoadAudioWaveformPercent", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.LoadAudioWaveformPercent;
            }
        }

        /// <summary>
        /// LoudnessProfilesCount is read afresh on each call. A loop that uses it as a bound should
        /// read it once rather than on every iteration.
        /// </summary>
        [DispId(0xfb), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int LoudnessProfilesCount
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("LoudnessProfilesCount", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.LoudnessProfilesCount;
            }
        }

        /// <summary>
        /// StoredWidth and StoredHeight are separate dispatch calls. A width and height read one
        /// after the other are not taken atomically, and the control may change between the two
        /// reads.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0xe0)]
        public virtual int StoredWidth
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("StoredWidth", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.StoredWidth;
            }
        }

        /// <summary>
        /// StoredHeight pairs with StoredWidth above, and the same non-atomic caveat applies.
        /// </summary>
        [DispId(0xe1), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int StoredHeight
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("StoredHeight", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.StoredHeight;
            }
        }

        /// <summary>
        /// UnScaledWidth and UnScaledHeight are distinct members from the stored dimensions, with
        /// their own DispIds. Each pair has to be read separately.
        /// </summary>
        [DispId(0xe2), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int UnScaledWidth
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("UnScaledWidth", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.UnScaledWidth;
            }
        }

        /// <summary>
        /// UnScaledHeight follows the same guard-then-forward pattern as UnScaledWidth.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0xe3)]
        public virtual int UnScaledHeight
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("UnScaledHeight", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.UnScaledHeight;
            }
        }

        /// <summary>
        /// CurrentField is an int taken directly from the control at the moment of the call. No
        /// frame or field arithmetic happens in the wrapper.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0xe4)]
        public virtual int CurrentField
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("CurrentField", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.CurrentField;
            }
        }

        /// <summary>
        /// LicensePlayFrames is a 64-bit signed value. Storing it in an int on the caller's side
        /// could truncate large counts.
        /// </summary>
        [DispId(0xe5), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual long LicensePlayFrames
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("LicensePlayFrames", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.LicensePlayFrames;
            }
        }

        /// <summary>
        /// This and the next two measurement percentages have non-consecutive DispIds (0xfc, 0x104,
        /// 0x105). Only the DispId ties each property to its control member, so their order in this
        /// file does not matter.
        /// </summary>
        [DispId(0xfc), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int AudioWaveformInputMeasurementPercent
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AudioWaveformInputMeasurementPercent", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AudioWaveformInputMeasurementPercent;
            }
        }

        /// <summary>
        /// The output measurement percentage is read independently of the input one. A caller
        /// watching both polls two separate values.
        /// </summary>
        [DispId(0x104), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int AudioWaveformOutputMeasurementPercent
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AudioWaveformOutputMeasurementPercent", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AudioWaveformOutputMeasurementPercent;
            }
        }

        /// <summary>
        /// AudioTrackLoudnessMeasurementPercent is forwarded unclamped like the other percentages.
        /// </summary>
        [DispId(0x105), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int AudioTrackLoudnessMeasurementPercent
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AudioTrackLoudnessMeasurementPercent", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AudioTrackLoudnessMeasurementPercent;
            }
        }

        /// <summary>
        /// GenlockStatus is returned as a raw int. Interpreting its values is left entirely to the
        /// caller.
        /// </summary>
        [DispId(0xe6), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int GenlockStatus
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("GenlockStatus", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.GenlockStatus;
            }
        }

        /// <summary>
        /// VideoBitRate is a 64-bit value passed through as the control reports it, with no unit
        /// conversion in this wrapper.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0xe7)]
        public virtual long VideoBitRate
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("VideoBitRate", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.VideoBitRate;
            }
        }

        /// <summary>
        /// AudioBitRate mirrors VideoBitRate: the type is long, the value is forwarded unchanged,
        /// and a null ocx throws.
        /// </summary>
        [DispId(0xe8), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual long AudioBitRate
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AudioBitRate", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AudioBitRate;
            }
        }

        /// <summary>
        /// AudioOutputChannels is a single int read. Zero is returned as is.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0xea)]
        public virtual int AudioOutputChannels
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AudioOutputChannels", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AudioOutputChannels;
            }
        }

        /// <summary>
        /// SdiCardType is a raw int code from the control. No mapping to names happens here.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0xfd)]
        public virtual int SdiCardType
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SdiCardType", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.SdiCardType;
            }
        }

        /// <summary>
        /// The downmix track count and downmix channel count are two separate dispatch calls. They
        /// can be read at different moments.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0xfe)]
        public virtual int AudioDownmixTrackCount
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AudioDownmixTrackCount", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AudioDownmixTrackCount;
            }
        }

        /// <summary>
        /// AudioDownmixChannels follows the same guard-then-forward pattern as
        /// AudioDownmixTrackCount.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0xff)]
        public virtual int AudioDownmixChannels
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AudioDownmixChannels", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AudioDownmixChannels;
            }
        }

        /// <summary>
        /// Physical and logical audio track counts come from different members (DispIds 0xf3 and
        /// 0xf5). The wrapper does not relate one to the other.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0xf3)]
        public virtual int AudioPhysicalTrackCount
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AudioPhysicalTrackCount", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AudioPhysicalTrackCount;
            }
        }

        /// <summary>
        /// AudioLogicalTrackCount is forwarded with the same null guard as every other reading.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0xf5)]
        public virtual int AudioLogicalTrackCount
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AudioLogicalTrackCount", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AudioLogicalTrackCount;
            }
        }

        /// <summary>
        /// AudioDeviceList is returned as a single string. The wrapper neither splits nor checks
        /// it, so a null or empty string reaches the caller unchanged.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0x103)]
        public virtual string AudioDeviceList
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AudioDeviceList", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AudioDeviceList;
            }
        }

        /// <summary>
        /// PcAudioMode is also a plain string passthrough with no parsing or validation.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0x101)]
        public virtual string PcAudioMode
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("PcAudioMode", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.PcAudioMode;
            }
        }

        /// <summary>
        /// Subtitle physical and logical track counts are distinct members. Each one needs its own
        /// read.
        /// </summary>
        [DispId(0xf0), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int SubtitlePhysicalTrackCount
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SubtitlePhysicalTrackCount", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.SubtitlePhysicalTrackCount;
            }
        }

        /// <summary>
        /// SubtitleLogicalTrackCount has DispId 0xf7, apart from the physical count's 0xf0.
        /// </summary>
        [DispId(0xf7), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int SubtitleLogicalTrackCount
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SubtitleLogicalTrackCount", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.SubtitleLogicalTrackCount;
            }
        }

        /// <summary>
        /// StartOffsetFrames is a 64-bit signed value taken directly from the control.
        /// </summary>
        [DispId(0xf1), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual long StartOffsetFrames
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("StartOffsetFrames", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.StartOffsetFrames;
            }
        }

        /// <summary>
        /// The video track counts follow the same physical and logical split as the audio and
        /// subtitle counts, each with its own DispId.
        /// </summary>
        [DispId(0xf2), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int VideoPhysicalTrackCount
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("VideoPhysicalTrackCount", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.VideoPhysicalTrackCount;
            }
        }

        /// <summary>
        /// VideoLogicalTrackCount is forwarded with the standard null guard.
        /// </summary>
        [DispId(0xf4), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int VideoLogicalTrackCount
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("VideoLogicalTrackCount", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.VideoLogicalTrackCount;
            }
        }

        /// <summary>
        /// TimecodeLogicalTrackCount has no physical counterpart in this file. It is read on its
        /// own.
        /// </summary>
        [DispId(0xf6), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int TimecodeLogicalTrackCount
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("TimecodeLogicalTrackCount", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.TimecodeLogicalTrackCount;
            }
        }

        /// <summary>
        /// LicenseIssueDate is returned as text, not as a DateTime. Any parsing, and the format it
        /// assumes, is the caller's concern.
        /// </summary>
        [DispId(0xf8), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string LicenseIssueDate
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("LicenseIssueDate", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.LicenseIssueDate;
            }
        }

        /// <summary>
        /// LicenseExpiryDate is likewise a raw string from the control. The wrapper does no date
        /// handling.
        /// </summary>
        [DispId(0xf9), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string LicenseExpiryDate
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("LicenseExpiryDate", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.LicenseExpiryDate;
            }
        }

        /// <summary>
        /// LicenseDaysLeft is a plain int from the control. The wrapper computes nothing from the
        /// date strings.
        /// </summary>
        [DispId(0xef), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int LicenseDaysLeft
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("LicenseDaysLeft", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.LicenseDaysLeft;
            }
        }

        /// <summary>
        /// IsDolbyVision is typed int, so callers test it against the control's own values rather
        /// than true or false.
        /// </summary>
        [DispId(0x100), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int IsDolbyVision
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("IsDolbyVision", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.IsDolbyVision;
            }
        }

        /// <summary>
        /// IsDolbyVisionStream is a separate member with DispId 0x102 and is read independently of
        /// IsDolbyVision.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0x102)]
        public virtual int IsDolbyVisionStream
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("IsDolbyVisionStream", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.IsDolbyVisionStream;
            }
        }

        /// <summary>
        /// Subscribers live in the addLogEventHandler field. Delegates are immutable, so add and
        /// remove replace that field with a new delegate instead of changing it in place. A
        /// compare-and-swap loop makes each replacement atomic without taking a lock.
        /// </summary>
        public event _DVideoPlayerEvents_AddLogEventEventHandler AddLogEvent
        {
            add
            {
                // This snapshot may already be stale by the time the exchange runs. The loop below
                // detects that and tries again.
                _DVideoPlayerEvents_AddLogEventEventHandler current = this.addLogEventHandler;
                _DVideoPlayerEvents_AddLogEventEventHandler previous;
                do
                {
                    // previous is refreshed on every pass, so each Combine starts from the list
                    // actually found in the field.
                    previous = current;
                    // Delegate.Combine returns value alone when previous is null, and returns
                    // previous when value is null. Adding the same handler twice puts it in the
                    // invocation list twice, and it is then invoked twice.
                    _DVideoPlayerEvents_AddLogEventEventHandler combined = (_DVideoPlayerEvents_AddLogEventEventHandler)Delegate.Combine(previous, value);
                    // CompareExchange stores combined only if the field still holds previous, and
                    // it always returns what the field held. Example: this thread reads null, then
                    // another thread subscribes H2. The exchange sees H2, writes nothing and
                    // returns H2, so the loop retries with previous set to H2 and stores H2
                    // followed by this handler.
                    current = Interlocked.CompareExchange(ref this.addLogEventHandler, combined, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
            // Removal uses the same optimistic loop, so an unsubscribe racing with a subscribe
            // keeps both effects.
            remove
            {
                _DVideoPlayerEvents_AddLogEventEventHandler current = this.addLogEventHandler;
                _DVideoPlayerEvents_AddLogEventEventHandler previous;
                do
                {
                    previous = current;
                    // Delegate.Remove drops the last occurrence of value from the invocation list.
                    // If value is not subscribed, it returns previous unchanged. Removing the only
                    // handler yields null, which leaves the event with no subscribers.
                    _DVideoPlayerEvents_AddLogEventEventHandler reduced = (_DVideoPlayerEvents_AddLogEventEventHandler)Delegate.Remove(previous, value);
                    // When another thread changed the field in the meantime, the returned delegate
                    // differs from previous. The removal is then recomputed against the newer
                    // list.
                    current = Interlocked.CompareExchange(ref this.addLogEventHandler, reduced, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
        }

        /// <summary>
        /// NameDropperChangedEvent uses the same lock-free scheme as AddLogEvent, but on
        /// nameDropperChangedEventHandler. Each event has its own field, so contention on one event
        /// never forces retries on another.
        /// </summary>
        public event _DVideoPlayerEvents_NameDropperChangedEventEventHandler NameDropperChangedEvent
        {
            add
            {
                _DVideoPlayerEvents_NameDropperChangedEventEventHandler current = this.nameDropperChangedEventHandler;
                _DVideoPlayerEvents_NameDropperChangedEventEventHandler previous;
                do
                {
                    previous = current;
                    // A null value leaves the list as it was, and the exchange then simply
                    // confirms the existing reference.
                    _DVideoPlayerEvents_NameDropperChangedEventEventHandler combined = (_DVideoPlayerEvents_NameDropperChangedEventEventHandler)Delegate.Combine(previous, value);
                    // The loop condition below uses ReferenceEquals because delegate equality
                    // compares targets and methods. An equal-looking but different instance in the
                    // field must still count as a change.
                    current = Interlocked.CompareExchange(ref this.nameDropperChangedEventHandler, combined, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
            remove
            {
                _DVideoPlayerEvents_NameDropperChangedEventEventHandler current = this.nameDropperChangedEventHandler;
                _DVideoPlayerEvents_NameDropperChangedEventEventHandler previous;
                do
                {
                    previous = current;
                    // Unsubscribing a handler that was never added is harmless: Remove returns
                    // previous, and the exchange writes the same reference back.
                    _DVideoPlayerEvents_NameDropperChangedEventEventHandler reduced = (_DVideoPlayerEvents_NameDropperChangedEventEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref this.nameDropperChangedEventHandler, reduced, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
        }

        /// <summary>
        /// The subtitle progress event keeps its own preProcessedSubtitleProgressEventHandler field
        /// and follows the same combine-and-exchange retry as the events above.
        /// </summary>
        public event _DVideoPlayerEvents_PreProcessedSubtitleProgressEventEventHandler PreProcessedSubtitleProgressEvent
        {
            add
            {
                _DVideoPlayerEvents_PreProcessedSubtitleProgressEventEventHandler current = this.preProcessedSubtitleProgressEventHandler;
                _DVideoPlayerEvents_PreProcessedSubtitleProgressEventEventHandler previous;
                do
                {
                    previous = current;
                    _DVideoPlayerEvents_PreProcessedSubtitleProgressEventEventHandler combined = (_DVideoPlayerEvents_PreProcessedSubtitleProgressEventEventHandler)Delegate.Combine(previous, value);
                    // A retry happens only when another add or remove on this same field lands
                    // between the read and the exchange.
                    current = Interlocked.CompareExchange(ref this.preProcessedSubtitleProgressEventHandler, combined, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
            remove
            {
                _DVideoPlayerEvents_PreProcessedSubtitleProgressEventEventHandler current = this.preProcessedSubtitleProgressEventHandler;
                _DVideoPlayerEvents_PreProcessedSubtitleProgressEventEventHandler previous;
                do
                {
                    previous = current;
                    // If a handler was added twice, one removal leaves the other copy in place, so
                    // it must be removed twice to stop all calls.
                    _DVideoPlayerEvents_PreProcessedSubtitleProgressEventEventHandler reduced = (_DVideoPlayerEvents_PreProcessedSubtitleProgressEventEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref this.preProcessedSubtitleProgressEventHandler, reduced, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
        }

        /// <summary>
        /// StatusChangedEvent subscriptions go through statusChangedEventHandler with the identical
        /// lock-free add and remove.
        /// </summary>
        public event _DVideoPlayerEvents_StatusChangedEventEventHandler StatusChangedEvent
        {
            add
            {
                _DVideoPlayerEvents_StatusChangedEventEventHandler current = this.statusChangedEventHandler;
                _DVideoPlayerEvents_StatusChangedEventEventHandler previous;
                do
                {
                    previous = current;
                    _DVideoPlayerEvents_StatusChangedEventEventHandler combined = (_DVideoPlayerEvents_StatusChangedEventEventHandler)Delegate.Combine(previous, value);
                    // On success the field holds the new combined delegate, and the returned old
                    // value equals previous, which ends the loop.
                    current = Interlocked.CompareExchange(ref this.statusChangedEventHandler, combined, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
            remove
            {
                _DVideoPlayerEvents_StatusChangedEventEventHandler current = this.statusChangedEventHandler;
                _DVideoPlayerEvents_StatusChangedEventEventHandler previous;
                do
                {
                    previous = current;
                    // Removing the last subscriber stores null, so anything later reading this
                    // field must expect it to be empty.
                    _DVideoPlayerEvents_StatusChangedEventEventHandler reduced = (_DVideoPlayerEvents_StatusChangedEventEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref this.statusChangedEventHandler, reduced, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
        }

        /// <summary>
        /// SubtitleReceivedEvent uses its own subtitleReceivedEventHandler field and the same retry
        /// pattern.
        /// </summary>
        public event _DVideoPlayerEvents_SubtitleReceivedEventEventHandler SubtitleReceivedEvent
        {
            add
            {
                _DVideoPlayerEvents_SubtitleReceivedEventEventHandler current = this.subtitleReceivedEventHandler;
                _DVideoPlayerEvents_SubtitleReceivedEventEventHandler previous;
                do
                {
                    previous = current;
                    _DVideoPlayerEvents_SubtitleReceivedEventEventHandler combined = (_DVideoPlayerEvents_SubtitleReceivedEventEventHandler)Delegate.Combine(previous, value);
                    // The exchange compares references only, so concurrent subscribers each end up
                    // in the list no matter which one wins the first attempt.
                    current = Interlocked.CompareExchange(ref this.subtitleReceivedEventHandler, combined, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
            remove
            {
                _DVideoPlayerEvents_SubtitleReceivedEventEventHandler current = this.subtitleReceivedEventHandler;
                _DVideoPlayerEvents_SubtitleReceivedEventEventHandler previous;
                do
                {
                    previous = current;
                    _DVideoPlayerEvents_SubtitleReceivedEventEventHandler reduced = (_DVideoPlayerEvents_SubtitleReceivedEventEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref this.subtitleReceivedEventHandler, reduced, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
        }

        /// <summary>
        /// TimecodeUpdateEvent stores its subscribers in timecodeUpdateEventHandler, updated by the
        /// same compare-and-swap loop.
        /// </summary>
        public event _DVideoPlayerEvents_TimecodeUpdateEventEventHandler TimecodeUpdateEvent
        {
            add
            {
                _DVideoPlayerEvents_TimecodeUpdateEventEventHandler current = this.timecodeUpdateEventHandler;
                _DVideoPlayerEvents_TimecodeUpdateEventEventHandler previous;
                do
                {
                    previous = current;
                    _DVideoPlayerEvents_TimecodeUpdateEventEventHandler combined = (_DVideoPlayerEvents_TimecodeUpdateEventEventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref this.timecodeUpdateEventHandler, combined, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
            remove
            {
                _DVideoPlayerEvents_TimecodeUpdateEventEventHandler current = this.timecodeUpdateEventHandler;
                _DVideoPlayerEvents_TimecodeUpdateEventEventHandler previous;
                do
                {
                    previous = current;
                    _DVideoPlayerEvents_TimecodeUpdateEventEventHandler reduced = (_DVideoPlayerEvents_TimecodeUpdateEventEventHandler)Delegate.Remove(previous, value);
                    // The removal for timecode updates retries until no other thread has touched
                    // timecodeUpdateEventHandler between the snapshot and the exchange.
                    current = Interlocked.CompareExchange(ref this.timecodeUpdateEventHandler, reduced, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
        }

        /// <summary>
        /// CueCompleteEvent is the last of the seven events here. It follows the same scheme on
        /// cueCompleteEventHandler.
        /// </summary>
        public event _DVideoPlayerEvents_CueCompleteEventEventHandler CueCompleteEvent
        {
            add
            {
                _DVideoPlayerEvents_CueCompleteEventEventHandler current = this.cueCompleteEventHandler;
                _DVideoPlayerEvents_CueCompleteEventEventHandler previous;
                do
                {
                    previous = current;
                    _DVideoPlayerEvents_CueCompleteEventEventHandler combined = (_DVideoPlayerEvents_CueCompleteEventEventHandler)Delegate.Combine(previous, value);
                    // Subscribing to CueCompleteEvent never blocks. Under contention it only
                    // repeats the cheap Combine and exchange.
                    current = Interlocked.CompareExchange(ref this.cueCompleteEventHandler, combined, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
            remove
            {
                _DVideoPlayerEvents_CueCompleteEventEventHandler current = this.cueCompleteEventHandler;
                _DVideoPlayerEvents_CueCompleteEventEventHandler previous;
                do
                {
                    previous = current;
                    _DVideoPlayerEvents_CueCompleteEventEventHandler reduced = (_DVideoPlayerEvents_CueCompleteEventEventHandler)Delegate.Remove(previous, value);
                    // Unsubscribing from CueCompleteEvent leaves cueCompleteEventHandler null once
                    // no handlers remain.
                    current = Interlocked.CompareExchange(ref this.cueCompleteEventHandler, reduced, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
        }
    }
}
