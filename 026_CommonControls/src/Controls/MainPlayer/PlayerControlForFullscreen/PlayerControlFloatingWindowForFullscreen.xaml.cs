/*
 * A floating window shown over fullscreen playback. It fades in when UIisShown becomes true, and
 * fades out and then hides when UIisShown becomes false. The constructor applies the default style
 * resource and subscribes the window to its own PropertyChanged event, so setting UIisShown drives
 * the animation.
 */
using System.Windows;
using System.ComponentModel;
using IXVELIO.WPF.UI.Animation;

namespace CommonControls.Controls.MainPlayer.PlayerControlForFullscreen
{
    /// <summary>
    /// Interaction logic for PlayerControlFloatingWindowForFullscreen.xaml
    /// </summary>
    public partial class PlayerControlFloatingWindowForFullscreen : IXVELIO.WPF.Windows.WindowWndProc
    {
        #region public property UIisShown
        private bool _UIisShown = false;
        public bool UIisShown
        {
            get
            {
                return _UIisShown;
            }
            set
            {
                if (_UIisShown == value)
                    return;
                _UIisShown = value;
                OnPropertyChanged("UIisShown");
            }
        }
        #endregion

        public PlayerControlFloatingWindowForFullscreen()
        {
            this.SetResourceReference(StyleProperty, IXVELIO.WPF.Controls.ControlHelper.GetDefaultStyleKey(this));
            PropertyChanged += PlayerControlFloatingWindowForFullscreen_PropertyChanged;
            InitializeComponent();
        }

        /// <summary>
        /// Ignores the property name and acts on the current UIisShown value, so any raised
        /// property change replays the matching animation.
        /// </summary>
        private void PlayerControlFloatingWindowForFullscreen_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (UIisShown)
            {
                AnimationHelper.FadeIn(this, 100);
            }
            else
            {
                // Hide() is passed as the fade-out callback, so the window stops showing after the
                // animation and is not left fully transparent on screen.
                AnimationHelper.FadeOut(this, 100, false, ()=> { Hide(); });
            }
        }

        #region INotifyPropertyChanged member
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }


}
