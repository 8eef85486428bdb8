/*
 * Sizes the last non-collapsed DataGrid column to fill whatever width the other visible columns
 * leave. AdjustWidth recomputes that width whenever the grid's width changes, the column
 * collection changes, a column's Visibility or ActualWidth changes, or the inner ScrollViewer's
 * computed vertical scrollbar visibility changes. The grid size handler is added in OnAttached.
 * The column listeners and the scrollbar listener are added in Loaded, because the ScrollViewer is
 * looked up in the visual tree then. OnDetaching removes each of these subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Interactivity;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows;
using IXVELIO.WPF.Transversing;
using System.Collections.Specialized;

namespace IXVELIO.WPF.Behaviors
{
    public class DataGridLastColumnFillRemainingWidthBehavior : Behavior<DataGrid>
    {
        /// <summary>
        /// The descriptors are created once in the constructor and reused, so adding and removing
        /// value-changed handlers always goes through the same descriptor instances.
        /// </summary>
        private DependencyPropertyDescriptor computedVerticalScrollBarVisibilityDescriptor;
        private DependencyPropertyDescriptor visibilityDescriptor; //need to listen to the column visibility when it is being collapsed or visible
        private DependencyPropertyDescriptor actualWidthDescriptor; //need to listen to the column width to see whether user is resizing the column
        /// <summary>
        /// This value is added to the grid's ActualWidth before the other columns are subtracted.
        /// The constructor sets it to -2.
        /// </summary>
        public double RemainingWidthOffset { get; set; }

        /// <summary>
        /// Stays null until Loaded finds a ScrollViewer. While it is null, AdjustWidth makes no
        /// scrollbar deduction and OnDetaching skips the scrollbar unsubscribe.
        /// </summary>
        private ScrollViewer scrollViewer;

        #region constructor

        public DataGridLastColumnFillRemainingWidthBehavior()
        {
            RemainingWidthOffset = -2;
            computedVerticalScrollBarVisibilityDescriptor = DependencyPropertyDescriptor.FromProperty(ScrollViewer.ComputedVerticalScrollBarVisibilityProperty, typeof(ScrollViewer));
            visibilityDescriptor = DependencyPropertyDescriptor.FromProperty(DataGridColumn.VisibilityProperty, typeof(DataGridColumn));
            actualWidthDescriptor = DependencyPropertyDescriptor.FromProperty(DataGridColumn.ActualWidthProperty, typeof(DataGridColumn));
        }
        #endregion

        #region Event Attach/Detach
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObject_Loaded;
            AssociatedObject.AddHandler(FrameworkElement.SizeChangedEvent, new SizeChangedEventHandler(AssociatedObject_SizeChange));
        }

        /// <summary>
        /// Raised everytime when columns change
        /// </summary>
        private void AttachedColumnPropertyChangedHandler()
        {
            // Each handler is removed before it is added. Calling this again after every
            // collection change therefore leaves exactly one handler per column, and columns that
            // were just added get listened to.
            foreach (var column in AssociatedObject.Columns)
            {
                visibilityDescriptor.RemoveValueChanged(column, ColumnVisibilityChanged);
                visibilityDescriptor.AddValueChanged(column, ColumnVisibilityChanged);

                actualWidthDescriptor.RemoveValueChanged(column, ColumnActualWidthChanged);
                actualWidthDescriptor.AddValueChanged(column, ColumnActualWidthChanged);
            }
        }

        private void DeattachedColumnPropertyChangedHandler()
        {
            // This only reaches columns that are in Columns at the moment of detaching.
            foreach (var column in AssociatedObject.Columns)
            {
                visibilityDescriptor.RemoveValueChanged(column, ColumnVisibilityChanged);
                actualWidthDescriptor.RemoveValueChanged(column, ColumnActualWidthChanged);
            }
        }


        private void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The width is recomputed first, and then the current column set is re-subscribed.
            AdjustWidth(AssociatedObject);
            AttachedColumnPropertyChangedHandler();
        }

        private void ColumnVisibilityChanged(object sender, EventArgs e)
        {
            AdjustWidth(AssociatedObject);
        }

        private void ColumnActualWidthChanged(object sender, EventArgs e)
        {
            // Setting lastColumn.Width changes that column's ActualWidth and lands here again. The
            // recomputation leaves out the last column's own width, so it yields the same value.
            AdjustWidth(AssociatedObject);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            AssociatedObject.Columns.CollectionChanged -= Columns_CollectionChanged;
            
            AssociatedObject.RemoveHandler(FrameworkElement.SizeChangedEvent, new SizeChangedEventHandler(AssociatedObject_SizeChange));
            if (scrollViewer != null && computedVerticalScrollBarVisibilityDescriptor != null)
            {
                computedVerticalScrollBarVisibilityDescriptor.RemoveValueChanged(scrollViewer, ComputedVerticalScrollBarVisibilityChanged);
            }
            DeattachedColumnPropertyChangedHandler();
        }

        #endregion

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            DataGrid dg = sender as DataGrid;
            if (dg == null)
                return;
            // The collection and column subscriptions wait until Loaded, which also pairs them
            // with the ScrollViewer lookup below.
            AssociatedObject.Columns.CollectionChanged += Columns_CollectionChanged;
            AttachedColumnPropertyChangedHandler();
            scrollViewer = dg.FindVisualChild<ScrollViewer>();
            if (scrollViewer == null)
                return;
            // Showing or hiding the vertical scrollbar changes the usable width without resizing
            // the grid, so it needs its own trigger.
            computedVerticalScrollBarVisibilityDescriptor.AddValueChanged(scrollViewer, ComputedVerticalScrollBarVisibilityChanged);
        }

        private void ComputedVerticalScrollBarVisibilityChanged(object sender, EventArgs e)
        {
            if (!(sender is ScrollViewer))
                return;

            AdjustWidth(AssociatedObject);
        }

        //for all width related changes, we need to adjust the width of last column
        private void AssociatedObject_SizeChange(object sender, SizeChangedEventArgs e)
        {
            // Height-only size changes are ignored, because only width feeds the calculation.
            if (!e.WidthChanged)
                return;

            DataGrid dg = sender as DataGrid;
            AdjustWidth(dg);
        }

        private void AdjustWidth(DataGrid dg)
        {
            if (dg == null)
                return;

            // Only Collapsed columns are excluded, so a Hidden column still takes up width. The
            // lazy query is enumerated twice, once by LastOrDefault and once by the loop.
            IEnumerable<DataGridColumn> visibleColumns = dg.Columns.Where(c => c.Visibility != Visibility.Collapsed);

            var lastColumn = visibleColumns.LastOrDefault();

            if (lastColumn == null)
                return;

            // Example: with an ActualWidth of 500, the -2 offset and two other visible columns of
            // 100 and 150, the result is 248. If the scrollbar is visible and is 17 wide, it drops
            // to 231.
            var w = dg.ActualWidth + RemainingWidthOffset;

            foreach (var c in visibleColumns)
            {
                if (c == lastColumn)
                    continue;
                w -= c.ActualWidth;
            }

            if (scrollViewer != null &&
                scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible)
            {
                w -= SystemParameters.VerticalScrollBarWidth;
            }

            // The double converts implicitly to a pixel DataGridLength.
            lastColumn.Width = w;
        }
    }
}
