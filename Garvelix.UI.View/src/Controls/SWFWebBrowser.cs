/*
 * Adds a navigation-failure event to the WinForms WebBrowser control. When the underlying browser
 * sink is created, a private helper object is connected to the browser's ActiveX instance through
 * the DWebBrowserEvents2 dispatch interface. Each NavigateError call arriving there is forwarded
 * to OnNavigateError, which wraps the values in NavigateErrorEventArgs and raises the public
 * event. DetachSink disconnects that connection before the base sink is torn down.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;

namespace Garvelix.UI.View.Controls
{
    public class SWFWebBrowser : WebBrowser
    {
        private AxHost.ConnectionPointCookie m_Cookie;
        private SWFWebBrowserEventHelper m_Helper;

        #region Construction

        public SWFWebBrowser()
        {
            // The browser's own right-click menu is turned off, and script error dialogs are
            // suppressed.
            IsWebBrowserContextMenuEnabled = false;
            ScriptErrorsSuppressed = true;
        }

        #endregion Construction

        #region Event Handling

        /// <summary>
        /// Starts with an empty delegate, so OnNavigateError can invoke it without a null check
        /// even when nobody has subscribed.
        /// </summary>
        private EventHandler<NavigateErrorEventArgs> _NavigateError = delegate { };
        public event EventHandler<NavigateErrorEventArgs> NavigateError
        {
            add { _NavigateError += value; }
            remove { _NavigateError -= value; }
        }

        public class NavigateErrorEventArgs : EventArgs
        {
            public NavigateErrorEventArgs(string url, string frame, int statusCode, bool cancel)
            {
                UrlValue = url;
                FrameValue = frame;
                StatusCodeValue = statusCode;
                CancelValue = cancel;
            }

            public string UrlValue { get; set; }
            public string FrameValue { get; set; }
            public int StatusCodeValue { get; set; }
            public bool CancelValue { get; set; }
        }

        [ComImport, Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D"),
        InterfaceType(ComInterfaceType.InterfaceIsIDispatch),
        TypeLibType(TypeLibTypeFlags.FHidden)]
        private interface DWebBrowserEvents2
        {
            /// <summary>
            /// Incoming dispatch calls with this DispId are bound to this member, so only this one
            /// event is received; other members of the interface are not declared.
            /// </summary>
            [DispId(271)]
            void NavigateError([In, MarshalAs(UnmanagedType.IDispatch)]object pDisp,
                [In]ref object url, [In]ref object frame, [In]ref object statusCode, [In, Out]ref bool cancel);
        }

        [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
        protected override void CreateSink()
        {
            // The base sink is created first, so ActiveXInstance is available when the connection
            // point is opened on the next lines.
            base.CreateSink();

            m_Helper = new SWFWebBrowserEventHelper(this);
            m_Cookie = new AxHost.ConnectionPointCookie(ActiveXInstance, m_Helper, typeof(DWebBrowserEvents2));
        }

        [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
        protected override void DetachSink()
        {
            // The null check makes a second DetachSink, or one without a prior CreateSink, skip
            // the disconnect.
            if (null != m_Cookie)
            {
                m_Cookie.Disconnect();
                m_Cookie = null;
            }

            base.DetachSink();
        }

        protected void OnNavigateError(string url, string frame, int statusCode, bool cancel)
        {
            var e = new NavigateErrorEventArgs(url, frame, statusCode, cancel);
            _NavigateError(this, e);
        }

        /// <summary>
        /// Derives from StandardOleMarshalObject, so COM sees it through the standard OLE marshaler
        /// rather than the free-threaded one.
        /// </summary>
        private class SWFWebBrowserEventHelper : StandardOleMarshalObject, DWebBrowserEvents2
        {
            private readonly SWFWebBrowser m_Parent;

            public SWFWebBrowserEventHelper(SWFWebBrowser parent)
            {
                m_Parent = parent;
            }
            public void NavigateError(Object pDisp, ref Object url, ref Object frame, ref Object statusCode, ref bool cancel)
            {
                // The COM arguments are cast directly, so a status code that is not a boxed int
                // throws InvalidCastException.
                m_Parent.OnNavigateError((string)url, (string)frame, (int)statusCode, cancel);
            }
        }

        #endregion Event Handling
    }
}
