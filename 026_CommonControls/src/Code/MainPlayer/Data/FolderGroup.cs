/*
 * Holds a folder group's ID, integer rights value, group name and Rights object for data binding.
 * Each setter stores the new value and calls OnPropertyChanged with the property's name only when
 * the value actually changes.
 */
using IXVELIO.Object;

namespace CommonControls.Code.MainPlayer.Data
{
    public class FolderGroup : ObjectWithNotifyChanges
    {
        private int _ID;
        private int _rights;
        private string _GroupName;
        private Rights _listOfRights;

        public int ID
        {
            get => _ID;
            set
            {
                if (_ID == value)
                    return;
                _ID = value;
                OnPropertyChanged("ID");
            }
        }

        public int rights
        {
            get => _rights;
            set
            {
                if (_rights == value)
                    return;
                _rights = value;
                OnPropertyChanged("rights");
            }
        }

        public string GroupName
        {
            get => _GroupName;
            set
            {
                // string.Equals compares by value and treats two nulls as equal, so setting null
                // over null raises no notification.
                if (string.Equals(_GroupName, value))
                    return;
                _GroupName = value;
                OnPropertyChanged("GroupName");
            }
        }

        public Rights listOfRights
        { 
            get => _listOfRights;
            set
            {
                // object.Equals returns true for two nulls and otherwise defers to the stored
                // Rights instance's Equals. Reassigning an equal Rights therefore raises no
                // notification.
                if (object.Equals(_listOfRights, value))
                    return;
                _listOfRights = value;
                OnPropertyChanged("listOfRights");
            }
        }
    }
}
