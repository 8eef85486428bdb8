using System;
using System.Windows;

namespace CommonControls.Code.MainPlayer.Data
{
    /// <summary>
    /// Members Load (AXPlayerController.Load.cs) uses.
    /// </summary>
    public partial class AXPlayerController
    {
        // True when called off the UI thread, so UI work must go through the dispatcher.
        public bool invokeRequired
        {
            get { return !Application.Current.Dispatcher.CheckAccess(); }
        }

        // Duration and frame count of the main file of the asset being loaded; reset at the start
        // of each load.
        public TimeSpan mainFileDuration { get; set; }
        public long mainFileTotalFrame { get; set; }

        // When the current load attempt started and finished (null while it is running).
        public DateTime? assetPackage_StartLoadTime { get; set; }
        public DateTime? assetPackage_DoneLoadTime { get; set; }
    }
}
