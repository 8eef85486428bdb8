/*
 * Builds a breadcrumb trail from a tree of nodes, running from a root down to a chosen FolderNode.
 * BuildBreadcrumbs clears Items and runs a recursive depth-first search. The search pushes a
 * BreadcrumbItem for each node it visits and pops it again when the target is not beneath it,
 * which leaves exactly the path from the root to the target. LastItemName and FullBreadcrumbPath
 * are computed from Items on every read, so they are announced by hand whenever Items is replaced
 * or rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations {
    /// <summary>
    /// One step of the trail: IsFolder is true for any node that is not a WorkspaceNode, and
    /// IsLastItem marks the target. Each setter raises PropertyChanged only when the value really
    /// changes.
    /// </summary>
    public class BreadcrumbItem : INotifyPropertyChanged {
        private BaseNode _node;
        private bool _isFolder;
        private bool _isLastItem;

        public BaseNode Node {
            get { return _node; }
            set {
                if (Equals(_node, value)) return;
                _node = value;
                OnPropertyChanged("Node");
            }
        }
        public bool IsFolder {
            get { return _isFolder; }
            set {
                if (_isFolder == value) return;
                _isFolder = value;
                OnPropertyChanged("IsFolder");
            }
        }
        public bool IsLastItem {
            get { return _isLastItem; }
            set {
                if (_isLastItem == value) return;
                _isLastItem = value;
                OnPropertyChanged("IsLastItem");
            }
        }

        #region Property Changed Support

        /// <summary>
        /// Marks the event's backing field, so subscribers are not serialized along with the item.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The delegate is copied to a local first, so an unsubscribe between the null check and
        /// the call cannot leave a null to invoke.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName) {
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }

    public class Breadcrumbs : INotifyPropertyChanged {
        #region Fields

        private ObservableCollection<BreadcrumbItem> _items = new ObservableCollection<BreadcrumbItem>();

        /// <summary>
        /// Collection of breadcrumbs item.
        /// </summary>
        public ObservableCollection<BreadcrumbItem> Items {
            get { return _items; }
            // The two derived strings have no setters, so replacing the collection must announce
            // them too; adding or removing items inside the collection raises neither.
            set {
                if (Equals(_items, value)) return;
                _items = value;
                OnPropertyChanged("LastItemName");
                OnPropertyChanged("FullBreadcrumbPath");
                OnPropertyChanged("Items");
            }
        }
       
        /// <summary>
        /// Gets last item name in collection of breadcrumbs.
        /// </summary>
        public string LastItemName { get {
                if (Items != null && Items.Count > 0)
                    return Items.Last().Node.Name;
                return "No Item";
            } }
        /// <summary>
        /// Gets full breadcrumb path.
        /// </summary>
        public string FullBreadcrumbPath {
            get {
                if (Items == null || !Items.Any()) {
                    return "No Path";
                }
                // For example, items A, B and C give "A / B / C".
                return string.Join(" / ", Items.Select(item => item.Node.Name));
            }
        }

        /// <summary>
        /// Builds bread crumb items.
        /// </summary>
        /// <param name="node">Last FolderNode we are going to build breadcrumb path.</param>
        public Breadcrumbs BuildBreadcrumbs(FolderNode node, List<BaseNode> nodes) {
            // SetBreadcrumbs appends to this instance's Items, so the collection must start empty.
            // On success the result is this instance; if the node is not found, the result is a
            // new empty Breadcrumbs and Items ends up empty.
            Items.Clear();
            var result = SetBreadcrumbs(node, nodes, this);
            OnPropertyChanged("LastItemName");
            OnPropertyChanged("FullBreadcrumbPath");
            return result;
        }

        /// <summary>
        /// Each level pushes a node and compares it with the target by ID and exact type. It then
        /// descends into the children of a FolderNode, and pops the node when the target is not
        /// beneath it, so a failed level leaves Items as it found it. Example: with roots A and B,
        /// where B holds C, target C gives B / C with C marked last.
        /// </summary>
        private Breadcrumbs SetBreadcrumbs(FolderNode node, List<BaseNode> nodes, Breadcrumbs breadcrumbs) {
            if (node == null) return breadcrumbs;
            foreach (BaseNode nod in nodes) {
                breadcrumbs.Items.Add(new BreadcrumbItem {IsFolder = !(nod is WorkspaceNode), Node = nod, IsLastItem = false});
                if (nod.ID == node.ID && nod.GetType() == node.GetType()) {
                    if (breadcrumbs.Items.Any())
                        breadcrumbs.Items[breadcrumbs.Items.Count - 1].IsLastItem = true;
                    return breadcrumbs;
                }
                var folder = nod as FolderNode;
                if (folder != null) {
                    if (folder.nodes != null) {
                        var result = SetBreadcrumbs(node, folder.nodes.ToList(), breadcrumbs);
                        // A failed descent returns a fresh empty Breadcrumbs, so only a result
                        // whose last item matches the target's ID and folder/workspace kind counts
                        // as found.
                        if (result.Items.Any() && result.Items.Last().Node.ID == node.ID &&
                            result.Items.Last().IsFolder == !(node is WorkspaceNode)) {
                            return result;
                        }
                    }
                }

                breadcrumbs.Items.RemoveAt(breadcrumbs.Items.Count - 1);
            }
            return new Breadcrumbs();
        }
        #endregion

        #region Property Changed Support

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName) {
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        #endregion
    }
}
