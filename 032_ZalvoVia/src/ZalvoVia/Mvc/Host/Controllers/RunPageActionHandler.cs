namespace ZalvoVia.Mvc.Host.Controllers
{
    using System.Web;
    using ZalvoVia.Mvc.Host.Models;

    /// <summary>
    /// Builds query strings for links that open a folder or page, and the parameters added to every
    /// such link.
    /// </summary>
    public class RunPageActionHandler
    {
        /// <summary>
        /// Constructs the relative url for folder.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="referByPath">if set to <c>true</c> [refer by path].</param>
        /// <param name="fullPath">The full path.</param>
        public static string GetFolderRelativeUrl(CopyUrlModel model, bool referByPath, string fullPath)
        {
            // The result always begins with '?', so callers add it to a path that has no query
            // string yet.
            string url = string.Empty;

            if (referByPath)
            {
                // Referring by path puts the URL-encoded folder path in the link, while the else
                // branch uses the folder id instead.
                url = "?FolderPath=" + HttpUtility.UrlEncode(fullPath);
            }
            else
                url += "?FolderId=" + HttpUtility.UrlEncode(model.EntityId);

            // The page name is added only when page selection is on. An empty DisplayPage still
            // adds an empty PageName parameter.
            if(model.EnablePageSelection) url += "&PageName=" + HttpUtility.UrlEncode(model.DisplayPage);

            // AuthenticationParam is added as it is, without encoding, so it must already be a
            // well-formed "key=value" pair.
            if (!string.IsNullOrEmpty(model.AuthenticationParam)) url += "&" + model.AuthenticationParam;

            // The display type is passed but not used by GetCommonParams, so it has no effect on
            // the link.
            url += GetCommonParams(model.UrlDisplayType);

            return url;
        }

        /// <summary>
        /// Gets all common params
        /// </summary>
        /// <param name="displayType">Type of the display.</param>
        public static string GetCommonParams(UrlDisplayType displayType, string editingContext = null)
        {
            // The result begins with '&' and is meant to be appended to a query that already
            // starts with '?'.
            string url = string.Empty;

            // editingContext is added only when it is non-empty; ForceFormat=true is always added.
            if (!string.IsNullOrEmpty(editingContext))
                url = string.Format("{0}&editingContext={1}", url, HttpUtility.UrlEncode(editingContext));

            url += "&ForceFormat=true";
            return url;
        }
    }
}
