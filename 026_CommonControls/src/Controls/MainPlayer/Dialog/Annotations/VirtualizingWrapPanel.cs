using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations {
    /// <summary>
    /// Items host of the workspace thumbnail view: lays the item containers out left to right,
    /// wrapping to a new row when the width runs out, every row as high as its tallest item.
    /// WorkspaceViewer finds it as the thumbnail list's panel and scrolls an item into view
    /// through BringIndexIntoViewPublic. Every item gets its container; the ScrollViewer around
    /// the list scrolls the panel.
    /// </summary>
    public class VirtualizingWrapPanel : VirtualizingPanel {
        protected override Size MeasureOverride(Size availableSize) {
            RealizeAllItems();

            double rowWidth = 0, rowHeight = 0, totalWidth = 0, totalHeight = 0;
            foreach (UIElement child in InternalChildren) {
                child.Measure(new Size(availableSize.Width, double.PositiveInfinity));
                Size size = child.DesiredSize;
                if (rowWidth > 0 && rowWidth + size.Width > availableSize.Width) {
                    totalWidth = Math.Max(totalWidth, rowWidth);
                    totalHeight += rowHeight;
                    rowWidth = 0;
                    rowHeight = 0;
                }
                rowWidth += size.Width;
                rowHeight = Math.Max(rowHeight, size.Height);
            }
            totalWidth = Math.Max(totalWidth, rowWidth);
            totalHeight += rowHeight;

            return new Size(double.IsInfinity(availableSize.Width) ? totalWidth : availableSize.Width, totalHeight);
        }

        protected override Size ArrangeOverride(Size finalSize) {
            double x = 0, y = 0, rowHeight = 0;
            foreach (UIElement child in InternalChildren) {
                Size size = child.DesiredSize;
                if (x > 0 && x + size.Width > finalSize.Width) {
                    x = 0;
                    y += rowHeight;
                    rowHeight = 0;
                }
                child.Arrange(new Rect(new Point(x, y), size));
                x += size.Width;
                rowHeight = Math.Max(rowHeight, size.Height);
            }
            return finalSize;
        }

        /// <summary>
        /// Gives every item of the owning list its container, in item order.
        /// </summary>
        private void RealizeAllItems() {
            ItemsControl owner = ItemsControl.GetItemsOwner(this);
            // Reading Children makes sure the generator is connected to this panel.
            UIElementCollection children = InternalChildren;
            if (owner == null) {
                return;
            }

            IItemContainerGenerator generator = ItemContainerGenerator;
            int itemCount = owner.Items.Count;
            GeneratorPosition start = generator.GeneratorPositionFromIndex(0);
            using (generator.StartAt(start, GeneratorDirection.Forward, true)) {
                for (int i = 0; i < itemCount; i++) {
                    bool newlyRealized;
                    UIElement child = generator.GenerateNext(out newlyRealized) as UIElement;
                    if (child == null) {
                        continue;
                    }
                    if (newlyRealized) {
                        if (i >= children.Count) {
                            AddInternalChild(child);
                        } else {
                            InsertInternalChild(i, child);
                        }
                        generator.PrepareItemContainer(child);
                    }
                }
            }
        }

        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args) {
            // Containers of removed items leave the panel; new ones come in at the next measure.
            switch (args.Action) {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
                    break;
            }
            base.OnItemsChanged(sender, args);
        }

        protected override void BringIndexIntoView(int index) {
            ItemsControl owner = ItemsControl.GetItemsOwner(this);
            if (owner == null || index < 0 || index >= owner.Items.Count) {
                return;
            }
            if (index >= InternalChildren.Count) {
                // The containers come with the next measure.
                UpdateLayout();
            }
            FrameworkElement container = index < InternalChildren.Count ? InternalChildren[index] as FrameworkElement : null;
            if (container != null) {
                container.BringIntoView();
            }
        }
    }
}
