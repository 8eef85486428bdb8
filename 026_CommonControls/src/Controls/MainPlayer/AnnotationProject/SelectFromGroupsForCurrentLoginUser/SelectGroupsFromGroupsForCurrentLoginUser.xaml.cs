/*
 * Holds a selectable list of the logged-in user's groups, built by SelectFromLoginGroupsHelper,
 * and derives selectedGroups from the entries whose isSelected is true. The list is built before
 * InitializeComponent so bindings created from the XAML see it at once.
 */
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.AnnotationProject.SelectFromGroupsForCurrentLoginUser
{
    /// <summary>
    /// Interaction logic for SelectGroupsFromGroupsForCurrentLoginUser.xaml
    /// </summary>
    public partial class SelectGroupsFromGroupsForCurrentLoginUser : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        #region groups (Property)
        private List<SelectFromLoginGroupsHelper.GroupSelection> _groups = null;
        public List<SelectFromLoginGroupsHelper.GroupSelection> groups
        {
            get
            {
                return this._groups;
            }
            set
            {
                // Reference equality for lists, so only assigning a different list instance raises
                // notifications.
                if (object.Equals(this._groups, value)) return;

                this._groups = value;

                // selectedGroups has no field of its own, so replacing groups must also announce
                // it. Toggling isSelected on an entry raises nothing here, and readers of
                // selectedGroups pick up the change only the next time they read it.
                this.OnPropertyChanged("selectedGroups");

                this.OnPropertyChanged("groups");
            }
        }
        #endregion //groups (Property)

        #region selectedGroups (Property)
        public List<SelectFromLoginGroupsHelper.GroupSelection> selectedGroups
        {
            get
            {
                // Returns null, not an empty list, when groups is null or empty. When groups has
                // entries but none is selected, the result is an empty list.
                if (this.groups.IsNullOrEmpty()) return null;

                // Builds a new list on every read, so a caller's copy does not follow later
                // selection changes.
                return this.groups.Where(g => g.isSelected).ToList();
            }
        }
        #endregion //selectedGroups (Property)

        public SelectGroupsFromGroupsForCurrentLoginUser()
        {
            this.SetInitialGroups();

            this.InitializeComponent();
        }

        private void SetInitialGroups()
        {
            AnnotationProjectManager apm = Singleton<AnnotationProjectManager>.Instance;
            // Whatever the helper returns becomes the list, and this runs once, when the control
            // is constructed.
            this.groups = SelectFromLoginGroupsHelper.PrepareGroupsSelectionList(apm.loggedInUser);
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
