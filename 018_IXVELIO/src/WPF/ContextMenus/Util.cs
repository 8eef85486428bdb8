using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace IXVELIO.WPF.ContextMenus
{
    public static class Util
    {
        /// <summary>
        /// Makes every command item of the menu, and of its sub menus, run against target, for a
        /// menu that is not opened from target's visual tree.
        /// </summary>
        public static void SetAllItemsCommandTarget(this ContextMenu contextMenu, IInputElement target)
        {
            if (contextMenu == null)
            {
                return;
            }
            foreach (object item in contextMenu.Items)
            {
                SetCommandTarget(item as MenuItem, target);
            }
        }

        private static void SetCommandTarget(MenuItem menuItem, IInputElement target)
        {
            if (menuItem == null)
            {
                return;
            }
            menuItem.CommandTarget = target;
            foreach (object item in menuItem.Items)
            {
                SetCommandTarget(item as MenuItem, target);
            }
        }

        /// <summary>
        /// Right clicks over a hosted Windows Forms control reach its Windows Forms context menu,
        /// not WPF. This opens the WPF menu at the mouse instead whenever the Windows Forms menu
        /// pops up (left without items, that menu itself shows nothing).
        /// </summary>
        public class OpenContextMenuFromWindowsFormHostContextMenu : IDisposable
        {
            private readonly ContextMenu contextMenu;
            private readonly System.Windows.Forms.ContextMenu windowsFormsContextMenu;

            public OpenContextMenuFromWindowsFormHostContextMenu(ContextMenu contextMenu, System.Windows.Forms.ContextMenu windowsFormsContextMenu)
            {
                this.contextMenu = contextMenu;
                this.windowsFormsContextMenu = windowsFormsContextMenu;
                if (windowsFormsContextMenu != null)
                {
                    windowsFormsContextMenu.Popup += WindowsFormsContextMenu_Popup;
                }
            }

            private void WindowsFormsContextMenu_Popup(object sender, EventArgs e)
            {
                if (contextMenu == null)
                {
                    return;
                }
                contextMenu.Placement = PlacementMode.MousePoint;
                contextMenu.IsOpen = true;
            }

            public void Dispose()
            {
                if (windowsFormsContextMenu != null)
                {
                    windowsFormsContextMenu.Popup -= WindowsFormsContextMenu_Popup;
                }
            }
        }
    }
}
