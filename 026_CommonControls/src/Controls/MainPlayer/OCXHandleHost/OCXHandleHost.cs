using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using WForms = System.Windows.Forms;


using IXVELIO.WPF.ContextMenus;

using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Controls.MainPlayer.OCXHandleHost
{
    public class OCXHandleHost : WindowsFormsHost
    {
        public WForms.Control handleControl;

        /// <summary>
        /// The empty WinForms menu is only a hook so a right-click on the native surface can be
        /// redirected to the WPF menu.
        /// </summary>
        public OCXHandleHost()
        {
            var handleControl = new WForms.Control();
            handleControl.Dock = WForms.DockStyle.Fill;
            // because WForms's control model is so screwed up & badly designed,
            // there's no proper way to say, I just want the event from the context menu, not the control!
            handleControl.ContextMenu = new WForms.ContextMenu();
            // The local variable shadows the field, so the field is assigned explicitly before it
            // becomes the hosted child.
            this.handleControl = handleControl;

            this.Child = this.handleControl;
        }

        /// <summary>
        /// The element must already have a ContextMenu, or this throws. Call it after
        /// InitializeComponent, and only once per host, since every call adds another pair of
        /// handlers.
        /// </summary>
        public void AttachContextMenu(FrameworkElement element, Action<WForms.Control> handleCreatedCallback, Action<WForms.Control> sizeChangedCallback)
        {
            var cm = element.ContextMenu;

            // Routes the menu's commands to the element, because a menu opened from a native
            // window is not in the element's visual tree.
            cm.SetAllItemsCommandTarget(element);
            // set DataContext to be able to be able to do relative bindings on the ContextMenu
            // (normally the context menu directly descends from the UserControl, so it already gets the same DataContext
            // but our control model is broken and the context menu does not have the right data context)
            cm.DataContext = element;
            // windows forms suck at doing anything
            new IXVELIO.WPF.ContextMenus.Util.OpenContextMenuFromWindowsFormHostContextMenu(cm, handleControl.ContextMenu);

            // Subscribing after the handle exists would miss the event; the constructor only
            // builds the control and does not force a handle.
            handleControl.HandleCreated += (object sender, EventArgs e) =>
            {
                handleCreatedCallback(handleControl);
            };

            handleControl.SizeChanged += (object sender, EventArgs e) =>
            {
                sizeChangedCallback(handleControl);
            };
        }
    }
}
