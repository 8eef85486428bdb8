using IXVELIO.WPF.Windows.RWindow;
using System.Windows;

namespace CommonControls.Controls.MainPlayer.Dialog.Curio
{
    /// <summary>
    /// The window the player opens for Curio search (AXPlayerController.OpenCurioDialog): it holds
    /// one CurioSearcher.
    /// </summary>
    public class CurioSearcherDialog : RWindow
    {
        public CurioSearcher curioSearcher { get; private set; }

        public CurioSearcherDialog()
        {
            Title = "Curio";
            Width = 1000;
            Height = 700;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            curioSearcher = new CurioSearcher();
            Content = curioSearcher;
        }
    }
}
