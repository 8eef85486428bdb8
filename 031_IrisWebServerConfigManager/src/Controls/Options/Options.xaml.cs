/*
 * Code-behind for a user control that overrides its default style key, so that WPF looks up a
 * style keyed by the Options type. Its constructor loads the XAML, and OnPropertyChanged raises
 * PropertyChanged.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.ComponentModel;
using IXVELIO.WPF.Commands;

namespace IrisWebServerConfigManager.Controls.Options
{
    public partial class Options : UserControl, INotifyPropertyChanged
    {
        #region Properties
        #endregion
        #region Constructors
        static Options()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Options), new FrameworkPropertyMetadata(typeof(Options)));
        }

        public Options()
        {
            InitializeComponent();
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Does nothing when no handler is attached, so it can be called at any time.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        #endregion
    }
}
