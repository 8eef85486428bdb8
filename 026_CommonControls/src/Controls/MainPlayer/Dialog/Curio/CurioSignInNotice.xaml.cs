/*
 * Notice control whose visibility follows four sources combined by
 * Visibility_CurioSignInNoticeConverter. Its button opens either the Curio sign-in dialog or the
 * general login dialog, depending on whether a user is logged in.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.ProgramPattern;

namespace CommonControls.Controls.MainPlayer.Dialog.Curio
{
    /// <summary>
    /// Interaction logic for CurioSignInNotice.xaml
    /// </summary>
    public partial class CurioSignInNotice : System.Windows.Controls.UserControl
    {
        public CurioSignInNotice()
        {
            var axPlayerController = AXPlayerController.Instance();
            var curioManager = axPlayerController.curioManager;
            var apm = Singleton<AnnotationProjectManager>.Instance;
            // The converter receives these values in the order they are added: the user's
            // CurioAccess, the API's is_enabled setting, the current api object and
            // IsAuthenticating. Reordering the bindings changes what the converter sees at each
            // position.
            MultiBinding multiBinding = new MultiBinding();
            Binding binding = new Binding("loggedInUser.CurioAccess");
            // The fallback is used when the path cannot be resolved, for example while
            // loggedInUser is null, so the converter still gets a bool in this position.
            binding.FallbackValue = false;
            binding.Source = apm;
            multiBinding.Bindings.Add(binding);
            binding = new Binding("curioManager.apiSettings.is_enabled");
            binding.FallbackValue = false;
            binding.Source = axPlayerController;
            multiBinding.Bindings.Add(binding);
            binding = new Binding("api");
            binding.Source = curioManager;
            multiBinding.Bindings.Add(binding);
            binding = new Binding("IsAuthenticating");
            binding.Source = curioManager;
            multiBinding.Bindings.Add(binding);
            multiBinding.Converter = new Visibility_CurioSignInNoticeConverter();
            multiBinding.Mode = BindingMode.OneWay;

            SetBinding(UserControl.VisibilityProperty, multiBinding);
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var apm = Singleton<AnnotationProjectManager>.Instance;
            var axPlayerController = AXPlayerController.Instance();
            // A logged-in user gets the modal Curio sign-in dialog, fixed at 300 by 220 and owned
            // by the main window. Otherwise the general login dialog opens instead.
            if (apm.IsLogin)
            {
                var window = IXVELIO.WPF.Windows.RWindow.RWindow.WindowWrapper(new CurioSignIn(),axPlayerController.mainWindowAsOwner);
                window.Title = CommonControls.resources.Strings.CurioSignIn_Title;
                window.Width = 300;
                window.Height = 220;
                window.CanMinimize = false;
                window.SizeToContent = SizeToContent.Manual;
                window.ShowDialog();
                return;
            }
            axPlayerController.LoginUserDialog(null, false, false);
        }
    }
}
