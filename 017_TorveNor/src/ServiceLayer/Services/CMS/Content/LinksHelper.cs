/*
 * Keeps the content_page_link table of page-to-page links and rewrites relative src/href values in
 * HTML text areas when pages change location. UpdateLinksOnPageChanged collects a page's relative
 * URLs, resolves each to the linked folder path with ConvertRelativeUrlToSitePath, looks up the
 * target page id and replaces the page's rows through UpdateLinks. Rows keep the linked path even
 * without a target id: UpdateLinksOnPageAdded fills ids in by path, and UpdateLinksOnPageDeleted
 * clears them. The two UpdateHtmlLinks methods compute new relative URLs with System.Uri and
 * substitute them through ReplaceLinks before saving the page data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.CMS.Templates;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Reflection;

namespace TorveNor.ServiceLayer.Services.CMS.Content
{
    static class LinksHelper
    {
        /// <summary>
        /// Absolute base that lets System.Uri resolve relative links; a site path follows it. Its
        /// segments are "/", "decisions/" and "cms/", so Segments[3] is always the first site path
        /// segment.
        /// </summary>
        private const string SITE_URL_PREFFIX = "http://localhost/decisions/cms/";

        /// <summary>
        /// Rows from other pages that stored this path while no page existed there get this page's
        /// id. Stored paths are trimmed of slashes, so the path is trimmed the same way before the
        /// equality match; "/site/about/" becomes "site/about".
        /// </summary>
        public static void UpdateLinksOnPageAdded(string pageId)
        {
            Folder.Folder page = Helper.GetPage(pageId);

            Log log = new Log("CMS");
            log.LogDebug(null, String.Format("updating links index for added page '{0}'", pageId));

            // calculating page path
            string pagePath = page.GetExtensionData<ContentData>().SitePath;
            if (pagePath == null)
                throw new Exception(String.Format("page site path cannot be null. pageId = '{0}'", pageId));

            pagePath = pagePath.TrimStart('/').TrimEnd('/');

            var linksDB = new ORM<ContentPageLink>();
            log.LogDebug(null, String.Format("setting to '{0}' all references to linked page path '{1}'", pageId, pagePath));

            linksDB.RunUpdateQuery(new UpdateStatement("content_page_link",
                          new FieldSetValue[] { new FieldSetValue("linked_page_id", pageId) },
                          new WhereCondition[] { new FieldWhereCondition("linked_page_path", QueryMatchType.Equals, pagePath) }));

        }


        /// <summary>
        /// The deleted page's own rows are removed first. Rows in other pages that point to it keep
        /// linked_page_path and lose only the id, so a page later added at the same path can be
        /// relinked by UpdateLinksOnPageAdded.
        /// </summary>
        public static void UpdateLinksOnPageDeleted(string pageId)
        {
            if (String.IsNullOrEmpty(pageId))
                throw new ArgumentException("pageId cannot be null nor empty", "pageId");

            Log log = new Log("CMS");
            log.LogDebug(null, String.Format("updating links index for deleted page '{0}'", pageId));

            var linksDB = new ORM<ContentPageLink>();
            log.LogDebug(null, String.Format("deleting all entries of page '{0}'", pageId));
            linksDB.Delete(new WhereCondition[] { new FieldWhereCondition("page_id", QueryMatchType.Equals, pageId) });


            log.LogDebug(null, String.Format("setting to null all references to linked page '{0}'", pageId));

            linksDB.RunUpdateQuery(new UpdateStatement("content_page_link",
                           new FieldSetValue[] { new FieldSetValue("linked_page_id", null) },
                           new WhereCondition[] { new FieldWhereCondition("linked_page_id", QueryMatchType.Equals, pageId) }));

        }

        public static void UpdateLinksOnPageChanged(string pageId)
        {
            if (String.IsNullOrEmpty(pageId))
                throw new ArgumentException("pageId");

            Log log = new Log("CMS");
            log.LogDebug(null, String.Format("updating links index for modified page '{0}'", pageId));

            // get data of page
            Folder.Folder pageFolder = new ORM<Folder.Folder>().Fetch(pageId, false, false);
            if (pageFolder == null)
                throw new FolderNotFoundException(String.Format("folder '{0}' was not found", pageId))
                          { FolderID = pageId };

            // Only folders whose behavior type is ContentFolderBehavior are accepted.
            if (pageFolder.FolderBehaviorType != typeof(ContentFolderBehavior).FullName)
                throw new ArgumentException(String.Format("folder '{0}' is not a page", pageId));

            ContentData pageData = pageFolder.GetExtensionData<ContentData>();

            // get previous site path
            log.LogDebug(null, "getting site path for page '{0}'", pageId);
            string pageSitePath = ContentService.Instance.GetSitePathFromPageID(new SystemUserContext(), pageId);

            // get new links of page
            log.LogDebug(null, "getting all relatives urls from page '{0}'", pageData.EntityId);
            string[] relativeUrls = GetRelativeUrls(pageData);

            var pageLinks = new HashSet<string>();
            var links = new List<ContentPageLink>();

            foreach (var relativeUrl in relativeUrls)
            {
                // Links that leave the site or resolve to an already seen folder path are skipped,
                // so each linked path gives at most one row.
                string linkedPageSitePath = ConvertRelativeUrlToSitePath(relativeUrl, pageSitePath);

                // invalid url or already added
                if (linkedPageSitePath == null || pageLinks.Contains(linkedPageSitePath))
                    continue;

                linkedPageSitePath = linkedPageSitePath.TrimStart('/').TrimEnd('/');

                // add
                pageLinks.Add(linkedPageSitePath);

                // find page id by site path
                string linkedPageId
                    = ContentService.Instance.GetPageIDFromSitePath(new SystemUserContext(), linkedPageSitePath);

                links.Add(new ContentPageLink
                {
                    PageId = pageId,
                    LinkedPageId = linkedPageId,
                    LinkedPagePath = linkedPageSitePath
                });
            }


            // update logs
            UpdateLinks(pageId, links.ToArray());
        }


        /// <summary>
        /// Replaces the page's whole link set: old rows are deleted first so that links no longer
        /// present disappear; an empty array leaves the page with no rows. Delete and store are
        /// separate calls.
        /// </summary>
        private static void UpdateLinks(string pageId, ContentPageLink[] links)
        {
            var linksDB = new ORM<ContentPageLink>();

            // clear previous links
            linksDB.Delete(new WhereCondition[] { new FieldWhereCondition("page_id", QueryMatchType.Equals, pageId) });

            // save new links
            linksDB.Store(links);
        }

        /// <summary>
        /// Returns the folder path a relative link points to, without its file name, or null if it
        /// leaves the site. Example: page "site/news", link "../about/team.html" resolves to
        /// .../cms/site/about/team.html with segments
        /// "/","decisions/","cms/","site/","about/","team.html"; the first site segment matches,
        /// Skip(3).Take(2) gives "site/about/", returned as "site/about". The relative Uri
        /// constructor throws for malformed input, so callers filter with IsWellFormedUriString
        /// first.
        /// </summary>
        private static string ConvertRelativeUrlToSitePath(string relativeUrl, string pageSitePath)
        {
            // builds an absolute url ( http://localhost/decisions/cms/ ) + sitePath
            pageSitePath = pageSitePath.TrimStart('/').TrimEnd('/');
            // The placeholder file name makes the page path act as a directory; without it Uri
            // resolution would drop the page's last path segment.
            var pageUrl = new Uri(string.Format("{0}{1}/default.html", SITE_URL_PREFFIX, pageSitePath),
                                  UriKind.Absolute);


            var relativeUri = new Uri(relativeUrl, UriKind.Relative);
            var absoluteUri = new Uri(pageUrl, relativeUri);


            // cannot handle cross-domain links
            if (!absoluteUri.AbsoluteUri.StartsWith(SITE_URL_PREFFIX)
                || absoluteUri.Segments.Length < 4
                // cross domain link
                || absoluteUri.Segments[3] != pageUrl.Segments[3])
                return null;

            string[] segments;
            // A trailing slash means the link targets a folder, so all segments after the prefix
            // are kept; otherwise the last one, the file name, is dropped.
            if (absoluteUri.AbsoluteUri.EndsWith("/"))
                segments = absoluteUri.Segments.Skip(3).Take(absoluteUri.Segments.Length - 3).ToArray();
            else
                segments = absoluteUri.Segments.Skip(3).Take(absoluteUri.Segments.Length - 4).ToArray();


            string sitePath = String.Join("", segments);
            return sitePath.TrimStart('/').TrimEnd('/');
        }


        /// <summary>
        /// For a page that links to content which moved from oldSitePath to newSitePath, links
        /// whose resolved folder equals oldSitePath are rewritten relative to this page's own
        /// location. The data is saved whenever any HTML area held non-null text, even if no link
        /// changed.
        /// </summary>
        public static void UpdateHtmlLinks(Folder.Folder pageFolder, string oldSitePath, string newSitePath)
        {
            var pageData = pageFolder.GetExtensionData<ContentData>();
            if (pageData == null)
                throw new Exception(String.Format("page '{0}' has no data associated with it", pageFolder.FolderID));


            // get site path
            string pageSitePath = ContentService.Instance.GetSitePathFromPageID(new SystemUserContext(), pageFolder.FolderID);
            if (pageSitePath == null)
                throw new Exception("null returned by GetSitePathFromPageID api");

            pageSitePath = pageSitePath.TrimStart('/').TrimEnd('/');

            ContentData data = pageFolder.GetExtensionData<ContentData>();

            bool changed = false;
            ContentService.ForEachTextArea(data, (ContentData d, PropertyInfo contentAreaProp, PageTemplateText templateArea) =>
            {

                // Only HTML text areas are examined; their text is read and written back through
                // reflection on the content property.
                if (templateArea != null && templateArea.Type == PageTemplateType.HTMLText)
                {
                    string html = (string)contentAreaProp.GetValue(d, null);
                    if (html != null)
                    {
                        html = FixUrls(html, pageSitePath, oldSitePath, newSitePath);
                        contentAreaProp.SetValue(d, html, null);

                        changed = true;
                    }
                }
            });

            if (changed)
                // save data
                ContentService.Instance.SaveFolderWithData(new SystemUserContext(), pageFolder.FolderID, data);
        }

        /// <summary>
        /// For a page that itself moved, every relative link is resolved from the old location and
        /// rewritten to reach the same target from newSitePath. Saving follows the same rule as
        /// UpdateHtmlLinks.
        /// </summary>
        public static void UpdateHtmlLinksForMovedPage(Folder.Folder pageFolder, string oldSitePath, string newSitePath)
        {
            var pageData = pageFolder.GetExtensionData<ContentData>();
            if (pageData == null)
                throw new Exception(String.Format("page '{0}' has no data associated with it", pageFolder.FolderID));

            ContentData data = pageFolder.GetExtensionData<ContentData>();

            bool changed = false;
            ContentService.ForEachTextArea(data, (ContentData d, PropertyInfo contentAreaProp, PageTemplateText templateArea) =>
            {

                if (templateArea != null && templateArea.Type == PageTemplateType.HTMLText)
                {
                    string html = (string)contentAreaProp.GetValue(d, null);
                    if (html != null)
                    {
                        html = FixUrlsForMovedPage(html, oldSitePath, newSitePath);
                        contentAreaProp.SetValue(d, html, null);

                        changed = true;
                    }
                }
            });

            if (changed)
                // save data
                ContentService.Instance.SaveFolderWithData(new SystemUserContext(), pageFolder.FolderID, data);
        }




        /// <summary>
        /// Here pageSitePath receives the page's old path. Example: old "site/news", new
        /// "site/archive/news", link "../about/team.html" resolves to "site/about"; the target
        /// .../site/about/team.html relative to .../site/archive/news/ becomes
        /// "../../about/team.html".
        /// </summary>
        private static string FixUrlsForMovedPage(string html, string pageSitePath, string newSitePath)
        {
            Log log = new Log("CMS");

            if (html == null)
                throw new ArgumentNullException("html");
            if (pageSitePath == null)
                throw new ArgumentNullException("pageSitePath");
            if (newSitePath == null)
                throw new ArgumentNullException("newSitePath");

            pageSitePath = pageSitePath.TrimStart('/').TrimEnd('/');
            newSitePath = newSitePath.TrimStart('/').TrimEnd('/');


            var replacements = new Dictionary<string, string>();
            string[] links = ParseHtmlForLinks(html);
            foreach (var link in links)
            {
                // Folder links ending in "/" are left unchanged.
                if (link.EndsWith("/"))
                    continue;

                // Also protects ConvertRelativeUrlToSitePath, whose relative Uri constructor
                // throws on malformed input.
                if (!Uri.IsWellFormedUriString(link, UriKind.Relative))
                    // not a relative URI
                    continue;

                // convert link to site path
                string relativeSitePath = ConvertRelativeUrlToSitePath(link, pageSitePath);
                if (relativeSitePath == null)
                    continue;

                // extract file name
                int indexLastSlash = link.LastIndexOf('/');
                string fileName;

                if (indexLastSlash == -1)
                    fileName = link;
                else
                    fileName = link.Substring(indexLastSlash + 1);

                string newRelPath = SITE_URL_PREFFIX + newSitePath + "/";
                string targetPath = SITE_URL_PREFFIX + relativeSitePath + "/" + fileName;

                var newRelUri = new Uri(newRelPath, UriKind.Absolute);
                var relUri = new Uri(targetPath, UriKind.Absolute);

                // MakeRelativeUri builds the climb from the new folder to the target, adding ".."
                // segments where needed.
                var newRelativePath = newRelUri.MakeRelativeUri(relUri);

                // replace 
                string relativeLink = link;
                string newRelativeLink = newRelativePath.OriginalString;

                log.LogDebug(null, String.Format("replacing url '{0}' by '{1}'", link, newRelativePath.OriginalString));

                // Replacements are applied once, only to whole src and href attribute values.
                replacements[relativeLink] = newRelativeLink;
            }

            html = ReplaceLinks(html, replacements);
            return html;
        }


        /// <summary>
        /// Only links whose resolved folder equals oldSitePath exactly are rewritten; links into
        /// its subfolders are not. Example: page "site/home", old "site/about", new
        /// "site/company/about", link "../about/team.html" becomes "../company/about/team.html".
        /// </summary>
        private static string FixUrls(string html, string pageSitePath, string oldSitePath, string newSitePath)
        {
            Log log = new Log("CMS");

            if (html == null)
                throw new ArgumentNullException("html");
            if (pageSitePath == null)
                throw new ArgumentNullException("pageSitePath");
            if (oldSitePath == null)
                throw new ArgumentNullException("oldSitePath");
            if (newSitePath == null)
                throw new ArgumentNullException("newSitePath");

            pageSitePath = pageSitePath.TrimStart('/').TrimEnd('/');
            oldSitePath = oldSitePath.TrimStart('/').TrimEnd('/');
            newSitePath = newSitePath.TrimStart('/').TrimEnd('/');

            var replacements = new Dictionary<string, string>();
            string[] links = ParseHtmlForLinks(html);
            foreach (var link in links)
            {
                if (link.EndsWith("/"))
                    continue;

                if (!Uri.IsWellFormedUriString(link, UriKind.Relative))
                    // not a relative URI
                    continue;

                // convert link to site path
                string relativeSitePath = ConvertRelativeUrlToSitePath(link, pageSitePath);
                if (relativeSitePath == null)
                    continue;

                // link not refers to moved subject
                if (relativeSitePath != oldSitePath)
                    continue;

                // extract file name
                int indexLastSlash = link.LastIndexOf('/');
                string fileName;

                if (indexLastSlash == -1)
                    fileName = link;
                else
                    fileName = link.Substring(indexLastSlash + 1);

                string newRelPath = SITE_URL_PREFFIX + pageSitePath + "/";
                string targetPath = SITE_URL_PREFFIX + newSitePath + "/" + fileName;

                var newRelUri = new Uri(newRelPath, UriKind.Absolute);
                var relUri = new Uri(targetPath, UriKind.Absolute);

                var newRelativePath = newRelUri.MakeRelativeUri(relUri);

                // replace 
                string relativeLink = link;
                string newRelativeLink = newRelativePath.OriginalString;

                log.LogDebug(null, String.Format("replacing url '{0}' by '{1}'", link, newRelativePath.OriginalString));

                // Keyed by the original text, so a link that occurs more than once gets one entry
                // and every occurrence is replaced.
                replacements[relativeLink] = newRelativeLink;

            }

            html = ReplaceLinks(html, replacements);

            return html;
        }

        /// <summary>
        /// Replaces whole double-quoted src/href values on any element in one regex pass. The
        /// lookarounds keep the attribute name and quotes. A replaced value is never scanned again,
        /// so one replacement cannot chain into another. An empty dictionary returns the input
        /// unchanged.
        /// </summary>
        private static string ReplaceLinks(string html, Dictionary<string, string> replacements)
        {
            if (replacements.Count == 0)
                return html;

            return Regex.Replace(html, @"(?<=(?:src|href)="")[^>""]*(?="")", m =>
            {
                string value;
                return replacements.TryGetValue(m.Value, out value) ? value : m.Value;
            });
        }


        /// <summary>
        /// Collects the distinct well-formed relative URLs from all HTML text areas; absolute URLs
        /// are dropped here.
        /// </summary>
        private static string[] GetRelativeUrls(ContentData data)
        {

            List<string> urls = new List<string>();

            ContentService.ForEachTextArea(data, (ContentData pageData, PropertyInfo contentAreaProp, PageTemplateText templateArea) =>
                {

                    if (templateArea != null && templateArea.Type == PageTemplateType.HTMLText)
                    {
                        string html = (string)contentAreaProp.GetValue(pageData, null);

                        if (String.IsNullOrEmpty(html))
                            return;

                        foreach (string url in ParseHtmlForLinks(html) ?? new string[] { })
                        {
                            if (Uri.IsWellFormedUriString(url, UriKind.Relative))
                                urls.Add(url);
                        }
                    }
                });

            return new HashSet<string>(urls).ToArray();
        }

        


        /// <summary>
        /// Returns the distinct src values of img tags and href values of a tags, in no guaranteed
        /// order. The img pattern needs a space before src and a self-closing "/&gt;", so an img
        /// ending in plain "&gt;" is not found. Both patterns read double-quoted values only.
        /// </summary>
        private static string[] ParseHtmlForLinks(string html)
        {

            if (String.IsNullOrEmpty(html))
                return new string[] { };

            Regex imageRegEx = new Regex(@"<img[^>]* src=""(?<ImageUri>[^>""]*)""[^>]*/>");
            Regex linkRegEx = new Regex(@"<a[^>]*href=""(?<LinkUri>[^>""]*)""[^>]*>");

            MatchCollection imageMatches = imageRegEx.Matches(html);
            MatchCollection linkMatches = linkRegEx.Matches(html);

            var imagesHref = (from Match match in imageMatches select match.Groups["ImageUri"].Value).ToList();
            var linksHref = (from Match match in linkMatches select match.Groups["LinkUri"].Value).ToList();

            var allHrefs = new HashSet<string>(imagesHref.Concat(linksHref));

            return allHrefs.ToArray();
        }
    }

}
