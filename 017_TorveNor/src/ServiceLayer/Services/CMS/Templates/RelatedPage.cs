/*
 * Describes a page related to another page. Its navigation properties query PageHelper on every
 * read and cache nothing.
 */
using System;

namespace TorveNor.ServiceLayer.Services.CMS.Templates
{
    public class RelatedPage
    {
        public string PageID { get; set; }
        public string EntityFolderID { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
        public bool IsPublished { get; set; }
        public int Order { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }

        /// <summary>
        /// Returns null for a page with an empty EntityFolderID, which this code treats as the
        /// root.
        /// </summary>
        public RelatedPage Parent
        {
            get
            {
                // I could be the root page
                if (!String.IsNullOrEmpty(EntityFolderID))
                    return PageHelper.CreateRelatedPage(EntityFolderID, PageID);
                else
                    return null;
            }
        }

        /// <summary>
        /// Each read runs a fresh GetSiblings query with the parent folder ID and this page's ID.
        /// </summary>
        public RelatedPage[] Sibliings
        {
            get
            {
                RelatedPage[] siblings = PageHelper.GetSiblings(EntityFolderID, PageID);
                return siblings;
            }
        }

        /// <summary>
        /// Each read runs a new GetSubPages query, and Page.TwoLevelSubPages relies on this to
        /// reach grandchildren.
        /// </summary>
        public RelatedPage[] SubPages
        {
            get
            {
                RelatedPage[] subPages = PageHelper.GetSubPages(PageID);
                return subPages;
            }
        }
    }
}
