/*
 * Supplies the worklist view: two one-way converters that shorten file paths for display, and a
 * control that opens a project when its OpenProject command runs with a worklist group item. The
 * command binding is added in the constructor, so any element inside the control can raise
 * OpenProject with the item as its parameter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using System.ComponentModel;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.AnnotationProject.ProjectWorklist;
using CommonControls.Code.MainPlayer.AnnotationProject.ProjectWorklist.Data;

namespace CommonControls.Controls.MainPlayer.ProjectWorklist
{
    /// <summary>
    /// Shows only the file name of a path: a path ending in \media\clip.mxf shows as clip.mxf. A
    /// non-string value becomes null.
    /// </summary>
    public class STRING_AssetDisplayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.IO.Path.GetFileName(value as string);
        }

        /// <summary>
        /// One-way only; binding back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Like the asset converter but also drops the extension, so the same path shows as clip.
    /// </summary>
    public class STRING_PlaylistHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.IO.Path.GetFileNameWithoutExtension(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Worklist.xaml 的交互逻辑
    /// </summary>
    public partial class Worklist : UserControl, INotifyPropertyChanged
    {
        public class ControlsName
        {

        }

        public class Commands
        {
            /// <summary>
            /// Routed command whose parameter must be a WorklistItem_ForGroup; OpenProject_Executed
            /// ignores any other parameter.
            /// </summary>
            public static readonly RoutedUICommand OpenProject =
                new RoutedUICommand(
                    "OpenProject", "OpenProject", typeof(Worklist.Commands));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Makes the control look up its default style keyed by the Worklist type.
        /// </summary>
        static Worklist()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Worklist), new FrameworkPropertyMetadata(typeof(Worklist)));
        }

        public Worklist()
        {
            this.CommandBindings.Add(new CommandBinding(Commands.OpenProject, OpenProject_Executed));

            InitializeComponent();
        }

        /// <summary>
        /// Opens the project named by the item's ProjectID through the shared project manager; a
        /// missing or wrong-type parameter does nothing.
        /// </summary>
        internal void OpenProject_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var workList = e.Parameter as WorklistItem_ForGroup;

            if (workList == null)
            {
                return;
            }

            AnnotationProjectManager.Instance.projectManager.OpenProjectByID_WithoutShowingModifyAssetDialog(workList.Data.ProjectID);
        }
    }
}
