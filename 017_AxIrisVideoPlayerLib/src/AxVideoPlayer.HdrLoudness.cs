/*
 * Forwards thirty-eight properties of the hosted ActiveX player to .NET callers, as one part of
 * the partial AxHost wrapper class. Every getter and setter first checks the shared ocx field.
 * When ocx is null it throws AxHost.InvalidActiveXStateException, naming the property and whether
 * a get or a set failed. Otherwise the call goes straight to the member of the same name on ocx.
 * The wrapper keeps no values of its own, so callers must wait until ocx has been assigned before
 * touching any property here, and the designer is told not to serialize any of them.
 */
namespace AxIrisVideoPlayerLib
{
    using System;
    using System.Runtime.InteropServices;
    using System.ComponentModel;
    using System.Windows.Forms;

    public partial class AxVideoPlayer : System.Windows.Forms.AxHost
    {
        /// <summary>
        /// The DispId ties this wrapper property to the control's dispatch member with the same
        /// number. The ids in this file run from 514 to 551 without gaps, and changing one breaks
        /// the match with the control's interface. Hidden serialization keeps the designer from
        /// writing the value into generated code, so it must be set from runtime code once the
        /// control exists.
        /// </summary>
        [ DispId(514) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.UInt64 SpectrascopeWindowHandle
        {
            // Throughout this file the getter and the setter each repeat the null check, since
            // either can be called first and neither may assume the other ran.
            get
            {
                // ocx is null while no control object is attached. Failing here gives a typed
                // exception that names the property, instead of a NullReferenceException on the
                // next line.
                if (this.ocx == null)
                {
                    // The first argument must match the property name exactly, because it is the
                    // only place the exception says which member failed. Renaming the property
                    // means editing this string in both accessors.
                    throw new AxHost.InvalidActiveXStateException("SpectrascopeWindowHandle", ActiveXInvokeKind.PropertyGet);
                }
                // The 64-bit unsigned value passes through unchanged and nothing converts it to or
                // from IntPtr here, so a caller holding an IntPtr must convert it itself.
                return this.ocx.SpectrascopeWindowHandle;
            }
            set
            {
                if (this.ocx == null)
                {
                    // PropertySet here, against PropertyGet in the getter, lets a catch block tell
                    // a failed write from a failed read.
                    throw new AxHost.InvalidActiveXStateException("SpectrascopeWindowHandle", ActiveXInvokeKind.PropertySet);
                }
                // The value goes to the control at once and nothing is queued, so an assignment
                // made before ocx exists is rejected by the check above, not deferred.
                this.ocx.SpectrascopeWindowHandle = value;
            }
        }
        /// <summary>
        /// Declared as Int32 rather than bool, so the wrapper forwards whatever integer it gets.
        /// Writing 2 sends 2, and no value is mapped to 0 or 1 on the way.
        /// </summary>
        [ DispId(515) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Int32 EnableSpectrascope
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("EnableSpectrascope", ActiveXInvokeKind.PropertyGet);
                }
                // The wrapper holds no cached copy, so two reads in a row can return different
                // values if the control changes this one between them.
                return this.ocx.EnableSpectrascope;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("EnableSpectrascope", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.EnableSpectrascope = value;
            }
        }
        /// <summary>
        /// An unsigned 32-bit value, so flag combinations built with bitwise OR arrive as one
        /// number. For example, 0x1 | 0x4 gives 0x5. The wrapper neither checks nor masks any bits.
        /// </summary>
        [ DispId(516) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.UInt32 SpectrascopeModeFlags
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SpectrascopeModeFlags", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.SpectrascopeModeFlags;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SpectrascopeModeFlags", ActiveXInvokeKind.PropertySet);
                }
                // Setting replaces the whole value. To add one bit without clearing the others,
                // read the property, OR in the bit and write the result back.
                this.ocx.SpectrascopeModeFlags = value;
            }
        }
        /// <summary>
        /// A signed Int32 with no range check in the wrapper, so zero and negative values reach the
        /// control exactly as given.
        /// </summary>
        [ DispId(517) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Int32 SpectrascopeSize
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SpectrascopeSize", ActiveXInvokeKind.PropertyGet);
                }
                // Every read is a separate call into the COM object. Code that needs this value
                // many times in a tight loop can read it once into a local.
                return this.ocx.SpectrascopeSize;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SpectrascopeSize", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.SpectrascopeSize = value;
            }
        }
        /// <summary>
        /// A UInt32 like the mode flags above, so a value with bits above 0x7FFFFFFF needs no
        /// unchecked cast, unlike the Int32 properties in this file.
        /// </summary>
        [ DispId(518) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.UInt32 SpectrascopeGraticuleFlags
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SpectrascopeGraticuleFlags", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.SpectrascopeGraticuleFlags;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SpectrascopeGraticuleFlags", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.SpectrascopeGraticuleFlags = value;
            }
        }
        /// <summary>
        /// Passed as a plain Int32 index. The wrapper does not know how many entries exist, so an
        /// out-of-range index is forwarded unchanged.
        /// </summary>
        [ DispId(519) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Int32 SpectrascopeRgbMatrixIndex
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SpectrascopeRgbMatrixIndex", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.SpectrascopeRgbMatrixIndex;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SpectrascopeRgbMatrixIndex", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.SpectrascopeRgbMatrixIndex = value;
            }
        }
        /// <summary>
        /// Doubles are forwarded as they are, including NaN and infinities. The wrapper applies no
        /// rounding or clamping.
        /// </summary>
        [ DispId(520) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Double SpectrascopeXyzGamma
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SpectrascopeXyzGamma", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.SpectrascopeXyzGamma;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SpectrascopeXyzGamma", ActiveXInvokeKind.PropertySet);
                }
                // The assignment goes straight to ocx. A failure HRESULT from the control is
                // turned into a .NET exception by the interop layer and surfaces from this line to
                // the caller.
                this.ocx.SpectrascopeXyzGamma = value;
            }
        }
        /// <summary>
        /// The wrapper does no percentage arithmetic and sets no bounds. An Int32 such as 90 or 150
        /// goes to the control unchanged.
        /// </summary>
        [ DispId(521) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Int32 SafeMarkerPercentage
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SafeMarkerPercentage", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.SafeMarkerPercentage;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SafeMarkerPercentage", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.SafeMarkerPercentage = value;
            }
        }
        /// <summary>
        /// A plain Int32 selector, and the wrapper defines no named constants for it. Callers pass
        /// raw numbers, and the compiler cannot tell a valid one from any other.
        /// </summary>
        [ DispId(522) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Int32 HDRMode
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("HDRMode", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.HDRMode;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("HDRMode", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.HDRMode = value;
            }
        }
        /// <summary>
        /// Integer only, so a fractional figure must be converted by the caller before assignment.
        /// For example, (int)999.6 truncates to 999; Math.Round is needed to get 1000.
        /// </summary>
        [ DispId(523) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Int32 HDRSourceNits
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("HDRSourceNits", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.HDRSourceNits;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("HDRSourceNits", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.HDRSourceNits = value;
            }
        }
        /// <summary>
        /// A double, unlike the integer property just above, so a value such as 2.4 keeps its
        /// fraction on the way to the control.
        /// </summary>
        [ DispId(524) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Double HDRDisplayGamma
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("HDRDisplayGamma", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.HDRDisplayGamma;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("HDRDisplayGamma", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.HDRDisplayGamma = value;
            }
        }
        /// <summary>
        /// An Int32 switch forwarded unchanged. Like the other Int32 toggles here, the wrapper
        /// treats 0, 1 and any other number alike.
        /// </summary>
        [ DispId(525) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Int32 HDRSplitScreen
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("HDRSplitScreen", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.HDRSplitScreen;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("HDRSplitScreen", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.HDRSplitScreen = value;
            }
        }
        /// <summary>
        /// A null string reference is passed on as given. The wrapper neither trims it nor
        /// substitutes an empty string.
        /// </summary>
        [ DispId(526) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.String AppType
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AppType", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AppType;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AppType", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.AppType = value;
            }
        }
        /// <summary>
        /// Text goes through untouched, and the wrapper does no format check on it. Any validation
        /// must happen in the caller before the assignment.
        /// </summary>
        [ DispId(527) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.String ContactEmail
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ContactEmail", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.ContactEmail;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ContactEmail", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.ContactEmail = value;
            }
        }
        /// <summary>
        /// An Int32 flag passed verbatim, with nothing cached. A read right after a write shows
        /// what the control holds, not a copy of what was written.
        /// </summary>
        [ DispId(528) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Int32 UseMxfEssenceDuration
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("UseMxfEssenceDuration", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.UseMxfEssenceDuration;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("UseMxfEssenceDuration", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.UseMxfEssenceDuration = value;
            }
        }
        /// <summary>
        /// A signed Int32, so a negative offset can be represented and goes to the control
        /// unchanged. The wrapper adds no unit conversion.
        /// </summary>
        [ DispId(529) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Int32 StartOffsetFromEssenceTimecode
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("StartOffsetFromEssenceTimecode", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.StartOffsetFromEssenceTimecode;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("StartOffsetFromEssenceTimecode", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.StartOffsetFromEssenceTimecode = value;
            }
        }
        /// <summary>
        /// An Int32 window setting with no check that it is positive. Zero and negative values are
        /// forwarded.
        /// </summary>
        [ DispId(530) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Int32 MomentaryLoudnessWindow
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("MomentaryLoudnessWindow", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.MomentaryLoudnessWindow;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("MomentaryLoudnessWindow", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.MomentaryLoudnessWindow = value;
            }
        }
        /// <summary>
        /// Independent of the window property just above. In the wrapper, setting one never touches
        /// the other, and they can be written in either order.
        /// </summary>
        [ DispId(531) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Int32 ShortTermLoudnessWindow
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ShortTermLoudnessWindow", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.ShortTermLoudnessWindow;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ShortTermLoudnessWindow", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.ShortTermLoudnessWindow = value;
            }
        }
        /// <summary>
        /// A double target with no clamping in the wrapper. A negative value such as -23.0 keeps
        /// its sign and fraction.
        /// </summary>
        [ DispId(532) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Double TargetLoudness
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("TargetLoudness", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.TargetLoudness;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("TargetLoudness", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.TargetLoudness = value;
            }
        }
        /// <summary>
        /// The wrapper keeps nothing to replay. If ocx later becomes null, a value written earlier
        /// cannot be read back through this property, because both accessors then throw.
        /// </summary>
        [ DispId(533) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Double RelativeGating
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("RelativeGating", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.RelativeGating;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("RelativeGating", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.RelativeGating = value;
            }
        }
        /// <summary>
        /// The name is used as it stands. The underscore must be copied exactly into both exception
        /// strings when editing, since they are matched by hand and not by the compiler.
        /// </summary>
        [ DispId(534) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Int32 BS1770_3FIRFilter
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BS1770_3FIRFilter", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.BS1770_3FIRFilter;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BS1770_3FIRFilter", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.BS1770_3FIRFilter = value;
            }
        }
        /// <summary>
        /// The wrapper never compares this with TargetLoudnessMin, so a pair where the minimum
        /// exceeds the maximum is forwarded as is. Each setter is a separate call, so the control
        /// sees one value change before the other.
        /// </summary>
        [ DispId(535) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Double TargetLoudnessMax
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("TargetLoudnessMax", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.TargetLoudnessMax;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("TargetLoudnessMax", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.TargetLoudnessMax = value;
            }
        }
        /// <summary>
        /// Take care when moving both bounds. The control briefly holds the new value of whichever
        /// is set first next to the old value of the other. For example, going from -24/-22 to
        /// -20/-18 by setting the minimum first leaves min -20 with max -22 in between.
        /// </summary>
        [ DispId(536) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Double TargetLoudnessMin
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("TargetLoudnessMin", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.TargetLoudnessMin;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("TargetLoudnessMin", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.TargetLoudnessMin = value;
            }
        }
        /// <summary>
        /// A double threshold forwarded unchanged. The wrapper does no unit handling, so the caller
        /// and the control must agree on the scale.
        /// </summary>
        [ DispId(537) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Double TruePeakThreshold
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("TruePeakThreshold", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.TruePeakThreshold;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("TruePeakThreshold", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.TruePeakThreshold = value;
            }
        }
        /// <summary>
        /// Although the name reads like an action, this is a property. Assignment sends an Int32 to
        /// the control, and the wrapper itself calls no method and raises no event.
        /// </summary>
        [ DispId(538) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Int32 StartAudioWaveMeasurement
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("StartAudioWaveMeasurement", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.StartAudioWaveMeasurement;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("StartAudioWaveMeasurement", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.StartAudioWaveMeasurement = value;
            }
        }
        /// <summary>
        /// An integer format selector forwarded as is. The wrapper has no list of valid values.
        /// </summary>
        [ DispId(539) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Int32 LiveSubtitlesFormat
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("LiveSubtitlesFormat", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.LiveSubtitlesFormat;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("LiveSubtitlesFormat", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.LiveSubtitlesFormat = value;
            }
        }
        /// <summary>
        /// Named as a disable switch. The wrapper forwards the integer without negating or
        /// normalizing it, so the caller writes the exact value meant for the control.
        /// </summary>
        [ DispId(540) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Int32 DisableLoudnessCalculation
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("DisableLoudnessCalculation", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.DisableLoudnessCalculation;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("DisableLoudnessCalculation", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.DisableLoudnessCalculation = value;
            }
        }
        /// <summary>
        /// To the wrapper, an empty string and null are distinct values, and both are forwarded
        /// without change.
        /// </summary>
        [ DispId(541) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.String ApplicationPath
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ApplicationPath", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.ApplicationPath;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ApplicationPath", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.ApplicationPath = value;
            }
        }
        /// <summary>
        /// The property is virtual. A subclass override that does not call base must do its own ocx
        /// null check, or it loses the typed exception.
        /// </summary>
        [ DispId(542) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Int32 EnableSDIOverlay
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("EnableSDIOverlay", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.EnableSDIOverlay;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("EnableSDIOverlay", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.EnableSDIOverlay = value;
            }
        }
        /// <summary>
        /// Hidden from designer serialization like the rest, so a value chosen in the Properties
        /// window is not saved. Set it in code after the control is created.
        /// </summary>
        [ DispId(543) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Int32 ShowBadFrames
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ShowBadFrames", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.ShowBadFrames;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ShowBadFrames", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.ShowBadFrames = value;
            }
        }
        /// <summary>
        /// As for any Windows Forms control, reads and writes must happen on the thread that
        /// created the control.
        /// </summary>
        [ DispId(544) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Int32 ForceStripedTCR
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ForceStripedTCR", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.ForceStripedTCR;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ForceStripedTCR", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.ForceStripedTCR = value;
            }
        }
        /// <summary>
        /// Unsigned, unlike the signed Int32 mode properties elsewhere in this file, so a caller
        /// holding an int must cast it, for example (uint)3.
        /// </summary>
        [ DispId(545) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.UInt32 WaveformEOTFMode
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("WaveformEOTFMode", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.WaveformEOTFMode;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("WaveformEOTFMode", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.WaveformEOTFMode = value;
            }
        }
        /// <summary>
        /// The name is used as it stands. This is a plain Int32 behind the usual null check,
        /// forwarded unchanged in both directions.
        /// </summary>
        [ DispId(546) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Int32 SdiTsi
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SdiTsi", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.SdiTsi;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SdiTsi", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.SdiTsi = value;
            }
        }
        /// <summary>
        /// The wrapper links none of the Atmos properties that follow, so setting one here never
        /// changes another.
        /// </summary>
        [ DispId(547) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Int32 AtmosEnableDecoding
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AtmosEnableDecoding", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AtmosEnableDecoding;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AtmosEnableDecoding", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.AtmosEnableDecoding = value;
            }
        }
        /// <summary>
        /// An Int32 forwarded unchanged. The wrapper does not make the forced or fallback values
        /// below depend on this one.
        /// </summary>
        [ DispId(548) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Int32 AtmosUseOriginalChannelConfig
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AtmosUseOriginalChannelConfig", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AtmosUseOriginalChannelConfig;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AtmosUseOriginalChannelConfig", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.AtmosUseOriginalChannelConfig = value;
            }
        }
        /// <summary>
        /// An Int32 configuration value. The wrapper accepts it whatever
        /// AtmosUseOriginalChannelConfig currently holds, and checks neither property against the
        /// other.
        /// </summary>
        [ DispId(549) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Int32 AtmosForcedChannelConfig
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AtmosForcedChannelConfig", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AtmosForcedChannelConfig;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AtmosForcedChannelConfig", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.AtmosForcedChannelConfig = value;
            }
        }
        /// <summary>
        /// Independent of the forced value above in the wrapper. Both are plain Int32 forwards and
        /// can be set in either order.
        /// </summary>
        [ DispId(550) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Int32 AtmosFallbackChannelConfig
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AtmosFallbackChannelConfig", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AtmosFallbackChannelConfig;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AtmosFallbackChannelConfig", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.AtmosFallbackChannelConfig = value;
            }
        }
        /// <summary>
        /// To add a property after this one, copy the same guard-then-forward shape, use the DispId
        /// the control defines for it, and put the new name in both exception strings.
        /// </summary>
        [ DispId(551) ]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
        public virtual System.Int32 AtmosCompressionMode
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AtmosCompressionMode", ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AtmosCompressionMode;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AtmosCompressionMode", ActiveXInvokeKind.PropertySet);
                }
                this.ocx.AtmosCompressionMode = value;
            }
        }
    }
}
