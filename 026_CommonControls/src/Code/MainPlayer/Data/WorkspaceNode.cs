/*
 * Extends a folder with membership, an unread message count and the current user's rights, and
 * sets defaults in the constructor.
 */
using System;

namespace CommonControls.Code.MainPlayer.Data
{
    public class WorkspaceNode : FolderNode
    {
        /// <summary>
        /// isMember starts false, so setting it true here notifies. CurrentUserRights goes from
        /// null to a fresh Rights object, so a workspace never starts without one.
        /// </summary>
        public WorkspaceNode()
        {
            this.isMember = true;
            this.CurrentUserRights = new Rights();
        }
        private bool _isMember;
        public bool isMember
        {
            get
            {
                return _isMember;
            }
            set
            {
                if (_isMember == value)
                {
                    return;
                }
                _isMember = value;
                base.OnPropertyChanged("isMember");
            }
        }
        private int _NumUnreadMsgs;
        public int NumUnreadMsgs
        {
            get
            {
                return _NumUnreadMsgs;
            }
            set
            {
                if (_NumUnreadMsgs == value)
                {
                    return;
                }
                _NumUnreadMsgs = value;
                base.OnPropertyChanged("NumUnreadMsgs");
            }
        }
        private Rights _CurrentUserRights;
        public Rights CurrentUserRights
        {
            get
            {
                return _CurrentUserRights;
            }
            set
            {
                // Whether two different Rights objects count as equal depends on how that type
                // defines equality.
                if (object.Equals(_CurrentUserRights, value))
                {
                    return;
                }
                _CurrentUserRights = value;
                base.OnPropertyChanged("CurrentUserRights");
            }
        }
    }
}
