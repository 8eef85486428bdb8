/*
 * A user control that lists the player's name dropper entries in a DataGrid and keeps that grid in
 * step with playback. The constructor subscribes to the controller's property changes. When
 * AutoScroll is on, each position change scrolls to the entry whose frame exactly equals the
 * position. A routed command jumps to the entry nearest the current position, and double-clicking
 * a row pauses the player and seeks to that entry's frame. The grid is found by searching the
 * visual tree and cached once it is found.
 */
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.DataTypeHandle;
using IXVELIO.Events;
using IXVELIO.WPF.Transversing;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Input;

namespace CommonControls.Controls.MainPlayer.NameDropper
{
    public partial class NameDropper : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The controller singleton, fetched once in the constructor and used by every handler.
        /// </summary>
        AXPlayerController axPlayerController;
        public NameDropper()
        {
            this.axPlayerController = AXPlayerController.Instance();
            // This handler is attached before InitializeComponent, so position changes can arrive
            // before the grid exists; DG_NameDroppers then returns null and the scroll is skipped.
            ExWeakEventManagerHelper.RemoveAndAddHandler<AXPlayerController, PropertyChangedEventArgs>(this.axPlayerController, "PropertyChanged", axPlayerController_PropertyChanged);

            // CanExecute is always true, so the executed handler itself checks the loaded state
            // and returns early when there are no entries.
            this.CommandBindings.Add(new CommandBinding(NameDropper.Commands.JumpToMatchedNameDropperItem, JumpToMatchedNameDropperItem_Executed, JumpToMatchedNameDropperItemn_CanExecute));

            this.ContextMenuOpening -= NameDropper_ContextMenuOpening;
            this.ContextMenuOpening += NameDropper_ContextMenuOpening;

            InitializeComponent();
        }

        private void axPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the track position are acted on, and all other property names are
            // ignored.
            if(e.PropertyName == nameof(this.axPlayerController.positionForTrack))
            {
                if (!this.AutoScroll) { return; }

                var datas = this.axPlayerController.nameDroppers.datas;
                // Only an exact frame match is used, so a position that falls between two entries
                // scrolls nothing.
                var currentIndex = datas.FirstOrDefault(nd => nd.FrameNo == this.axPlayerController.positionForTrack);
                if (currentIndex == null) { return; }

                // Property changes may come from a non-UI thread, so the grid lookup, which walks
                // the visual tree, and the scroll are marshalled to the dispatcher.
                System.Windows.Application.Current.Dispatcher.Invoke(
                    new Action(() =>
                    {
                        var dg = this.DG_NameDroppers;
                        if (dg == null) { return; }

                        dg.ScrollIntoView(currentIndex);
                    }));
            }
        }

        private void NameDropper_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            this.DG_NameDroppers?.Focus();
        }

        private void JumpToMatchedNameDropperItemn_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void JumpToMatchedNameDropperItem_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!this.axPlayerController.isLoaded) { return; }

            var datas = this.axPlayerController.nameDroppers.datas;
            if (datas.IsNullOrEmpty()) { return; }

            var positionForTrack = this.axPlayerController.positionForTrack;

            AXPlayerWrapper.NameDropperData target = null;
            // Starts at long.MaxValue so the first entry always becomes the candidate. The strict
            // < keeps the earlier entry on ties: with the position at 100 and entries at 90 and
            // 110, the entry at 90 wins.
            long minTimeDis = long.MaxValue;
            foreach(var d in datas)
            {
                var timeDis = Math.Abs(positionForTrack - d.FrameNo);
                if (timeDis < minTimeDis)
                {
                    minTimeDis = timeDis;
                    target = d;
                }
            }
            if (target == null) { target = datas.LastOrDefault(); }
            if(target == null) { return; }
            
            var dg = this.DG_NameDroppers;
            if (dg == null) { return; }

            // Scrolls the target into view, then focuses the grid.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                dg.ScrollIntoView(target);
                dg.Focus();
            }));
        }

        private DataGrid _DG_NameDroppers;
        /// <summary>
        /// Finds the grid by name on first use. A null result is not cached, so the search repeats
        /// until the grid is in the visual tree.
        /// </summary>
        private DataGrid DG_NameDroppers
        {
            get
            {
                if (this._DG_NameDroppers == null)
                {
                    this._DG_NameDroppers = this.FindVisualChild<DataGrid>(c => c.Name == "DG_NameDroppers");
                }
                return this._DG_NameDroppers;
            }
        }

        #region AutoScroll

        private bool _AutoScroll;
        /// <summary>
        /// PropertyChanged is raised only when the value actually changes.
        /// </summary>
        public bool AutoScroll
        {
            get => this._AutoScroll;
            set
            {
                if(this._AutoScroll == value) { return; }
                this._AutoScroll = value;
                this.OnPropertyChanged();
            }
        }
        #endregion

        /// <summary>
        /// Seeks only when the row holds a name dropper entry and the player is loaded and not
        /// stopped.
        /// </summary>
        private void DataGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var row = sender as DataGridRow;
            if (row == null) { return; }
            var namedropperData = row.DataContext as AXPlayerWrapper.NameDropperData;
            if(namedropperData == null) { return; }
            if (!this.axPlayerController.isLoadedAndNotStopped) { return; }

            this.axPlayerController.PauseAndGoToPosition(namedropperData.FrameNo);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, which is how the AutoScroll
        /// setter calls it with no argument.
        /// </summary>
        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Commands
        /// <summary>
        /// Holds the routed command that the constructor binds to the jump handlers.
        /// </summary>
        public class Commands
        {
            public static readonly RoutedUICommand JumpToMatchedNameDropperItem = new RoutedUICommand(
                "JumpToMatchedNameDropperItem",
                "JumpToMatchedNameDropperItem",
                typeof(Commands));
        }
        #endregion
    }
}
