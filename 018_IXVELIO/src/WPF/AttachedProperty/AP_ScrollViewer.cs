/*
 * Keeps several ScrollViewers scrolled to the same offsets. A ScrollViewer given a
 * SynchronisedScrollToken through the attached property joins that token's list, and changing or
 * clearing the property moves it from the old token to the new one. When any member raises
 * ScrollChanged, the token pushes that viewer's vertical and horizontal offsets to every other
 * member.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace IXVELIO.WPF.AttachedProperty
{
    /// <summary>
    /// ScrollViewer拓展属性
    /// </summary>
    public static class AP_ScrollViewer
    {
        public static readonly DependencyProperty SyncScrollTokenProperty =
          DependencyProperty.RegisterAttached("SyncScrollToken", typeof(SynchronisedScrollToken), typeof(AP_ScrollViewer), new PropertyMetadata(SyncScrollTokenChanged));

        public static SynchronisedScrollToken GetSyncScrollToken(ScrollViewer obj)
        {
            return (SynchronisedScrollToken)obj.GetValue(SyncScrollTokenProperty);
        }

        public static void SetSyncScrollToken(ScrollViewer obj, SynchronisedScrollToken value)
        {
            obj.SetValue(SyncScrollTokenProperty, value);
        }

        /// <summary>
        /// Unregistering comes before registering, so a viewer moved between tokens ends up only in
        /// the new list. Elements that are not ScrollViewers are ignored.
        /// </summary>
        private static void SyncScrollTokenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScrollViewer scroll = d as ScrollViewer;
            SynchronisedScrollToken oldSync = e.OldValue as SynchronisedScrollToken;
            SynchronisedScrollToken newSync = e.NewValue as SynchronisedScrollToken;

            if (scroll != null)
            {
                oldSync?.unregister(scroll);
                newSync?.register(scroll);
            }
        }
    }

    public class SynchronisedScrollToken
    {
        internal void unregister(ScrollViewer scroll)
        {
            // A new delegate built from the same method and target equals the one added in
            // register, so this removes it.
            scroll.ScrollChanged -= new ScrollChangedEventHandler(ScrollChanged);
            registeredScrolls.Remove(scroll);
        }

        internal void register(ScrollViewer scroll)
        {
            scroll.ScrollChanged += new ScrollChangedEventHandler(ScrollChanged);
            // The list holds a reference to the viewer until it is unregistered.
            registeredScrolls.Add(scroll);
        }

        // Another mechanism, to remove the need for garbage collection
        // is to make this dependencyproperty an attachedproperty, and
        // register for changes on all elements with the attached
        // property
        private List<ScrollViewer>
          registeredScrolls = new List<ScrollViewer>();

        /// <summary>
        /// The offset checks stop the echo. When A scrolls to 120, B is sent to 120; B's own
        /// ScrollChanged then finds A already at 120, so nothing scrolls again.
        /// </summary>
        private void ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer obj = sender as ScrollViewer;

            foreach (var item in registeredScrolls)
            {
                if (item != obj)
                {
                    if (item.VerticalOffset != obj.VerticalOffset)
                        item.ScrollToVerticalOffset(obj.VerticalOffset);

                    if (item.HorizontalOffset != obj.HorizontalOffset)
                        item.ScrollToHorizontalOffset(obj.HorizontalOffset);
                }
            }
        }
    }

}
