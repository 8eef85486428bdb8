/*
 * Extends the node with expanded and populated flags and a child collection, each using the same
 * compare-then-notify setters as BaseNode.
 */
using System;
using System.Collections.ObjectModel;

namespace CommonControls.Code.MainPlayer.Data
{
    public class FolderNode : BaseNode
    {
        private bool _Expanded;
        public bool Expanded
        {
            get { return _Expanded; }
            set
            {
                if (_Expanded == value)
                {
                    return;
                }
                _Expanded = value;
                base.OnPropertyChanged("Expanded");
            }
        }
        private bool _Populated;
        public bool Populated
        {
            get { return _Populated; }
            set
            {
                if (_Populated == value)
                {
                    return;
                }
                _Populated = value;
                base.OnPropertyChanged("Populated");
            }
        }

        /// <summary>
        /// Starts null and is not created here, so callers must assign a collection before adding
        /// children. Replacing the collection notifies, but adding or removing items reports only
        /// through the collection's own change events, not through this property.
        /// </summary>
        private ObservableCollection<BaseNode> _nodes;
        public ObservableCollection<BaseNode> nodes
        {
            get
            {
                return _nodes;
            }
            set
            {
                if (object.Equals(_nodes, value))
                {
                    return;
                }
                _nodes = value;
                base.OnPropertyChanged("nodes");
            }
        }
    }
}
