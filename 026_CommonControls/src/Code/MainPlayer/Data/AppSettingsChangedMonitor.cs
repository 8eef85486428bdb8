/*
 * Mirrors groups of application settings into WPF dependency objects through bindings, and reacts
 * when those settings change: it saves them, pushes the new values into the player controller, and
 * keeps start/end line pairs and synced copies consistent. The constructor first creates one
 * object per settings group on the UI dispatcher and binds each property to a path under
 * appSetMgr's data. It then subscribes one handler per object, plus handlers for the player's
 * line-range marker event and the controller's FrameHeight notification. Handlers read and write
 * AppSettingsManager.Instance.data, so a value they adjust can come back through the bindings as a
 * further change.
 */
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using IXVELIO.Object;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace CommonControls.Code.MainPlayer.Data
{
    /// <summary>
    /// Owns the binding targets for each settings group and the handlers that act on them; a new
    /// instance is fully wired by its constructor, and no other call is needed before settings
    /// edits reach the player controller. The nested types share one shape: a registered
    /// DependencyProperty, a static change callback that raises PropertyChanged with the property's
    /// name, and a CLR wrapper over GetValue/SetValue. That name string is the only link to the
    /// outer handlers, which compare it with ==. It has to stay identical in the registration, the
    /// callback, the binding path and the handler.
    /// </summary>
    public class AppSettingsChangedMonitor : ObjectWithApplyDefaultValue
    {


        #region Waveforms_MonitorDependencyObject

        /// <summary>
        /// Binding target for the seven settings under data.waveforms. Its notifications drive
        /// Waveforms_MonitorDependencyObject_PropertyChanged, which saves each value and forwards
        /// it to the waveform members of the player controller. The three line-range properties and
        /// the sync flag also take part in the start/end adjustment and in copying from the common
        /// video-tools settings.
        /// </summary>
        public class Waveforms_MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
        {
            /// <summary>
            /// Raised only from OnPropertyChanged. The outer monitor attaches its handler after all
            /// bindings are set, so notifications raised while the bindings first transfer the
            /// stored values reach no listener.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Virtual, so a derived type can intercept every notification. The null-conditional
            /// call makes raising with no subscriber a no-op rather than an exception.
            /// </summary>
            public virtual void OnPropertyChanged(String propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            ///   Set this to true will monitor/process Error detection from AXP, DP etc
            ///   Defult = false
            /// </summary>

            public static readonly DependencyProperty showErrorsProperty = DependencyProperty.Register("showErrors", typeof(Boolean), typeof(Waveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(OnShowErrorsChanged));

            /// <summary>
            /// WPF runs this callback only when the effective value really changes, and a binding
            /// update counts as such a change. This is the path by which an edit to
            /// data.waveforms.showErrors becomes a PropertyChanged event. The as-cast with its null
            /// check returns quietly if d is of another type.
            /// </summary>
            private static void OnShowErrorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                Waveforms_MonitorDependencyObject myClassInstance = d as Waveforms_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("showErrors");
            }

            /// <summary>
            /// The metadata gives no default value, so WPF uses false and the unboxing cast in the
            /// getter never meets null. The binding writes through the dependency property system,
            /// not through this setter, so the setter's early return only filters direct
            /// assignments.
            /// </summary>
            public Boolean showErrors
            {
                get
                {
                    return (Boolean)this.GetValue(showErrorsProperty);
                }
                set
                {
                    if (showErrors == value) return;

                    // Setting a local value on a property that carries a one-way binding replaces
                    // that binding, so after a direct assignment this property stops following the
                    // settings.
                    this.SetValue(showErrorsProperty, value);
                    OnPropertyChanged("showErrors");
                }
            }


            /// <summary>
            /// Error black threshold
            /// </summary>

            public static readonly DependencyProperty errorBlackThresholdPerecentProperty = DependencyProperty.Register("errorBlackThresholdPerecent", typeof(double), typeof(Waveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(OnErrorBlackThresholdPerecentChanged));

            /// <summary>
            /// Raises the change under the exact name the outer handler tests. The same string
            /// appears in the registration and in the binding path, so renaming one without the
            /// others silently breaks the chain from settings to handler.
            /// </summary>
            private static void OnErrorBlackThresholdPerecentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                Waveforms_MonitorDependencyObject myClassInstance = d as Waveforms_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("errorBlackThresholdPerecent");
            }

            /// <summary>
            /// Defaults to 0.0 until the binding supplies the stored value. The outer handler
            /// forwards it unchanged to waveformErrorBlackThresholdPercent, and nothing on this
            /// path limits its range.
            /// </summary>
            public double errorBlackThresholdPerecent
            {
                get
                {
                    return (double)this.GetValue(errorBlackThresholdPerecentProperty);
                }
                set
                {
                    if (errorBlackThresholdPerecent == value) return;

                    this.SetValue(errorBlackThresholdPerecentProperty, value);
                    OnPropertyChanged("errorBlackThresholdPerecent");
                }
            }


            /// <summary>
            /// Error white threshold
            /// </summary>

            public static readonly DependencyProperty errorWhiteThresholdPerecentProperty = DependencyProperty.Register("errorWhiteThresholdPerecent", typeof(double), typeof(Waveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(OnErrorWhiteThresholdPerecentChanged));

            /// <summary>
            /// Follows the same route as the black threshold: the binding on
            /// data.waveforms.errorWhiteThresholdPerecent changes the value, this callback raises
            /// the event, and the outer handler saves and sets waveformErrorWhiteThresholdPercent.
            /// </summary>
            private static void OnErrorWhiteThresholdPerecentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                Waveforms_MonitorDependencyObject myClassInstance = d as Waveforms_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("errorWhiteThresholdPerecent");
            }

            /// <summary>
            /// Black and white thresholds are independent properties; nothing here compares them or
            /// keeps one below the other.
            /// </summary>
            public double errorWhiteThresholdPerecent
            {
                get
                {
                    return (double)this.GetValue(errorWhiteThresholdPerecentProperty);
                }
                set
                {
                    if (errorWhiteThresholdPerecent == value) return;

                    this.SetValue(errorWhiteThresholdPerecentProperty, value);
                    OnPropertyChanged("errorWhiteThresholdPerecent");
                }
            }


            /// <summary>
            /// Registered without a default, so until the binding supplies a value the mode is the
            /// LineRangeMode member whose underlying value is zero.
            /// </summary>
            public static readonly DependencyProperty lineRangeModeProperty = DependencyProperty.Register("lineRangeMode", typeof(LineRangeMode), typeof(Waveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(OnLineRangeModeChanged));

            private static void OnLineRangeModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                Waveforms_MonitorDependencyObject myClassInstance = d as Waveforms_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("lineRangeMode");
            }

            /// <summary>
            /// The outer handler reads the mode from the settings object, not from this property.
            /// In its lineRangeStart branch, the value Single decides whether a start above the end
            /// drags the end up.
            /// </summary>
            public LineRangeMode lineRangeMode
            {
                get
                {
                    return (LineRangeMode)this.GetValue(lineRangeModeProperty);
                }
                set
                {
                    if (lineRangeMode == value) return;

                    this.SetValue(lineRangeModeProperty, value);
                    OnPropertyChanged("lineRangeMode");
                }
            }



            /// <summary>
            /// Start line of the waveform range, defaulting to 0. The outer handler keeps start and
            /// end as a pair; nothing here coerces them, so this property simply holds whatever the
            /// settings contain.
            /// </summary>
            public static readonly DependencyProperty lineRangeStartProperty = DependencyProperty.Register("lineRangeStart", typeof(int), typeof(Waveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(OnLineRangeStartChanged));

            private static void OnLineRangeStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                Waveforms_MonitorDependencyObject myClassInstance = d as Waveforms_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("lineRangeStart");
            }


            /// <summary>
            /// A change here makes the outer handler clamp the end if the mode is Single, then set
            /// waveformLineRangeStart from the settings value.
            /// </summary>
            public int lineRangeStart
            {
                get
                {
                    return (int)this.GetValue(lineRangeStartProperty);
                }
                set
                {
                    if (lineRangeStart == value) return;

                    this.SetValue(lineRangeStartProperty, value);
                    OnPropertyChanged("lineRangeStart");
                }
            }



            /// <summary>
            /// End line of the waveform range. When it drops below the start, in any mode, the
            /// outer handler lowers the start to match. The FrameHeight handler can also lower it
            /// to the last line of the frame.
            /// </summary>
            public static readonly DependencyProperty lineRangeEndProperty = DependencyProperty.Register("lineRangeEnd", typeof(int), typeof(Waveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(OnLineRangeEndChanged));

            private static void OnLineRangeEndChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                Waveforms_MonitorDependencyObject myClassInstance = d as Waveforms_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("lineRangeEnd");
            }


            public int lineRangeEnd
            {
                get
                {
                    return (int)this.GetValue(lineRangeEndProperty);
                }
                set
                {
                    if (lineRangeEnd == value) return;

                    this.SetValue(lineRangeEndProperty, value);
                    OnPropertyChanged("lineRangeEnd");
                }
            }




            /// <summary>
            /// Sync flag. When it changes to true, the outer handler copies mode, start and end
            /// from data.general.videoTools_CommonSettings into the waveform settings. While it
            /// stays true, the common handler copies later changes of those common values here too.
            /// </summary>
            public static readonly DependencyProperty lineRangeSyncFromVideoToolsCommonSettingsProperty = DependencyProperty.Register("lineRangeSyncFromVideoToolsCommonSettings", typeof(bool), typeof(Waveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(OnLineRangeSyncFromVideoToolsCommonSettingsChanged));

            private static void OnLineRangeSyncFromVideoToolsCommonSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                Waveforms_MonitorDependencyObject myClassInstance = d as Waveforms_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("lineRangeSyncFromVideoToolsCommonSettings");
            }


            /// <summary>
            /// Turning the flag off copies nothing back and keeps whatever values the waveform
            /// settings held at that moment.
            /// </summary>
            public bool lineRangeSyncFromVideoToolsCommonSettings
            {
                get
                {
                    return (bool)this.GetValue(lineRangeSyncFromVideoToolsCommonSettingsProperty);
                }
                set
                {
                    if (lineRangeSyncFromVideoToolsCommonSettings == value) return;

                    this.SetValue(lineRangeSyncFromVideoToolsCommonSettingsProperty, value);
                    OnPropertyChanged("lineRangeSyncFromVideoToolsCommonSettings");
                }
            }


        }

        #endregion




        #region Vectorscope_MonitorDependencyObject

        /// <summary>
        /// Binding target for the six settings under data.vectorscope. It has the waveform object's
        /// shape, except that one errorThresholdPerecent replaces the black and white pair. Its
        /// notifications go to Vectorscope_MonitorDependencyObject_PropertyChanged, which forwards
        /// them to the vectorscope members of the player controller.
        /// </summary>
        public class Vectorscope_MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
        {
            /// <summary>
            /// Subscribed by the outer constructor only after the bindings exist.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;
            public virtual void OnPropertyChanged(String propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            ///   Set this to true will monitor/process Error detection from AXP, DP etc
            ///   Defult = false
            /// </summary>

            public static readonly DependencyProperty showErrorsProperty = DependencyProperty.Register("showErrors", typeof(Boolean), typeof(Vectorscope_MonitorDependencyObject), new FrameworkPropertyMetadata(OnShowErrorsChanged));

            /// <summary>
            /// Runs whenever the bound data.vectorscope.showErrors value changes and turns that
            /// change into a showErrors notification.
            /// </summary>
            private static void OnShowErrorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                Vectorscope_MonitorDependencyObject myClassInstance = d as Vectorscope_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("showErrors");
            }


            /// <summary>
            /// Default false from the metadata. The outer handler ignores the value carried here
            /// and reads vectorscope.showErrors from the settings object.
            /// </summary>
            public Boolean showErrors
            {
                get
                {
                    return (Boolean)this.GetValue(showErrorsProperty);
                }
                set
                {
                    if (showErrors == value) return;

                    this.SetValue(showErrorsProperty, value);
                    OnPropertyChanged("showErrors");
                }
            }


            /// <summary>
            /// Error color threshold
            /// </summary>

            public static readonly DependencyProperty errorThresholdPerecentProperty = DependencyProperty.Register("errorThresholdPerecent", typeof(double), typeof(Vectorscope_MonitorDependencyObject), new FrameworkPropertyMetadata(OnErrorThresholdPerecentChanged));

            /// <summary>
            /// The raised name must equal the one in the binding path and in the outer handler's
            /// comparison.
            /// </summary>
            private static void OnErrorThresholdPerecentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                Vectorscope_MonitorDependencyObject myClassInstance = d as Vectorscope_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("errorThresholdPerecent");
            }


            /// <summary>
            /// Forwarded unchanged to vectorscopeErrorThresholdPercent; no limits are applied on
            /// this path.
            /// </summary>
            public double errorThresholdPerecent
            {
                get
                {
                    return (double)this.GetValue(errorThresholdPerecentProperty);
                }
                set
                {
                    if (errorThresholdPerecent == value) return;

                    this.SetValue(errorThresholdPerecentProperty, value);
                    OnPropertyChanged("errorThresholdPerecent");
                }
            }




            /// <summary>
            /// Until bound, the mode is the LineRangeMode member with underlying value zero.
            /// </summary>
            public static readonly DependencyProperty lineRangeModeProperty = DependencyProperty.Register("lineRangeMode", typeof(LineRangeMode), typeof(Vectorscope_MonitorDependencyObject), new FrameworkPropertyMetadata(OnLineRangeModeChanged));

            private static void OnLineRangeModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                Vectorscope_MonitorDependencyObject myClassInstance = d as Vectorscope_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("lineRangeMode");
            }

            public LineRangeMode lineRangeMode
            {
                get
                {
                    return (LineRangeMode)this.GetValue(lineRangeModeProperty);
                }
                set
                {
                    if (lineRangeMode == value) return;

                    this.SetValue(lineRangeModeProperty, value);
                    OnPropertyChanged("lineRangeMode");
                }
            }



            /// <summary>
            /// Start line of the vectorscope range. In Single mode, a start above the end makes the
            /// outer handler raise the end to it.
            /// </summary>
            public static readonly DependencyProperty lineRangeStartProperty = DependencyProperty.Register("lineRangeStart", typeof(int), typeof(Vectorscope_MonitorDependencyObject), new FrameworkPropertyMetadata(OnLineRangeStartChanged));

            private static void OnLineRangeStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                Vectorscope_MonitorDependencyObject myClassInstance = d as Vectorscope_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("lineRangeStart");
            }


            public int lineRangeStart
            {
                get
                {
                    return (int)this.GetValue(lineRangeStartProperty);
                }
                set
                {
                    if (lineRangeStart == value) return;

                    this.SetValue(lineRangeStartProperty, value);
                    OnPropertyChanged("lineRangeStart");
                }
            }



            /// <summary>
            /// End line of the vectorscope range. A value below the start makes the outer handler
            /// lower the start, whatever the mode.
            /// </summary>
            public static readonly DependencyProperty lineRangeEndProperty = DependencyProperty.Register("lineRangeEnd", typeof(int), typeof(Vectorscope_MonitorDependencyObject), new FrameworkPropertyMetadata(OnLineRangeEndChanged));

            private static void OnLineRangeEndChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                Vectorscope_MonitorDependencyObject myClassInstance = d as Vectorscope_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("lineRangeEnd");
            }


            public int lineRangeEnd
            {
                get
                {
                    return (int)this.GetValue(lineRangeEndProperty);
                }
                set
                {
                    if (lineRangeEnd == value) return;

                    this.SetValue(lineRangeEndProperty, value);
                    OnPropertyChanged("lineRangeEnd");
                }
            }




            /// <summary>
            /// Sync flag for the vectorscope range. The common video-tools values are copied in
            /// when it becomes true, and again on each later common change while it stays true.
            /// </summary>
            public static readonly DependencyProperty lineRangeSyncFromVideoToolsCommonSettingsProperty = DependencyProperty.Register("lineRangeSyncFromVideoToolsCommonSettings", typeof(bool), typeof(Vectorscope_MonitorDependencyObject), new FrameworkPropertyMetadata(OnLineRangeSyncFromVideoToolsCommonSettingsChanged));

            private static void OnLineRangeSyncFromVideoToolsCommonSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                Vectorscope_MonitorDependencyObject myClassInstance = d as Vectorscope_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("lineRangeSyncFromVideoToolsCommonSettings");
            }


            public bool lineRangeSyncFromVideoToolsCommonSettings
            {
                get
                {
                    return (bool)this.GetValue(lineRangeSyncFromVideoToolsCommonSettingsProperty);
                }
                set
                {
                    if (lineRangeSyncFromVideoToolsCommonSettings == value) return;

                    this.SetValue(lineRangeSyncFromVideoToolsCommonSettingsProperty, value);
                    OnPropertyChanged("lineRangeSyncFromVideoToolsCommonSettings");
                }
            }


        }

        #endregion




        #region Spectrascope_MonitorDependencyObject

        /// <summary>
        /// Binding target for the six settings under data.spectrascope, with the same properties as
        /// the vectorscope object. Its notifications reach
        /// Spectrascope_MonitorDependencyObject_PropertyChanged, which saves them and forwards them
        /// to the spectrascope members of the player controller.
        /// </summary>
        public class Spectrascope_MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            public virtual void OnPropertyChanged(String propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            ///   Set this to true will monitor/process Error detection from AXP, DP etc
            ///   Defult = false
            /// </summary>

            public static readonly DependencyProperty showErrorsProperty = DependencyProperty.Register("showErrors", typeof(Boolean), typeof(Spectrascope_MonitorDependencyObject), new FrameworkPropertyMetadata(OnShowErrorsChanged));

            /// <summary>
            /// Converts a change of the bound data.spectrascope.showErrors into a notification the
            /// outer handler can match by name.
            /// </summary>
            private static void OnShowErrorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                Spectrascope_MonitorDependencyObject myClassInstance = d as Spectrascope_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("showErrors");
            }


            public Boolean showErrors
            {
                get
                {
                    return (Boolean)this.GetValue(showErrorsProperty);
                }
                set
                {
                    if (showErrors == value) return;

                    this.SetValue(showErrorsProperty, value);
                    OnPropertyChanged("showErrors");
                }
            }


            /// <summary>
            /// Error color threshold
            /// </summary>

            public static readonly DependencyProperty errorThresholdPerecentProperty = DependencyProperty.Register("errorThresholdPerecent", typeof(double), typeof(Spectrascope_MonitorDependencyObject), new FrameworkPropertyMetadata(OnErrorThresholdPerecentChanged));

            private static void OnErrorThresholdPerecentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                Spectrascope_MonitorDependencyObject myClassInstance = d as Spectrascope_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("errorThresholdPerecent");
            }


            /// <summary>
            /// Passed as is to spectrascopeErrorThresholdPercent; no range is enforced on this
            /// path.
            /// </summary>
            public double errorThresholdPerecent
            {
                get
                {
                    return (double)this.GetValue(errorThresholdPerecentProperty);
                }
                set
                {
                    if (errorThresholdPerecent == value) return;

                    this.SetValue(errorThresholdPerecentProperty, value);
                    OnPropertyChanged("errorThresholdPerecent");
                }
            }





            public static readonly DependencyProperty lineRangeModeProperty = DependencyProperty.Register("lineRangeMode", typeof(LineRangeMode), typeof(Spectrascope_MonitorDependencyObject), new FrameworkPropertyMetadata(OnLineRangeModeChanged));

            private static void OnLineRangeModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                Spectrascope_MonitorDependencyObject myClassInstance = d as Spectrascope_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("lineRangeMode");
            }

            public LineRangeMode lineRangeMode
            {
                get
                {
                    return (LineRangeMode)this.GetValue(lineRangeModeProperty);
                }
                set
                {
                    if (lineRangeMode == value) return;

                    this.SetValue(lineRangeModeProperty, value);
                    OnPropertyChanged("lineRangeMode");
                }
            }



            /// <summary>
            /// Default 0 until bound. In Single mode, the outer handler keeps the end at or above
            /// this start.
            /// </summary>
            public static readonly DependencyProperty lineRangeStartProperty = DependencyProperty.Register("lineRangeStart", typeof(int), typeof(Spectrascope_MonitorDependencyObject), new FrameworkPropertyMetadata(OnLineRangeStartChanged));

            private static void OnLineRangeStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                Spectrascope_MonitorDependencyObject myClassInstance = d as Spectrascope_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("lineRangeStart");
            }


            public int lineRangeStart
            {
                get
                {
                    return (int)this.GetValue(lineRangeStartProperty);
                }
                set
                {
                    if (lineRangeStart == value) return;

                    this.SetValue(lineRangeStartProperty, value);
                    OnPropertyChanged("lineRangeStart");
                }
            }



            /// <summary>
            /// Default 0 until bound. A lower end pulls the start down to it, and a frame height
            /// change can pull this end down.
            /// </summary>
            public static readonly DependencyProperty lineRangeEndProperty = DependencyProperty.Register("lineRangeEnd", typeof(int), typeof(Spectrascope_MonitorDependencyObject), new FrameworkPropertyMetadata(OnLineRangeEndChanged));

            private static void OnLineRangeEndChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                Spectrascope_MonitorDependencyObject myClassInstance = d as Spectrascope_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("lineRangeEnd");
            }


            public int lineRangeEnd
            {
                get
                {
                    return (int)this.GetValue(lineRangeEndProperty);
                }
                set
                {
                    if (lineRangeEnd == value) return;

                    this.SetValue(lineRangeEndProperty, value);
                    OnPropertyChanged("lineRangeEnd");
                }
            }




            /// <summary>
            /// While true, the spectrascope mode, start and end follow the common video-tools
            /// values.
            /// </summary>
            public static readonly DependencyProperty lineRangeSyncFromVideoToolsCommonSettingsProperty = DependencyProperty.Register("lineRangeSyncFromVideoToolsCommonSettings", typeof(bool), typeof(Spectrascope_MonitorDependencyObject), new FrameworkPropertyMetadata(OnLineRangeSyncFromVideoToolsCommonSettingsChanged));

            private static void OnLineRangeSyncFromVideoToolsCommonSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                Spectrascope_MonitorDependencyObject myClassInstance = d as Spectrascope_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("lineRangeSyncFromVideoToolsCommonSettings");
            }


            public bool lineRangeSyncFromVideoToolsCommonSettings
            {
                get
                {
                    return (bool)this.GetValue(lineRangeSyncFromVideoToolsCommonSettingsProperty);
                }
                set
                {
                    if (lineRangeSyncFromVideoToolsCommonSettings == value) return;

                    this.SetValue(lineRangeSyncFromVideoToolsCommonSettingsProperty, value);
                    OnPropertyChanged("lineRangeSyncFromVideoToolsCommonSettings");
                }
            }


        }

        #endregion




        #region General_VideoTools_CommonSettings_MonitorDependencyObject

        /// <summary>
        /// Binding target for the four common video-tools settings under
        /// data.general.videoTools_CommonSettings. These act as the source values: their handler
        /// drives the player's line-range markers and copies mode, start and end into every scope
        /// whose sync flag is set. The player's line-range marker event writes into these same
        /// settings.
        /// </summary>
        public class General_VideoTools_CommonSettings_MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            public virtual void OnPropertyChanged(String propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }



            /// <summary>
            /// Controls whether the player shows the line-range markers; the outer handler also
            /// consults it when the mode changes.
            /// </summary>
            public static readonly DependencyProperty showLineRangeMarkersProperty = DependencyProperty.Register("showLineRangeMarkers", typeof(bool), typeof(General_VideoTools_CommonSettings_MonitorDependencyObject), new FrameworkPropertyMetadata(OnShowLineRangeMarkersChanged));

            private static void OnShowLineRangeMarkersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                General_VideoTools_CommonSettings_MonitorDependencyObject myClassInstance = d as General_VideoTools_CommonSettings_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("showLineRangeMarkers");
            }


            /// <summary>
            /// Default false. A change is pushed straight to the player, and a later mode change
            /// re-applies it only for Range or Single.
            /// </summary>
            public bool showLineRangeMarkers
            {
                get
                {
                    return (bool)this.GetValue(showLineRangeMarkersProperty);
                }
                set
                {
                    if (showLineRangeMarkers == value) return;

                    this.SetValue(showLineRangeMarkersProperty, value);
                    OnPropertyChanged("showLineRangeMarkers");
                }
            }




            /// <summary>
            /// Common mode. Its handler also derives marker visibility from it and copies it to
            /// synced scopes.
            /// </summary>
            public static readonly DependencyProperty lineRangeModeProperty = DependencyProperty.Register("lineRangeMode", typeof(LineRangeMode), typeof(General_VideoTools_CommonSettings_MonitorDependencyObject), new FrameworkPropertyMetadata(OnLineRangeModeChanged));

            private static void OnLineRangeModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                General_VideoTools_CommonSettings_MonitorDependencyObject myClassInstance = d as General_VideoTools_CommonSettings_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("lineRangeMode");
            }

            public LineRangeMode lineRangeMode
            {
                get
                {
                    return (LineRangeMode)this.GetValue(lineRangeModeProperty);
                }
                set
                {
                    if (lineRangeMode == value) return;

                    this.SetValue(lineRangeModeProperty, value);
                    OnPropertyChanged("lineRangeMode");
                }
            }




            /// <summary>
            /// Common start line, also updated from the player's start-marker events.
            /// </summary>
            public static readonly DependencyProperty lineRangeStartProperty = DependencyProperty.Register("lineRangeStart", typeof(int), typeof(General_VideoTools_CommonSettings_MonitorDependencyObject), new FrameworkPropertyMetadata(OnLineRangeStartChanged));

            private static void OnLineRangeStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                General_VideoTools_CommonSettings_MonitorDependencyObject myClassInstance = d as General_VideoTools_CommonSettings_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("lineRangeStart");
            }


            public int lineRangeStart
            {
                get
                {
                    return (int)this.GetValue(lineRangeStartProperty);
                }
                set
                {
                    if (lineRangeStart == value) return;

                    this.SetValue(lineRangeStartProperty, value);
                    OnPropertyChanged("lineRangeStart");
                }
            }



            /// <summary>
            /// Common end line, also updated from the player's end-marker events and lowered by the
            /// frame-height check.
            /// </summary>
            public static readonly DependencyProperty lineRangeEndProperty = DependencyProperty.Register("lineRangeEnd", typeof(int), typeof(General_VideoTools_CommonSettings_MonitorDependencyObject), new FrameworkPropertyMetadata(OnLineRangeEndChanged));

            private static void OnLineRangeEndChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                General_VideoTools_CommonSettings_MonitorDependencyObject myClassInstance = d as General_VideoTools_CommonSettings_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("lineRangeEnd");
            }


            public int lineRangeEnd
            {
                get
                {
                    return (int)this.GetValue(lineRangeEndProperty);
                }
                set
                {
                    if (lineRangeEnd == value) return;

                    this.SetValue(lineRangeEndProperty, value);
                    OnPropertyChanged("lineRangeEnd");
                }
            }


        }

        #endregion





        #region Timeline_MonitorDependencyObject

        /// <summary>
        /// Binding target for the two flags under data.timeline. Its handler switches error logging
        /// on the player controller on or off and, unlike the scope handlers, does not save
        /// settings.
        /// </summary>
        public class Timeline_MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            public virtual void OnPropertyChanged(String propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }


            /// <summary>
            /// Setting of asset QC errors log to timeline - Waveforms
            /// </summary>

            public static readonly DependencyProperty assetsErrorsLogToTimeline_WaveformsProperty = DependencyProperty.Register("assetsErrorsLogToTimeline_Waveforms", typeof(bool), typeof(Timeline_MonitorDependencyObject), new FrameworkPropertyMetadata(OnAssetsErrorsLogToTimeline_WaveformsChanged));

            private static void OnAssetsErrorsLogToTimeline_WaveformsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                Timeline_MonitorDependencyObject myClassInstance = d as Timeline_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("assetsErrorsLogToTimeline_Waveforms");
            }


            /// <summary>
            /// Default false. A change to true leads to EnableWaveformLogError, and a change to
            /// false to DisableWaveformLogError.
            /// </summary>
            public bool assetsErrorsLogToTimeline_Waveforms
            {
                get
                {
                    return (bool)this.GetValue(assetsErrorsLogToTimeline_WaveformsProperty);
                }
                set
                {
                    if (assetsErrorsLogToTimeline_Waveforms == value) return;

                    this.SetValue(assetsErrorsLogToTimeline_WaveformsProperty, value);
                    OnPropertyChanged("assetsErrorsLogToTimeline_Waveforms");
                }
            }




            /// <summary>
            /// Setting of asset QC errors log to timeline - Vectorscope
            /// </summary>

            public static readonly DependencyProperty assetsErrorsLogToTimeline_VectorscopeProperty = DependencyProperty.Register("assetsErrorsLogToTimeline_Vectorscope", typeof(bool), typeof(Timeline_MonitorDependencyObject), new FrameworkPropertyMetadata(OnAssetsErrorsLogToTimeline_VectorscopeChanged));

            private static void OnAssetsErrorsLogToTimeline_VectorscopeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                Timeline_MonitorDependencyObject myClassInstance = d as Timeline_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("assetsErrorsLogToTimeline_Vectorscope");
            }


            /// <summary>
            /// Default false. The outer handler maps true and false to EnableVectorscopeLogError
            /// and DisableVectorscopeLogError.
            /// </summary>
            public bool assetsErrorsLogToTimeline_Vectorscope
            {
                get
                {
                    return (bool)this.GetValue(assetsErrorsLogToTimeline_VectorscopeProperty);
                }
                set
                {
                    if (assetsErrorsLogToTimeline_Vectorscope == value) return;

                    this.SetValue(assetsErrorsLogToTimeline_VectorscopeProperty, value);
                    OnPropertyChanged("assetsErrorsLogToTimeline_Vectorscope");
                }
            }


        }

        #endregion






        #region General_MonitorDependencyObject

        /// <summary>
        /// Binding target for the single flag data.general.enableAudioTracksMultiSelection. A
        /// change makes the controller re-handle its audio track selection before the settings are
        /// saved.
        /// </summary>
        public class General_MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            public virtual void OnPropertyChanged(String propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }


            /// <summary>
            /// Extreme Player - ENABLE SELECTION OF MULTIPLE AUDIO TRACKS
            /// </summary>

            public static readonly DependencyProperty enableAudioTracksMultiSelectionProperty = DependencyProperty.Register("enableAudioTracksMultiSelection", typeof(bool), typeof(General_MonitorDependencyObject), new FrameworkPropertyMetadata(OnEnableAudioTracksMultiSelectionChanged));

            private static void OnEnableAudioTracksMultiSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                General_MonitorDependencyObject myClassInstance = d as General_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("enableAudioTracksMultiSelection");
            }


            public bool enableAudioTracksMultiSelection
            {
                get
                {
                    return (bool)this.GetValue(enableAudioTracksMultiSelectionProperty);
                }
                set
                {
                    if (enableAudioTracksMultiSelection == value) return;

                    this.SetValue(enableAudioTracksMultiSelectionProperty, value);
                    OnPropertyChanged("enableAudioTracksMultiSelection");
                }
            }
        }

        #endregion

        #region AudioRouting_MonitorDependencyObject

        /// <summary>
        /// Binding target for data.audioRouting.pageSize and pageNo. Its handler only saves
        /// settings; neither value is passed to the player controller here.
        /// </summary>
        public class AudioRouting_MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            public virtual void OnPropertyChanged(String propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }


            /// <summary>
            /// Extreme Player - Page Size For Audio Routing Editor
            /// </summary>

            public static readonly DependencyProperty pageSizeProperty = DependencyProperty.Register("pageSize", typeof(int), typeof(AudioRouting_MonitorDependencyObject), new FrameworkPropertyMetadata(OnPageSizeChanged));

            private static void OnPageSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                AudioRouting_MonitorDependencyObject myClassInstance = d as AudioRouting_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("pageSize");
            }


            /// <summary>
            /// Default 0 until bound; no range is applied.
            /// </summary>
            public int pageSize
            {
                get
                {
                    return (int)this.GetValue(pageSizeProperty);
                }
                set
                {
                    if (pageSize == value) return;

                    this.SetValue(pageSizeProperty, value);
                    OnPropertyChanged("pageSize");
                }
            }

            /// <summary>
            /// Extreme Player - Page No For Audio Routing Editor
            /// </summary>

            public static readonly DependencyProperty pageNoProperty = DependencyProperty.Register("pageNo", typeof(int), typeof(AudioRouting_MonitorDependencyObject), new FrameworkPropertyMetadata(OnPageNoChanged));

            private static void OnPageNoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                AudioRouting_MonitorDependencyObject myClassInstance = d as AudioRouting_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("pageNo");
            }


            /// <summary>
            /// Default 0 until bound; nothing here keeps it within the page count implied by
            /// pageSize.
            /// </summary>
            public int pageNo
            {
                get
                {
                    return (int)this.GetValue(pageNoProperty);
                }
                set
                {
                    if (pageNo == value) return;

                    this.SetValue(pageNoProperty, value);
                    OnPropertyChanged("pageNo");
                }
            }
        }

        #endregion

        #region Subtitle_MonitorDependencyObject

        /// <summary>
        /// Binding target for data.subtitle.enableRememeberLastSelectedLiveCaptionTrackType. A
        /// change of the flag in either direction makes the controller save its last selected live
        /// caption track.
        /// </summary>
        public class Subtitle_MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            public virtual void OnPropertyChanged(String propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }


            /// <summary>
            /// Subtitle - Enable remeember the last selected live caption track type
            /// </summary>

            public static readonly DependencyProperty enableRememeberLastSelectedLiveCaptionTrackTypeProperty = DependencyProperty.Register("enableRememeberLastSelectedLiveCaptionTrackType", typeof(bool), typeof(Subtitle_MonitorDependencyObject), new FrameworkPropertyMetadata(OnEnableRememeberLastSelectedLiveCaptionTrackTypeChanged));

            private static void OnEnableRememeberLastSelectedLiveCaptionTrackTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                Subtitle_MonitorDependencyObject myClassInstance = d as Subtitle_MonitorDependencyObject;
                if (myClassInstance == null) return;

                myClassInstance.OnPropertyChanged("enableRememeberLastSelectedLiveCaptionTrackType");
            }


            public bool enableRememeberLastSelectedLiveCaptionTrackType
            {
                get
                {
                    return (bool)this.GetValue(enableRememeberLastSelectedLiveCaptionTrackTypeProperty);
                }
                set
                {
                    if (enableRememeberLastSelectedLiveCaptionTrackType == value) return;

                    this.SetValue(enableRememeberLastSelectedLiveCaptionTrackTypeProperty, value);
                    OnPropertyChanged("enableRememeberLastSelectedLiveCaptionTrackType");
                }
            }
        }

        #endregion



        /// <summary>
        /// Assigned once by the constructor, which dereferences it to subscribe to its _AXPlayer
        /// event. A null controller therefore fails construction, and the field is non-null in
        /// every handler of an instance whose constructor returned.
        /// </summary>
        AXPlayerController axPlayerController;
        /// <summary>
        /// Used only as the Source of every binding. The handlers read and write
        /// AppSettingsManager.Instance.data instead, so what the bindings watch and what the
        /// handlers change coincide only when the manager passed in is that instance.
        /// </summary>
        AppSettingsManager appSetMgr;

        /// <summary>
        /// Public binding targets, assigned inside the dispatcher callback; they stay null until
        /// the constructor's Invoke returns.
        /// </summary>
        public Waveforms_MonitorDependencyObject waveforms_MonitorDependencyObject;
        public Vectorscope_MonitorDependencyObject vectorscope_MonitorDependencyObject;
        public Spectrascope_MonitorDependencyObject spectrascope_MonitorDependencyObject;

        /// <summary>
        /// Common video-tools target; its values feed the synced scope settings.
        /// </summary>
        public General_VideoTools_CommonSettings_MonitorDependencyObject general_videoTools_CommonSettings_MonitorDependencyObject;
        public Timeline_MonitorDependencyObject timeline_MonitorDependencyObject;
        public General_MonitorDependencyObject general_MonitorDependencyObject;
        public AudioRouting_MonitorDependencyObject audioRouting_MonitorDependencyObject;
        public Subtitle_MonitorDependencyObject subtitle_MonitorDependencyObject;


        /// <summary>
        /// Order matters here. Every object is created and bound on the UI thread first, and only
        /// then are the handlers attached, so the values transferred by the initial bindings cause
        /// no save and no calls into the player. It requires a running WPF application, since
        /// Application.Current is dereferenced, and a controller whose _AXPlayer is already set.
        /// </summary>
        public AppSettingsChangedMonitor(AXPlayerController inAXPlayerController, AppSettingsManager inAppSettingsManager)
        {
            axPlayerController = inAXPlayerController;
            appSetMgr = inAppSettingsManager;


            // Dispatcher.Invoke is synchronous: it runs the lambda on the UI thread, inline when
            // the caller is already on it, and returns only when the lambda has finished. A
            // DependencyObject belongs to the thread that creates it, so creating the targets here
            // lets the bindings set their values on that thread. It also guarantees the fields are
            // assigned before the subscriptions below.
            Application.Current.Dispatcher.Invoke(() =>
            {
                #region waveforms_MonitorDependencyObject

                // Created before its bindings are set; each block below binds one property.
                waveforms_MonitorDependencyObject = new Waveforms_MonitorDependencyObject();

                {
                    // showErrors
                    {
                        // Each binding has an explicit Source and a path and no Mode, so it takes
                        // the property's default, which is one-way: values flow from the settings
                        // into this object and never back.
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        // The path is resolved step by step: appSetMgr.data, then .waveforms, then
                        // .showErrors. A path string is only checked at run time; a wrong segment
                        // leaves the property at its default and reports a binding error to trace
                        // output instead of throwing.
                        binding.Path = new PropertyPath("data.waveforms.showErrors");
                        // SetBinding transfers the current settings value at once; that first
                        // transfer reaches the change callback only if the value differs from the
                        // default.
                        BindingOperations.SetBinding(waveforms_MonitorDependencyObject, Waveforms_MonitorDependencyObject.showErrorsProperty, binding);
                    }

                    // errorBlackThresholdPerecent
                    {
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        binding.Path = new PropertyPath("data.waveforms.errorBlackThresholdPerecent");
                        BindingOperations.SetBinding(waveforms_MonitorDependencyObject, Waveforms_MonitorDependencyObject.errorBlackThresholdPerecentProperty, binding);
                    }

                    // errorWhiteThresholdPerecent
                    {
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        binding.Path = new PropertyPath("data.waveforms.errorWhiteThresholdPerecent");
                        BindingOperations.SetBinding(waveforms_MonitorDependencyObject, Waveforms_MonitorDependencyObject.errorWhiteThresholdPerecentProperty, binding);
                    }

                    // lineRangeMode
                    {
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        binding.Path = new PropertyPath("data.waveforms.lineRangeMode");
                        BindingOperations.SetBinding(waveforms_MonitorDependencyObject, Waveforms_MonitorDependencyObject.lineRangeModeProperty, binding);
                    }

                    // lineRangeStart
                    {
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        binding.Path = new PropertyPath("data.waveforms.lineRangeStart");
                        BindingOperations.SetBinding(waveforms_MonitorDependencyObject, Waveforms_MonitorDependencyObject.lineRangeStartProperty, binding);
                    }

                    // lineRangeEnd
                    {
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        binding.Path = new PropertyPath("data.waveforms.lineRangeEnd");
                        BindingOperations.SetBinding(waveforms_MonitorDependencyObject, Waveforms_MonitorDependencyObject.lineRangeEndProperty, binding);
                    }

                    // lineRangeSyncFromVideoToolsCommonSettings
                    {
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        binding.Path = new PropertyPath("data.waveforms.lineRangeSyncFromVideoToolsCommonSettings");
                        BindingOperations.SetBinding(waveforms_MonitorDependencyObject, Waveforms_MonitorDependencyObject.lineRangeSyncFromVideoToolsCommonSettingsProperty, binding);
                    }
                }

                #endregion


                #region vectorscope_MonitorDependencyObject

                // The vectorscope target is bound the same way, to paths under data.vectorscope.
                vectorscope_MonitorDependencyObject = new Vectorscope_MonitorDependencyObject();

                {
                    // showErrors
                    {
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        binding.Path = new PropertyPath("data.vectorscope.showErrors");
                        BindingOperations.SetBinding(vectorscope_MonitorDependencyObject, Vectorscope_MonitorDependencyObject.showErrorsProperty, binding);
                    }

                    // errorThresholdPerecent
                    {
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        binding.Path = new PropertyPath("data.vectorscope.errorThresholdPerecent");
                        BindingOperations.SetBinding(vectorscope_MonitorDependencyObject, Vectorscope_MonitorDependencyObject.errorThresholdPerecentProperty, binding);
                    }

                    // lineRangeMode
                    {
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        binding.Path = new PropertyPath("data.vectorscope.lineRangeMode");
                        BindingOperations.SetBinding(vectorscope_MonitorDependencyObject, Vectorscope_MonitorDependencyObject.lineRangeModeProperty, binding);
                    }

                    // lineRangeStart
                    {
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        binding.Path = new PropertyPath("data.vectorscope.lineRangeStart");
                        BindingOperations.SetBinding(vectorscope_MonitorDependencyObject, Vectorscope_MonitorDependencyObject.lineRangeStartProperty, binding);
                    }

                    // lineRangeEnd
                    {
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        binding.Path = new PropertyPath("data.vectorscope.lineRangeEnd");
                        BindingOperations.SetBinding(vectorscope_MonitorDependencyObject, Vectorscope_MonitorDependencyObject.lineRangeEndProperty, binding);
                    }

                    // lineRangeSyncFromVideoToolsCommonSettings
                    {
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        binding.Path = new PropertyPath("data.vectorscope.lineRangeSyncFromVideoToolsCommonSettings");
                        BindingOperations.SetBinding(vectorscope_MonitorDependencyObject, Vectorscope_MonitorDependencyObject.lineRangeSyncFromVideoToolsCommonSettingsProperty, binding);
                    }
                }

                #endregion



                #region spectrascope_MonitorDependencyObject

                // Spectrascope target, bound to paths under data.spectrascope.
                spectrascope_MonitorDependencyObject = new Spectrascope_MonitorDependencyObject();

                {
                    // showErrors
                    {
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        binding.Path = new PropertyPath("data.spectrascope.showErrors");
                        BindingOperations.SetBinding(spectrascope_MonitorDependencyObject, Spectrascope_MonitorDependencyObject.showErrorsProperty, binding);
                    }

                    // errorThresholdPerecent
                    {
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        binding.Path = new PropertyPath("data.spectrascope.errorThresholdPerecent");
                        BindingOperations.SetBinding(spectrascope_MonitorDependencyObject, Spectrascope_MonitorDependencyObject.errorThresholdPerecentProperty, binding);
                    }

                    // lineRangeMode
                    {
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        binding.Path = new PropertyPath("data.spectrascope.lineRangeMode");
                        BindingOperations.SetBinding(spectrascope_MonitorDependencyObject, Spectrascope_MonitorDependencyObject.lineRangeModeProperty, binding);
                    }

                    // lineRangeStart
                    {
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        binding.Path = new PropertyPath("data.spectrascope.lineRangeStart");
                        BindingOperations.SetBinding(spectrascope_MonitorDependencyObject, Spectrascope_MonitorDependencyObject.lineRangeStartProperty, binding);
                    }

                    // lineRangeEnd
                    {
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        binding.Path = new PropertyPath("data.spectrascope.lineRangeEnd");
                        BindingOperations.SetBinding(spectrascope_MonitorDependencyObject, Spectrascope_MonitorDependencyObject.lineRangeEndProperty, binding);
                    }

                    // lineRangeSyncFromVideoToolsCommonSettings
                    {
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        binding.Path = new PropertyPath("data.spectrascope.lineRangeSyncFromVideoToolsCommonSettings");
                        BindingOperations.SetBinding(spectrascope_MonitorDependencyObject, Spectrascope_MonitorDependencyObject.lineRangeSyncFromVideoToolsCommonSettingsProperty, binding);
                    }
                }

                #endregion








                // The common video-tools target has no sync flag; its four paths run one level
                // deeper, under data.general.videoTools_CommonSettings.
                general_videoTools_CommonSettings_MonitorDependencyObject = new General_VideoTools_CommonSettings_MonitorDependencyObject();

                {
                    // showLineRangeMarkers
                    {
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        binding.Path = new PropertyPath("data.general.videoTools_CommonSettings.showLineRangeMarkers");
                        BindingOperations.SetBinding(general_videoTools_CommonSettings_MonitorDependencyObject, General_VideoTools_CommonSettings_MonitorDependencyObject.showLineRangeMarkersProperty, binding);
                    }

                    // lineRangeMode
                    {
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        binding.Path = new PropertyPath("data.general.videoTools_CommonSettings.lineRangeMode");
                        BindingOperations.SetBinding(general_videoTools_CommonSettings_MonitorDependencyObject, General_VideoTools_CommonSettings_MonitorDependencyObject.lineRangeModeProperty, binding);
                    }

                    // lineRangeStart
                    {
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        binding.Path = new PropertyPath("data.general.videoTools_CommonSettings.lineRangeStart");
                        BindingOperations.SetBinding(general_videoTools_CommonSettings_MonitorDependencyObject, General_VideoTools_CommonSettings_MonitorDependencyObject.lineRangeStartProperty, binding);
                    }

                    // lineRangeEnd
                    {
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        binding.Path = new PropertyPath("data.general.videoTools_CommonSettings.lineRangeEnd");
                        BindingOperations.SetBinding(general_videoTools_CommonSettings_MonitorDependencyObject, General_VideoTools_CommonSettings_MonitorDependencyObject.lineRangeEndProperty, binding);
                    }
                }




                // Timeline flags, bound under data.timeline.
                timeline_MonitorDependencyObject = new Timeline_MonitorDependencyObject();

                {
                    // asset QC errors log to timeline - Waveforms
                    {
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        binding.Path = new PropertyPath("data.timeline.assetsErrorsLogToTimeline_Waveforms");
                        BindingOperations.SetBinding(timeline_MonitorDependencyObject, Timeline_MonitorDependencyObject.assetsErrorsLogToTimeline_WaveformsProperty, binding);
                    }

                    // asset QC errors log to timeline - Vectorscope
                    {
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        binding.Path = new PropertyPath("data.timeline.assetsErrorsLogToTimeline_Vectorscope");
                        BindingOperations.SetBinding(timeline_MonitorDependencyObject, Timeline_MonitorDependencyObject.assetsErrorsLogToTimeline_VectorscopeProperty, binding);
                    }
                }



                // General target with one path under data.general.
                general_MonitorDependencyObject = new General_MonitorDependencyObject();

                {
                    // enableAudioTracksMultiSelection
                    {
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        binding.Path = new PropertyPath("data.general.enableAudioTracksMultiSelection");
                        BindingOperations.SetBinding(general_MonitorDependencyObject, General_MonitorDependencyObject.enableAudioTracksMultiSelectionProperty, binding);
                    }
                }





                // Audio routing target with two int paths under data.audioRouting.
                audioRouting_MonitorDependencyObject = new AudioRouting_MonitorDependencyObject();

                {
                    // pageSize
                    {
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        binding.Path = new PropertyPath("data.audioRouting.pageSize");
                        BindingOperations.SetBinding(audioRouting_MonitorDependencyObject, AudioRouting_MonitorDependencyObject.pageSizeProperty, binding);
                    }

                    // pageNo
                    {
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        binding.Path = new PropertyPath("data.audioRouting.pageNo");
                        BindingOperations.SetBinding(audioRouting_MonitorDependencyObject, AudioRouting_MonitorDependencyObject.pageNoProperty, binding);
                    }
                }




                // Subtitle target, the last object created inside the dispatcher callback.
                subtitle_MonitorDependencyObject = new Subtitle_MonitorDependencyObject();

                {
                    // enableRememeberLastSelectedLiveCaptionTrackType
                    {
                        Binding binding = new Binding();
                        binding.Source = appSetMgr;
                        binding.Path = new PropertyPath("data.subtitle.enableRememeberLastSelectedLiveCaptionTrackType");
                        BindingOperations.SetBinding(subtitle_MonitorDependencyObject, Subtitle_MonitorDependencyObject.enableRememeberLastSelectedLiveCaptionTrackTypeProperty, binding);
                    }
                }
            });





            // Each subscription is preceded by a removal of the same handler. On a freshly created
            // object the removal finds nothing; the pair guarantees at most one subscription of
            // this handler on it.
            waveforms_MonitorDependencyObject.PropertyChanged -= Waveforms_MonitorDependencyObject_PropertyChanged;
            waveforms_MonitorDependencyObject.PropertyChanged += Waveforms_MonitorDependencyObject_PropertyChanged;


            vectorscope_MonitorDependencyObject.PropertyChanged -= Vectorscope_MonitorDependencyObject_PropertyChanged;
            vectorscope_MonitorDependencyObject.PropertyChanged += Vectorscope_MonitorDependencyObject_PropertyChanged;


            spectrascope_MonitorDependencyObject.PropertyChanged -= Spectrascope_MonitorDependencyObject_PropertyChanged;
            spectrascope_MonitorDependencyObject.PropertyChanged += Spectrascope_MonitorDependencyObject_PropertyChanged;






            // These handlers run on the UI thread, because the bindings that trigger them update
            // the dependency objects there.
            general_videoTools_CommonSettings_MonitorDependencyObject.PropertyChanged -= General_VideoTools_CommonSettings_MonitorDependencyObject_PropertyChanged;
            general_videoTools_CommonSettings_MonitorDependencyObject.PropertyChanged += General_VideoTools_CommonSettings_MonitorDependencyObject_PropertyChanged;






            timeline_MonitorDependencyObject.PropertyChanged -= Timeline_MonitorDependencyObject_PropertyChanged;
            timeline_MonitorDependencyObject.PropertyChanged += Timeline_MonitorDependencyObject_PropertyChanged;



            general_MonitorDependencyObject.PropertyChanged -= General_MonitorDependencyObject_PropertyChanged;
            general_MonitorDependencyObject.PropertyChanged += General_MonitorDependencyObject_PropertyChanged;




            audioRouting_MonitorDependencyObject.PropertyChanged -= AudioRouting_MonitorDependencyObject_PropertyChanged;
            audioRouting_MonitorDependencyObject.PropertyChanged += AudioRouting_MonitorDependencyObject_PropertyChanged;




            subtitle_MonitorDependencyObject.PropertyChanged -= Subtitle_MonitorDependencyObject_PropertyChanged;
            subtitle_MonitorDependencyObject.PropertyChanged += Subtitle_MonitorDependencyObject_PropertyChanged;

            // The player's marker event and the controller's PropertyChanged are shared with other
            // listeners. The removal before each addition only drops a delegate bound to this same
            // monitor instance, so a second monitor adds its own handlers rather than replacing
            // the first one's. The controller is cast to ObjectWithNotifyChanges to reach its
            // PropertyChanged event.
            axPlayerController._AXPlayer.LineRangeMarkerChangedEvent -= _AXPlayer_LineRangeMarkerChangedEvent;
            axPlayerController._AXPlayer.LineRangeMarkerChangedEvent += _AXPlayer_LineRangeMarkerChangedEvent;

            ((ObjectWithNotifyChanges)axPlayerController).PropertyChanged -= AxPlayerController_PropertyChanged;
            ((ObjectWithNotifyChanges)axPlayerController).PropertyChanged += AxPlayerController_PropertyChanged;
        }

        /// <summary>
        /// Reacts to the live-caption flag in both directions by asking the controller to save its
        /// last selected live caption track; it does not call saveAppSettings.
        /// </summary>
        private void Subtitle_MonitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "enableRememeberLastSelectedLiveCaptionTrackType")
            {
                axPlayerController.SaveLastSelectedLiveCaptionTrack();
            }
        }

        /// <summary>
        /// Both recognised names lead to the same save request, and any other name is ignored.
        /// Neither value is passed to the controller.
        /// </summary>
        private void AudioRouting_MonitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "pageSize")
            {
                saveAppSettings();
            }
            else if (e.PropertyName == "pageNo")
            {
                saveAppSettings();
            }
        }

        /// <summary>
        /// Lets the controller re-handle the audio track selection for the new flag first, then
        /// saves. This runs for both true and false.
        /// </summary>
        private void General_MonitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "enableAudioTracksMultiSelection")
            {
                axPlayerController.HandleAudioTracksSelection();
                saveAppSettings();
            }
        }

        /// <summary>
        /// Keeps stored end lines inside the current frame when the controller reports a new
        /// FrameHeight. Only end lines are lowered; if a binding reports such a write, the matching
        /// scope or common handler then lowers a start that lies above the new end.
        /// </summary>
        private void AxPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "FrameHeight")
            {
                int FrameHeight = axPlayerController.FrameHeight;
                // Without a loaded asset package, the new frame height is not applied, so stored
                // ranges stay as they are.
                if (axPlayerController.currentAssetPackage != null)
                {
                    // The last valid line index: a 1080-line frame gives 1079, and a 576-line
                    // frame gives 575. Math.Max keeps the result at 0 for a height of 0 or less
                    // instead of producing -1.
                    int maxAllowLine = Math.Max(FrameHeight - 1, 0);

                    AppSettings appSettings = AppSettingsManager.Instance.data;

                    // Collects the four checks, so that one save covers any number of adjustments.
                    bool needSave = false;

                    AppSettings.General.VideoTools_CommonSettings videoTools_CommonSettings = appSettings.general.videoTools_CommonSettings;
                    // Only ends above the last line change. For example, with maxAllowLine 575 an
                    // end of 1079 becomes 575, while an end of 300 is left alone.
                    if (maxAllowLine < videoTools_CommonSettings.lineRangeEnd)
                    {
                        videoTools_CommonSettings.lineRangeEnd = maxAllowLine;
                        needSave = true;
                    }


                    // Each scope's end is checked separately, because the scope may hold its own
                    // range rather than a synced copy.
                    AppSettings.Waveforms waveforms = appSettings.waveforms;
                    if (maxAllowLine < waveforms.lineRangeEnd)
                    {
                        waveforms.lineRangeEnd = maxAllowLine;
                        needSave = true;
                    }



                    AppSettings.Vectorscope vectorscope = appSettings.vectorscope;
                    if (maxAllowLine < vectorscope.lineRangeEnd)
                    {
                        vectorscope.lineRangeEnd = maxAllowLine;
                        needSave = true;
                    }


                    AppSettings.Spectrascope spectrascope = appSettings.spectrascope;
                    if (maxAllowLine < spectrascope.lineRangeEnd)
                    {
                        spectrascope.lineRangeEnd = maxAllowLine;
                        needSave = true;
                    }

                    // No save is requested when every end already fits the frame.
                    if (needSave)
                    {
                        saveAppSettings();
                    }
                }
            }
        }

        /// <summary>
        /// Single point through which every handler asks for a save. The write itself is left to
        /// AppSettingsManager.Instance.saveSettingsWithDelay, so changing the save policy for all
        /// handlers means changing only this call.
        /// </summary>
        private void saveAppSettings()
        {
            AppSettingsManager.Instance.saveSettingsWithDelay();
        }

        /// <summary>
        /// Handles a marker move reported by the player. A nonzero endmarker means the end marker,
        /// and zero means the start marker. The new line is written into the common video-tools
        /// settings and saved; no clamping against the other marker happens here.
        /// </summary>
        private void _AXPlayer_LineRangeMarkerChangedEvent(object sender, AxIrisVideoPlayerLib._DVideoPlayerEvents_LineRangeMarkerChangedEventEvent e)
        {
            // The event carries the flag as a number, so any nonzero value counts as the end
            // marker.
            bool endMarker = e.endmarker != 0;
            int line = e.line;

            // Writes go to the common settings, not to the dependency object. If the settings
            // notify, the binding brings the value back, and the common handler then pushes it to
            // the player and to synced scopes.
            AppSettings.General.VideoTools_CommonSettings videoTools_CommonSettings = AppSettingsManager.Instance.data.general.videoTools_CommonSettings;

            if (endMarker)
            {
                videoTools_CommonSettings.lineRangeEnd = line;
                saveAppSettings();
                return;
            }
            else
            {
                videoTools_CommonSettings.lineRangeStart = line;
                saveAppSettings();
                return;
            }
        }

        /// <summary>
        /// Dispatches on the notified name. Each branch reads the current value from
        /// AppSettingsManager.Instance.data rather than from the sender, saves, and copies the
        /// value to the matching waveform member of the controller. The start and end branches
        /// first adjust the other end of the range, and the sync branch copies the common range in.
        /// Those writes go to the settings and can return here as further notifications.
        /// </summary>
        private void Waveforms_MonitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            AppSettings appSettings = AppSettingsManager.Instance.data;
            if (e.PropertyName == "showErrors")
            {
                saveAppSettings();
                if (axPlayerController != null)
                {
                    axPlayerController.waveformShowErrors = appSettings.waveforms.showErrors;
                }
            }
            else if (e.PropertyName == "errorBlackThresholdPerecent")
            {
                saveAppSettings();
                if (axPlayerController != null)
                {
                    axPlayerController.waveformErrorBlackThresholdPercent = appSettings.waveforms.errorBlackThresholdPerecent;
                }
            }
            else if (e.PropertyName == "errorWhiteThresholdPerecent")
            {
                saveAppSettings();
                if (axPlayerController != null)
                {
                    axPlayerController.waveformErrorWhiteThresholdPercent = appSettings.waveforms.errorWhiteThresholdPerecent;
                }
            }
            else if (e.PropertyName == "lineRangeMode")
            {
                saveAppSettings();
                if (axPlayerController != null)
                {
                    axPlayerController.waveformLineRangeMode = appSettings.waveforms.lineRangeMode;
                }
            }
            else if (e.PropertyName == "lineRangeStart")
            {
                // Only Single mode keeps the end in step with a rising start; in other modes a
                // start beyond the end is left as is.
                if (appSettings.waveforms.lineRangeMode == LineRangeMode.Single)
                {
                    if (appSettings.waveforms.lineRangeEnd < appSettings.waveforms.lineRangeStart)
                    {
                        // Example: in Single mode with end 50, a new start of 100 raises the end
                        // to 100. The adjustment happens before the save, so the saved state
                        // already holds it.
                        appSettings.waveforms.lineRangeEnd = appSettings.waveforms.lineRangeStart;
                    }
                }
                saveAppSettings();
                if (axPlayerController != null)
                {
                    axPlayerController.waveformLineRangeStart = appSettings.waveforms.lineRangeStart;
                }
            }
            else if (e.PropertyName == "lineRangeEnd")
            {
                // Applies in every mode: a new end below the start lowers the start. For example,
                // start 200 and a new end of 150 give start 150.
                if (appSettings.waveforms.lineRangeEnd < appSettings.waveforms.lineRangeStart)
                {
                    appSettings.waveforms.lineRangeStart = appSettings.waveforms.lineRangeEnd;
                }
                saveAppSettings();
                if (axPlayerController != null)
                {
                    // Only the end is passed to the controller here; a start lowered above reaches
                    // it through the start branch once the settings report that write.
                    axPlayerController.waveformLineRangeEnd = appSettings.waveforms.lineRangeEnd;
                }
            }

            else if (e.PropertyName == "lineRangeSyncFromVideoToolsCommonSettings")
            {
                // The save is requested before the copy below. The copied mode, start and end
                // reach the controller only through the notifications their writes cause.
                saveAppSettings();
                // Turning sync off copies nothing; turning it on copies the common mode, start and
                // end, in that order.
                if (appSettings.waveforms.lineRangeSyncFromVideoToolsCommonSettings)
                {
                    appSettings.waveforms.lineRangeMode = appSettings.general.videoTools_CommonSettings.lineRangeMode;
                    appSettings.waveforms.lineRangeStart = appSettings.general.videoTools_CommonSettings.lineRangeStart;
                    appSettings.waveforms.lineRangeEnd = appSettings.general.videoTools_CommonSettings.lineRangeEnd;
                }
            }
        }


        /// <summary>
        /// Same dispatch as the waveform handler, applied to data.vectorscope and the vectorscope
        /// members of the controller, with a single errorThresholdPerecent in place of a black and
        /// white pair.
        /// </summary>
        private void Vectorscope_MonitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            AppSettings appSettings = AppSettingsManager.Instance.data;
            if (e.PropertyName == "showErrors")
            {
                saveAppSettings();
                if (axPlayerController != null)
                {
                    axPlayerController.vectorscopeShowErrors = appSettings.vectorscope.showErrors;
                }
            }
            else if (e.PropertyName == "errorThresholdPerecent")
            {
                saveAppSettings();
                if (axPlayerController != null)
                {
                    axPlayerController.vectorscopeErrorThresholdPercent = appSettings.vectorscope.errorThresholdPerecent;
                }
            }
            else if (e.PropertyName == "lineRangeMode")
            {
                saveAppSettings();
                if (axPlayerController != null)
                {
                    axPlayerController.vectorscopeLineRangeMode = appSettings.vectorscope.lineRangeMode;
                }
            }
            else if (e.PropertyName == "lineRangeStart")
            {
                // In Single mode, a start above the end drags the end up; other modes leave the
                // pair alone.
                if (appSettings.vectorscope.lineRangeMode == LineRangeMode.Single)
                {
                    if (appSettings.vectorscope.lineRangeEnd < appSettings.vectorscope.lineRangeStart)
                    {
                        appSettings.vectorscope.lineRangeEnd = appSettings.vectorscope.lineRangeStart;
                    }
                }
                saveAppSettings();
                if (axPlayerController != null)
                {
                    axPlayerController.vectorscopeLineRangeStart = appSettings.vectorscope.lineRangeStart;
                }
            }
            else if (e.PropertyName == "lineRangeEnd")
            {
                // In any mode, a lower end drags the start down to it. For example, start 40 and a
                // new end of 30 give start 30.
                if (appSettings.vectorscope.lineRangeEnd < appSettings.vectorscope.lineRangeStart)
                {
                    appSettings.vectorscope.lineRangeStart = appSettings.vectorscope.lineRangeEnd;
                }
                saveAppSettings();
                if (axPlayerController != null)
                {
                    axPlayerController.vectorscopeLineRangeEnd = appSettings.vectorscope.lineRangeEnd;
                }
            }

            else if (e.PropertyName == "lineRangeSyncFromVideoToolsCommonSettings")
            {
                // Saves, then copies the common range only when the flag has just become true.
                saveAppSettings();
                if (appSettings.vectorscope.lineRangeSyncFromVideoToolsCommonSettings)
                {
                    appSettings.vectorscope.lineRangeMode = appSettings.general.videoTools_CommonSettings.lineRangeMode;
                    appSettings.vectorscope.lineRangeStart = appSettings.general.videoTools_CommonSettings.lineRangeStart;
                    appSettings.vectorscope.lineRangeEnd = appSettings.general.videoTools_CommonSettings.lineRangeEnd;
                }
            }
        }



        /// <summary>
        /// Spectrascope counterpart of the two handlers above, writing to data.spectrascope and to
        /// the spectrascope members of the controller.
        /// </summary>
        private void Spectrascope_MonitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            AppSettings appSettings = AppSettingsManager.Instance.data;
            if (e.PropertyName == "showErrors")
            {
                saveAppSettings();
                if (axPlayerController != null)
                {
                    axPlayerController.spectrascopeShowErrors = appSettings.spectrascope.showErrors;
                }
            }
            else if (e.PropertyName == "errorThresholdPerecent")
            {
                saveAppSettings();
                if (axPlayerController != null)
                {
                    axPlayerController.spectrascopeErrorThresholdPercent = appSettings.spectrascope.errorThresholdPerecent;
                }
            }
            else if (e.PropertyName == "lineRangeMode")
            {
                saveAppSettings();
                if (axPlayerController != null)
                {
                    axPlayerController.spectrascopeLineRangeMode = appSettings.spectrascope.lineRangeMode;
                }
            }
            else if (e.PropertyName == "lineRangeStart")
            {
                // The end follows a rising start only in Single mode; for example, end 5 and a new
                // start of 12 give end 12.
                if (appSettings.spectrascope.lineRangeMode == LineRangeMode.Single)
                {
                    if (appSettings.spectrascope.lineRangeEnd < appSettings.spectrascope.lineRangeStart)
                    {
                        appSettings.spectrascope.lineRangeEnd = appSettings.spectrascope.lineRangeStart;
                    }
                }
                saveAppSettings();
                if (axPlayerController != null)
                {
                    axPlayerController.spectrascopeLineRangeStart = appSettings.spectrascope.lineRangeStart;
                }
            }
            else if (e.PropertyName == "lineRangeEnd")
            {
                // Whatever the mode, a new end below the start pulls the start down before saving.
                if (appSettings.spectrascope.lineRangeEnd < appSettings.spectrascope.lineRangeStart)
                {
                    appSettings.spectrascope.lineRangeStart = appSettings.spectrascope.lineRangeEnd;
                }
                saveAppSettings();

                if (axPlayerController != null)
                {
                    axPlayerController.spectrascopeLineRangeEnd = appSettings.spectrascope.lineRangeEnd;
                }
            }

            else if (e.PropertyName == "lineRangeSyncFromVideoToolsCommonSettings")
            {
                // The copy runs only when the flag is now true; clearing it leaves the
                // spectrascope range untouched.
                saveAppSettings();
                if (appSettings.spectrascope.lineRangeSyncFromVideoToolsCommonSettings)
                {
                    appSettings.spectrascope.lineRangeMode = appSettings.general.videoTools_CommonSettings.lineRangeMode;
                    appSettings.spectrascope.lineRangeStart = appSettings.general.videoTools_CommonSettings.lineRangeStart;
                    appSettings.spectrascope.lineRangeEnd = appSettings.general.videoTools_CommonSettings.lineRangeEnd;
                }
            }
        }

        /// <summary>
        /// Handles changes to the common video-tools settings. Each branch saves, pushes the value
        /// into the player's line-range marker members, and copies it into every scope whose
        /// lineRangeSyncFromVideoToolsCommonSettings is true.
        /// </summary>
        private void General_VideoTools_CommonSettings_MonitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            AppSettings appSettings = AppSettingsManager.Instance.data;
            if (e.PropertyName == "showLineRangeMarkers")
            {
                saveAppSettings();

                bool showLineRangeMarkers = appSettings.general.videoTools_CommonSettings.showLineRangeMarkers;

                // Shows or hides the markers directly, whatever the current mode.
                axPlayerController.showLineRangeMarkers = showLineRangeMarkers;

            }
            else if (e.PropertyName == "lineRangeMode")
            {
                saveAppSettings();

                LineRangeMode lineRangeMode = appSettings.general.videoTools_CommonSettings.lineRangeMode;
                axPlayerController.lineRangeMarkerMode = lineRangeMode;

                // Range and Single can show markers, but they turn them on only when
                // showLineRangeMarkers is set. With the flag off, the player's current visibility
                // is left untouched.
                if (lineRangeMode == LineRangeMode.Range || lineRangeMode == LineRangeMode.Single)
                {
                    if (appSettings.general.videoTools_CommonSettings.showLineRangeMarkers)
                    {
                        axPlayerController.showLineRangeMarkers = true;
                    }
                }
                else
                {
                    // Any other mode hides the markers, regardless of the flag.
                    axPlayerController.showLineRangeMarkers = false;
                }




                // Each scope copies the common mode only while its own sync flag is set; the three
                // checks are independent.
                if (appSettings.waveforms.lineRangeSyncFromVideoToolsCommonSettings)
                {
                    appSettings.waveforms.lineRangeMode = lineRangeMode;
                }


                if (appSettings.vectorscope.lineRangeSyncFromVideoToolsCommonSettings)
                {
                    appSettings.vectorscope.lineRangeMode = lineRangeMode;
                }


                if (appSettings.spectrascope.lineRangeSyncFromVideoToolsCommonSettings)
                {
                    appSettings.spectrascope.lineRangeMode = lineRangeMode;
                }
            }
            else if (e.PropertyName == "lineRangeStart")
            {
                // The end is raised to the start only in Single mode. Example: end 10 and a new
                // start of 25 give end 25.
                if (appSettings.general.videoTools_CommonSettings.lineRangeMode == LineRangeMode.Single)
                {
                    if (appSettings.general.videoTools_CommonSettings.lineRangeEnd < appSettings.general.videoTools_CommonSettings.lineRangeStart)
                    {
                        appSettings.general.videoTools_CommonSettings.lineRangeEnd = appSettings.general.videoTools_CommonSettings.lineRangeStart;
                    }
                }
                saveAppSettings();

                int lineRangeStart = appSettings.general.videoTools_CommonSettings.lineRangeStart;
                // The start marker is set from the settings value read after the adjustment above.
                axPlayerController.lineRangeStartMarker = lineRangeStart;



                // Synced scopes receive only the start here. An end raised above reaches them
                // through its own lineRangeEnd notification, if the settings report it.
                if (appSettings.waveforms.lineRangeSyncFromVideoToolsCommonSettings)
                {
                    appSettings.waveforms.lineRangeStart = lineRangeStart;
                }


                if (appSettings.vectorscope.lineRangeSyncFromVideoToolsCommonSettings)
                {
                    appSettings.vectorscope.lineRangeStart = lineRangeStart;
                }


                if (appSettings.spectrascope.lineRangeSyncFromVideoToolsCommonSettings)
                {
                    appSettings.spectrascope.lineRangeStart = lineRangeStart;
                }
            }
            else if (e.PropertyName == "lineRangeEnd")
            {
                // In every mode, an end below the start pulls the start down to it before saving.
                if (appSettings.general.videoTools_CommonSettings.lineRangeEnd < appSettings.general.videoTools_CommonSettings.lineRangeStart)
                {
                    appSettings.general.videoTools_CommonSettings.lineRangeStart = appSettings.general.videoTools_CommonSettings.lineRangeEnd;
                }
                saveAppSettings();

                int lineRangeEnd = appSettings.general.videoTools_CommonSettings.lineRangeEnd;
                // Pushes the end marker. A start lowered above reaches the start marker only
                // through its own notification.
                axPlayerController.lineRangeEndMarker = lineRangeEnd;


                // Synced scopes take the new end. Each write can then run that scope's own end
                // branch, which keeps its start at or below the end.
                if (appSettings.waveforms.lineRangeSyncFromVideoToolsCommonSettings)
                {
                    appSettings.waveforms.lineRangeEnd = lineRangeEnd;
                }


                if (appSettings.vectorscope.lineRangeSyncFromVideoToolsCommonSettings)
                {
                    appSettings.vectorscope.lineRangeEnd = lineRangeEnd;
                }


                if (appSettings.spectrascope.lineRangeSyncFromVideoToolsCommonSettings)
                {
                    appSettings.spectrascope.lineRangeEnd = lineRangeEnd;
                }
            }
        }


        /// <summary>
        /// Switches the controller's QC error logging to the timeline on or off for waveforms and
        /// vectorscope. It reads the flag from AppSettingsManager.Instance.data and requests no
        /// save.
        /// </summary>
        private void Timeline_MonitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            AppSettings.TimelineSettings timelineSettings = AppSettingsManager.Instance.data.timeline;

            if (e.PropertyName == "assetsErrorsLogToTimeline_Waveforms")
            {
                // True enables and false disables waveform error logging; the call is made on
                // every change of the flag.
                if (timelineSettings.assetsErrorsLogToTimeline_Waveforms)
                {
                    axPlayerController.EnableWaveformLogError();
                }
                else
                {
                    axPlayerController.DisableWaveformLogError();
                }
            }
            else if (e.PropertyName == "assetsErrorsLogToTimeline_Vectorscope")
            {
                // The same switch for vectorscope error logging.
                if (timelineSettings.assetsErrorsLogToTimeline_Vectorscope)
                {
                    axPlayerController.EnableVectorscopeLogError();
                }
                else
                {
                    axPlayerController.DisableVectorscopeLogError();
                }
            }

        }

    }
}
