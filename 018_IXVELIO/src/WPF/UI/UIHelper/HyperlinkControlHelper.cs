/*
 * Builds a Hyperlink that shows the URI text. When clicked, it opens the address through
 * Process.Start and reports any exception to an optional callback.
 */
using System;
using System.Diagnostics;
using System.Windows.Documents;
using System.Windows.Navigation;
namespace IXVELIO.WPF.UI.UIHelper {
    public class HyperlinkControlHelper {
        public static Hyperlink CreateFromUri(string url, Action<object, RequestNavigateEventArgs, Exception> requestNavigateErrorCallback = null) {
            // new Uri throws for a string that is not a valid absolute URI, before any Hyperlink
            // is created.
            return CreateFromUri(new Uri(url), requestNavigateErrorCallback);
        }
        public static Hyperlink CreateFromUri(Uri uri, Action<object, RequestNavigateEventArgs, Exception> requestNavigateErrorCallback = null) {
            var hyperlink = new Hyperlink {
                NavigateUri = uri,
                Inlines = {
                    uri.OriginalString
                }
            };
            System.Windows.Navigation.RequestNavigateEventHandler requestNavigate = (sender, e) => {
                try {
                    Process.Start(e.Uri.ToString());
                }
                catch (Exception ex) {
                    // Without a callback, the exception is swallowed and nothing is opened.
                    requestNavigateErrorCallback?.Invoke(sender, e, ex);
                }
            };
            hyperlink.RequestNavigate += requestNavigate;
            return hyperlink;
        }
    }
}
