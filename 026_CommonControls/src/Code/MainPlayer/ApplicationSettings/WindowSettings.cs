/*
 * Lets XAML set an attached Save property on a Window so that its placement persists across runs.
 * When the property becomes true, a WindowSettings is created and hooked to the window. The
 * placement is restored when the window's handle is created and stored when the window closes. It
 * is kept as an XML string in a per-window ApplicationSettingsBase subclass backed by
 * ARPSettingsProvider. GetBounds reads that XML back into a rectangle without a live handle.
 */
using System.ComponentModel;
using System.Configuration;
using System.Windows;
using System.Windows.Interop;
using System.Xml.Linq;
using IXVELIO.Windows;
using IXVELIO.XML;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    public class WindowSettings
    {
        #region fields
        #region Save
        /// <summary>
        /// The change callback is what attaches persistence; setting the value is all XAML needs to
        /// do.
        /// </summary>
        public static readonly DependencyProperty SaveProperty =
          DependencyProperty.RegisterAttached("Save",
                                              typeof(bool),
                                              typeof(WindowSettings),
                                              new FrameworkPropertyMetadata(
                                              new PropertyChangedCallback(OnSaveInvalidated)));
        #endregion
        #endregion

        #region private methods

        private Window window;
        public WindowApplicationSettings windowApplicationSettings;

        public WindowSettings(Window window)
        {
            this.window = window;
        }

        public static void SetSave(DependencyObject dependencyObject, bool enabled)
        {
            dependencyObject.SetValue(SaveProperty, enabled);
        }

        private static void OnSaveInvalidated(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            Window window = dependencyObject as Window;
            // Only a Window target with a true value attaches; other targets are ignored.
            if (window != null && (bool)e.NewValue)
            {
                // The new instance stays alive through the window's event subscriptions made in
                // Attach.
                WindowSettings settings = new WindowSettings(window);
                settings.Attach();
            }
        }

        protected virtual void LoadWindowState()
        {
            // Reloads first so the value read is the latest persisted one, not a cached copy.
            Settings.Reload();
            string state = Settings.stateXML;
            // SourceInitialized is the first point where the window has a native handle, and it
            // comes before the window is shown.
            WindowPlacement.SetPlacement(new WindowInteropHelper(window).Handle, state);
        }

        protected virtual void SaveWindowState()
        {
            // The handle still exists during Closing, so the current placement can be read.
            Settings.stateXML = WindowPlacement.GetPlacement(new WindowInteropHelper(window).Handle);
            Settings.Save();
        }

        private void Attach()
        {
            if (window != null)
            {
                window.SourceInitialized += window_SourceInitialized;
                window.Closing += window_Closing;
            }
        }


        private void window_SourceInitialized(object sender, System.EventArgs e)
        {
            LoadWindowState();
        }

        private void window_Closing(object sender, CancelEventArgs e)
        {
            SaveWindowState();
        }
        #endregion

        #region settings
        /// <summary>
        /// Created lazily through a virtual factory, so subclasses can supply their own settings
        /// type.
        /// </summary>
        [Browsable(false)]
        public WindowApplicationSettings Settings
        {
            get
            {
                if (windowApplicationSettings == null)
                {
                    windowApplicationSettings = CreateWindowApplicationSettingsInstance();
                }
                return windowApplicationSettings;
            }
        }

        [SettingsProvider(typeof(ARPSettingsProvider))]
        public class WindowApplicationSettings : System.Configuration.ApplicationSettingsBase
        {
            #region constructors
            public WindowApplicationSettings( WindowSettings windowSettings)
                    : base(windowSettings.window.GetType().ToString() + "_" + windowSettings.window.PersistId)
            {
                this.windowSettings = windowSettings;
            }
            #endregion

            private WindowSettings windowSettings;

            [global::System.Configuration.UserScopedSettingAttribute()]
            public string stateXML
            {
                get
                {
                    return ((string)(this["stateXML"]));
                }
                set
                {
                    // An unchanged value (ordinal comparison) causes no write and no
                    // PropertyChanged notification.
                    if (System.String.Equals(stateXML, value, System.StringComparison.Ordinal))
                    {
                        return;
                    }
                    this["stateXML"] = (value);
                    this.OnPropertyChanged(this, new PropertyChangedEventArgs("stateXML"));
                }
            }

        }

        protected virtual WindowApplicationSettings CreateWindowApplicationSettingsInstance()
        {
            return new WindowApplicationSettings(this);
        }

        #endregion

        #region pending move to other place.
        public Rect? GetBounds()
        {
            Settings.Reload();
            var xml = Settings.stateXML;
            // Returns null when no placement has been stored yet.
            if (xml == null || xml == "")
                return null;

            xml = xml.Replace(((char)65279).ToString(), "");

            // Parsing errors are not caught here; stripping namespaces lets the plain element
            // names below match.
            XDocument doc = XDocument.Parse(xml);
            doc.StripNamespace();
            XElement settings = doc.Element("WINDOWPLACEMENT");
            XElement normalPosition = settings.Element("normalPosition");
            double left = System.Convert.ToDouble(normalPosition.Element("Left").Value);
            double top = System.Convert.ToDouble(normalPosition.Element("Top").Value);
            double right = System.Convert.ToDouble(normalPosition.Element("Right").Value);
            double bottom = System.Convert.ToDouble(normalPosition.Element("Bottom").Value);
            // Width and height come from the edges; for example, Left 100 and Right 900 give a
            // width of 800.
            var bound = new Rect(left, top, right - left, bottom - top);
            int showCmd = System.Convert.ToInt32(settings.Element("showCmd").Value);
            if (showCmd == 3) // maximized.
            {
                // A maximized window takes the full bounds of the first monitor that intersects
                // its normal rectangle; if none intersects, the normal rectangle is returned.
                foreach (var monitor in IXVELIO.WPF.Screen.Monitor.AllMonitors)
                {
                    if (monitor.Bounds.IntersectsWith(bound))
                    {
                        bound = monitor.Bounds;
                        break;
                    }
                }
            }
            return bound;
        }
        #endregion
    }
}
