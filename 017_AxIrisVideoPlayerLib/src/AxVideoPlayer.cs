#pragma warning disable 1591

namespace AxIrisVideoPlayerLib
{
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    ///  Represents the Iris Video Player.
    /// </summary>
    [AxHost.ClsidAttribute("{3c090707-0ddc-4bbc-839c-eb45113c5a6a}")]
    [DesignTimeVisible(true)]
    public partial class AxVideoPlayer : AxHost
    {
        /// <summary>
        /// Player interface that every property below reads and writes. The null check on it is the
        /// only guard each accessor has, so while it is null any get or set ends in
        /// InvalidActiveXStateException instead of reaching a player.
        /// </summary>
        private IrisVideoPlayerLib._DVideoPlayer ocx;
        /// <summary>
        /// The event multicaster and the connection point cookie below are declared beside the
        /// handler delegates. None of the property accessors in this class read or write them, so
        /// changing a property never touches event wiring.
        /// </summary>
        private AxVideoPlayerEventMulticaster eventMulticaster;
        private AxHost.ConnectionPointCookie cookie;
        /// <summary>
        /// Fourteen handler fields follow, one per _DVideoPlayerEvents delegate type, each holding
        /// whatever delegate is assigned to it. LoudnessStatusChanged has both a plain and an Ex
        /// variant, kept as separate fields with separate delegate types.
        /// </summary>
        private _DVideoPlayerEvents_TimecodeUpdateEventEventHandler timecodeUpdateEventHandler;
        private _DVideoPlayerEvents_CueCompleteEventEventHandler cueCompleteEventHandler;
        private _DVideoPlayerEvents_StatusChangedEventEventHandler statusChangedEventHandler;
        private _DVideoPlayerEvents_NameDropperChangedEventEventHandler nameDropperChangedEventHandler;
        private _DVideoPlayerEvents_SubtitleReceivedEventEventHandler subtitleReceivedEventHandler;
        private _DVideoPlayerEvents_PreProcessedSubtitleProgressEventEventHandler preProcessedSubtitleProgressEventHandler;
        private _DVideoPlayerEvents_AddLogEventEventHandler addLogEventHandler;
        private _DVideoPlayerEvents_AddTimelineEventEventHandler addTimelineEventHandler;
        private _DVideoPlayerEvents_LineRangeMarkerChangedEventEventHandler lineRangeMarkerChangedEventHandler;
        private _DVideoPlayerEvents_LoudnessStatusChangedEventEventHandler loudnessStatusChangedEventHandler;
        private _DVideoPlayerEvents_LanguageDetectChangedEventEventHandler languageDetectChangedEventHandler;
        private _DVideoPlayerEvents_MediaMatchEventEventHandler mediaMatchEventHandler;
        private _DVideoPlayerEvents_LoudnessStatusChangedEventExEventHandler loudnessStatusChangedExEventHandler;
        private _DVideoPlayerEvents_FileDurationChangedEventEventHandler fileDurationChangedEventHandler;

        /// <summary>
        /// The GUID string passed to the base constructor is the same one given in ClsidAttribute
        /// on the class; AxHost takes it as the class id of the control it hosts, so the two must
        /// be changed together.
        /// </summary>
        public AxVideoPlayer()
            : base("3c090707-0ddc-4bbc-839c-eb45113c5a6a")
        {
            //Initialize the About Box information
            //
            this.SetAboutBoxDelegate(new AxHost.AboutBoxDelegate(this.AboutBox));
            // Off Windows AxHost creates no COM control (Mono has no COM): the player stand-in
            // takes its place from the start.
            if (System.Environment.OSVersion.Platform != System.PlatformID.Win32NT)
            {
                this.AttachPlayer(new IrisVideoPlayer.VideoPlayerStandIn());
            }
        }

        /// <summary>
        /// DispId 100 is the dispatch id of Speed. Ids in this class run consecutively from 100
        /// (Speed) to 136 (EnableShuttleAudio), one per property, so the next free id in this
        /// sequence is 137.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(100)]
        public virtual int Speed
        {
            // Every getter in this class has the same two steps: check ocx, then return the
            // player's value unchanged.
            get
            {
                // Casting to object makes this a plain reference comparison, so no == operator
                // defined for the interface type can change the result of the check.
                if ((object)this.ocx == null)
                {
                    // PropertyGet tells the exception that a read failed; the setter passes
                    // PropertySet, so the message tells the two apart for the same property name.
                    throw new AxHost.InvalidActiveXStateException("Speed", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                // Returned as is: the wrapper adds no conversion, caching or range check, so each
                // read goes to the player again.
                return this.ocx.Speed;
            }
            // The setter repeats the null check on its own, because a get and a set can happen at
            // different times, and ocx may be null for either one.
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Speed", AxHost.ActiveXInvokeKind.PropertySet);
                }

                // The value goes to the player unchecked; a negative or very large speed is
                // accepted or rejected only by the player itself, never by this wrapper.
                this.ocx.Speed = value;
            }
        }

