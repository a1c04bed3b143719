// Stand-in for Silverlight's System.Windows.Browser: the hosting page's window, and URL encoding
namespace System.Windows.Browser
{
    using System.Diagnostics;
    using System.Net;

    public static class HtmlPage
    {
        public static HtmlWindow Window { get; } = new HtmlWindow();
    }

    /// <summary>
    /// The window of the page that hosts the client. A desktop client has no page: addresses open in the
    /// system's browser, and the page's own script functions are not there to call.
    /// </summary>
    public sealed class HtmlWindow
    {
        internal HtmlWindow()
        {
        }

        /// <summary>
        /// Calls a script function of the window: "open" opens its address; the page defines no others.
        /// </summary>
        public object Invoke(string name, params object[] args)
        {
            if (name == "open" && args.Length > 0 && args[0] != null)
                Navigate(new Uri(Convert.ToString(args[0]), UriKind.RelativeOrAbsolute), "_blank");
            return null;
        }

        public void Navigate(Uri navigateToUri)
        {
            Navigate(navigateToUri, "_self");
        }

        public void Navigate(Uri navigateToUri, string target)
        {
            Process.Start(new ProcessStartInfo(navigateToUri.ToString()) { UseShellExecute = true });
        }
    }

    public static class HttpUtility
    {
        public static string UrlEncode(string s)
        {
            return WebUtility.UrlEncode(s);
        }
    }
}
