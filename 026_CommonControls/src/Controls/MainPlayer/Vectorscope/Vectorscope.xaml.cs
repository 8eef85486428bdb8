/*
 * Shows the player controller's vectorscope inside a Windows Forms handle and passes its
 * context-menu commands on to the controller. The constructor adds the three command bindings,
 * loads the XAML, then gives the host this control together with two callbacks. When the native
 * handle is created, the controller gets the handle and applies the stored vectorscope settings.
 * On every resize it gets the new width and height. Each Executed handler type-checks its
 * parameter and forwards it, ignoring any other type.
 */
#pragma warning disable CS1591

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;
using Control = System.Windows.Forms.Control;

using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Controls.MainPlayer.Vectorscope
{
    /// <summary>
    /// Interaction logic for Vectorscope.xaml
    /// </summary>
    public partial class Vectorscope : UserControl, INotifyPropertyChanged
    {
        private AppSettings appSet => AppSettingsManager.Instance.data;

        /// <summary>
        /// Field initializers run before the constructor body, so the callbacks below already have
        /// the controller.
        /// </summary>
        private AXPlayerController axPlayerController = AXPlayerController.Instance();
        public Vectorscope()
        {
            // AttachContextMenu sets this control as the menu items' command target, so these
            // bindings receive the menu's commands.
            this.CommandBindings.Add(new CommandBinding(Commands.SetColorMatrix, SetColorMatrix_Executed));
            this.CommandBindings.Add(new CommandBinding(Commands.SetColorRange, SetColorRange_Executed));
            this.CommandBindings.Add(new CommandBinding(Commands.SetGraticulePercent, SetGraticulePercent_Executed));

            InitializeComponent();

            // handleHost comes from the XAML, so this call must follow InitializeComponent.
            handleHost.AttachContextMenu(this,
                (Control c) =>
                {
                    // HandleCreated fires again if the handle is recreated, so the new handle is
                    // passed and settings re-applied.
                    axPlayerController.SetVectorscopeHandle(c.Handle);
                    axPlayerController.ApplyAppSettings_Vectorscope();
                },
                (Control c) =>
                {
                    // The hosted control is docked to fill, so these are the host's current pixel
                    // dimensions.
                    axPlayerController.SetVectorscopeWindowSize(c.Width, c.Height);
                });
        }

        public class Commands
        {
            public Commands()
            {
            }

            public static readonly RoutedUICommand SetColorMatrix = new("Set Color Matrix", "SetColorMatrix", typeof(Vectorscope));
            public static readonly RoutedUICommand SetColorRange = new("Set Color Range", "SetColorRange", typeof(Vectorscope));
            public static readonly RoutedUICommand SetGraticulePercent = new("Set Graticule Percent", "SetGraticulePercent", typeof(Vectorscope));
        }

        internal void SetColorMatrix_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Only a boxed VectorscopeColorMatrix matches; null or any other type returns without
            // calling the controller.
            if (e.Parameter is not AXPlayerWrapper.VectorscopeColorMatrix matrix)
                return;

            axPlayerController.SetVectorscopeColorMatrix(matrix);
        }

        internal void SetColorRange_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is not AXPlayerWrapper.VectorscopeColorRange range)
                return;

            axPlayerController.SetVectorscopeColorRange(range);
        }

        internal void SetGraticulePercent_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is not AppSettings.Vectorscope.GraticulePercentType type)
                return;

            axPlayerController.SetVectorscopeGraticulePercent(type);
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Called when a property has changed.
        /// </summary>
        /// <param name="propertyName"></param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            // The event is raised only when at least one handler is attached.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
#pragma warning restore CS1591
