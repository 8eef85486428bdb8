/*
 * Supplies the resource keys for the player's main and hyperlink context menus and the commands
 * those menus run. The resource dictionary refreshes the controller's screen adapters each time
 * the main context menu opens. A static constructor, which the runtime runs once before the first
 * use of ResourceKeys, registers class-level Copy and OpenLinkByPlayer bindings for the Chat type.
 * Both handlers expect the ContextMenu itself as the command parameter and read the link from its
 * NavigationHelper.LinkPathProperty value.
 */
#pragma warning disable CS1591

using System.IO;
using System.Windows;
using System.Windows.Input;
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF.Commands;
using IXVELIO.WPF.Naviation;

using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer;
using CommonControls.Controls.MainPlayer.OpenAsset;
using CommonControls.Controls.MainPlayer.Dialog.Chat;

using ContextMenu = System.Windows.Controls.ContextMenu;

namespace CommonControls.Controls.MainPlayer.ContextMenus
{
    /// <summary>
    /// Interaction logic for Generic.xaml
    /// </summary>
    public partial class Generic : ResourceDictionary
    {
        private void MainContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // The refresh runs on every opening of the menu, not once.
            AXPlayerController.Instance().RefreshScreenAdapters();
        }
    }

    public class ContextMenus
    {
        public ContextMenus()
        {
        }

        public class Commands
        {
            public Commands()
            {
            }

            /// <summary>
            /// Static, so the binding in ResourceKeys and any menu item that invokes it share one
            /// command instance.
            /// </summary>
            public static RoutedUICommand OpenLinkByPlayer = new RoutedUICommand("Open link by player", "OpenLinkByPlayer", typeof(ContextMenus));
        }
    }

    public static class ResourceKeys
    {
        static ResourceKeys()
        {
            // Class bindings apply to every Chat element on the route, so no Chat instance needs
            // its own CommandBinding.
            CommandManager.RegisterClassCommandBinding(typeof(Dialog.Chat.Chat), new CommandBinding(GeneralRoutedUICommands.Copy, Copy_Executed));
            CommandManager.RegisterClassCommandBinding(typeof(Dialog.Chat.Chat), new CommandBinding(ContextMenus.Commands.OpenLinkByPlayer, OpenLinkByPlayer_Executed, OpenLinkByPlayer_CanExecute));
        }

        /// <summary>
        /// Resources in XAML must use the same owner type and string id to be found with these
        /// keys.
        /// </summary>
        public static readonly ComponentResourceKey MainContextMenuKey = new(typeof(ResourceKeys), "MainContextMenu");
        public static readonly ComponentResourceKey HyperlinkContextMenuKey = new(typeof(ResourceKeys), "HyperlinkContextMenu");

        internal static void Copy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A parameter that is not a ContextMenu returns without setting Handled, so the
            // command keeps routing.
            if (e.Parameter is not ContextMenu contextMenu)
                return;
            object linkValue = contextMenu.GetValue(NavigationHelper.LinkPathProperty);
            // A missing link copies nothing, yet the command is still marked handled.
            if (linkValue != null)
                Clipboard.SetDataObject(linkValue);
            e.Handled = true;
        }

        internal static void OpenLinkByPlayer_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is not ContextMenu contextMenu)
                return;

            // The `as` cast turns any non-string link value into null.
            string linkValue = contextMenu.GetValue(NavigationHelper.LinkPathProperty) as string;
            
            if (linkValue.IsNullOrEmpty())
                return;

            // Quotes are trimmed before the existence check, so a quoted path is tested as the
            // bare path.
            linkValue = linkValue.TrimQuotes();

            var apc = AXPlayerController.Instance();

            if (File.Exists(linkValue))
                apc.BrowseAsset(false, linkValue, false);
            else
            {
                // Outside GUI mode a missing file is dropped silently; Handled is set in both
                // branches.
                if (AXPlayerController.Instance().isGUIMode())
                    MessageBox.Show("The file does not exist.", "Open link location error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            e.Handled = true;
        }

        internal static void OpenLinkByPlayer_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always enabled, even with no link; the Executed handler does the checks.
            e.CanExecute = true;
        }
    }
}
#pragma warning restore CS1591
