/*
 * Window that hosts the CreateProject control and closes when the control raises ExitEvent, which
 * happens on Cancel or after a project is created.
 */
using IXVELIO.WPF.Windows.RWindow;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for CreateProjectDialog.xaml
    /// </summary>
    public partial class CreateProjectDialog : RWindow
    {
        public CreateProjectDialog()
        {
            this.InitializeComponent();
            createProject.ExitEvent += createProject_ExitEvent;
        }

        void createProject_ExitEvent(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
