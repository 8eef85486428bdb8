/*
 * Builds a sorted list of the logged-in user's groups, each wrapped with a selection flag that
 * starts as true. It also supplies a multi-binding converter that decides whether a workspace can
 * be edited. The converter looks up the logged-in user's rights on the bound workspace and passes
 * them to CreateUser.CanEditProjects.
 */
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer.Dialog.Annotations;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CommonControls.Code.MainPlayer.AnnotationProject.QCResultManager;
using Newtonsoft.Json;
using System.ServiceModel;

namespace CommonControls.Controls.MainPlayer.AnnotationProject
{
    public class SelectFromLoginGroupsHelper
    {
        /// <summary>
        /// Wraps one group with a selection flag for binding; each setter raises PropertyChanged
        /// only when the value actually changes.
        /// </summary>
        public class GroupSelection : ObjectWithApplyDefaultValue
        {
            public bool isSelected { get { return _isSelected; } set { if (_isSelected == value) { return; } _isSelected = value; OnPropertyChanged(nameof(isSelected)); } }
            bool _isSelected = default;

            public Code.MainPlayer.Data.IrisUser.GroupData group { get { return _group; } set { if (object.Equals(_group, value)) { return; } _group = value; OnPropertyChanged(nameof(group)); } }
            Code.MainPlayer.Data.IrisUser.GroupData _group = default;
        }

        /// <summary>
        /// Returns null, not an empty list, when the user is null or has no groups, so callers must
        /// check for null. Otherwise every group is copied into a new GroupData with only its ID
        /// and Name, marked selected, and sorted by Name; groups "B", "A" come back as A, B, both
        /// selected.
        /// </summary>
        public static List<GroupSelection> PrepareGroupsSelectionList(Code.MainPlayer.Data.IrisUser user)
        {
            List<GroupSelection> groupSelectionList = null;

            List<Group> groups = user?.Groups;
            if (!groups.IsNullOrEmpty())
            {
                List<GroupSelection> _groupSelectionList = new List<GroupSelection>();

                foreach (var group in groups)
                {
                    _groupSelectionList.Add(new GroupSelection()
                    {
                        isSelected = true,
                        group = new Code.MainPlayer.Data.IrisUser.GroupData()
                        {
                            ID = group.ID,
                            Name = group.Name,
                        },
                    });
                }
                groupSelectionList = _groupSelectionList.OrderBy(g => g.group.Name).ToList();
            }
            else
            {
                groupSelectionList = null;
            }
            return groupSelectionList;
        }

    }

    public class BOOL_IsWorkspaceEditableConverter : IMultiValueConverter
    {
        /// <summary>
        /// Yields false when no values are bound, when no user is logged in, or when values[0] is
        /// not a WorkspaceDetails. Only the first bound value is read; any further values only make
        /// the binding re-evaluate.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var axPlayerController = Code.MainPlayer.Data.AXPlayerController.Instance(null, false, null);
            if (values.Count() < 1)
                return false;
            if (axPlayerController.annotations.loggedInUser == null)
                return false;
            WorkspaceDetails workspaceDetails = values[0] as WorkspaceDetails;
            if (workspaceDetails == null)
                return false;
            var rights = workspaceDetails.GetRights(axPlayerController.annotations.loggedInUser.ID);
            return CreateUser.CanEditProjects(rights);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only source-to-target conversion is supported.
            throw new NotImplementedException();
        }
    }

}
