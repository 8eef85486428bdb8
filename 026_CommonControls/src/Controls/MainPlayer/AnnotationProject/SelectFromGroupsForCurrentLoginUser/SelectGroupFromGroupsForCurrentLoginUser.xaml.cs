/*
 * Exposes the ID of a group of the logged-in user, starting at the first group in that user's
 * list. groupID stays -1 when no user is logged in or the user has no groups.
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
    /// Interaction logic for SelectGroupFromGroupsForCurrentLoginUser.xaml
    /// </summary>
    public partial class SelectGroupFromGroupsForCurrentLoginUser : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        #region groupID (Property)
        /// <summary>
        /// -1 stands for no group selected.
        /// </summary>
        private int _groupID = -1;
        public int groupID
        {
            get
            {
                return this._groupID;
            }
            set
            {
                if (this._groupID == value) return;

                this._groupID = value;

                this.OnPropertyChanged("groupID");
            }
        }
        #endregion //groupID (Property)

        public SelectGroupFromGroupsForCurrentLoginUser()
        {
            // Runs before InitializeComponent, so bindings created from the XAML read the initial
            // ID and nothing is listening yet when it changes.
            this.SetInitialGroupID();

            this.InitializeComponent();
        }

        private void SetInitialGroupID() {
            // The null-conditional gives a null list when no user is logged in, and IsNullOrEmpty
            // treats that the same as an empty list.
            List<Group> group_rows = Singleton<AnnotationProjectManager>.Instance.loggedInUser?.Groups;
            if(!group_rows.IsNullOrEmpty())
            {
                this.groupID = group_rows.First().ID;
            }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
