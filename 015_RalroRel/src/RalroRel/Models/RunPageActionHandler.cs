/*
 * Builds a relative query string for linking to a folder: an encoded FolderPath or FolderId, then
 * optional page name and authentication parameter, then common parameters.
 */
using TorveNor.Design;
using ZalvoVia.Mvc.Host.Models;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using System.Web;

namespace RalroRel.Models
{
    public class RunPageActionHandler
    {
        public static string GetFolderRelativeUrl(CopyUrlModel model, bool referByPath, string fullPath)
        {
            string url = string.Empty;
            // For example, referByPath true with fullPath "A/B" starts the url as
            // "?FolderPath=A%2fB".
            if (referByPath)
                url = "?FolderPath=" + HttpUtility.UrlEncode(fullPath);
            else
                url = "?FolderId=" + HttpUtility.UrlEncode(model.EntityId);
            if (model.EnablePageSelection)
            {
                url += "&PageName=" + HttpUtility.UrlEncode(model.DisplayPage);
            }

            // AuthenticationParam is appended as given, without encoding, so it must already be a
            // query fragment.
            if (!string.IsNullOrEmpty(model.AuthenticationParam))
            {
                url += "&" + model.AuthenticationParam;
            }

            url += RunPageActionHandler.GetCommonParams(model.UrlDisplayType);
            return url;
        }

        /// <summary>
        /// For example, editingContext "a b" yields "&amp;editingContext=a+b&amp;ForceFormat=true";
        /// null or empty yields just "&amp;ForceFormat=true".
        /// </summary>
        public static string GetCommonParams(UrlDisplayType displayType, string editingContext = null)
        {
            string retVal = string.Empty;
            if (!string.IsNullOrEmpty(editingContext))
                retVal += "&editingContext=" + HttpUtility.UrlEncode(editingContext);
            retVal += "&ForceFormat=true";
            return retVal;
        }
    }
}
