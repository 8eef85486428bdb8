/*
 * Extension methods for walking WPF element trees. Upward searches go through GetParent and test
 * each ancestor by type and an optional predicate. Downward searches enumerate visual descendants
 * depth first. Sibling and owner-window lookups cover the same Panel and the Window.Owner chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IXVELIO.WPF.Transversing {
    public static class UIElementExtension {

        /// <summary>
        /// Content elements such as Run are not visuals, so their parent comes from
        /// ContentOperations, then from the logical Parent of a FrameworkContentElement. Other
        /// objects take the visual parent and fall back to the logical parent.
        /// </summary>
        private static DependencyObject GetParent(DependencyObject obj) {
            if (obj == null) {
                return null;
            }

            if (obj is ContentElement) {
                DependencyObject parent = ContentOperations.GetParent((ContentElement) obj);
                if (parent != null) {
                    return parent;
                }

                var fce = obj as FrameworkContentElement;
                return fce?.Parent;
            }

            DependencyObject visualParent = System.Windows.Media.VisualTreeHelper.GetParent(obj);
            return visualParent ?? LogicalTreeHelper.GetParent(obj);
        }


        /// <summary>
        /// 获取父窗口
        /// </summary>
        public static Window FindParentWindow(this DependencyObject child, Predicate<Window> predicate = null) {
            return child.FindParent(predicate);
        }

        /// <summary>
        /// The search starts at the parent and never returns child itself. It recurses one level
        /// per ancestor and ends in null once GetParent returns null at the root.
        /// </summary>
        public static T FindParent<T>(this DependencyObject child, Predicate<T> predicate = null) where T : DependencyObject {
            if (child == null) {
                return null;
            }

            DependencyObject parnet = GetParent(child);

            if (predicate == null) {
                T found = parnet as T;
                if (found == null) {
                    found = FindParent<T>(parnet);
                }

                return found;
            }

            // An ancestor that is a T but fails the predicate is passed over and the walk
            // continues above it, so the result is the nearest T that the predicate accepts.
            if (parnet is T result) {
                if (predicate(result)) {
                    return result;
                }
            }

            return FindParent(parnet, predicate);
        }



        /// <summary>
        /// When a predicate is given, child itself is tested first if it is a T. Otherwise the
        /// search moves straight to its ancestors through FindParent.
        /// </summary>
        public static T FindParentAndSelf<T>(this DependencyObject child, Predicate<T> predicate = null) where T : DependencyObject {
            if (predicate != null && child is T) {
                if (predicate(child as T)) {
                    return (child as T);
                }
            }
            return child.FindParent(predicate);
        }

        /// <summary>
        /// Uses ordinal string equality on Name, so the nearest matching ancestor wins even when an
        /// element further up has the same name.
        /// </summary>
        public static T FindParentByName<T>(this DependencyObject child, string name) where T : FrameworkElement {
            return child.FindParent<T>(target => target.Name == name);
        }

        /// <summary>
        /// 在可视化树中的父节点
        /// </summary>
        public static T FindVisualParent<T>(this UIElement element) where T : UIElement {
            // Unlike FindParent, this checks the element itself first and follows only the visual
            // tree. It stops with null when a visual parent is not a UIElement or the root is
            // reached.
            UIElement parent = element;
            //获取父节点   
            while (parent != null) {
                if (parent is T correctlyTyped) {
                    return correctlyTyped;
                }

                //VisualTreeHelper.GetParent获取在可视化树中的父节点
                parent = System.Windows.Media.VisualTreeHelper.GetParent(parent) as UIElement;
            }

            return null;
        }


        /// <summary>
        /// 获取子集元素
        /// </summary>
        /// <param name="firstOnly">是否是子集第一个子元素</param>
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject depObj, bool firstOnly = false, Predicate<T> predicate = null) where T : DependencyObject {
            // Yields in pre-order: each direct child comes before its own descendants, and earlier
            // children before later ones. A null depObj yields nothing. With firstOnly the
            // enumeration ends after the first item yielded.
            if (depObj != null) {
                for (var i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(depObj); i++) {
                    var child = System.Windows.Media.VisualTreeHelper.GetChild(depObj, i);
                    if (child is T && child is DependencyObject) {
                        if (predicate == null) {
                            yield return child as T;
                            if (firstOnly) {
                                break;
                            }
                        }
                        else if (predicate(child as T)) {
                            yield return child as T;
                            if (firstOnly) {
                                break;
                            }
                        }
                    }
                    // The nested call gets neither firstOnly nor the predicate, so it returns
                    // every T below child and the filtering happens here, at each level above it.
                    foreach (var childOfChild in FindVisualChildren<T>(child)) {
                        if (predicate == null) {
                            yield return childOfChild;
                            if (firstOnly) {
                                yield break;
                            }
                        }
                        else if (predicate(childOfChild)) {
                            yield return childOfChild;
                            if (firstOnly) {
                                yield break;
                            }
                        }
                    }
                }
            }
        }


        public static T FindVisualChild<T>(this DependencyObject depObj, Predicate<T> predicate = null) where T : DependencyObject {
            return FindVisualChildren<T>(depObj, true, predicate).FirstOrDefault();
        }

        /// <summary>
        /// With a predicate, depObj is offered to it before its descendants are searched. Without a
        /// predicate, depObj itself is never returned.
        /// </summary>
        public static T FindVisualChildAndSelf<T>(this DependencyObject depObj, Predicate<T> predicate = null) where T : DependencyObject {
            if (predicate != null) {
                if (predicate(depObj as T)) {
                    return depObj as T;
                }
            }

            return depObj.FindVisualChild(predicate);
        }


        public static T FindNextSiblingChild<T>(this FrameworkElement self, Predicate<T> predicate = null) where T : FrameworkElement {
            // Looks only at later children of the same Panel. Returns null when the parent is not
            // a Panel or no matching T follows self.
            if (self.Parent is Panel parentPanel) {
                // This stays false until self is met in Children, so self and every earlier child
                // are skipped.
                var isSelfFind = false;

                foreach (var item in parentPanel.Children) {
                    if (isSelfFind == false) {
                        if (item == self) {
                            isSelfFind = true;
                        }
                        continue;
                    }
                    if (item is T result) {
                        if (predicate == null || predicate(result)) {
                            return result;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Walks the Owner chain starting with parentWin itself and returns the first window the
        /// filter accepts. With no filter, that is parentWin. Reaching a window with no Owner gives
        /// null.
        /// </summary>
        public static Window GetOwnerWindow(this Window parentWin, Func<Window, bool> filter = null) {
            if (parentWin == null) {
                return null;
            }
            if (filter == null || filter(parentWin)) {
                return parentWin;
            }
            else if (parentWin.Owner != null) {
                return parentWin.Owner.GetOwnerWindow(filter);
            }
            else {
                return null;
            }
        }

        public static Window GetOwnerWindow(this DependencyObject depObj, Func<Window, bool> filter = null) {
            var parentWin = System.Windows.Window.GetWindow(depObj);
            // A null result from Window.GetWindow is passed on, and the Window overload returns
            // null for it. Because parentWin is typed Window, this call binds to that overload
            // rather than to this method again.
            return parentWin.GetOwnerWindow(filter);
        }

    }
}
