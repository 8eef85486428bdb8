using System.Windows;
using System.Windows.Controls;
using IXVELIO.WPF.Windows.RWindow;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// [Create new Work space]: asks for a workspace name and creates the workspace, with its first
    /// project, for the asset package open in the player (Annotations.CreateWorkspace). An empty
    /// name lets CreateWorkspace name it after the asset's file.
    /// </summary>
    public class NewWorkspaceDialog : RWindow
    {
        private readonly TextBox tbWorkspaceName = new TextBox { Width = 250, Margin = new Thickness(2) };

        public NewWorkspaceDialog()
        {
            Title = "New Workspace";
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            Button ok = new Button { Content = "OK", Width = 75, Margin = new Thickness(2), IsDefault = true };
            Button cancel = new Button { Content = "Cancel", Width = 75, Margin = new Thickness(2), IsCancel = true };
            ok.Click += (sender, e) => CreateWorkspace();

            StackPanel nameRow = new StackPanel { Orientation = Orientation.Horizontal };
            nameRow.Children.Add(new TextBlock { Text = "Workspace name:", Margin = new Thickness(2), VerticalAlignment = VerticalAlignment.Center });
            nameRow.Children.Add(tbWorkspaceName);
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            StackPanel root = new StackPanel { Margin = new Thickness(8) };
            root.Children.Add(nameRow);
            root.Children.Add(buttons);
            Content = root;

            Loaded += (sender, e) => tbWorkspaceName.Focus();
        }

        public string WorkspaceName
        {
            get { return tbWorkspaceName.Text; }
        }

        private void CreateWorkspace()
        {
            AXPlayerController playerController = AXPlayerController.Instance();
            string name = tbWorkspaceName.Text.Trim().Length == 0 ? null : tbWorkspaceName.Text;
            CreateWorkspaceAndProjectResult res = playerController.annotations.CreateWorkspace(name, null, playerController.currentAssetPackage);
            if (!res.success)
            {
                MessageBox.Show(this, res.errorMessage ?? "The workspace was not created.", Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            Close();
        }
    }
}
