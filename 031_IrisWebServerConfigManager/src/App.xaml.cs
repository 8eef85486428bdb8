using System.Windows;
using System.Windows.Threading;
using IXVELIO.WPF.Commands;
using IrisWebServerLibrary;
using IrisWebServerLibrary.Service;
using System.Windows.Controls;
using IXVELIO.ProgramPattern;
using System.Collections.Concurrent;

namespace IrisWebServerConfigManager
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
