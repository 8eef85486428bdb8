/*
 * One-way WPF converters for the annotation dialogs; each ConvertBack throws
 * NotSupportedException. They turn a count into a name suffix and enable or disable previous/next
 * search navigation from a result list and an index. They also pick folder and workspace icons
 * from shared, ownership and membership state. BreadcrumbImageConverter does no icon logic of its
 * own: it routes a breadcrumb node to the folder or workspace converter.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Controls.MainPlayer.Dialog.Annotations.ManageProjects;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations {
    /// <summary>
    /// Turns a count into a suffix: 3 gives " (3)", while 0 or a negative count gives null, so
    /// nothing is appended.
    /// </summary>
    public class WorkspaceNameConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value != null) {
                var count = System.Convert.ToInt32(value);
                return count > 0 ? " (" + count + ")" : null;
            } else {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }



    /// <summary>
    /// Enables the previous-result control when results exist and the current index is above 0;
    /// with fewer than two bound values or no result collection it stays disabled.
    /// </summary>
    public class WorkspaceSearchPreviousEnabledConverter : IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            if (values.Count() < 2) return false;
            var results = values[0] as ObservableCollection<SearchResultItem>;
            var indexIndex = System.Convert.ToInt32(values[1]);
            if (results == null) return false;
            if (results.Count > 0 && indexIndex > 0) return true;
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Enables the next-result control only while the index is before the last result: with 5
    /// results, index 3 gives true and index 4 gives false.
    /// </summary>
    public class WorkspaceSearchNextEnabledConverter : IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            if (values.Count() < 2) return false;
            var results = values[0] as ObservableCollection<SearchResultItem>;
            var indexIndex = System.Convert.ToInt32(values[1]);
            if (results == null) return false;
            if (results.Count > 0 && indexIndex < results.Count - 1) return true;
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Expects exactly a FolderNode and its shared flag; unresolved bindings (UnsetValue) or other
    /// types yield null, meaning no image.
    /// </summary>
    public class FolderConverter : IMultiValueConverter {
        /// <summary>
        /// The singleton controller is fetched once per converter instance and supplies the
        /// logged-in user's ID.
        /// </summary>
        private readonly AXPlayerController axPlayerController = AXPlayerController.Instance();
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            if (values != null && values.Count() == 2 && values[0] != System.Windows.DependencyProperty.UnsetValue &&
                values[1] != System.Windows.DependencyProperty.UnsetValue) {
                var node = values[0] as FolderNode;
                var shared = values[1] as bool?;
                if (node != null && shared.HasValue) {
                    try {
                        // Shared takes precedence over ownership: a shared folder shows the shared
                        // icon even when another user created it, while an unshared folder created
                        // by another user shows the restricted icon.
                        if (shared.GetValueOrDefault()) {
                            return new BitmapImage(new Uri("Images/SharedFolder.png", UriKind.Relative));
                        } else if (node.CreatorID != axPlayerController.annotations.loggedInUser.ID) {
                            return new BitmapImage(new Uri("Images/folderRestricted.png", UriKind.Relative));
                        } else {
                            return new BitmapImage(new Uri("Images/folder.png", UriKind.Relative));
                        }
                    } catch (Exception) {
                        return null;
                    }
                }
                return null;
            } else {
                return null;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }

    public class WorkspaceConverter : IValueConverter {
        private readonly AXPlayerController axPlayerController = AXPlayerController.Instance();
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value != null) {
                var node = value as WorkspaceNode;
                if (node != null) {
                    // Checked in order: shared, then membership, otherwise restricted.
                    if (node.Shared)
                        return new BitmapImage(new Uri("Images/sharedworkspace.png", UriKind.Relative));
                    if (node.isMember) 
                        return new BitmapImage(new Uri("Images/workspace.png", UriKind.Relative));
                   
                    return new BitmapImage(new Uri("Images/workspaceRestricted.png", UriKind.Relative));
                }
                return null;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }


    /// <summary>
    /// Chooses a breadcrumb icon from an expanded flag and a node, reusing one FolderConverter and
    /// one WorkspaceConverter.
    /// </summary>
    public class BreadcrumbImageConverter : IMultiValueConverter {
        private readonly AXPlayerController _axPlayerController = AXPlayerController.Instance();
        private readonly FolderConverter _folderConverter = new FolderConverter();
        private readonly WorkspaceConverter _workspaceConverter = new WorkspaceConverter();

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            if ((values == null) ||
                (values.Length != 2) ||
                (values[0] == System.Windows.DependencyProperty.UnsetValue) ||
                (values[1] == System.Windows.DependencyProperty.UnsetValue))
                return null;

            var isExpanded = (bool) values[0];
            var breadcrumbItem = values[1] as BaseNode;
            if (breadcrumbItem == null) return null;

            // A true flag produces an image only for a FolderNode, and a false flag only for a
            // WorkspaceNode; any other pairing returns null.
            if (isExpanded) {
                var folder = breadcrumbItem as FolderNode;
                if (folder != null) {
                    // Pairs the folder with its own Shared value, so the array matches the two
                    // values FolderConverter expects.
                    return _folderConverter.Convert(new object[] {folder, folder.Shared}, targetType, parameter, culture);
                }
            } else {
                var workspace = breadcrumbItem as WorkspaceNode;
                if (workspace != null) {
                    return _workspaceConverter.Convert(workspace, targetType, parameter, culture);
                }
            }

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
