/*
 * Options page code-behind that raises PropertyChanged through OnPropertyChanged. Its constructor
 * calls AXPlayerController.Instance() and discards the result, so only that call's side effects
 * matter, before InitializeComponent builds the page.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CommonControls.resources;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Controls.MainPlayer.Options.Pages
{
    public partial class StreamsPlayback : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The attribute targets the event's backing field, so subscribers are excluded when the
        /// control is serialized.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public StreamsPlayback()
        {
            // Get controller
            AXPlayerController.Instance();
            //--------------------

            InitializeComponent();
        }
    }
}
