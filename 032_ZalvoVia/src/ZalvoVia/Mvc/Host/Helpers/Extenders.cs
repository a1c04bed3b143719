/*
 * Extension helpers that convert between DataPair arrays and name-keyed dictionaries, build an
 * inline CSS background-image style from a container's settings, and resolve the CSS file paths a
 * page should load. The path lookup starts with default CSS document ids from the CSS service. It
 * adds either the page's fixed ids or ids carried in the form data, then asks the same service for
 * those documents. Both service calls pass the current user context.
 */
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Document;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities;
using Welnotec.Components;
using Welnotec.Designers.Forms.Containers;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorveNor.Utilities;
using ZalvoVia.Security;
using RalroRel.Helpers;
using RalroRel.Models;
using TorveNor.ServiceLayer.Utilities;

namespace ZalvoVia.Mvc.Host.Helpers
{
    public static class Extenders
    {
        /// <summary>
        /// A null array yields an empty dictionary. When two pairs share a Name, the later pair's
        /// OutputValue wins because the indexer overwrites the earlier one.
        /// </summary>
        public static Dictionary<string, object> ToDictionary(this DataPair[] pairs)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            if (pairs != null)
            {
                foreach (DataPair pair in pairs)
                    data[pair.Name] = pair.OutputValue;
            }
            return data;
        }

        /// <summary>
        /// Builds one DataPair per entry in the dictionary's enumeration order; a null dictionary
        /// makes Select throw.
        /// </summary>
        public static DataPair[] ToDataPairArray(this Dictionary<string, object> data)
        {
            return data
                .Select(p => new DataPair() { Name = p.Key, OutputValue = p.Value })
                .ToArray();
        }

        /// <summary>
        /// Returns an empty string unless the background type is Image and an image is set. The
        /// image URL comes from imageInfoExtension.GetImage. Stretching sizes the image to fill the
        /// element and centers it; otherwise the X and Y alignment values are written as the
        /// background position.
        /// </summary>
        public static string BackgroundImageStyle(this SilverContainerBase containerBase, ImageInfoExtension imageInfoExtension)
        {
            if (containerBase.BackgroundType == SilverContainerBackgroundType.Image
                    && containerBase.BackgroundImage != null)
            {
                string imageUrl = imageInfoExtension.GetImage(containerBase.BackgroundImage);
                StringBuilder style = new StringBuilder();
                style.AppendFormat("background-image:url({0}); background-repeat:no-repeat; ", imageUrl);
                if (containerBase.BackgroundStretch)
                {
                    style.Append("background-size:100% 100%;background-position:center;");
                }
                else
                {
                    style.AppendFormat("background-position:{0} {1};", containerBase.BackgroundAlignmentX, containerBase.BackgroundAlignmentY);
                }
                return style.ToString();
            }

            return string.Empty;
        }

        public static string[] GetCssPaths(this SilverlightPageViewModel silverlightPageViewModel, Dictionary<string, object> formData = null)
        {
            string[] cssDefaultDocIds = ServiceHolder.CssService.GetAllDefaultCssDocumentIds(UserContextHolder.GetCurrent()) ?? new string[0];
            string[] cssDocIds = new string[0];

            // With StaticCssFiles off, page-specific ids come from formData under
            // CssDocumentDataName. That entry must be a string[], since any other type becomes
            // null through the as cast and adds no ids. With it on, the view model's own
            // CssDocumentIds are used.
            if (!silverlightPageViewModel.StaticCssFiles)
            {
                if (!string.IsNullOrWhiteSpace(silverlightPageViewModel.CssDocumentDataName) && formData?.ContainsKey(silverlightPageViewModel.CssDocumentDataName) == true)
                {
                    cssDocIds = formData[silverlightPageViewModel.CssDocumentDataName] as string[];
                }
            }
            else
            {
                cssDocIds = silverlightPageViewModel.CssDocumentIds;
            }

            // Default ids come first, so their documents are requested ahead of the page ones; a
            // null list from either source counts as empty.
            var allCSSDocs = cssDefaultDocIds.Concat(cssDocIds ?? new string[0]);

            if (allCSSDocs.Any())
            {
                Document[] docs = ServiceHolder.CssService.GetDocumentsByDocumentIds(UserContextHolder.GetCurrent(), allCSSDocs.ToArray());

                if (docs != null && docs.Any())
                {
                    // Each path is the document name plus .css, with the modified date in
                    // round-trip "O" format as the md query value, so the URL changes whenever the
                    // document's modified date changes.
                    string[] paths = docs.Select(s => string.Format("{0}.css?md={1}", s.DocumentName, s.ModifiedDate.ToString("O"))).ToArray();

                    return paths;
                }
            }

            // Reached when there are no ids at all or the service returns no documents.
            return new string[0];
        }
    }
}
