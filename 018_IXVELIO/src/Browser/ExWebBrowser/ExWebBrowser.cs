/*
 * Adds a NavigateError event to the Windows Forms WebBrowser. When the sink is created, a helper
 * object is connected to the underlying ActiveX browser's DWebBrowserEvents2 connection point.
 * Each NavigateError callback wraps the COM arguments in event args and raises the event on the
 * owning control. Any Cancel value set by handlers is then copied back to the browser. DetachSink
 * disconnects that connection before the base detaches its own sink.
 */
using System.Windows.Forms;
using System.Security.Permissions;

namespace IXVELIO.Browser.ExWebBrowser
{
    public delegate void WebBrowserNavigateErrorEventHandler(object sender, WebBrowserNavigateErrorEventArgs e);

    /// <summary>
    /// WebBrowser that also raises NavigateError, which the Windows Forms control leaves out.
    /// </summary>
    public class ExWebBrowser : WebBrowser
    {
        /// <summary>
        /// Connection to the ActiveX event source. It is non-null only while connected and is
        /// cleared on detach, so a second detach skips the disconnect.
        /// </summary>
        private AxHost.ConnectionPointCookie cookie;
        private WebBrowser2EventHelper helper;

        public event WebBrowserNavigateErrorEventHandler NavigateError;

        [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
        protected override void CreateSink()
        {
            // The base set-up still runs, so the control's standard events keep being raised
            // alongside the extra connection.
            base.CreateSink();

            // The ActiveX events are received by a helper connected to the browser's event source.
            helper = new WebBrowser2EventHelper(this);
            cookie = new AxHost.ConnectionPointCookie(this.ActiveXInstance, helper, typeof(DWebBrowserEvents2));
        }

        [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
        protected override void DetachSink()
        {
            // Null when no sink was created or it was already detached. Disconnecting first stops
            // callbacks before the base tears down its own sink.
            if (cookie != null)
            {
                cookie.Disconnect();
                cookie = null;
            }
            base.DetachSink();
        }

        protected virtual void OnNavigateError(WebBrowserNavigateErrorEventArgs e)
        {
            // With no handler attached nothing is raised, and Cancel keeps the value the browser
            // passed in.
            NavigateError?.Invoke(this, e);
        }

        /// <summary>
        /// Derives from StandardOleMarshalObject so COM callbacks go through the standard OLE
        /// marshaler instead of the free-threaded one; it only forwards to the parent control.
        /// </summary>
        private class WebBrowser2EventHelper : System.Runtime.InteropServices.StandardOleMarshalObject, DWebBrowserEvents2
        {
            private readonly ExWebBrowser parent;

            public WebBrowser2EventHelper(ExWebBrowser parent)
            {
                this.parent = parent;
            }

            public void NavigateError(object pDisp, ref object url, ref object frame, ref object statusCode, ref bool cancel)
            {
                // url and frame arrive as objects, and a non-string becomes null. A status code
                // that is not a boxed int becomes 0, so a boxed long gives 0.
                var e = new WebBrowserNavigateErrorEventArgs(url as string, frame as string, statusCode is int code ? code : 0, cancel);
                parent.OnNavigateError(e);
                // Writing back through the ref parameter is what tells the browser whether
                // handlers cancelled the navigation.
                cancel = e.Cancel;
            }
        }
    }

    public class WebBrowserNavigateErrorEventArgs : System.EventArgs
    {
        public WebBrowserNavigateErrorEventArgs(string url, string frame, int statusCode, bool cancel)
        {
            Url = url;
            Frame = frame;
            StatusCode = statusCode;
            Cancel = cancel;
        }

        public string Url { get; set; }

        public string Frame { get; set; }

        public int StatusCode { get; set; }

        public bool Cancel { get; set; }
    }

    /// <summary>
    /// The browser's DWebBrowserEvents2 source interface, reduced to NavigateError.
    /// </summary>
    [System.Runtime.InteropServices.ComImport,
     System.Runtime.InteropServices.Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D"),
     System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch),
     System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public interface DWebBrowserEvents2
    {
        /// <summary>
        /// The IDispatch event call is routed by this dispatch ID, not by the method name, so the
        /// ID must match the browser's NavigateError member.
        /// </summary>
        [System.Runtime.InteropServices.DispId(271)]
        void NavigateError(
            [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pDisp,
            [System.Runtime.InteropServices.In] ref object URL,
            [System.Runtime.InteropServices.In] ref object frame,
            [System.Runtime.InteropServices.In] ref object statusCode,
            [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out] ref bool cancel);
    }
}
