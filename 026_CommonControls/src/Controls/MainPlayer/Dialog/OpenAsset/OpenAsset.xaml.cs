/*
 * Hosts an OpenAsset control inside a dialog. getOpenAssetControl hands that control to callers
 * once the constructor has loaded the XAML.
 */
using System.Windows;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Controls.MainPlayer.Dialog.OpenAsset
{
    /// <summary>
    /// Interaction logic for OpenAsset.xaml
    /// </summary>
    public partial class OpenAsset
    {
        public Controls.MainPlayer.OpenAsset.OpenAsset getOpenAssetControl()
        {
            return openAsset;
        }

        public OpenAsset()
        {
            this.InitializeComponent();
        }
    }
}
