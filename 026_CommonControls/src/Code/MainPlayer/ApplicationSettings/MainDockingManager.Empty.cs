using static CommonControls.Code.MainPlayer.Data.Subtitles;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.AvalonDock.Controls;
using Xceed.Wpf.AvalonDock.Layout;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    public partial class MainDockingManager : INotifyPropertyChanged
    {
    }
}
