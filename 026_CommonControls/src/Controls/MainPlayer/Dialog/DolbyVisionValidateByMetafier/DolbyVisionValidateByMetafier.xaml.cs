/*
 * Shows a validation result, held as a string with HTML tags, in a WebView2 control styled by a
 * small stylesheet, and can save that result as plain text. The constructor starts WebView2
 * initialization without waiting for it. Content can be assigned before or after initialization
 * ends, because both the contentString setter and the end of InitializeWebView push the current
 * string to the view. That push is skipped until initialization has reported success. IsLoading
 * stays true until the initialization call returns. Save As and Close arrive as routed commands
 * bound in the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using CommonControls.Code.MainPlayer.DolbyVision.Data;
using CommonControls.Controls.MainPlayer.Util.UI;

namespace CommonControls.Controls.MainPlayer.Dialog.DolbyVisionValidateByMetafier
{
    /// <summary>
    /// DolbyVisionValidateByMetafier.xaml 的交互逻辑
    /// </summary>
    public partial class DolbyVisionValidateByMetafier : IXVELIO.WPF.Windows.RWindow.RWindow, INotifyPropertyChanged
    {
        public string contentString
        {
            get => _contentString;
            set
            {
                // Setting the same text again, compared ordinally, neither raises a change
                // notification nor reloads the page.
                if (string.Equals(_contentString, value, StringComparison.Ordinal)) return;
                _contentString = value;
                OnPropertyChanged(nameof(contentString));
                // Until WebView2 is ready this call does nothing, and InitializeWebView shows the
                // stored value later.
                SetContentStringToWebView();
            }
        }
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                if (_isLoading == value) return;
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        bool IsWebView2Initialized
        {
            get => _IsWebView2Initialized;
            set
            {
                if (_IsWebView2Initialized == value) return;
                _IsWebView2Initialized = value;
                OnPropertyChanged(nameof(IsWebView2Initialized));
            }
        }

        string _contentString;
        bool _IsWebView2Initialized = false;
        /// <summary>
        /// Starts true so a loading state is visible from construction, and is cleared once the
        /// initialization call has returned, whatever its result.
        /// </summary>
        bool _isLoading = true;

        /// <summary>
        /// Built on first access and shared by all windows. The rules style elements named pass,
        /// fail, warning and error, and fail and error share the same red.
        /// </summary>
        static string CSS
        {
            get
            {
                if (_CSS == null)
                {
                    _CSS = @"
pass {
    color: green;
}
fail {
    color: #f32403;
}
warning {
    color: #E9AF08;
}
error {
    color: #f32403;
}
";
                }
                return _CSS;
            }
        }

        static string _CSS;

        public event PropertyChangedEventHandler PropertyChanged;

        public DolbyVisionValidateByMetafier()
        {
            // Save As and Close reach the window as routed commands, and these bindings route them
            // to the handlers below.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.SaveAs, SaveAs_Executed));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, Close_Executed));

            InitializeComponent();
            // Runs asynchronously, so the constructor returns before the control is ready.
            InitializeWebView();
        }

        async private void InitializeWebView()
        {
            // A false result leaves SetContentStringToWebView a no-op for the life of the window.
            IsWebView2Initialized = await WebView2Helper.InitializeWebView2(webView);
            // Shows any content that was assigned while initialization was still pending.
            SetContentStringToWebView();
            IsLoading = false;
        }

        private void SetContentStringToWebView()
        {
            if (webView != null && IsWebView2Initialized)
            {
                // Wraps the content in an HTML page that includes the stylesheet above.
                var html = WebView2Helper.GetHtmlForContentDisplay(contentString, new List<string>() { CSS });
                webView.NavigateToString(html);
            }
        }

        private void SaveAs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The suggested name comes from the first video of the current asset package, so a
            // video at clip.mov gives "clip_dolby_vision_validation_result". With no package or no
            // videos, the name starts with the suffix alone.
            AssetPackage assetPackage = AXPlayerController.Instance(null, false, null).currentAssetPackage;
            string fileName = "";
            if (assetPackage != null && assetPackage.videos.Count >= 1)
            {
                AssetPackage ap = assetPackage;
                fileName = Path.GetFileNameWithoutExtension(ap.videos[0].path);
            }

            var stateSettings = StateSettingsManager.Instance.data;

            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                FileName = fileName + "_dolby_vision_validation_result",
                Filter = "Text (.txt)|*.txt|All files|*.*"
            };

            // The file is written only when the user confirms the dialog.
            if (dialog.ShowDialogWithoutException(null) == true)
            {
                string filePath = dialog.FileName;

                // The HTML tags are stripped from the displayed content so that the file holds
                // readable text.
                string resultWithoutHtml = DolbyVisionData.GetValidateByMetafierResultWithoutHtmlTags(this.contentString);

                // The append flag is false, so an existing file is overwritten. The text is
                // written as UTF-8.
                using (StreamWriter sw = new StreamWriter(filePath, false, System.Text.UTF8Encoding.UTF8))
                {
                    sw.Write(resultWithoutHtml);
                }
            }
            
        }

        private void Close_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