        /// <summary>
        /// Hidden keeps the Windows Forms designer from writing Volume into generated form code, so
        /// loading a form never calls this setter, which would throw while ocx is null.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(101)]
        public virtual int Volume
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Volume", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.Volume;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Volume", AxHost.ActiveXInvokeKind.PropertySet);
                }

                // Any int passes through: setting -1 or 1000 forwards exactly -1 or 1000, with no
                // clamping in between.
                this.ocx.Volume = value;
            }
        }

        /// <summary>
        /// Typed int rather than bool, like the other Enable and Bluefish flags here, so callers
        /// pass a number and the wrapper forwards whatever int it gets, not only 0 or 1.
        /// </summary>
        [DispId(102)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int ReverseField
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ReverseField", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.ReverseField;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ReverseField", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.ReverseField = value;
            }
        }

        /// <summary>
        /// Declared long, unlike most properties here, so a position beyond int.MaxValue
        /// (2,147,483,647) passes through without truncation.
        /// </summary>
        [DispId(103)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual long CurrentPosition
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("CurrentPosition", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                // Reads are not cached, so two reads in a row can return different positions if
                // the player moves between them.
                return this.ocx.CurrentPosition;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("CurrentPosition", AxHost.ActiveXInvokeKind.PropertySet);
                }

                // Setting the position is a single forwarded write; the wrapper does not compare
                // it with PlayStartFrame or PlayEndFrame before passing it on.
                this.ocx.CurrentPosition = value;
            }
        }

        /// <summary>
        /// Same guard and forward pattern as Speed, with DispId 104; the value is an int flag, not
        /// a bool.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(104)]
        public virtual int EnableDirect3d
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("EnableDirect3d", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.EnableDirect3d;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("EnableDirect3d", AxHost.ActiveXInvokeKind.PropertySet);
                }
                // The write happens only after the guard passes, so a throw leaves the player
                // untouched.
                this.ocx.EnableDirect3d = value;
            }
        }

        /// <summary>
        /// The Bluefish group covers DispId 105 and 114 to 123, eleven properties in all. Each is a
        /// separate int forwarded on its own, and this wrapper enforces no order in which they must
        /// be set.
        /// </summary>
        [DispId(105)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int EnableBluefish
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("EnableBluefish", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.EnableBluefish;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("EnableBluefish", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.EnableBluefish = value;
            }
        }

        /// <summary>
        /// SwapInterlace is an int like the flags around it, forwarded both ways with no
        /// translation.
        /// </summary>
        [DispId(106)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int SwapInterlace
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SwapInterlace", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.SwapInterlace;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SwapInterlace", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.SwapInterlace = value;
            }
        }

        /// <summary>
        /// The only uint property in this class: assigning a negative int needs an explicit cast,
        /// and values above int.MaxValue, up to 4,294,967,295, can be passed without wrapping.
        /// </summary>
        [DispId(107)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual uint Direct3dDisplayMode
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Direct3dDisplayMode", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.Direct3dDisplayMode;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Direct3dDisplayMode", AxHost.ActiveXInvokeKind.PropertySet);
                }

                // The uint crosses to the player unchanged; no mapping to a named set of modes
                // happens here.
                this.ocx.Direct3dDisplayMode = value;
            }
        }

        /// <summary>
        /// LoopMode is forwarded as a raw int; which values the player accepts is decided by the
        /// player alone.
        /// </summary>
        [DispId(108)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int LoopMode
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("LoopMode", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.LoopMode;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("LoopMode", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.LoopMode = value;
            }
        }

        /// <summary>
        /// With PlayEndFrame (DispId 110), this gives a frame range held in two long properties
        /// that are set independently. Nothing here checks their order: start 500 with end 100 is
        /// forwarded exactly as given.
        /// </summary>
        [DispId(109)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual long PlayStartFrame
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("PlayStartFrame", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.PlayStartFrame;
            }            
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("PlayStartFrame", AxHost.ActiveXInvokeKind.PropertySet);
                }

                // Setting the start frame does not move CurrentPosition in this wrapper; any such
                // effect belongs to the player.
                this.ocx.PlayStartFrame = value;
            }
        }

        /// <summary>
        /// The end of the frame range; it is long, so frames past 2,147,483,647 stay representable,
        /// matching PlayStartFrame and CurrentPosition.
        /// </summary>
        [DispId(110)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual long PlayEndFrame
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("PlayEndFrame", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.PlayEndFrame;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("PlayEndFrame", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.PlayEndFrame = value;
            }
        }

        /// <summary>
        /// PlayBuffers is an int count forwarded unchecked; zero or a negative value reaches the
        /// player as given.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(111)]
        public virtual int PlayBuffers
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("PlayBuffers", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.PlayBuffers;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("PlayBuffers", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.PlayBuffers = value;
            }
        }

        /// <summary>
        /// DispId 112, an int flag read from and written to the player each time, with no local
        /// copy kept.
        /// </summary>
        [DispId(112)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int Direct3dOverlay
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Direct3dOverlay", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.Direct3dOverlay;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Direct3dOverlay", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.Direct3dOverlay = value;
            }
        }

        /// <summary>
        /// SlowMode follows the same pattern; it is a separate value from Speed and is not derived
        /// from it here.
        /// </summary>
        [DispId(113)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int SlowMode
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SlowMode", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.SlowMode;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SlowMode", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.SlowMode = value;
            }
        }

        /// <summary>
        /// Card id and channel (DispId 114 and 115) are two independent ints; setting one never
        /// changes the other in this wrapper.
        /// </summary>
        [DispId(114)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int BluefishCardID
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BluefishCardID", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.BluefishCardID;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BluefishCardID", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.BluefishCardID = value;
            }
        }

        /// <summary>
        /// The channel is forwarded as given; the wrapper does not check it against BluefishCardID.
        /// </summary>
        [DispId(115)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int BluefishCardChannel
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BluefishCardChannel", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.BluefishCardChannel;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BluefishCardChannel", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.BluefishCardChannel = value;
            }
        }

        /// <summary>
        /// Force dual cards and dual link (116 and 117) are separate flags; the wrapper does not
        /// keep them consistent with each other.
        /// </summary>
        [DispId(116)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int BluefishForceDualCards
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BluefishForceDualCards", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.BluefishForceDualCards;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BluefishForceDualCards", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.BluefishForceDualCards = value;
            }
        }

        /// <summary>
        /// BluefishDualLink, DispId 117, forwarded both ways as an int.
        /// </summary>
        [DispId(117)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int BluefishDualLink
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BluefishDualLink", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.BluefishDualLink;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BluefishDualLink", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.BluefishDualLink = value;
            }
        }

        /// <summary>
        /// DispId 118; the Hidden attribute keeps this value out of designer-generated code, like
        /// every property in this class.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(118)]
        public virtual int BluefishAllowVANC
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BluefishAllowVANC", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.BluefishAllowVANC;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BluefishAllowVANC", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.BluefishAllowVANC = value;
            }
        }

        /// <summary>
        /// DispId 119, an int forwarded unchanged in both directions.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(119)]
        public virtual int BluefishCGIRange
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BluefishCGIRange", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.BluefishCGIRange;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BluefishCGIRange", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.BluefishCGIRange = value;
            }
        }

        /// <summary>
        /// Auto and manual color-and-depth (120 and 121) are two separate ints. Nothing here makes
        /// setting one clear or override the other.
        /// </summary>
        [DispId(120)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int BluefishAutoColorAndDepth
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BluefishAutoColorAndDepth", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.BluefishAutoColorAndDepth;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BluefishAutoColorAndDepth", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.BluefishAutoColorAndDepth = value;
            }
        }

        /// <summary>
        /// The manual setting is stored only in the player; reading it back always asks the player
        /// rather than a value kept in this class.
        /// </summary>
        [DispId(121)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int BluefishManualColorAndDepth
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BluefishManualColorAndDepth", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.BluefishManualColorAndDepth;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BluefishManualColorAndDepth", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.BluefishManualColorAndDepth = value;
            }
        }

        /// <summary>
        /// DispId 122, an int flag like the rest of the Bluefish group.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(122)]
        public virtual int BluefishForcePSF
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BluefishForcePSF", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.BluefishForcePSF;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BluefishForcePSF", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.BluefishForcePSF = value;
            }
        }

        /// <summary>
        /// DispId 123, the last of the Bluefish group; the next id, 124, begins the
        /// color-conversion properties.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(123)]
        public virtual int Bluefish3GLevelB
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Bluefish3GLevelB", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.Bluefish3GLevelB;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Bluefish3GLevelB", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.Bluefish3GLevelB = value;
            }
        }

        /// <summary>
        /// An int flag paired with the two gamma properties below; the wrapper does not require it
        /// to be set before them, or after.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(124)]
        public virtual int EnableXYZtoRGB
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("EnableXYZtoRGB", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.EnableXYZtoRGB;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("EnableXYZtoRGB", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.EnableXYZtoRGB = value;
            }
        }

        /// <summary>
        /// Gamma values are double, so fractional values such as 2.6 pass through exactly as the
        /// double given; the int-typed flags could not carry them.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(125)]
        public virtual double XyzGamma
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("XyzGamma", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.XyzGamma;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("XyzGamma", AxHost.ActiveXInvokeKind.PropertySet);
                }

                // No range check on the double: zero, a negative value or NaN is forwarded to the
                // player just the same.
                this.ocx.XyzGamma = value;
            }
        }

        /// <summary>
        /// RgbGamma, DispId 126, is a double forwarded independently of XyzGamma; neither is
        /// computed from the other here.
        /// </summary>
        [DispId(126)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual double RgbGamma
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("RgbGamma", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.RgbGamma;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("RgbGamma", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.RgbGamma = value;
            }
        }

        /// <summary>
        /// Both get and set are exposed, so the host can write these version numbers into the
        /// player, not only read them. Major and minor are separate ints, so 3 and 12 take two
        /// writes.
        /// </summary>
        [DispId(127)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int AppMajorVersion
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AppMajorVersion", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.AppMajorVersion;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AppMajorVersion", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.AppMajorVersion = value;
            }
        }

        /// <summary>
        /// DispId 128, the minor half of the pair; it is forwarded without reference to
        /// AppMajorVersion.
        /// </summary>
        [DispId(128)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int AppMinorVersion
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AppMinorVersion", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.AppMinorVersion;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AppMinorVersion", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.AppMinorVersion = value;
            }
        }

        /// <summary>
        /// The FullScreen group runs from DispId 129 to 133, five int properties forwarded one by
        /// one with no combined setter.
        /// </summary>
        [DispId(129)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int FullScreenUseAdapterDefaults
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("FullScreenUseAdapterDefaults", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.FullScreenUseAdapterDefaults;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("FullScreenUseAdapterDefaults", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.FullScreenUseAdapterDefaults = value;
            }
        }

        /// <summary>
        /// DispId 130, an int flag forwarded unchanged in both directions.
        /// </summary>
        [DispId(130)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int FullScreenForceProgressive
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("FullScreenForceProgressive", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.FullScreenForceProgressive;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("FullScreenForceProgressive", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.FullScreenForceProgressive = value;
            }
        }

        /// <summary>
        /// The limit is an int passed straight through; zero or a negative value is not rejected
        /// here.
        /// </summary>
        [DispId(131)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int FullScreenLowFrequencyLimit
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("FullScreenLowFrequencyLimit", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.FullScreenLowFrequencyLimit;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("FullScreenLowFrequencyLimit", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.FullScreenLowFrequencyLimit = value;
            }
        }

        /// <summary>
        /// Width and height (132 and 133) are two separate writes. Setting 720 then 576 reaches the
        /// player as two calls, and between them only the width has changed.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(132)]
        public virtual int FullScreenForceSDWidth
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("FullScreenForceSDWidth", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.FullScreenForceSDWidth;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("FullScreenForceSDWidth", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.FullScreenForceSDWidth = value;
            }
        }

        /// <summary>
        /// The height half of the pair, forwarded without checking it against
        /// FullScreenForceSDWidth.
        /// </summary>
        [DispId(133)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int FullScreenForceSDHeight
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("FullScreenForceSDHeight", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.FullScreenForceSDHeight;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("FullScreenForceSDHeight", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.FullScreenForceSDHeight = value;
            }
        }

        /// <summary>
        /// DispId 134, an int forwarded to the player's decoder setting with no range check.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(134)]
        public virtual int J2kDecoderStripPasses
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("J2kDecoderStripPasses", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.J2kDecoderStripPasses;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("J2kDecoderStripPasses", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.J2kDecoderStripPasses = value;
            }
        }

        /// <summary>
        /// The thread count goes through unchecked; 0 or a value above the machine's core count is
        /// passed as given.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(135)]
        public virtual int DecoderThreads
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("DecoderThreads", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.DecoderThreads;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("DecoderThreads", AxHost.ActiveXInvokeKind.PropertySet);
                }

                this.ocx.DecoderThreads = value;
            }
        }

        /// <summary>
        /// The last property, DispId 136, following the same guard and forward shape as every other
        /// one.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(136)]
        public virtual int EnableShuttleAudio
        {
            get
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("EnableShuttleAudio", AxHost.ActiveXInvokeKind.PropertyGet);
                }

                return this.ocx.EnableShuttleAudio;
            }
            set
            {
                if ((object)this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("EnableShuttleAudio", AxHost.ActiveXInvokeKind.PropertySet);
                }

                // After this write the class ends, and warning 1591 is restored just past the
                // namespace, so the suppression covers only this wrapper.
                this.ocx.EnableShuttleAudio = value;
            }
        }
    }
}

#pragma warning restore 1591
