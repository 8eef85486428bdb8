/*
 * Code-behind for the main application window; its constructor only loads the window's XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace IrisWebServerConfigManager
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
