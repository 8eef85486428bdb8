/*
 * Keeps the audio phase meter's saved settings, the player and the meter's docking panel in step.
 * The constructor first corrects the stored profiles, then builds a MonitorDependencyObject on the
 * UI dispatcher and binds its two dependency properties to the settings paths for audio source and
 * log scale. When either value changes, the monitor object raises PropertyChanged, and the manager
 * saves the settings and passes the value to AXPlayerController. While settings reload, that
 * handler is detached, and it is reattached after a fresh correction pass. Once the docking
 * manager is ready, player property changes and applied layouts refresh the panel title.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.Events;
using IXVELIO.ProgramPattern;
using System;
using System.Windows;
using System.Windows.Data;

namespace CommonControls.Code.MainPlayer.AudioPhaseMeterManager
{
    public class AudioPhaseMeterManager : Singleton<AudioPhaseMeterManager>, System.ComponentModel.INotifyPropertyChanged
    {
        #region Properties
        /// <summary>
        /// Holds the bound dependency object; it is created once in the constructor and its
        /// PropertyChanged is what drives saving and player updates.
        /// </summary>
        private MonitorDependencyObject _monitorDependencyObject;
        private MonitorDependencyObject monitorDependencyObject
        {
            get => _monitorDependencyObject;
            set
            {
                // Skips the assignment and the notification when the same or an equal object is
                // set again.
                if (object.Equals(_monitorDependencyObject, value)) return;
                _monitorDependencyObject = value;
                OnPropertyChanged(nameof(monitorDependencyObject));
            }
        }

        #endregion

        public AudioPhaseMeterManager()
        {
            var appSetMgr = AppSettingsManager.Instance;

            // Profiles are corrected against the current source's channel count before any
            // handlers are attached, so a save here starts no other work.
            appSettingsSelfCorrection();

            // Invoke runs synchronously on the UI thread, so the dependency object is created and
            // bound there, and it is already set when the handler below is attached.
            Application.Current.Dispatcher.Invoke(() =>
            {
                monitorDependencyObject = new MonitorDependencyObject();
                var converterBinding = new Binding
                {
                    Source = appSetMgr,
                    Path = new PropertyPath("data.audioPhaseMeter.audioSource")
                };
                // These dependency properties are registered without two-way defaults, so the
                // bindings are one-way: a settings change flows into the object and fires its
                // change callbacks.
                _ = BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.AudioSourceProperty, converterBinding);
                converterBinding = new Binding
                {
                    Source = appSetMgr,
                    Path = new PropertyPath("data.audioPhaseMeter.showInLogScale")
                };
                _ = BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.ShowInLogScaleProperty, converterBinding);
            });

            // Removing before adding keeps the handler subscribed at most once.
            this.monitorDependencyObject.PropertyChanged -= monitorDependencyObject_PropertyChanged;
            this.monitorDependencyObject.PropertyChanged += monitorDependencyObject_PropertyChanged;

            // Reload is bracketed: LoadDataBefore detaches the handler and LoadDataFinish
            // reattaches it.
            appSetMgr.LoadDataBefore -= Instance_LoadDataBefore;
            appSetMgr.LoadDataBefore += Instance_LoadDataBefore;
            appSetMgr.LoadDataFinish -= Instance_LoadDataFinish;
            appSetMgr.LoadDataFinish += Instance_LoadDataFinish;

            AXPlayerController axPlayerController = AXPlayerController.Instance();
            axPlayerController.DockingManagerReady -= axPlayerController_DockingManagerReady;
            axPlayerController.DockingManagerReady += axPlayerController_DockingManagerReady;
        }

        private void Instance_LoadDataBefore(object sender, EventArgs e)
        {
            // While data is replaced, updated binding values would otherwise trigger saves and
            // player calls partway through the load.
            this.monitorDependencyObject.PropertyChanged -= monitorDependencyObject_PropertyChanged;
        }

        private void Instance_LoadDataFinish(object sender, EventArgs e)
        {
            // Newly loaded profiles may not fit the current channel count, so they are corrected
            // and saved before change handling resumes.
            appSettingsSelfCorrection();

            this.monitorDependencyObject.PropertyChanged += monitorDependencyObject_PropertyChanged;
        }

        private void appSettingsSelfCorrection()
        {
            var axPlayerController = AXPlayerController.Instance();
            var appSet = AppSettingsManager.Instance.data;
            var appSetAudioPhaseMeter = appSet.audioPhaseMeter;

            // Set when any profile reports a correction, so the settings are saved once at most,
            // however many profiles changed.
            var bRcoord = false;

            if (   (appSetAudioPhaseMeter.profiles != null)
                )
            {
                foreach ( var pf in appSetAudioPhaseMeter.profiles)
                {
                    // Every profile is checked, with no early exit, against the maximum channel
                    // count for the configured audio source, and a true result marks that a save
                    // is needed.
                    if ( pf.SelfDataCorrection( axPlayerController.GetMaximumAudioChannelCount( appSetAudioPhaseMeter.audioSource)))
                    {
                        bRcoord = true;
                    }
                }
            }
            // With null profiles or no corrections, nothing is saved.
            if (bRcoord)
            {
                appSet.Save();
            }
        }
        private void monitorDependencyObject_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var appSet = AppSettingsManager.Instance.data;
            var appSetAudioPhaseMeter = appSet.audioPhaseMeter;
            var axPlayerController = AXPlayerController.Instance();

            if (e.PropertyName == nameof(MonitorDependencyObject.AudioSource))
            {
                // The new source is saved first and then sent to the player. The maximum channel
                // count depends on the source, so profiles are corrected again afterwards.
                appSet.Save();
                axPlayerController.SetAudioPhaseMeterAudioSource(appSetAudioPhaseMeter.audioSource);

                appSettingsSelfCorrection();
            }
            else if (e.PropertyName == nameof(MonitorDependencyObject.ShowInLogScale))
            {
                appSet.Save();
                // Log scale needs only a save and a push to the player; profiles do not depend on
                // it.
                axPlayerController.audioPhaseMeterShowLogScale = appSetAudioPhaseMeter.showInLogScale;
            }
        }
        private void axPlayerController_DockingManagerReady(object sender, EventArgs e)
        {
            // Listens to the player's PropertyChanged through the helper, replacing any earlier
            // handler, so repeated ready events do not stack handlers.
            ExWeakEventManagerHelper.RemoveAndAddHandler<AXPlayerController, System.ComponentModel.PropertyChangedEventArgs>(AXPlayerController.Instance(),
                    nameof(AXPlayerController.PropertyChanged), axPlayerController_PropertyChanged);

            // The panel exists once docking is ready, so its title is set at once rather than
            // waiting for a player change.
            UpdateToolWindowTitle();


            MainDockingManager mdm = MainDockingManager.Instance();
            // An applied layout can give the panel a new title, so the audio title is applied
            // again after each layout.
            mdm.LayoutApplied -= Mdm_LayoutApplied;
            mdm.LayoutApplied += Mdm_LayoutApplied;

        }

        private void axPlayerController_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var axPlayerController = AXPlayerController.Instance();
            // Only a change to whether the meter's source comes from input affects the title;
            // other player properties are ignored.
            if (e.PropertyName == nameof(AXPlayerController.audioPhaseMeterSourceFromInput))
            {
                UpdateToolWindowTitle();
            }
        }

        private void Mdm_LayoutApplied(object sender, EventArgs e)
        {
            UpdateToolWindowTitle();
        }

        private void UpdateToolWindowTitle()
        {
            var axPlayerController = AXPlayerController.Instance();
            MainDockingManager mdm = MainDockingManager.Instance();
            // Looks up the audio phase meter panel and sets its title from the player's
            // audioPhaseMeterSourceFromInput flag.
            var thisTool = mdm.GetPanel(MainDockingManager.AppDockPanel.PanelID.AudioPhaseMeter);
            mdm.SetToolWindowTitle_ForAudio(thisTool, axPlayerController.audioPhaseMeterSourceFromInput);

        }

        /// <summary>
        /// Keeps the event's delegate field out of serialization.
        /// </summary>
        [field: NonSerialized]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

    }

    /// <summary>
    /// Turns the two bound dependency properties into PropertyChanged events that plain handlers
    /// can subscribe to.
    /// </summary>
    public class MonitorDependencyObject : DependencyObject, System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The change callback fires on every value change, including ones that come through the
        /// binding, which is how settings edits reach the manager.
        /// </summary>
        public static readonly DependencyProperty AudioSourceProperty = DependencyProperty.Register(nameof(AudioSource), typeof(AXPlayerController.AudioSource), typeof(MonitorDependencyObject), new FrameworkPropertyMetadata(OnAudioSourcePropertyChanged));
        private static void OnAudioSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonitorDependencyObject mdo = d as MonitorDependencyObject;
            if (mdo == null)
                return;

            mdo.OnPropertyChanged(nameof(AudioSource));
        }

        public AXPlayerController.AudioSource AudioSource
        {
            get => (AXPlayerController.AudioSource)GetValue(AudioSourceProperty);
            set
            {
                // Setting an equal value returns early and raises no notification.
                if (AudioSource == value) return;
                SetValue(AudioSourceProperty, value);
                OnPropertyChanged(nameof(AudioSource));
            }
        }

        /// <summary>
        /// Works like AudioSourceProperty: the callback raises PropertyChanged for ShowInLogScale
        /// whenever the bound setting changes.
        /// </summary>
        public static readonly DependencyProperty ShowInLogScaleProperty = DependencyProperty.Register( nameof(ShowInLogScale), typeof(bool), typeof(MonitorDependencyObject), new FrameworkPropertyMetadata( OnShowInLogScalePropertyChanged));
        private static void OnShowInLogScalePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonitorDependencyObject mdo = d as MonitorDependencyObject;
            if (mdo == null)
                return;

            mdo.OnPropertyChanged(nameof(ShowInLogScale));
        }

        public bool ShowInLogScale
        {
            get => (bool)GetValue(ShowInLogScaleProperty);
            set
            {
                if (ShowInLogScale == value) return;
                SetValue(ShowInLogScaleProperty, value);
                OnPropertyChanged(nameof(ShowInLogScale));
            }
        }
    }
}
