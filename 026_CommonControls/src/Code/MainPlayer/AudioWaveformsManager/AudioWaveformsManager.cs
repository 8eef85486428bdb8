/*
 * Mirrors the audio-waveform settings held by the application settings manager onto a WPF
 * dependency object, then saves and forwards each change to the player controller. The manager
 * singleton builds a MonitorDependencyObject on the UI thread and binds each of its dependency
 * properties to one settings path. When a bound value changes, the property's static callback
 * raises PropertyChanged with the property's name, and the manager's handler picks the branch for
 * that name. That branch saves the settings and, for most names, copies the new value to the
 * matching player-controller member. Separately, the manager keeps the audio-waveforms tool window
 * title in step with the player's input and channel-mapping state once docking is ready.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

using IXVELIO.ProgramPattern;
using System.Windows.Data;


namespace CommonControls.Code.MainPlayer.AudioWaveformsManager
{
    /// <summary>
    /// Singleton that owns the monitor object and the event wiring; all of its work is set up in
    /// the constructor and then driven by events.
    /// </summary>
    public class AudioWaveformsManager : Singleton<AudioWaveformsManager>, INotifyPropertyChanged
    {
        /// <summary>
        /// The setter raises this class's own PropertyChanged only when the new instance differs
        /// from the current one by Equals, so assigning the same object twice notifies once.
        /// </summary>
        private MonitorDependencyObject monitorDependencyObject
        {
            get => _monitorDependencyObject;
            set
            {
                if ( Equals( _monitorDependencyObject, value ) )
                    return;
                _monitorDependencyObject = value;
                OnPropertyChanged( "monitorDependencyObject" );
            }
        }
        private MonitorDependencyObject _monitorDependencyObject;

        /// <summary>
        /// Subscription order matters: the bindings must exist before PropertyChanged is hooked,
        /// and the load events unhook and rehook that same handler.
        /// </summary>
        public AudioWaveformsManager()
        {
            var appSetMgr = ApplicationSettings.AppSettingsManager.Instance;

            // A DependencyObject belongs to the thread that creates it, and bindings attach to it
            // on that thread, so creation and binding both run synchronously on the application's
            // dispatcher.
            Application.Current.Dispatcher.Invoke( ( ) =>
            {
                monitorDependencyObject = new MonitorDependencyObject();

                // Each binding takes its source from the settings manager and its path from
                // data.audioWaveforms. No mode is set, and these properties are not registered to
                // bind two-way by default, so values flow from the settings into the monitor
                // object.
                var binding = new Binding();
                binding.Source = appSetMgr;
                binding.Path = new PropertyPath( "data.audioWaveforms.audioSource" );
                BindingOperations.SetBinding( monitorDependencyObject, MonitorDependencyObject.AudioSourceProperty, binding );

                binding = new Binding();
                binding.Source = appSetMgr;
                binding.Path = new PropertyPath( "data.audioWaveforms.showInLogScale" );
                BindingOperations.SetBinding( monitorDependencyObject, MonitorDependencyObject.ShowInLogScaleProperty, binding );

                binding = new Binding();
                binding.Source = appSetMgr;
                binding.Path = new PropertyPath( "data.audioWaveforms.showLoudnessPanel" );
                BindingOperations.SetBinding( monitorDependencyObject, MonitorDependencyObject.ShowLoudnessPanelProperty, binding );

                binding = new Binding();
                binding.Source = appSetMgr;
                binding.Path = new PropertyPath( "data.audioWaveforms.showLoudnessOverlay" );
                BindingOperations.SetBinding( monitorDependencyObject, MonitorDependencyObject.ShowLoudnessOverlayProperty, binding );

                binding = new Binding();
                binding.Source = appSetMgr;
                binding.Path = new PropertyPath( "data.audioWaveforms.levelRangeMin" );
                BindingOperations.SetBinding( monitorDependencyObject, MonitorDependencyObject.LevelRangeMinProperty, binding );

                binding = new Binding();
                binding.Source = appSetMgr;
                binding.Path = new PropertyPath( "data.audioWaveforms.levelRangeMax" );
                BindingOperations.SetBinding( monitorDependencyObject, MonitorDependencyObject.LevelRangeMaxProperty, binding );

                binding = new Binding();
                binding.Source = appSetMgr;
                binding.Path = new PropertyPath( "data.audioWaveforms.waveformColor1" );
                BindingOperations.SetBinding( monitorDependencyObject, MonitorDependencyObject.WaveformColor1Property, binding );

                binding = new Binding();
                binding.Source = appSetMgr;
                binding.Path = new PropertyPath( "data.audioWaveforms.waveformColor2" );
                BindingOperations.SetBinding( monitorDependencyObject, MonitorDependencyObject.WaveformColor2Property, binding );

                binding = new Binding();
                binding.Source = appSetMgr;
                // The settings path is spelled autoStartLoudenssMeasurement, as on the settings
                // object; the target is the AutoStartLoudnessMeasurement property.
                binding.Path = new PropertyPath( "data.audioWaveforms.autoStartLoudenssMeasurement" );
                BindingOperations.SetBinding( monitorDependencyObject, MonitorDependencyObject.AutoStartLoudnessMeasurementProperty, binding );
            } );


            // Each subscription is removed before it is added, so running this code again leaves
            // exactly one handler rather than a duplicate.
            monitorDependencyObject.PropertyChanged -= monitorDependencyObject_PropertyChanged;
            monitorDependencyObject.PropertyChanged += monitorDependencyObject_PropertyChanged;

            // These two handlers detach the change handler while settings are being loaded and
            // reattach it afterwards.
            appSetMgr.LoadDataBefore -= Instance_LoadDataBefore;
            appSetMgr.LoadDataBefore += Instance_LoadDataBefore;
            appSetMgr.LoadDataFinish -= Instance_LoadDataFinish;
            appSetMgr.LoadDataFinish += Instance_LoadDataFinish;

            // The docking manager may not be ready yet, so title handling waits for its ready
            // event instead of running here.
            var axPlayerController = Data.AXPlayerController.Instance(null);
            axPlayerController.DockingManagerReady -= axPlayerController_DockingManagerReady;
            axPlayerController.DockingManagerReady += axPlayerController_DockingManagerReady;
        }

        /// <summary>
        /// While detached, values pushed through the bindings during a load still update the
        /// monitor object, but they do not call Save or set anything on the player controller.
        /// </summary>
        private void Instance_LoadDataBefore( object sender, EventArgs e )
        {
            monitorDependencyObject.PropertyChanged -= monitorDependencyObject_PropertyChanged;
        }

        /// <summary>
        /// Reattaches only the handler; values that changed during the load are not replayed to the
        /// player controller here.
        /// </summary>
        private void Instance_LoadDataFinish( object sender, EventArgs e )
        {
            monitorDependencyObject.PropertyChanged += monitorDependencyObject_PropertyChanged;
        }

        /// <summary>
        /// Dispatches on the property name raised by MonitorDependencyObject, so those strings must
        /// match exactly, or the change is silently ignored. For example, if the setting
        /// levelRangeMin becomes -60, the binding sets LevelRangeMinProperty to -60, its callback
        /// raises "LevelRangeMin", and this method saves and sets audioWaveformLevelRangeMin to
        /// -60.
        /// </summary>
        private void monitorDependencyObject_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            // Values are read back from the settings object, not from the event arguments, since
            // the binding has already brought the two into agreement.
            var appSet = ApplicationSettings.AppSettingsManager.Instance.data;
            var appSetAW = appSet.audioWaveforms;

            var axPlayerController = Data.AXPlayerController.Instance( null );

            // In every branch Save runs before the player controller is updated.
            if ( e.PropertyName == "AudioSource" )
            {
                appSet.Save();
                axPlayerController.SetAudioWaveformsAudioSource( appSetAW.audioSource );
            }

            else if ( e.PropertyName == "ShowInLogScale" )
            {
                appSet.Save();
                axPlayerController.audioWaveformShowLogScale = appSetAW.showInLogScale;
            }

            else if ( e.PropertyName == "ShowLoudnessPanel" )
            {
                // This setting is only saved; this method pushes nothing to the player controller
                // for it.
                appSet.Save();
            }

            else if ( e.PropertyName == "ShowLoudnessOverlay" )
            {
                appSet.Save();
                axPlayerController.audioWaveformShowLoudnessOverlay = appSetAW.showLoudnessOverlay;
            }

            else if ( e.PropertyName == "LevelRangeMin" )
            {
                appSet.Save();
                axPlayerController.audioWaveformLevelRangeMin = appSetAW.levelRangeMin;
            }

            else if ( e.PropertyName == "LevelRangeMax" )
            {
                appSet.Save();
                axPlayerController.audioWaveformLevelRangeMax = appSetAW.levelRangeMax;
            }

            else if ( e.PropertyName == "WaveformColor1" )
            {
                appSet.Save();
                axPlayerController.audioWaveformColor1 = appSetAW.waveformColor1;
            }

            else if ( e.PropertyName == "WaveformColor2" )
            {
                appSet.Save();
                axPlayerController.audioWaveformColor2 = appSetAW.waveformColor2;
            }

            else if ( e.PropertyName == "AutoStartLoudnessMeasurement" )
            {
                appSet.Save();
                axPlayerController.autoStartAudioWaveformMeasurement = appSetAW.autoStartLoudenssMeasurement;
            }
        }

        /// <summary>
        /// Runs once the docking manager exists; from then on the title follows player changes and
        /// layout changes.
        /// </summary>
        private void axPlayerController_DockingManagerReady( object sender, EventArgs e )
        {
            var axPlayerController = Data.AXPlayerController.Instance( null );
            // Replaces any earlier subscription through the weak-event helper, so a repeated ready
            // event does not stack handlers on the player controller's PropertyChanged.
            IXVELIO.Events.ExWeakEventManagerHelper.RemoveAndAddHandler<Data.AXPlayerController, PropertyChangedEventArgs>( axPlayerController, "PropertyChanged", axPlayerController_PropertyChanged );
            // Sets the title once immediately, because the relevant player state may have changed
            // before the subscription existed.
            UpdateToolWindowTitle();

            // The title is refreshed after a layout is applied, because applying a layout is one
            // of the three triggers for UpdateToolWindowTitle.
            var mdm = ApplicationSettings.MainDockingManager.Instance( null );
            mdm.LayoutApplied -= Mdm_LayoutApplied;
            mdm.LayoutApplied += Mdm_LayoutApplied;
        }

        void axPlayerController_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            var axPlayerController = Data.AXPlayerController.Instance( null );

            // Of the player controller's property changes, only these two names trigger a title
            // refresh; all others are ignored.
            if ( e.PropertyName == "audioWaveformShowInput" || e.PropertyName == "currentAudioWaveformsLoudnessChannelMapping" )
            {
                UpdateToolWindowTitle();
            }
        }

        private void Mdm_LayoutApplied( object sender, EventArgs e )
        {
            UpdateToolWindowTitle();
        }

        /// <summary>
        /// Looks up the audio-waveforms panel by its ID and passes the player's
        /// audioWaveformShowInput value to the docking manager, which sets the panel title.
        /// </summary>
        void UpdateToolWindowTitle()
        {
            var axPlayerController = Data.AXPlayerController.Instance( null );
            var mdm = ApplicationSettings.MainDockingManager.Instance( null );
            var dockingPanel = mdm.GetPanel( ApplicationSettings.MainDockingManager.AppDockPanel.PanelID.AudioWaveforms );

            mdm.SetToolWindowTitle_ForAudio( dockingPanel, axPlayerController.audioWaveformShowInput );
        }

        /// <summary>
        /// The attribute targets the compiler-generated backing field of the event, so handlers are
        /// excluded if this object is serialized.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged( string propertyName )
        {
            PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
        }
    }

    /// <summary>
    /// Each registered property follows the same pattern: a static change callback raises
    /// PropertyChanged with the property's own name. Until a binding supplies a value, each
    /// property holds its type's default, such as false or 0.
    /// </summary>
    public class MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// AudioWaveformsManager's handler is the subscriber that turns these notifications into
        /// saves and player updates.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged( string propertyName )
        {
            PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
        }

        /// <summary>
        /// The property is registered with only a change callback and no default value. The
        /// callback runs only when the effective value actually changes.
        /// </summary>
        public static readonly DependencyProperty AudioSourceProperty =
            DependencyProperty.Register( "AudioSource", typeof( Data.AXPlayerController.AudioSource ), typeof( MonitorDependencyObject ), new FrameworkPropertyMetadata( new PropertyChangedCallback( OnAudioSourcePropertyChanged ) ) );
        /// <summary>
        /// Bindings write through SetValue directly and never call the CLR setter, so this callback
        /// is how binding-driven changes reach PropertyChanged subscribers.
        /// </summary>
        private static void OnAudioSourcePropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var control = d as MonitorDependencyObject;
            if( control == null )
                return;
            // The name raised here must match the string tested in AudioWaveformsManager's change
            // handler.
            control.OnPropertyChanged( "AudioSource" );
        }
        public Data.AXPlayerController.AudioSource AudioSource
        {
            get { return (Data.AXPlayerController.AudioSource)GetValue( AudioSourceProperty ); }
            set
            {
                // Returns early when the value is unchanged, so no SetValue call and no
                // notification happen.
                if ( AudioSource == value ) return;
                SetValue( AudioSourceProperty, value );
                OnPropertyChanged( "AudioSource" );
            }
        }

        public static readonly DependencyProperty ShowInLogScaleProperty =
            DependencyProperty.Register( "ShowInLogScale", typeof( bool ), typeof( MonitorDependencyObject ), new FrameworkPropertyMetadata( new PropertyChangedCallback( OnShowInLogScalePropertyChanged ) ) );
        private static void OnShowInLogScalePropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var control = d as MonitorDependencyObject;
            if( control == null )
                return;
            control.OnPropertyChanged( "ShowInLogScale" );
        }
        public bool ShowInLogScale
        {
            get { return (bool)GetValue( ShowInLogScaleProperty ); }
            set
            {
                if ( ShowInLogScale == value ) return;
                SetValue( ShowInLogScaleProperty, value );
                OnPropertyChanged( "ShowInLogScale" );
            }
        }

        public static readonly DependencyProperty ShowLoudnessPanelProperty =
            DependencyProperty.Register( "ShowLoudnessPanel", typeof( bool ), typeof( MonitorDependencyObject ), new FrameworkPropertyMetadata( new PropertyChangedCallback( OnShowLoudnessPanelPropertyChanged ) ) );
        private static void OnShowLoudnessPanelPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var control = d as MonitorDependencyObject;
            if( control == null )
                return;
            control.OnPropertyChanged( "ShowLoudnessPanel" );
        }
        public bool ShowLoudnessPanel
        {
            get { return (bool)GetValue( ShowLoudnessPanelProperty ); }
            set
            {
                if ( ShowLoudnessPanel == value ) return;
                SetValue( ShowLoudnessPanelProperty, value );
                OnPropertyChanged( "ShowLoudnessPanel" );
            }
        }

        public static readonly DependencyProperty ShowLoudnessOverlayProperty =
            DependencyProperty.Register( "ShowLoudnessOverlay", typeof( bool ), typeof( MonitorDependencyObject ), new FrameworkPropertyMetadata( new PropertyChangedCallback( OnShowLoudnessOverlayPropertyChanged ) ) );
        private static void OnShowLoudnessOverlayPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var control = d as MonitorDependencyObject;
            if( control == null )
                return;
            control.OnPropertyChanged( "ShowLoudnessOverlay" );
        }
        public bool ShowLoudnessOverlay
        {
            get { return (bool)GetValue( ShowLoudnessOverlayProperty ); }
            set
            {
                if ( ShowLoudnessOverlay == value ) return;
                SetValue( ShowLoudnessOverlayProperty, value );
                OnPropertyChanged( "ShowLoudnessOverlay" );
            }
        }

        /// <summary>
        /// Holds the lower level bound as an int, copied to the player controller's
        /// audioWaveformLevelRangeMin on change.
        /// </summary>
        public static readonly DependencyProperty LevelRangeMinProperty =
            DependencyProperty.Register( "LevelRangeMin", typeof( int ), typeof( MonitorDependencyObject ), new FrameworkPropertyMetadata( new PropertyChangedCallback( OnLevelRangeMinPropertyChanged ) ) );
        private static void OnLevelRangeMinPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var control = d as MonitorDependencyObject;
            if( control == null )
                return;
            control.OnPropertyChanged( "LevelRangeMin" );
        }
        public int LevelRangeMin
        {
            get { return (int)GetValue( LevelRangeMinProperty ); }
            set
            {
                if ( LevelRangeMin == value ) return;
                SetValue( LevelRangeMinProperty, value );
                OnPropertyChanged( "LevelRangeMin" );
            }
        }

        /// <summary>
        /// Holds the upper level bound as an int. The code does not check it against LevelRangeMin.
        /// </summary>
        public static readonly DependencyProperty LevelRangeMaxProperty =
            DependencyProperty.Register( "LevelRangeMax", typeof( int ), typeof( MonitorDependencyObject ), new FrameworkPropertyMetadata( new PropertyChangedCallback( OnLevelRangeMaxPropertyChanged ) ) );
        private static void OnLevelRangeMaxPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var control = d as MonitorDependencyObject;
            if( control == null )
                return;
            control.OnPropertyChanged( "LevelRangeMax" );
        }
        public int LevelRangeMax
        {
            get { return (int)GetValue( LevelRangeMaxProperty ); }
            set
            {
                if ( LevelRangeMax == value ) return;
                SetValue( LevelRangeMaxProperty, value );
                OnPropertyChanged( "LevelRangeMax" );
            }
        }

        /// <summary>
        /// Waveform colours are System.Windows.Media.Color values. Color is a struct, so the
        /// equality test in the setter compares colour channels.
        /// </summary>
        public static readonly DependencyProperty WaveformColor1Property =
            DependencyProperty.Register( "WaveformColor1", typeof( Color ), typeof( MonitorDependencyObject ), new FrameworkPropertyMetadata( new PropertyChangedCallback( OnWaveformColor1PropertyChanged ) ) );
        private static void OnWaveformColor1PropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var control = d as MonitorDependencyObject;
            if( control == null )
                return;
            control.OnPropertyChanged( "WaveformColor1" );
        }
        public Color WaveformColor1
        {
            get { return (Color)GetValue( WaveformColor1Property ); }
            set
            {
                if ( WaveformColor1 == value ) return;
                SetValue( WaveformColor1Property, value );
                OnPropertyChanged( "WaveformColor1" );
            }
        }

        public static readonly DependencyProperty WaveformColor2Property =
            DependencyProperty.Register( "WaveformColor2", typeof( Color ), typeof( MonitorDependencyObject ), new FrameworkPropertyMetadata( new PropertyChangedCallback( OnWaveformColor2PropertyChanged ) ) );
        private static void OnWaveformColor2PropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var control = d as MonitorDependencyObject;
            if( control == null )
                return;
            control.OnPropertyChanged( "WaveformColor2" );
        }
        public Color WaveformColor2
        {
            get { return (Color)GetValue( WaveformColor2Property ); }
            set
            {
                if ( WaveformColor2 == value ) return;
                SetValue( WaveformColor2Property, value );
                OnPropertyChanged( "WaveformColor2" );
            }
        }

        /// <summary>
        /// The manager forwards this value to the player controller's
        /// autoStartAudioWaveformMeasurement member.
        /// </summary>
        public static readonly DependencyProperty AutoStartLoudnessMeasurementProperty =
            DependencyProperty.Register( "AutoStartLoudnessMeasurement", typeof( bool ), typeof( MonitorDependencyObject ), new FrameworkPropertyMetadata( new PropertyChangedCallback( OnAutoStartLoudnessMeasurementPropertyChanged ) ) );
        private static void OnAutoStartLoudnessMeasurementPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var control = d as MonitorDependencyObject;
            if( control == null )
                return;
            control.OnPropertyChanged( "AutoStartLoudnessMeasurement" );
        }
        /// <summary>
        /// Same guard-then-set pattern as the other properties, and likewise not used by the
        /// bindings, which write through SetValue.
        /// </summary>
        public bool AutoStartLoudnessMeasurement
        {
            get { return (bool)GetValue( AutoStartLoudnessMeasurementProperty ); }
            set
            {
                if ( AutoStartLoudnessMeasurement == value ) return;
                SetValue( AutoStartLoudnessMeasurementProperty, value );
                OnPropertyChanged( "AutoStartLoudnessMeasurement" );
            }
        }
    }
}
