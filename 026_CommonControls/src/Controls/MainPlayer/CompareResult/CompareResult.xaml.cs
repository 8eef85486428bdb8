/*
 * Hosts a second player, taken from the main controller's Comparison_CompareResult_OCX, inside a
 * WindowsFormsHost and wires its context menu, fullscreen helper and sizing to this control. Three
 * routed commands grab screenshots from that compare player or reload the comparison manager's
 * original asset packages. Turning the edit toggle on while comparison work exists asks for
 * confirmation in GUI mode. A yes stores the toggle value and reloads the original packages; any
 * other answer restores the toggle from its binding.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommonControls.Controls.MainPlayer.Util.UI;

namespace CommonControls.Controls.MainPlayer.CompareResult
{
    public partial class CompareResult : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults to the process-wide controller instance; the constructor reads the compare
        /// player from it.
        /// </summary>
        private CommonControls.Code.MainPlayer.Data.AXPlayerController _axPlayerController = CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance();

        public CommonControls.Code.MainPlayer.Data.AXPlayerController axPlayerController
        {
            get { return _axPlayerController; }
            set
            {
                // Equal values return early, so no PropertyChanged fires for an assignment that
                // changes nothing.
                if (object.Equals(_axPlayerController, value))
                    return;
                _axPlayerController = value;
                OnPropertyChanged(nameof(axPlayerController));
            }
        }

        private CommonControls.Code.MainPlayer.Data.AXPlayerController _crPlayerController;
        public CommonControls.Code.MainPlayer.Data.AXPlayerController crPlayerController
        {
            get { return _crPlayerController; }
            set
            {
                if (object.Equals(_crPlayerController, value))
                    return;
                _crPlayerController = value;
                OnPropertyChanged(nameof(crPlayerController));
            }
        }

        private CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings appSet => CommonControls.Code.MainPlayer.ApplicationSettings.AppSettingsManager.Instance.data;


        public CompareResult()
        {
            // This is read before InitializeComponent, so bindings created there see the
            // controller already set. When it is null, the host setup below is skipped and both
            // grab commands stay disabled.
            crPlayerController = axPlayerController.Comparison_CompareResult_OCX?.Value;

            // Command bindings on this control handle the routed commands raised from its children
            // and from its context menu.
            this.CommandBindings.Add(new CommandBinding(CompareResult.Commands.ScreenGrabExactSize, ScreenGrabExactSize_Executed, ScreenGrabExactSize_CanExecute));
            this.CommandBindings.Add(new CommandBinding(CompareResult.Commands.ScreenGrabFullSize, ScreenGrabFullSize_Executed, ScreenGrabFullSize_CanExecute));
            this.CommandBindings.Add(new CommandBinding(CompareResult.Commands.ReloadOriginalAssetPackages, ReloadOriginalAssetPackages_Executed, ReloadOriginalAssetPackages_CanExecute));

            InitializeComponent();


            if (crPlayerController != null)
            {
                var ocx = crPlayerController.ocxHost;


                if (this.ContextMenu != null)
                {
                    // A ContextMenu lives outside the control's visual tree, so its DataContext
                    // and command targets are set explicitly to this control to reach the bindings
                    // and handlers here.
                    new IXVELIO.WPF.ContextMenus.Util.OpenContextMenuFromWindowsFormHostContextMenu(this.ContextMenu, ocx.ContextMenu);
                    this.ContextMenu.DataContext = this;
                    IXVELIO.WPF.ContextMenus.Util.SetAllItemsCommandTarget(this.ContextMenu, this);
                }


                // A lambda rather than a fixed window, so the enclosing AvalonDock floating window
                // is looked up each time the controller calls it.
                crPlayerController._mainWindowFunc = () => IXVELIO.WPF.Transversing.UIElementExtension.FindParent<Xceed.Wpf.AvalonDock.Controls.LayoutFloatingWindowControl>(this);

                crPlayerController.axHostElement = WFH_player;
                crPlayerController.axHostElementWrapper = G_WFH_Wrapper;

#pragma warning disable CS0436 // 型は競合しています。代わりにインポートされた型を使用しています
                WFH_player.Child = ocx;
#pragma warning restore CS0436 // 型は競合しています。代わりにインポートされた型を使用しています

                // Removing before adding prevents a duplicate SizeChanged handler.
                G_WFH_Wrapper.SizeChanged -= G_WFH_Wrapper_SizeChanged;
                G_WFH_Wrapper.SizeChanged += G_WFH_Wrapper_SizeChanged;

                crPlayerController.fullscreenHelper = new WindowFullscreenHelper(ocx, crPlayerController);
            }


        }
        private void G_WFH_Wrapper_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The host is sized explicitly to the wrapper's actual size on every change, so the
            // hosted player follows the wrapper grid's layout.
            WFH_player.Width = G_WFH_Wrapper.ActualWidth;
            WFH_player.Height = G_WFH_Wrapper.ActualHeight;
        }

        internal void ScreenGrabExactSize_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The two grab commands differ only in the mode passed, DISPLAY_SIZE here and
            // ACTUAL_SIZE in the full-size handler.
            crPlayerController.ScreenGrab(CommonControls.Code.MainPlayer.Data.AXPlayerController.eScreenGrabMode.DISPLAY_SIZE);
            e.Handled = true;
        }

        internal void ScreenGrabExactSize_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (crPlayerController != null) && crPlayerController.isLoaded;
        }

        internal void ScreenGrabFullSize_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            crPlayerController.ScreenGrab(CommonControls.Code.MainPlayer.Data.AXPlayerController.eScreenGrabMode.ACTUAL_SIZE);
            e.Handled = true;
        }

        internal void ScreenGrabFullSize_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (crPlayerController != null) && crPlayerController.isLoaded;
        }

        internal void ReloadOriginalAssetPackages_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is enabled while either comparison source has an asset package; a
            // missing controller or manager makes the condition false.
            e.CanExecute = axPlayerController?.compareFileDifferenceManager?.assetPackage_source1 != null ||
                           axPlayerController?.compareFileDifferenceManager?.assetPackage_source2 != null;
        }

        internal void ReloadOriginalAssetPackages_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController?.compareFileDifferenceManager?.ReloadOriginalAssetPackages();
        }

        private void EditMarkInOut_ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            var b = sender as System.Windows.Controls.Primitives.ToggleButton;
            if (b == null)
                return;

            // An indeterminate toggle does nothing and leaves the binding source unchanged.
            if (b.IsChecked == null)
                return;

            // Every path below either pushes the toggle value to the source through apply or, on
            // refusal, resets the toggle from the source with UpdateTarget.
            var be = b.GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty);
            if (be == null)
                return;

            Action apply = () => { be.UpdateSource(); };
            if (b.IsChecked.Value)
            {
                var cfdw = axPlayerController?.compareFileDifferenceManager?.compareFileDifferenceWork;
                if (cfdw != null)
                {
                    // Outside GUI mode there is no prompt, and the change goes straight through.
                    if (axPlayerController.isGUIMode())
                    {
                        var win = Window.GetWindow(this);
                        // The dialog is owned by the controller's main window, and any answer
                        // other than Yes cancels the change.
                        if (MessageBox.Show(axPlayerController.mainWindowAsOwner, CommonControls.resources.Strings.Compar_EditMarkInOut_WhenAnalyzedResultExist_PromptMessage, CommonControls.resources.Strings.Compar_EditMarkInOut_WhenAnalyzedResultExist_PromptTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                        {
                            be.UpdateTarget();
                            return;
                        }
                    }

                    apply();
                    // The new value is stored first, and then the original packages are reloaded.
                    axPlayerController.compareFileDifferenceManager?.ReloadOriginalAssetPackages();
                }
                else
                {
                    apply();
                }
            }
            else
            {
                // Turning the toggle off never prompts.
                apply();
            }
        }


        public class Commands
        {

            /// <summary>
            /// The owner type is written CompareResult.Commands here and Commands below; both name
            /// this same nested class.
            /// </summary>
            public static readonly RoutedUICommand ScreenGrabExactSize = new RoutedUICommand(CommonControls.resources.Strings.CommandFullName_VideoControls_ScreenGrabExactSize, "ScreenGrabExactSize", typeof(CompareResult.Commands));
            public static readonly RoutedUICommand ScreenGrabFullSize = new RoutedUICommand(CommonControls.resources.Strings.CommandFullName_VideoControls_ScreenGrabFullSize, "ScreenGrabFullSize", typeof(Commands));
            public static readonly RoutedUICommand ReloadOriginalAssetPackages = new RoutedUICommand("Reload Original AssetPackages", "ReloadOriginalAssetPackages", typeof(Commands));
        }


        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null invocation.
            var eh = PropertyChanged;
            if (eh != null)
                eh(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
