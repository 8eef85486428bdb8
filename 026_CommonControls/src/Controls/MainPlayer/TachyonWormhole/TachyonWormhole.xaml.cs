/*
 * Hosts a configured web GUI in a WinForms web browser inside a WPF control and drives the loaded
 * page by injecting JavaScript. The URL is read from application settings at construction and
 * again whenever the player controller reports that settings were applied. Setting the URL
 * navigates only on a real change, and it switches between a not-configured message and the
 * browser host. After a page finishes loading, or when the controller's current asset package
 * changes, the first video's path is pushed into the page as the source media. Ctrl+T writes the
 * player's current timecode into the focused timecode field, and Ctrl+X clicks the page's XML
 * download links.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CommonControls.Controls.MainPlayer.TachyonWormhole
{
    public partial class TachyonWormhole : UserControl
    {
        private string _currentURL;

        /// <summary>
        /// Navigate runs only when the value differs from the stored one, and navigation exceptions
        /// are swallowed. Visibility is updated on every set, even with an unchanged value, so the
        /// first assignment in the constructor already picks the right panel.
        /// </summary>
        private string currentURL
        {
            get { return this._currentURL; }
            set
            {
                bool hasChanged = this.currentURL != value;
                this._currentURL = value;
                if (hasChanged)
                {
                    if (this.wbTachyonWormhole != null)
                    {
                        try
                        {
                            this.wbTachyonWormhole.Navigate(this._currentURL);
                        }
                        catch
                        {
                        }
                    }
                }
                bool is_url_empty = this._currentURL.IsNullOrEmpty(true);
                this.tb_not_config.Visibility = is_url_empty ? Visibility.Visible : Visibility.Collapsed;
                this.wfhTachyonWormhole.Visibility = is_url_empty ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private AXPlayerController axPlayerController = AXPlayerController.Instance();

        public TachyonWormhole()
        {
            this.InitializeComponent();            
            // Subscribed before the first URL is assigned, so the first loaded page already
            // receives the media source.
            this.wbTachyonWormhole.DocumentCompleted += WbTachyonWormhole_DocumentCompleted;
            // Runs before the first navigation, so the embedded engine's emulation mode is set
            // before any page is loaded.
            IXVELIO.Browser.InternetExplorerBrowserEmulation.SetBrowserEmulationVersion(IXVELIO.Browser.BrowserEmulationVersion.Version11);

            var appSet = AppSettingsManager.Instance.data;
            this.currentURL = appSet.tachyonWormhole.webGuiURL;
            
            this.KeyDown += TachyonWormhole_KeyDown;

            // Both events come from the shared controller instance. A settings change re-reads the
            // URL, and a change to currentAssetPackage re-sends the media source.
            axPlayerController.PropertyChanged += AxPlayerController_PropertyChanged;
            axPlayerController.AppSettingsApplied += AxPlayerController_AppSettingsApplied;
        }

        void AxPlayerController_AppSettingsApplied(object sender, EventArgs e)
        {
            var appSet = AppSettingsManager.Instance.data;
            this.currentURL = appSet.tachyonWormhole.webGuiURL;
        }
        void AxPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "currentAssetPackage":
                    this.SetMediaSource();
                    break;
            }
        }

        private void TachyonWormhole_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl counts as pressed even when other modifiers are held as well, because only the
            // Control bit is tested.
            bool isCtrlPressed = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            if (isCtrlPressed && e.Key == Key.T)
            {
                this.SetTime();
                e.Handled = true;
            }
            else if (isCtrlPressed && e.Key == Key.X)
            {
                this.DownloadGeneratedXMLFile();
                e.Handled = true;
            }
        }
        
        /// <summary>
        /// Every finished page load re-sends the media source, so a reloaded or newly navigated
        /// page also gets the current file.
        /// </summary>
        private void WbTachyonWormhole_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            this.SetMediaSource();
        }

        private void SetTime(bool test = false)
        {
            // Nothing is sent while the player is not loaded or is stopped, because there is no
            // meaningful position to write.
            if (!this.axPlayerController.isLoadedAndNotStopped)
            {
                return;
            }
            string tc = this.axPlayerController.positionInfo.timecode;
            // Braces are doubled for string.Format. The script writes the timecode only when the
            // focused element's class contains timecodeDigits and the element is not read-only.
            string javascript = string.Format(
            @"
            function SetTime(value)
            {{
                var el = document.activeElement;
                if (el == null) return;
                var className = el.className;
                if (className.indexOf('timecodeDigits') < 0) return;
                if (el.readOnly == true) return;
                el.value = value;
            }}
            SetTime('{0}');
            "
            , tc);
            this.RunJavascript(javascript);
        }
        private void SetMediaSource()
        {
            // Without a loaded asset package there is nothing to send. Only the first video's path
            // is used, and an empty path stops here.
            if (!this.axPlayerController.isLoaded)
            {
                return;
            }
            string filepath = null;
            var video = this.axPlayerController.currentAssetPackage.videos.FirstOrDefault();
            if (video != null)
            {
                filepath = video.path;
            }
            if (filepath.IsNullOrEmpty())
            {
                return;
            }
            // The path is converted to UNC before it goes to the page. Backslashes are doubled
            // before quotes are escaped so the page's JS single-quoted literal reads it correctly.
            // For example, \\host\clips\it's.mxf becomes \\\\host\\clips\\it\'s.mxf. In the other
            // order, the backslash added before the quote would be doubled too.
            filepath = IXVELIO.Network.PathHelper.GetUNCPath(filepath);
            filepath = filepath.Replace(@"\", @"\\");
            filepath = filepath.Replace("'", @"\'");
            // Calls the page's own setFileDropped function and then clicks the OK button by its
            // element id. Any script error is caught inside the page.
            string javascript = string.Format(
            @"
            function SetFile(filepath) {{
                try
                {{
                    setFileDropped(filepath, 'file');
                    document.getElementById('main_SourceMediaController1_btnSourceSelectOK').click();
                }}
                catch (err) {{
                }}
            }}
            SetFile('{0}');
            "
            , filepath);
            this.RunJavascript(javascript);
        }

        /// <summary>
        /// Passing false selects links to Download.ashx, while true selects links to Report.aspx.
        /// </summary>
        private void DownloadGeneratedXMLFile()
        {
            this.DownloadFile(false);
        }
        private void DownloadFile(bool downloadReport = true)
        {
            // Every link with class taskDownload that matches is clicked, not just the first. Its
            // target is set to _self first, so the link opens in this browser.
            string javascript = string.Format(
            @"
                function hasClass(element, cls) {{
                    return (' ' + element.className + ' ').indexOf(' ' + cls + ' ') > -1;
                }}

                function DownloadFile(downloadReport) {{
                    try {{
                        var x = document.getElementsByClassName('taskDownload');
                        for (i = 0; i < x.length; i++) {{
                            var a = x[i];
                            if (downloadReport) {{
                                var isReportLink = a.href.indexOf('Report.aspx') >= 0;
                                if (isReportLink == false) continue;
                            }}
                            else {{
                                var isXMLLink = a.href.indexOf('Download.ashx') >= 0;
                                if (isXMLLink == false) continue;
                            }}
                            a.target = '_self';
                            a.click();
                        }}
                    }}
                    catch (err) {{
                    }}
                }}
                DownloadFile({0});
                "
            , downloadReport ? "true" : "false");
            this.RunJavascript(javascript);
        }
        /// <summary>
        /// The script is run through eval. With no document loaded, the call is skipped silently.
        /// </summary>
        private void RunJavascript(string script)
        {
            if (this.wbTachyonWormhole.Document != null)
            {
                this.wbTachyonWormhole.Document.InvokeScript("eval", new Object[] { script });
            }
        }
    }
}
