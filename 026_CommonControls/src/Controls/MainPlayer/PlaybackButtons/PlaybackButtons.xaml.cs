/*
 * Code-behind for a bar of playback buttons: stop, rewind, play/pause, forward and eject. It
 * publishes a ComponentResourceKey for each of the control's styles, plus a GENERIC key per style
 * that the plain style extends. Each key is built on first read and cached in a static field. It
 * also exposes the player controller as a dependency property whose changes are announced through
 * INotifyPropertyChanged, from both the CLR setter and the dependency-property callback, so
 * bindings that rely on either mechanism refresh. The constructor only loads the XAML.
 */
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer.PlaybackButtons.AttachedProperty;
using IXVELIO.DataTypeHandle;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.PlaybackButtons
{
    /// <summary>
    /// Interaction logic for PlaybackButtons.xaml
    /// </summary>
    public partial class PlaybackButtons : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        //	GENERATED RESOURCE KEYS

        private static ResourceKey _RK_container;
        /// <summary>
        /// These static caches are shared by all instances; each stays null until its property's
        /// getter first runs.
        /// </summary>
        private static ResourceKey _RK_container_GENERIC;
        private static ResourceKey _RK_button;
        private static ResourceKey _RK_button_GENERIC;
        private static ResourceKey _RK_B_stop;
        private static ResourceKey _RK_B_stop_GENERIC;
        private static ResourceKey _RK_B_rewind;
        private static ResourceKey _RK_B_rewind_GENERIC;
        private static ResourceKey _RK_B_playPause;
        private static ResourceKey _RK_B_playPause_GENERIC;
        private static ResourceKey _RK_B_forward;
        private static ResourceKey _RK_B_forward_GENERIC;
        private static ResourceKey _RK_B_eject;
        private static ResourceKey _RK_B_eject_GENERIC;

        /// <summary>
        /// Resource key for using the style: 'PlaybackButtons/RK_container'. Extends: 'Container(RK_container_GENERIC)'.
        /// </summary>
        public static ResourceKey RK_container
        {
            get
            {
                // The first read stores a new ComponentResourceKey built from the owner type and
                // ID; later reads return the cached instance. ComponentResourceKey equality
                // compares type and ID, so any key with the same pair finds the same resource.
                return _RK_container == null
                    ? _RK_container = new ComponentResourceKey(typeof(PlaybackButtons), "RK_container")
                    : _RK_container as ComponentResourceKey;
            }
        }

        /// <summary>
        /// Resource key for using the style: 'PlaybackButtons/RK_container_GENERIC'. Extended by: 'PlaybackButtons/RK_container'.
        /// </summary>
        public static ResourceKey RK_container_GENERIC
        {
            get
            {
                // This key names the base style that RK_container extends, so its ID must stay
                // distinct from RK_container's ID or both would resolve to one resource.
                return _RK_container_GENERIC == null
                    ? _RK_container_GENERIC = new ComponentResourceKey(typeof(PlaybackButtons), "RK_container_GENERIC")
                    : _RK_container_GENERIC as ComponentResourceKey;
            }
        }

        /// <summary>
        /// Resource key for using the style: 'PlaybackButtons/RK_button'. Extends: 'Button(RK_button_GENERIC)'.
        /// </summary>
        public static ResourceKey RK_button
        {
            get
            {
                return _RK_button == null
                    ? _RK_button = new ComponentResourceKey(typeof(PlaybackButtons), "RK_button")
                    : _RK_button as ComponentResourceKey;
            }
        }

        /// <summary>
        /// Resource key for using the style: 'PlaybackButtons/RK_button_GENERIC'. Extended by: 'PlaybackButtons/RK_button'.
        /// </summary>
        public static ResourceKey RK_button_GENERIC
        {
            get
            {
                return _RK_button_GENERIC == null
                    ? _RK_button_GENERIC = new ComponentResourceKey(typeof(PlaybackButtons), "RK_button_GENERIC")
                    : _RK_button_GENERIC as ComponentResourceKey;
            }
        }

        /// <summary>
        /// Resource key for using the style: 'PlaybackButtons/RK_B_stop'. Extends: 'Button(RK_B_stop_GENERIC)'.
        /// </summary>
        public static ResourceKey RK_B_stop
        {
            get
            {
                // ID strings are literal and compared exactly. Changing one means lookups through
                // this key no longer find a resource keyed with the old string.
                return _RK_B_stop == null
                    ? _RK_B_stop = new ComponentResourceKey(typeof(PlaybackButtons), "RK_B_stop")
                    : _RK_B_stop as ComponentResourceKey;
            }
        }

        /// <summary>
        /// Resource key for using the style: 'PlaybackButtons/RK_B_stop_GENERIC'. Extended by: 'PlaybackButtons/RK_B_stop'.
        /// </summary>
        public static ResourceKey RK_B_stop_GENERIC
        {
            get
            {
                return _RK_B_stop_GENERIC == null
                    ? _RK_B_stop_GENERIC = new ComponentResourceKey(typeof(PlaybackButtons), "RK_B_stop_GENERIC")
                    : _RK_B_stop_GENERIC as ComponentResourceKey;
            }
        }

        /// <summary>
        /// Resource key for using the style: 'PlaybackButtons/RK_B_rewind'. Extends: 'Button(RK_B_rewind_GENERIC)'.
        /// </summary>
        public static ResourceKey RK_B_rewind
        {
            get
            {
                return _RK_B_rewind == null
                    ? _RK_B_rewind = new ComponentResourceKey(typeof(PlaybackButtons), "RK_B_rewind")
                    : _RK_B_rewind as ComponentResourceKey;
            }
        }

        /// <summary>
        /// Resource key for using the style: 'PlaybackButtons/RK_B_rewind_GENERIC'. Extended by: 'PlaybackButtons/RK_B_rewind'.
        /// </summary>
        public static ResourceKey RK_B_rewind_GENERIC
        {
            get
            {
                return _RK_B_rewind_GENERIC == null
                    ? _RK_B_rewind_GENERIC = new ComponentResourceKey(typeof(PlaybackButtons), "RK_B_rewind_GENERIC")
                    : _RK_B_rewind_GENERIC as ComponentResourceKey;
            }
        }

        /// <summary>
        /// Resource key for using the style: 'PlaybackButtons/RK_B_playPause'. Extends: 'Button(RK_B_playPause_GENERIC)'.
        /// </summary>
        public static ResourceKey RK_B_playPause
        {
            get
            {
                return _RK_B_playPause == null
                    ? _RK_B_playPause = new ComponentResourceKey(typeof(PlaybackButtons), "RK_B_playPause")
                    : _RK_B_playPause as ComponentResourceKey;
            }
        }

        /// <summary>
        /// Resource key for using the style: 'PlaybackButtons/RK_B_playPause_GENERIC'. Extended by: 'PlaybackButtons/RK_B_playPause'.
        /// </summary>
        public static ResourceKey RK_B_playPause_GENERIC
        {
            get
            {
                return _RK_B_playPause_GENERIC == null
                    ? _RK_B_playPause_GENERIC = new ComponentResourceKey(typeof(PlaybackButtons), "RK_B_playPause_GENERIC")
                    : _RK_B_playPause_GENERIC as ComponentResourceKey;
            }
        }

        /// <summary>
        /// Resource key for using the style: 'PlaybackButtons/RK_B_forward'. Extends: 'Button(RK_B_forward_GENERIC)'.
        /// </summary>
        public static ResourceKey RK_B_forward
        {
            get
            {
                return _RK_B_forward == null
                    ? _RK_B_forward = new ComponentResourceKey(typeof(PlaybackButtons), "RK_B_forward")
                    : _RK_B_forward as ComponentResourceKey;
            }
        }

        /// <summary>
        /// Resource key for using the style: 'PlaybackButtons/RK_B_forward_GENERIC'. Extended by: 'PlaybackButtons/RK_B_forward'.
        /// </summary>
        public static ResourceKey RK_B_forward_GENERIC
        {
            get
            {
                return _RK_B_forward_GENERIC == null
                    ? _RK_B_forward_GENERIC = new ComponentResourceKey(typeof(PlaybackButtons), "RK_B_forward_GENERIC")
                    : _RK_B_forward_GENERIC as ComponentResourceKey;
            }
        }

        /// <summary>
        /// Resource key for using the style: 'PlaybackButtons/RK_B_eject'. Extends: 'Button(RK_B_eject_GENERIC)'.
        /// </summary>
        public static ResourceKey RK_B_eject
        {
            get
            {
                return _RK_B_eject == null
                    ? _RK_B_eject = new ComponentResourceKey(typeof(PlaybackButtons), "RK_B_eject")
                    : _RK_B_eject as ComponentResourceKey;
            }
        }

        /// <summary>
        /// Resource key for using the style: 'PlaybackButtons/RK_B_eject_GENERIC'. Extended by: 'PlaybackButtons/RK_B_eject'.
        /// </summary>
        public static ResourceKey RK_B_eject_GENERIC
        {
            get
            {
                return _RK_B_eject_GENERIC == null
                    ? _RK_B_eject_GENERIC = new ComponentResourceKey(typeof(PlaybackButtons), "RK_B_eject_GENERIC")
                    : _RK_B_eject_GENERIC as ComponentResourceKey;
            }
        }
        #region INotifyPropertyChanged
        /// <summary>
        /// Handlers receive the property name as a string, so renaming axPlayerController also
        /// requires updating the literals passed to OnPropertyChanged below.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(String propertyName)
        {
            // The null-conditional call makes raising the event with no subscribers a no-op.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion //INotifyPropertyChanged

        #region properties
        public AXPlayerController axPlayerController
        {
            // Reads the effective dependency property value, which may come from a binding, a
            // style or a local value.
            get => (AXPlayerController)GetValue(axPlayerControllerProperty);

            set
            {
                // Skips SetValue and the notification when the new controller equals the current
                // one, so assigning the same instance again raises nothing.
                if (Object.Equals(axPlayerController, value))
                    return;

                // On an actual change, SetValue runs axPlayerControllerPropertyChanged, which
                // already raises PropertyChanged. The next line then raises it a second time.
                SetValue(axPlayerControllerProperty, value);
                OnPropertyChanged("axPlayerController");
            }
        }

        /// <summary>
        /// The default is null. Bindings and styles set this through the dependency property system
        /// and bypass the CLR setter, so for them the callback is the only notification path.
        /// </summary>
        public static readonly DependencyProperty axPlayerControllerProperty = DependencyProperty.Register(
            "axPlayerController",
            typeof(AXPlayerController),
            typeof(PlaybackButtons),
            new PropertyMetadata(
                defaultValue: null,
                propertyChangedCallback: axPlayerControllerPropertyChanged));
        /// <summary>
        /// WPF invokes this static callback with the changed instance; it only re-raises
        /// PropertyChanged on that owner.
        /// </summary>
        private static void axPlayerControllerPropertyChanged(System.Windows.DependencyObject element, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // The cast holds because the property is registered with PlaybackButtons as its owner
            // type.
            PlaybackButtons owner = (PlaybackButtons)element;
            owner.OnPropertyChanged("axPlayerController");
        }
        #endregion //properties

        public PlaybackButtons()
        {
            // Loads the companion XAML; this must run before any element named in it is used.
            this.InitializeComponent();
        }
    }
}
