/*
 * Builds RelatedPage summaries of CMS page folders for navigation: a single page, the pages
 * sharing a parent folder, the chain of ancestor pages and the direct subpages of a page. The list
 * methods fetch folders through a new ORM, keep only page folders and turn each one into a
 * RelatedPage with CreateRelatedPage. Sibling and subpage lists are then ordered by SortPages
 * using the CMS module settings. Every RelatedPage Url is made relative to a base page by
 * GetRelativePathToPage, which resolves both pages to site paths and lets ContentService compute
 * the relative URL between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.CMS.Content;
using TorveNor.ServiceLayer.Services.CMS.Templates;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Web;

namespace TorveNor.ServiceLayer.Services.CMS.Templates
{
    public static class PageHelper
    {
        /// <summary>
        /// Throws when pageID is empty or names no folder, and returns null when the folder has no
        /// ContentData extension, so list callers can receive null entries.
        /// </summary>
        public static RelatedPage CreateRelatedPage(string pageID, string basePageID)
        {
            ORM<Folder.Folder> folderOrm = new ORM<Folder.Folder>();
            if (String.IsNullOrEmpty(pageID))
                throw new ArgumentException("pageId cannot be null nor empty", "pageID");
            Folder.Folder folder = folderOrm.Fetch(pageID);
            if (folder == null)
                throw new FolderNotFoundException(string.Format("folder '{0}' was not found", pageID)) { FolderID = pageID };

            ContentData contentData = folder.GetExtensionData<ContentData>();

            if (contentData != null)
            {
                RelatedPage relatedPage = new RelatedPage();

                relatedPage.PageID = pageID;
                relatedPage.EntityFolderID = folder.EntityFolderID;
                relatedPage.Name = folder.EntityName;
                // The folder's own description wins; otherwise the content is converted from HTML
                // to plain text and cut. For example, 150 characters are kept whole, 250 become
                // the first 200 followed by "...", and exactly 200 characters are kept whole with
                // "..." appended, because only lengths under 200 skip the cut.
                if (!String.IsNullOrEmpty(folder.EntityDescription))
                {
                    relatedPage.Description = folder.EntityDescription;
                }
                else if (!String.IsNullOrEmpty(contentData.ContentData1))
                {
                    string htmlAsciiConverted = StringUtils.HtmlToAscii(contentData.ContentData1);
                    if (htmlAsciiConverted.Length < 200)
                        relatedPage.Description = htmlAsciiConverted;
                    else
                    {
                        relatedPage.Description = htmlAsciiConverted.Substring(0, 200) + "...";
                    }
                }
                relatedPage.Title = contentData.Title;
                // The Url depends on basePageID, so the same page gets different Url values
                // depending on which page the list is rendered for.
                relatedPage.Url = GetRelativePathToPage(pageID, basePageID);
                relatedPage.IsPublished = contentData.IsPublished;
                relatedPage.Order = contentData.Order;
                relatedPage.CreatedDate = folder.CreatedOnDate;
                relatedPage.ModifiedDate = folder.ModifiedDate;
                return relatedPage;
            }
            return null;
        }

        /**
         * Get the relative path to the second page 
         */
        public static string GetRelativePathToPage(string pageID, string basePageID)
        {

            string baseSitePath = ContentService.Instance.GetSitePathFromPageID(UserContextHolder.GetCurrent(), basePageID);

            ORM<Folder.Folder> folderOrm = new ORM<Folder.Folder>();

            if (String.IsNullOrEmpty(pageID))
                throw new ArgumentException("pageId cannot be null nor empty", "fromPageId");

            // get the from folder 
            Folder.Folder fromFolder = folderOrm.Fetch(basePageID);

            if (fromFolder == null)
                throw new FolderNotFoundException(string.Format("folder '{0}' was not found", basePageID)) { FolderID = basePageID };

            // double-check that the from folder is a page
            if (fromFolder.FolderBehaviorType != typeof(ContentFolderBehavior).FullName)
                throw new Exception(string.Format("folder '{0}' is not a page.", basePageID));


            string toSitePath = ContentService.Instance.GetSitePathFromPageID(UserContextHolder.GetCurrent(), pageID);

            // Both paths are placed under the same fixed host, so CalcRelUrl compares two absolute
            // URLs that differ only in their paths. The base is treated as a directory with a
            // trailing slash, and the target as its default.html.
            const string SiteBaseUrl = "http://localhost/{0}/";
            const string DefaultPage = "/default.html";

            string fromPath = HttpUtility.UrlPathEncode(String.Format(SiteBaseUrl, baseSitePath.TrimStart('/').TrimEnd('/')));
            string toPath = HttpUtility.UrlPathEncode(String.Format("http://localhost/{0}" + DefaultPage, toSitePath));

            string relPath = ContentService.CalcRelUrl(fromPath, toPath);

            return relPath;
        }

        /// <summary>
        /// entityFolderID is the parent folder, and every folder whose entity_folder_id matches it
        /// is read. A base page in that folder is therefore in its own sibling list. An empty id
        /// gives an empty array.
        /// </summary>
        public static RelatedPage[] GetSiblings(string entityFolderID, string basePageID)
        {
            if (String.IsNullOrEmpty(entityFolderID)) return new RelatedPage[0];
            ORM<Folder.Folder> fromFolderOrm = new ORM<Folder.Folder>();
            WhereCondition parentPageIdCond = new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, entityFolderID)
            {
                FieldConverter = new KeyFieldConverter()
            };
            List<RelatedPage> pages = new List<RelatedPage>();
            // A null fetch result counts as no children; non-page and hidden folders are skipped.
            foreach (Folder.Folder f in fromFolderOrm.Fetch(parentPageIdCond) ?? new Folder.Folder[0])
            {
                if (f != null && TorveNor.ServiceLayer.Services.CMS.Content.Helper.IsPage(f) && !f.GetExtensionData<ContentData>().Hidden)
                    pages.Add(CreateRelatedPage(f.FolderID, basePageID));
            }
            return SortPages(pages).ToArray();
        }

        /// <summary>
        /// Walks upward from entityFolderID itself and follows EntityFolderID until a folder has no
        /// parent or is not a page. For example, page C under B under A under a plain folder
        /// collects C, B, A, and the reversal returns A, B, C. An empty id gives an empty array,
        /// but a missing or non-page start returns null.
        /// </summary>
        public static RelatedPage[] GetParents(string entityFolderID, string basePageID)
        {
            if (String.IsNullOrEmpty(entityFolderID)) return new RelatedPage[0];
            ORM<Folder.Folder> fromFolderOrm = new ORM<Folder.Folder>();

            Folder.Folder folder = fromFolderOrm.Fetch(entityFolderID);
            if (folder == null || folder.FolderBehaviorType != typeof(ContentFolderBehavior).FullName) return null;
            // get all the parents of the current page
            List<RelatedPage> pages = new List<RelatedPage>();

            do
            {
                // add this page to the list of parent
                pages.Add(CreateRelatedPage(folder.FolderID, basePageID));

                // get the parent of this page
                if (folder.EntityFolderID == null)
                    folder = null;
                else
                {
                    string parentFolderID = folder.EntityFolderID;

                    folder = fromFolderOrm.Fetch(parentFolderID);

                    // A parent id that resolves to nothing raises FolderNotFoundException instead
                    // of ending the walk.
                    if (folder == null)
                        throw new FolderNotFoundException(string.Format("folder '{0}' was not found", parentFolderID)) { FolderID = parentFolderID };   // its a page but was it deleted accidently?

                    // is this folder a page?
                    if (folder.FolderBehaviorType != typeof(ContentFolderBehavior).FullName)
                        folder = null;    // we're done
                }
            }
            while (folder != null);

            // reverse the pages (from top-most to closest)
            pages.Reverse();

            return pages.ToArray();
        }

        /**
         * Returns the subpages of a page
         */
        public static RelatedPage[] GetSubPages(string pageID)
        {
            // An empty id returns null, not an empty array. The subpage URLs are relative to
            // pageID itself, because the parent page is used as the base.
            if (String.IsNullOrEmpty(pageID)) return null;
            ORM<Folder.Folder> fromFolderOrm = new ORM<Folder.Folder>();

            Folder.Folder folder = fromFolderOrm.Fetch(pageID);

            List<RelatedPage> pages = new List<RelatedPage>();

            // A null subfolder result counts as no subpages.
            foreach (Folder.Folder f in folder.GetSubFolder() ?? new Folder.Folder[0])
            {
                if (f != null && TorveNor.ServiceLayer.Services.CMS.Content.Helper.IsPage(f) && !f.GetExtensionData<ContentData>().Hidden)
                {
                    pages.Add(CreateRelatedPage(f.FolderID, pageID));
                }
            }


            return SortPages(pages).ToArray();

        }

        // Sorts pages by module settings
        public static List<RelatedPage> SortPages(List<RelatedPage> list)
        {
            // Order is always the first key and always ascending; the settings choose only the
            // second key and its direction. OrderBy is stable, so ties keep their input order. For
            // example, Orders 2, 1, 1 with names b, c, a under Name Descending give c, a, b. An
            // unmatched direction or field returns the list unchanged.
            CMSModuleSettings cmsSettings = ModuleSettingsAccessor<CMSModuleSettings>.GetSettings();
            if(cmsSettings.SortByOrder == SortOrder.Ascending)
            {
                switch(cmsSettings.SortByField)
                {
                    case CMSSortField.Name:
                        list = list.OrderBy(x => x.Order).ThenBy(x => x.Name).ToList();
                        break;
                    case CMSSortField.CreatedDate:
                        list = list.OrderBy(x => x.Order).ThenBy(x => x.CreatedDate).ToList();
                        break;
                    case CMSSortField.ModifiedDate:
                        list = list.OrderBy(x=> x.Order).ThenBy(x => x.ModifiedDate).ToList();
                        break;
                    default:
                        break;
                }
            }

            if(cmsSettings.SortByOrder == SortOrder.Descending)
            {
                switch (cmsSettings.SortByField)
                {
                    case CMSSortField.Name:
                        list = list.OrderBy(x => x.Order).ThenByDescending(x => x.Name).ToList();
                        break;
                    case CMSSortField.CreatedDate:
                        list = list.OrderBy(x => x.Order).ThenByDescending(x => x.CreatedDate).ToList();
                        break;
                    case CMSSortField.ModifiedDate:
                        list = list.OrderBy(x => x.Order).ThenByDescending(x => x.ModifiedDate).ToList();
                        break;
                    default:
                        break;
                }
            }
            return list;
        }

    }
}
