/*
 * Code-behind for an options page that, once loaded, hooks the Closing event of its host window
 * through a weak subscription and exposes PropertyChanged notification for bindings.
 */
using CommonControls.Code;
using CommonControls.Code.MainPlayer.Data;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.Options.Pages
{
    /// <summary>
    /// Logique d'interaction pour Annotations.xaml
    /// </summary>
    public partial class Annotations : UserControl, INotifyPropertyChanged
    {
        private Options option;
        /// <summary>
        /// Shared controller obtained at construction from AXPlayerController.Instance with a null
        /// argument.
        /// </summary>
        public CommonControls.Code.MainPlayer.Data.AXPlayerController axPlayerController = AXPlayerController.Instance(null);

        public Annotations()
        {
            this.Loaded += Load_Loaded;

            InitializeComponent();
        }

        private void Load_Loaded(object sender, RoutedEventArgs e)
        {
            // GetWindow returns null while the page is not hosted in a window, and then no Closing
            // handler is attached.
            Window window = Window.GetWindow(this);
            if(window != null)
            {
                // A weak subscription keeps the window's Closing event from holding this page
                // alive after the page is removed.
                WeakEventManager<Window, CancelEventArgs>.AddHandler(window, "Closing", Win_Closing);
            }
        }

        private void Win_Closing(object sender, CancelEventArgs e)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first keeps a concurrent unsubscribe from nulling it between
            // the check and the call.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
