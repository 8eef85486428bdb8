using System.Windows.Forms;
using System.Security.Permissions;

namespace IXVELIO.Browser.ExWebBrowser
{
    public delegate void WebBrowserNavigateErrorEventHandler(object sender, WebBrowserNavigateErrorEventArgs e);
}
