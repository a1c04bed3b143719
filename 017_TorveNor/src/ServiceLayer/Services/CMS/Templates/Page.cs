/*
 * Wraps a CMS page that is stored as a folder. The constructor loads the folder by ID. When the
 * folder carries ContentData, it also loads the page's PageTemplate and works out a relative
 * stylesheet URL from the page's site path. Simple properties read folder fields, or the folder's
 * ContentData slots, on every access. Navigation lists (parent, ancestors, children,
 * grandchildren, siblings, documents) are fetched through PageHelper or the folder on first use
 * and kept in nullable fields. Content and Image rebuild name-to-value Hashtables from the
 * template's named Text and Image slots, pairing slot N with ContentDataN or FileUrlN.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;

using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.CMS.Content;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.CMS.Templates
{
    public class Page
    {
        private readonly Log log = new Log("Service Layer");
        /// <summary>
        /// Used both for the page folder and, through the typed Fetch overload, for the
        /// PageTemplate.
        /// </summary>
        private readonly ORM<Folder.Folder> orm = new ORM<Folder.Folder>();
        /// <summary>
        /// Set once in the constructor and never null after it returns, because a missing folder
        /// throws.
        /// </summary>
        private Folder.Folder pageFolder;
        /// <summary>
        /// Stays null when the folder has no ContentData. GetContentHashTable and GetImageHashtable
        /// dereference it, so Content, Image, GetContent and GetImage need it to be set.
        /// </summary>
        private PageTemplate template;
        /// <summary>
        /// Relative URL of the template's stylesheet. It is null when the folder has no ContentData
        /// or the template's CssName is null.
        /// </summary>
        private string cssUrl;
        private string pageFolderSitePath;
        /// <summary>
        /// Lazy caches for the navigation properties, where null means not yet loaded. Parents and
        /// Documents turn a null result into an empty array, so they load once. Parent, SubPages
        /// and Siblings keep a null result and query again on the next read.
        /// </summary>
        private RelatedPage _parent = null;
        private RelatedPage[] _parents = null;
        private RelatedPage[] _subPages = null;
        private RelatedPage[] _twoLevelSubPages = null;
        private RelatedPage[] _siblings = null;
        private RelatedDocument[] _documents = null;

        /// <summary>
        /// Throws ArgumentException for a null or empty ID, and FolderNotFoundException when no
        /// folder has that ID. Throws EntityNotFoundException when the template named in
        /// ContentData is missing, and a plain Exception when that template has no PageData.
        /// </summary>
        public Page(string pageId)
        {
            if (string.IsNullOrEmpty(pageId))
                throw new ArgumentException("pageId cannot be null nor empty", "pageId");

            // A null result means no folder has this ID; it is turned into an exception that
            // carries the ID.
            pageFolder = orm.Fetch(pageId, false, false);
            if (pageFolder == null)
                throw new FolderNotFoundException(string.Format("folder '{0}' was not found", pageId))
                {
                    FolderID = pageId
                };

            // A folder without ContentData is still accepted: the remaining setup is skipped, and
            // template and cssUrl stay null.
            ContentData contentData = pageFolder.GetExtensionData<ContentData>();
            if (contentData != null)
            {
                template = (PageTemplate) orm.Fetch(typeof (PageTemplate), contentData.TemplateId, false, false);
                if (template == null)
                    throw new EntityNotFoundException(string.Format("PageTemplate '{0}' was not found", contentData.TemplateId))
                    {
                        EntityTypeName = typeof (PageTemplate).FullName,
                        EntityID = contentData.TemplateId
                    };

                if (template.PageData == null)
                    throw new Exception(string.Format("template '{0}' has no data associated with it", contentData.TemplateId));

                // calulate css url
                log.LogDebug(null, "calculating page folder site path");
                // The site path is resolved in the current user's context.
                pageFolderSitePath = ContentService.Instance.GetSitePathFromPageID(UserContextHolder.GetCurrent(), pageId);
                log.LogDebug(null, "page site path is '{0}'", pageFolderSitePath);

                if (template.PageData.CssName != null)
                {
                    string baseUrl =
                        HttpUtility.UrlPathEncode(string.Format("http://localhost/{0}/", pageFolderSitePath.TrimStart('/').TrimEnd('/')));

                    string cssUrl =
                        HttpUtility.UrlPathEncode(string.Format("http://localhost/CSS/{0}.css", template.PageData.CssName));

                    log.LogDebug(null, "calculating relative url from '{0}' to '{1}'", baseUrl, cssUrl);
                    // The relative path from the page's directory to the stylesheet, as CalcRelUrl
                    // computes it, is what CssUrl returns.
                    this.cssUrl = ContentService.CalcRelUrl(baseUrl, cssUrl);
                    log.LogDebug(null, "css relative url is '{0}'", this.cssUrl);
                }
            }
        }

        public string Name { get { return pageFolder.EntityName; } }
        public string Description { get { return pageFolder.EntityDescription; } }
        /// <summary>
        /// Unlike the constructor, this reads ContentData with no null check, so the folder must
        /// carry ContentData.
        /// </summary>
        public string Title { get { return pageFolder.GetExtensionData<ContentData>().Title; } }
        public DateTime CreatedDate { get { return pageFolder.CreatedOnDate; } }
        public DateTime ModifiedDate { get { return pageFolder.ModifiedDate; } }

        public string CssUrl
        {
            get { return cssUrl; }
        }

        /// <summary>
        /// A folder with an empty EntityFolderID has no parent, so this returns null, and that case
        /// is checked again on every read.
        /// </summary>
        public RelatedPage Parent
        {
            get {
                if (_parent == null)
                    if (!String.IsNullOrEmpty(pageFolder.EntityFolderID))
                        _parent = PageHelper.CreateRelatedPage(pageFolder.EntityFolderID, pageFolder.FolderID);
                return _parent;
            }
        }

        public RelatedPage[] Parents
        {
            get
            {
                // A null from GetParents is cached as an empty array, so the lookup runs only
                // once.
                if(_parents == null)
                _parents = PageHelper.GetParents(pageFolder.EntityFolderID, pageFolder.FolderID) ?? new RelatedPage[0];
                return _parents;
            }
        }

        public RelatedPage[] SubPages
        {
            get
            {
                if (_subPages == null)
                {
                    _subPages = PageHelper.GetSubPages(pageFolder.FolderID);
                }

                return _subPages;
            }
        }

        public RelatedPage[] TwoLevelSubPages
        {
            get
            {
                // Gathers grandchildren: each child's SubPages getter queries PageHelper again,
                // giving one query for the children plus one per child. The merged list is then
                // ordered by SortPages as a whole, not grouped by child.
                if (_twoLevelSubPages == null)
                {
                    List<RelatedPage> list = new List<RelatedPage>();
                    var subPages = PageHelper.GetSubPages(pageFolder.FolderID);
                    foreach (var page in subPages)
                    {
                        list.AddRange(page.SubPages);
                    }
                    list = PageHelper.SortPages(list);
                    foreach (RelatedPage page in list)
                    {
                        // Overwrites each grandchild's Url with the path from this page's folder,
                        // as computed by GetRelativePathToPage.
                        page.Url = PageHelper.GetRelativePathToPage(page.PageID, pageFolder.FolderID);
                    }
                    _twoLevelSubPages = list.ToArray();

                }
                return _twoLevelSubPages;
            }
        }

        public RelatedPage[] Siblings
        {
            get
            {
                if (_siblings == null)
                {
                    _siblings = PageHelper.GetSiblings(pageFolder.EntityFolderID, pageFolder.FolderID);
                }

                return _siblings;
            }
        }

        public RelatedDocument[] Documents
        {
            // The assignment inside ?? loads the list once, and an empty array also counts as
            // loaded.
            get { return _documents ?? (_documents = GetRelatedDocuments() ?? new RelatedDocument[0]); }
        }

        /// <summary>
        /// Lists the documents stored in the page folder and skips any with a null or empty name.
        /// Extension becomes "" when DocumentType is null, and Url joins name and type with a dot,
        /// so "report" and "pdf" give "report.pdf".
        /// </summary>
        private RelatedDocument[] GetRelatedDocuments()
        {
            List<RelatedDocument> list = new List<RelatedDocument>();

            foreach (Document.Document document in pageFolder.GetEntitiesOfType<Document.Document>())
            {
                if (String.IsNullOrEmpty(document.EntityName))
                    continue;
                else
                    list.Add(new RelatedDocument()
                    {
                        Name = document.EntityName,
                        Extension = document.DocumentType ?? "",
                        Url = document.EntityName + "." + document.DocumentType ?? ""
                    });
            }

            return list.ToArray();
        }

        /// <summary>
        /// ContentData1 to ContentData20 re-read the folder's ContentData on every access and, like
        /// Title, expect it to be present. GetContentHashTable exposes slot N under the name of
        /// template slot TextN.
        /// </summary>
        public string ContentData1 { get { return pageFolder.GetExtensionData<ContentData>().ContentData1; } }
        public string ContentData2 { get { return pageFolder.GetExtensionData<ContentData>().ContentData2; } }
        public string ContentData3 { get { return pageFolder.GetExtensionData<ContentData>().ContentData3; } }
        public string ContentData4 { get { return pageFolder.GetExtensionData<ContentData>().ContentData4; } }
        public string ContentData5 { get { return pageFolder.GetExtensionData<ContentData>().ContentData5; } }
        public string ContentData6 { get { return pageFolder.GetExtensionData<ContentData>().ContentData6; } }
        public string ContentData7 { get { return pageFolder.GetExtensionData<ContentData>().ContentData7; } }
        public string ContentData8 { get { return pageFolder.GetExtensionData<ContentData>().ContentData8; } }
        public string ContentData9 { get { return pageFolder.GetExtensionData<ContentData>().ContentData9; } }
        public string ContentData10 { get { return pageFolder.GetExtensionData<ContentData>().ContentData10; } }
        public string ContentData11 { get { return pageFolder.GetExtensionData<ContentData>().ContentData11; } }
        public string ContentData12 { get { return pageFolder.GetExtensionData<ContentData>().ContentData12; } }
        public string ContentData13 { get { return pageFolder.GetExtensionData<ContentData>().ContentData13; } }
        public string ContentData14 { get { return pageFolder.GetExtensionData<ContentData>().ContentData14; } }
        public string ContentData15 { get { return pageFolder.GetExtensionData<ContentData>().ContentData15; } }
        public string ContentData16 { get { return pageFolder.GetExtensionData<ContentData>().ContentData16; } }
        public string ContentData17 { get { return pageFolder.GetExtensionData<ContentData>().ContentData17; } }
        public string ContentData18 { get { return pageFolder.GetExtensionData<ContentData>().ContentData18; } }
        public string ContentData19 { get { return pageFolder.GetExtensionData<ContentData>().ContentData19; } }
        public string ContentData20 { get { return pageFolder.GetExtensionData<ContentData>().ContentData20; } }

        /// <summary>
        /// FileUrl1 to FileUrl10 work the same way and supply the values for image slots 1 to 10.
        /// </summary>
        public string FileUrl1 { get { return pageFolder.GetExtensionData<ContentData>().FileUrl1; } }
        public string FileUrl2 { get { return pageFolder.GetExtensionData<ContentData>().FileUrl2; } }
        public string FileUrl3 { get { return pageFolder.GetExtensionData<ContentData>().FileUrl3; } }
        public string FileUrl4 { get { return pageFolder.GetExtensionData<ContentData>().FileUrl4; } }
        public string FileUrl5 { get { return pageFolder.GetExtensionData<ContentData>().FileUrl5; } }
        public string FileUrl6 { get { return pageFolder.GetExtensionData<ContentData>().FileUrl6; } }
        public string FileUrl7 { get { return pageFolder.GetExtensionData<ContentData>().FileUrl7; } }
        public string FileUrl8 { get { return pageFolder.GetExtensionData<ContentData>().FileUrl8; } }
        public string FileUrl9 { get { return pageFolder.GetExtensionData<ContentData>().FileUrl9; } }
        public string FileUrl10 { get { return pageFolder.GetExtensionData<ContentData>().FileUrl10; } }

        /// <summary>
        /// Builds the whole content table on every call. A key not in the table, or a slot whose
        /// value is null, yields null, and calling ToString on that throws NullReferenceException.
        /// </summary>
        public string GetContent(string key)
        {
            return Content[key].ToString();
        }

        /// <summary>
        /// Same as GetContent, but looks the key up in the image table.
        /// </summary>
        public string GetImage(string key)
        {
            return Image[key].ToString();
        }

        /// <summary>
        /// Returns a new Hashtable on every read, so changes made to it are not kept and each read
        /// rebuilds it from the template.
        /// </summary>
        public Hashtable Content
        {
            get { return GetContentHashTable(); }
        }

        public Hashtable Image
        {
            get { return GetImageHashtable(); }
        }

        /// <summary>
        /// Adds slot N only when template slot TextN exists and has a non-empty name, using that
        /// name as the key and ContentDataN as the value. Hashtable.Add throws ArgumentException
        /// when two slots share a name, so slot names must be unique within a template.
        /// </summary>
        private Hashtable GetContentHashTable()
        {
            Hashtable content = new Hashtable();

            if (template.PageData.Text1 != null && !String.IsNullOrEmpty(template.PageData.Text1.Name))
                content.Add(template.PageData.Text1.Name, ContentData1);
            if (template.PageData.Text2 != null && !String.IsNullOrEmpty(template.PageData.Text2.Name))
                content.Add(template.PageData.Text2.Name, ContentData2);
            if (template.PageData.Text3 != null && !String.IsNullOrEmpty(template.PageData.Text3.Name))
                content.Add(template.PageData.Text3.Name, ContentData3);
            if (template.PageData.Text4 != null && !String.IsNullOrEmpty(template.PageData.Text4.Name))
                content.Add(template.PageData.Text4.Name, ContentData4);
            if (template.PageData.Text5 != null && !String.IsNullOrEmpty(template.PageData.Text5.Name))
                content.Add(template.PageData.Text5.Name, ContentData5);
            if (template.PageData.Text6 != null && !String.IsNullOrEmpty(template.PageData.Text6.Name))
                content.Add(template.PageData.Text6.Name, ContentData6);
            if (template.PageData.Text7 != null && !String.IsNullOrEmpty(template.PageData.Text7.Name))
                content.Add(template.PageData.Text7.Name, ContentData7);
            if (template.PageData.Text8 != null && !String.IsNullOrEmpty(template.PageData.Text8.Name))
                content.Add(template.PageData.Text8.Name, ContentData8);
            if (template.PageData.Text9 != null && !String.IsNullOrEmpty(template.PageData.Text9.Name))
                content.Add(template.PageData.Text9.Name, ContentData9);
            if (template.PageData.Text10 != null && !String.IsNullOrEmpty(template.PageData.Text10.Name))
                content.Add(template.PageData.Text10.Name, ContentData10);
            if (template.PageData.Text11 != null && !String.IsNullOrEmpty(template.PageData.Text11.Name))
                content.Add(template.PageData.Text11.Name, ContentData11);
            if (template.PageData.Text12 != null && !String.IsNullOrEmpty(template.PageData.Text12.Name))
                content.Add(template.PageData.Text12.Name, ContentData12);
            if (template.PageData.Text13 != null && !String.IsNullOrEmpty(template.PageData.Text13.Name))
                content.Add(template.PageData.Text13.Name, ContentData13);
            if (template.PageData.Text14 != null && !String.IsNullOrEmpty(template.PageData.Text14.Name))
                content.Add(template.PageData.Text14.Name, ContentData14);
            if (template.PageData.Text15 != null && !String.IsNullOrEmpty(template.PageData.Text15.Name))
                content.Add(template.PageData.Text15.Name, ContentData15);
            if (template.PageData.Text16 != null && !String.IsNullOrEmpty(template.PageData.Text16.Name))
                content.Add(template.PageData.Text16.Name, ContentData16);
            if (template.PageData.Text17 != null && !String.IsNullOrEmpty(template.PageData.Text17.Name))
                content.Add(template.PageData.Text17.Name, ContentData17);
            if (template.PageData.Text18 != null && !String.IsNullOrEmpty(template.PageData.Text18.Name))
                content.Add(template.PageData.Text18.Name, ContentData18);
            if (template.PageData.Text19 != null && !String.IsNullOrEmpty(template.PageData.Text19.Name))
                content.Add(template.PageData.Text19.Name, ContentData19);
            if (template.PageData.Text20 != null && !String.IsNullOrEmpty(template.PageData.Text20.Name))
                content.Add(template.PageData.Text20.Name, ContentData20);

            return content;
        }

        /// <summary>
        /// Mirrors GetContentHashTable for Image1 to Image10 with FileUrl1 to FileUrl10, and has
        /// the same unique-name rule.
        /// </summary>
        private Hashtable GetImageHashtable()
        {
            Hashtable image = new Hashtable();

            if (template.PageData.Image1 != null && !String.IsNullOrEmpty(template.PageData.Image1.Name))
                image.Add(template.PageData.Image1.Name, FileUrl1);
            if (template.PageData.Image2 != null && !String.IsNullOrEmpty(template.PageData.Image2.Name))
                image.Add(template.PageData.Image2.Name, FileUrl2);
            if (template.PageData.Image3 != null && !String.IsNullOrEmpty(template.PageData.Image3.Name))
                image.Add(template.PageData.Image3.Name, FileUrl3);
            if (template.PageData.Image4 != null && !String.IsNullOrEmpty(template.PageData.Image4.Name))
                image.Add(template.PageData.Image4.Name, FileUrl4);
            if (template.PageData.Image5 != null && !String.IsNullOrEmpty(template.PageData.Image5.Name))
                image.Add(template.PageData.Image5.Name, FileUrl5);
            if (template.PageData.Image6 != null && !String.IsNullOrEmpty(template.PageData.Image6.Name))
                image.Add(template.PageData.Image6.Name, FileUrl6);
            if (template.PageData.Image7 != null && !String.IsNullOrEmpty(template.PageData.Image7.Name))
                image.Add(template.PageData.Image7.Name, FileUrl7);
            if (template.PageData.Image8 != null && !String.IsNullOrEmpty(template.PageData.Image8.Name))
                image.Add(template.PageData.Image8.Name, FileUrl8);
            if (template.PageData.Image9 != null && !String.IsNullOrEmpty(template.PageData.Image9.Name))
                image.Add(template.PageData.Image9.Name, FileUrl9);
            if (template.PageData.Image10 != null && !String.IsNullOrEmpty(template.PageData.Image10.Name))
                image.Add(template.PageData.Image10.Name, FileUrl10);

            return image;
        }
    }
}
