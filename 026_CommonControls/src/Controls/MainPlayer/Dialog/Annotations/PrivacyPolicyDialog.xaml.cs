using System.Windows;

using IXVELIO.WPF.Windows.RWindow;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for PrivacyPolicyDialog.xaml
    /// </summary>
    public partial class PrivacyPolicyDialog : RWindow
    {
        /// <summary>
        /// Create a privacy policy display dialog
        /// </summary>
        public PrivacyPolicyDialog()
        {
            InitializeComponent();

            // Locate the Privacy Policy content to load
            System.Uri uriHTMLContents = Code.MainPlayer.ApplicationSettings.Config.PrivacyPolicyHTMLUri;

            // The policy is first looked up as an application resource; if that lookup or stream
            // fails, the same URI is handed to the browser directly, and any failure there leaves
            // the page blank rather than throwing from the constructor.
            try
            {
                // Load the HTML View to be displayed
                System.IO.Stream htmlContents = Application.GetResourceStream(uriHTMLContents).Stream;
                wbPolicyPrivacy.NavigateToStream(htmlContents);
            }
            catch
            {
                try
                {
                    wbPolicyPrivacy.Navigate(uriHTMLContents);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Close the window
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Additionnal arguments</param>
        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
