using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Code.MainPlayer.Commands
{
    /// <summary>
    /// The AssetMetadataManagement command group that Data/Commands creates and binds. No file, menu,
    /// resource or shortcut profile names a command of this group, so it binds none and offers
    /// none for shortcut editing.
    /// </summary>
    public class AssetMetadataManagement : CommandBase
    {
        private AXPlayerController axPlayerController;

        public AssetMetadataManagement(AXPlayerController inAXPlayerController)
        {
            axPlayerController = inAXPlayerController;
        }

        public override IEnumerable<RoutedUICommand> GetShortcutKeysEditableCommands()
        {
            return Enumerable.Empty<RoutedUICommand>();
        }

        public override void InitCommandBinding()
        {
            RegisterCommandBinding(new List<CommandBinding>());
        }
    }
}
