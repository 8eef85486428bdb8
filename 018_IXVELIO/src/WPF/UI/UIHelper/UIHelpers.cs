/*
 * Helpers for finding ancestors by type, finding the element under a point, and forcing bindings
 * to write back to their sources across a visual subtree.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace IXVELIO.WPF.UI.UIHelper {

    public static class UIHelpers {

        /// <summary>
        /// Starts at the parent, so child itself is never returned. Recursion goes one level per
        /// ancestor and ends with null at the root.
        /// </summary>
        public static T TryFindParent<T>(DependencyObject child) where T : DependencyObject {
            DependencyObject parentObject = GetParentObject(child);
            if (parentObject == null) {
                return null;
            }

            if (parentObject is T parent) {
                return parent;
            }

            return TryFindParent<T>(parentObject);
        }

        /// <summary>
        /// Content elements use their content parent, then their logical Parent. Every other object
        /// uses only its visual parent, with no logical fallback.
        /// </summary>
        public static DependencyObject GetParentObject(DependencyObject child) {
            if (child == null) {
                return null;
            }

            if (child is ContentElement contentElement) {
                DependencyObject dependencyObject = ContentOperations.GetParent(contentElement);
                if (dependencyObject != null) {
                    return dependencyObject;
                }

                if (!(contentElement is FrameworkContentElement fce)) {
                    return null;
                }

                return fce.Parent;
            }

            return VisualTreeHelper.GetParent(child);
        }

        /// <summary>
        /// Pushes the current target value of each listed property to its binding source, on obj
        /// and on every visual descendant, depth first. Properties without a binding are skipped.
        /// </summary>
        public static void UpdateBindingSources(DependencyObject obj, params DependencyProperty[] properties) {
            foreach (DependencyProperty dp in properties) {
                BindingExpression be = BindingOperations.GetBindingExpression(obj, dp);
                be?.UpdateSource();
            }
            int count = VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < count; i++) {
                DependencyObject o = VisualTreeHelper.GetChild(obj, i);
                UpdateBindingSources(o, properties);
            }
        }

        public static T TryFindFromPoint<T>(UIElement reference, Point point) where T : DependencyObject {
            // InputHitTest resolves point relative to reference and may return a nested part of
            // the hit element. The upward walk then finds the nearest T.
            DependencyObject element = reference.InputHitTest(point) as DependencyObject;

            if (element == null) {
                return null;
            }

            if (element is T) {
                return (T) element;
            }

            return TryFindParent<T>(element);
        }

    }
}
