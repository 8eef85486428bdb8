/*
 * Helpers for WebView2 controls that follow the application's WPF theme. InitializeWebView2 sets
 * the control's default background from the theme and creates a WebView2 environment whose user
 * data folder sits under the configured temp folder. It then waits for the core to be ready and
 * turns off dev tools, and any failure is logged and reported as false. WebView2ThemeCss reads the
 * theme colors each time it is read. GetHtmlForContentDisplay places that CSS, followed by the
 * caller's styles, in a page that shows text inside a pre element.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Diagnostics;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CommonControls.Controls.MainPlayer.Util.UI
{
    public static class WebView2Helper
    {
        /// <summary>
        /// Colors are looked up from application resources on every get, so the CSS follows a theme
        /// switch. FindResource throws when a key is missing.
        /// </summary>
        public static string WebView2ThemeCss
        {
            get
            {
                var mainMainColor = (Color)Application.Current.FindResource(System.Windows.SystemColors.ControlColorKey);
                var mainBackgroundColor = (Color)Application.Current.FindResource(IXVELIO.WPF.XAMLResources.SystemColors.ControlNormalBackgroundColorKey);
                var mainForgroundColor = (Color)Application.Current.FindResource(System.Windows.SystemColors.ControlTextColorKey);
                return @"
html, body {
    margin: 0;
    padding: 0;
    background: " + mainBackgroundColor.ToHex() + @";
    color: " + mainForgroundColor.ToHex() + @";
    font-family: Arial;
    font-size: 90%;
}

* {
  scrollbar-color: " + mainMainColor.ToHex() + @" " + mainBackgroundColor.ToHex() + @";
}

.pre-content-display {
    margin: 0;
    font-family: inherit;
    text-wrap: wrap;
    padding: 6px;
}
";
            }
        }
        public static async Task<bool> InitializeWebView2(Microsoft.Web.WebView2.Wpf.WebView2 webView
            , AppSettingsManager appSetMgr = null
            , Log logger = null
            )
        {
            // When no manager or logger is passed, the shared instances are used.
            if (appSetMgr == null) appSetMgr = AppSettingsManager.Instance;
            if (logger == null) logger = Log.Instance;

            Color bgColor = (Color)Application.Current.FindResource(IXVELIO.WPF.XAMLResources.SystemColors.ControlNormalBackgroundColorKey);

            // Set before the environment is created, so the control shows the theme background
            // while it loads.
            webView.DefaultBackgroundColor = bgColor.ToDrawingColor();
            try
            {
                string dir = Path.Combine(appSetMgr.data.general.getTempFolderPath(), "Iris/WebView2");
                // A null browser folder means the installed WebView2 runtime is used, with browser
                // data kept in the temp sub-folder.
                CoreWebView2Environment env = await CoreWebView2Environment.CreateAsync(null, dir, null);
                // CoreWebView2 is only available after this completes, which is why the settings
                // change comes after it.
                await webView.EnsureCoreWebView2Async(env);
                webView.CoreWebView2.Settings.AreDevToolsEnabled = false;

                return true;
            }
            catch (Exception e)
            {
                // Message and stack trace are written to the log, and the caller sees false.
                logger.AddAccessToFile(e.Message);
                logger.AddAccessToFile(e.StackTrace);
            }
            return false;
        }
         

        public static string GetHtmlForContentDisplay(string contentString, List<string> css)
        {
            // Caller styles come after the theme CSS, so with equal specificity they override it.
            string cssCombined = css.sJoin(Environment.NewLine, "", "<style>" + Environment.NewLine, Environment.NewLine + "</style>");
            return @"
<!DOCTYPE html>
<html>
    <head charset=""utf-8"">
        <meta name=""viewport"" content=""width = device - width,initial - scale = 1.0"">
        <style>
" + WebView2ThemeCss + @"
        </style>
" + cssCombined + @"
    </head>
    <body>
        <pre class=""pre-content-display"">
" + contentString + @"
        </pre>
    </body>
</html>
";
        }
    }
}
