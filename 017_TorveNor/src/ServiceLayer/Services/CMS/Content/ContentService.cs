/*
 * Manages CMS pages stored as folders with the ContentFolderBehavior type, whose ContentData
 * extension holds the title, template id, twenty text areas, ten file URLs, keywords, order and
 * publish flag. Most public methods follow one path: validate ids, confirm the folder exists
 * through the inherited orm, enforce a FolderPermission through FolderService, then change
 * ContentData and store it. A site is found by walking up the parents until the parent is no
 * longer a page, so the topmost page's name is the first segment of every site path. Initialize
 * creates the system folders that templates, CSS and snippets are checked against.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Web;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.CMS.Templates;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.CMS.Snippet;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.CMS.Editing;
using TorveNor.ServiceLayer.Services.CMS.CSS;
using TorveNor.ServiceLayer.Services.Comment;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.CMS.Content
{
    /// <summary>
    /// Registered as the IContentService implementation under the name "ContentService". Pages are
    /// folders, so the inherited orm and the Exists, Save, Create and FetchData helpers all work on
    /// Folder records and their ContentData extension.
    /// </summary>
    [AutoRegisterService("ContentService", typeof(IContentService))]
    [TorveNor.Utilities.AOP.LogAfterMethod]
    public class ContentService : BaseExtensibleFolderService<ContentData, ContentFolderBehavior>, IContentService
    {
        /// <summary>
        /// Callers should go through this accessor rather than constructing the service.
        /// ServicesHolder is given a factory that builds a new ContentService whenever it needs
        /// one.
        /// </summary>
        public static IContentService Instance
        {
            get
            {
                return ServicesHolder.GetService<IContentService>(() => new ContentService());
            }
        }

        /// <summary>
        /// Instance logger used for the debug traces below; the static methods cannot reach it and
        /// create their own "CMS" Log instead.
        /// </summary>
        Log log = new Log("Service Layer");

        /// <summary>
        /// Fixed folder ids for the CMS system tree that Initialize creates. CMS sits under
        /// "APPLICATIONS FOLDER", and Templates, CSS and Snippets sit under CMS. The ?? fallbacks
        /// in the permission checks also use these ids when an entity has no folder of its own.
        /// </summary>
        public const string CMS_FOLDER_ID = "System-CMS";
        public const string TEMPLATES_FOLDER_ID = "System-CMS-Templates";
        public const string CSS_FOLDER_ID = "System-CMS-CSS";
        public const string DEFAULT_TEMPLATE = "Default Page Template";
        public const string SITE_PUBLISHED_NOTIFICATION_TYPE = "Site Published";
        public const string PUBLISHED_CSS_DIRECTORY_NAME = "css";
        public const string SNIPPETS_FOLDER_ID = "System-CMS-Snippets";

        /// <summary>
        /// Fixed NotificationTypeID given to the site-published notification type, so every install
        /// stores it under the same key. AddNotificationTypeIfNew compares existing records against
        /// it.
        /// </summary>
        const string SITE_PUBLISHED_NOTIFICATION_TYPE_ID = "d04300b5-ddbe-42c9-9f47-ca9af432062d";

        /// <summary>
        /// Stores an uploaded file as a document inside a page folder. All checks run before any
        /// write, and the caller needs CanAdd on the page. The document title is the file name
        /// without its extension, so "logo.png" becomes "logo". The returned string is whatever
        /// DocumentService.AddDocument returns.
        /// </summary>
        public string AddFile(AbstractUserContext userContext, string pageId, FileData file)
        {
            if (file == null)
                throw new ArgumentNullException("file");

            if (file.Contents == null)
                throw new ArgumentException("file has no content", "file");

            if (String.IsNullOrEmpty(file.FileName))
                throw new ArgumentException("file name not specified", "file");

            if (String.IsNullOrEmpty(pageId))
                throw new ArgumentException("pageId cannot be null nor empty", "pageId");

            if (!orm.Exists(pageId))
                throw new FolderNotFoundException(String.Format("folder '{0}' does not exist", pageId)) { FolderID = pageId };

            FolderService.EnsureUserContextPermissions(userContext, pageId, FolderPermission.CanAdd);

            return DocumentService.Instance.AddDocument(userContext, pageId, new TitleDescriptionAndFile()
                 {
                     Title = Path.GetFileNameWithoutExtension(file.FileName),
                     File = file
                 }
                 );
        }

        /// <summary>
        /// Returns null rather than throwing when the page has no matching document. The exceptions
        /// from GetFile (bad folder, name or permissions) still reach the caller.
        /// </summary>
        public FileData GetFileContent(AbstractUserContext userContext, string folderId, string filename)
        {
            Document.Document doc = GetFile(userContext, folderId, filename);

            if (doc == null)
                return null;

            return DocumentService.Instance.GetDocumentData(userContext, doc.DocumentID);
        }

        /// <summary>
        /// Finds a document in a folder by its file name. The name is split into entity_name and
        /// document_type, so "logo.png" is searched as name "logo" with type "png". ".htaccess" has
        /// an empty base name and "readme" has no extension, and both are rejected. Only CanUse is
        /// needed.
        /// </summary>
        public Document.Document GetFile(AbstractUserContext userContext, string folderId, string filename)
        {
            if (String.IsNullOrEmpty(folderId))
                throw new ArgumentException("folderId cannot be null nor empty", "folderId");

            if (!orm.Exists(folderId))
                throw new FolderNotFoundException(String.Format("folder '{0}' does not exist", folderId)) { FolderID = folderId };

            // Permission is checked before the filename is validated, so a caller without access
            // gets a permission error even for a bad name.
            FolderService.EnsureUserContextPermissions(userContext, folderId, FolderPermission.CanUse);

            if (String.IsNullOrEmpty(filename))
                throw new ArgumentException("filename cannot be null nor empty", "filename");

            string src = Path.GetFileNameWithoutExtension(filename);
            string ext = Path.GetExtension(filename).TrimStart(new[] { '.' });

            if (String.IsNullOrEmpty(src))
                throw new ArgumentException("file name cannot be empty", "filename");

            if (String.IsNullOrEmpty(ext))
                throw new ArgumentException("file have no extension", "filename");

            // The folder id condition goes through KeyFieldConverter, so the folder key is matched
            // in its stored form; the name and type are compared as plain strings.
            Document.Document[] docs = (Document.Document[])orm.Fetch(typeof(Document.Document),
                    new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderId)
                    { FieldConverter = new KeyFieldConverter() },
                    new FieldWhereCondition("entity_name", QueryMatchType.Equals, src),
                    new FieldWhereCondition("document_type", QueryMatchType.Equals, ext)
                );

            // When several documents share the name and type, the first row the ORM returns is
            // used.
            if (docs == null || docs.Length == 0)
                return null;

            return docs[0];
        }

        /// <summary>
        /// Renders a page to its final text. It loads the page's ContentData, loads the
        /// PageTemplate named by its TemplateId, and lets PageTemplateData.Merge combine the
        /// template with a Page built from the page id. Every missing link in that chain (no data,
        /// no template id, template not found, template with no PageData) throws instead of
        /// returning partial output.
        /// </summary>
        public string GetContentData(AbstractUserContext userContext, string pageId)
        {
            if (String.IsNullOrEmpty(pageId))
                throw new ArgumentException("pageId cannot be null nor empty", "pageId");

            if (!orm.Exists(pageId))
                throw new FolderNotFoundException(String.Format("folder '{0}' does not exist", pageId)) { FolderID = pageId };

            FolderService.EnsureUserContextPermissions(userContext, pageId, FolderPermission.CanUse);

            ContentData data = FetchData(userContext, pageId);
            if (data == null)
                throw new Exception(String.Format("there's no ContentData associated to the page folder '{0}'", pageId));
            if (String.IsNullOrEmpty(data.TemplateId))
                throw new Exception(String.Format("page '{0}' has no template", pageId));

            PageTemplate template = (PageTemplate)orm.Fetch(typeof(PageTemplate), data.TemplateId);

            if (template == null)
                throw new EntityNotFoundException(String.Format("template '{0}' does not exist", data.TemplateId ?? "")) { EntityTypeName = typeof(PageTemplate).FullName, EntityID = data.TemplateId };

            if (template.PageData == null)
                throw new Exception(String.Format("template '{0}' is empty", template.PageTemplateId));

            log.LogDebug(null, "merging template '{0}' and page '{1}'...", data.TemplateId, pageId);

            Page page = new Page(pageId);
            string result = template.PageData.Merge(page);
            return result;
        }

        /// <summary>
        /// Replaces a snippet's stored body with the UTF-8 bytes of the given text. The snippet is
        /// fetched before the permission check because the folder to check comes from the snippet
        /// itself. A snippet with no EntityFolderID is checked against the system Snippets folder.
        /// </summary>
        public void SetSnippetContent(AbstractUserContext userContext, string snippetId, string content)
        {
            if (String.IsNullOrEmpty(snippetId))
                throw new ArgumentException("snippetId cannot be null nor empty", "snippetId");

            SnippetData data = (SnippetData)orm.Fetch(typeof(SnippetData), snippetId);
            if (data == null)
                throw new EntityNotFoundException(String.Format("snippet '{0}' does not exist", snippetId)) { EntityTypeName = typeof(SnippetData).FullName, EntityID = snippetId };

            FolderService.EnsureUserContextPermissions(userContext, data.EntityFolderID ?? SNIPPETS_FOLDER_ID, FolderPermission.CanEdit);

            data.Content = Encoding.UTF8.GetBytes(content);

            log.LogDebug(null, "updating snippet content '{0}'", snippetId);

            orm.Store(data);
        }

        /// <summary>
        /// Overwrites the NVelocity source of a page template and stores the whole template entity.
        /// Other PageData settings, such as text areas, images and CSS name, keep their values.
        /// Templates without a folder are checked for CanEdit on the system Templates folder.
        /// </summary>
        public void SetTemplateContent(AbstractUserContext userContext, string templateId, string content)
        {
            if (String.IsNullOrEmpty(templateId))
                throw new ArgumentException("templateId cannot be null nor empty", "templateId");

            PageTemplate template = (PageTemplate)orm.Fetch(typeof(PageTemplate), templateId);
            if (template == null)
                throw new EntityNotFoundException(String.Format("page template '{0}' does not exist", templateId)) { EntityTypeName = typeof(PageTemplate).FullName, EntityID = templateId };

            FolderService.EnsureUserContextPermissions(userContext, template.EntityFolderID ?? TEMPLATES_FOLDER_ID, FolderPermission.CanEdit);

            if (template.PageData == null)
                throw new Exception(String.Format("PageTemplate '{0}' has no PageData associated with it", templateId));

            template.PageData.NVelocityTemplate = content;

            log.LogDebug(null, "updating page template '{0}'", templateId);

            orm.Store(template);
        }

        /// <summary>
        /// Returns the raw NVelocity source of a template. Unlike the setter it checks no folder
        /// permission, and a template without PageData is reported as an ArgumentException.
        /// </summary>
        public string GetTemplateContent(AbstractUserContext userContext, string templateId)
        {
            if (String.IsNullOrEmpty(templateId))
                throw new ArgumentException("templateId cannot be null nor empty", "templateId");

            PageTemplate template = (PageTemplate)orm.Fetch(typeof(PageTemplate), templateId);
            if (template == null)
                throw new EntityNotFoundException(String.Format("PageTemplate '{0}' does not exist", templateId)) { EntityID = templateId, EntityTypeName = typeof(PageTemplate).FullName };
            if (template.PageData == null)
                throw new ArgumentException(String.Format("template '{0}' has no data", templateId));

            return template.PageData.NVelocityTemplate;
        }

        /// <summary>
        /// Reads only the stored ContentData title; the template is not consulted. The caller needs
        /// CanUse on the page.
        /// </summary>
        public string GetContentTitle(AbstractUserContext userContext, string pageId)
        {
            if (String.IsNullOrEmpty(pageId))
                throw new ArgumentException("pageId cannot be null nor empty", "pageId");

            if (!orm.Exists(pageId))
                throw new FolderNotFoundException(String.Format("folder '{0}' does not exist", pageId)) { FolderID = pageId };

            FolderService.EnsureUserContextPermissions(userContext, pageId, FolderPermission.CanUse);

            ContentData data = FetchData(userContext, pageId);

            return data.Title;
        }

        /// <summary>
        /// An empty or null title is rejected, so a page always keeps a non-empty title through
        /// this path. The change is written back with SaveFolderWithData, which stores the folder
        /// together with its data.
        /// </summary>
        public void SetContentTitle(AbstractUserContext userContext, string pageId, string title)
        {
            if (String.IsNullOrEmpty(pageId))
                throw new ArgumentException("pageId cannot be null nor empty", "pageId");

            if (String.IsNullOrEmpty(title))
                throw new ArgumentException("title cannot be null nor empty", "title");

            if (!orm.Exists(pageId))
                throw new FolderNotFoundException(String.Format("folder '{0}' does not exist", pageId)) { FolderID = pageId };

            FolderService.EnsureUserContextPermissions(userContext, pageId, FolderPermission.CanEdit);

            ContentData data = FetchData(userContext, pageId);
            data.Title = title;
            SaveFolderWithData(userContext, pageId, data);
        }

        /// <summary>
        /// Stores the publish path on the page's ContentData. A null or empty publishPath is
        /// accepted as is, while an empty pageId is reported as ArgumentNullException.
        /// </summary>
        public void SetSitePublishPath(AbstractUserContext userContext, string pageId, string publishPath)
        {
            if (String.IsNullOrEmpty(pageId))
                throw new ArgumentNullException("pageId");

            if (!orm.Exists(pageId))
                throw new FolderNotFoundException(String.Format("folder '{0}' does not exist", pageId)) { FolderID = pageId };

            FolderService.EnsureUserContextPermissions(userContext, pageId, FolderPermission.CanEdit);

            ContentData data = FetchData(userContext, pageId);
            data.PublishPath = publishPath;
            SaveFolderWithData(userContext, pageId, data);
        }

        /// <summary>
        /// Builds everything the page editor needs in one object: the site root, the page path, CSS
        /// settings, title, the text and file areas the template defines together with their
        /// current values, the direct sub-page names and the page properties. The caller needs
        /// CanEdit on the page, but the existence check and the data fetch use SystemUserContext.
        /// </summary>
        public PageEditContext GetEditContext(AbstractUserContext userContext, string pageId)
        {
            if (String.IsNullOrEmpty(pageId))
                throw new ArgumentException("pageId cannot be null nor empty", "pageId");

            if (!Exists(new SystemUserContext(), pageId))
                throw new Exception(String.Format("Page with id '{0}' does not exist", pageId));

            FolderService.EnsureUserContextPermissions(userContext, pageId, FolderPermission.CanEdit);

            // here we use system user context because we have to access to template folder
            ContentData data = FetchData(new SystemUserContext(), pageId);

            // Only a null TemplateId is rejected here; an empty string goes on to the fetch, which
            // then reports that the template does not exist.
            if (data.TemplateId == null)
                throw new Exception(String.Format("ContentData of page '{0}' has no template associated", pageId));

            PageTemplate template = (PageTemplate)orm.Fetch(typeof(PageTemplate), data.TemplateId);
            if (template == null)
                throw new Exception(String.Format("page template '{0}' does not exist", data.TemplateId));
            if (template.PageData == null)
                throw new Exception(String.Format("page template '{0}' has no data", data.TemplateId));

            // get page
            TorveNor.ServiceLayer.Services.Folder.Folder page = orm.Fetch(pageId);

            // find site in which this page exists
            TorveNor.ServiceLayer.Services.Folder.Folder parent = page;
            // Walks up to the site root. parent moves to grandParent only while grandParent is
            // also a page, so the loop stops once the parent of parent is missing or is a non-page
            // folder. For Site > About > Team, editing Team ends with parent = Site. A dangling
            // parent id throws instead of ending the walk.
            TorveNor.ServiceLayer.Services.Folder.Folder grandParent = null;
            while (true)
            {
                if (parent.EntityFolderID == null)
                {
                    grandParent = null;
                }
                else
                {
                    grandParent = orm.Fetch(parent.EntityFolderID);
                    if (grandParent == null)
                        throw new FolderNotFoundException(String.Format("folder '{0}' was not found", parent.EntityFolderID)) { FolderID = parent.EntityFolderID };

                    if (grandParent.FolderBehaviorType == typeof(ContentFolderBehavior).FullName)
                        parent = grandParent;
                }

                if (!(grandParent != null && grandParent.FolderBehaviorType == typeof(ContentFolderBehavior).FullName))
                    break;
            }

            PageEditContext ret = new PageEditContext();
            ret.SiteRootFolderPath = parent.FullPath;
            ret.SiteFolderID = parent.FolderID;
            ret.PageFolderPath = page.FullPath;
            ret.CssClasses = template.PageData.GetCssClasses();
            ret.CssName = template.PageData.CssName;
            ret.PageTitle = data.Title;
            ret.Description = data.Description;
            ret.PageID = page.FolderID;

            // A text area is shown only when the template defines it with a non-empty name. For a
            // template that names only Text1 "Content", ContentArea1 is filled and ContentArea2 to
            // ContentArea20 stay null, even if the page still holds old values in ContentData2 and
            // later.
            if (template.PageData.Text1 != null && !String.IsNullOrEmpty(template.PageData.Text1.Name))
                ret.ContentArea1 = new PageTextContent() { ContentArea = template.PageData.Text1, Value = data.ContentData1 };
            if (template.PageData.Text2 != null && !String.IsNullOrEmpty(template.PageData.Text2.Name))
                ret.ContentArea2 = new PageTextContent() { ContentArea = template.PageData.Text2, Value = data.ContentData2 };
            if (template.PageData.Text3 != null && !String.IsNullOrEmpty(template.PageData.Text3.Name))
                ret.ContentArea3 = new PageTextContent() { ContentArea = template.PageData.Text3, Value = data.ContentData3 };
            if (template.PageData.Text4 != null && !String.IsNullOrEmpty(template.PageData.Text4.Name))
                ret.ContentArea4 = new PageTextContent() { ContentArea = template.PageData.Text4, Value = data.ContentData4 };
            if (template.PageData.Text5 != null && !String.IsNullOrEmpty(template.PageData.Text5.Name))
                ret.ContentArea5 = new PageTextContent() { ContentArea = template.PageData.Text5, Value = data.ContentData5 };
            if (template.PageData.Text6 != null && !String.IsNullOrEmpty(template.PageData.Text6.Name))
                ret.ContentArea6 = new PageTextContent() { ContentArea = template.PageData.Text6, Value = data.ContentData6 };
            if (template.PageData.Text7 != null && !String.IsNullOrEmpty(template.PageData.Text7.Name))
                ret.ContentArea7 = new PageTextContent() { ContentArea = template.PageData.Text7, Value = data.ContentData7 };
            if (template.PageData.Text8 != null && !String.IsNullOrEmpty(template.PageData.Text8.Name))
                ret.ContentArea8 = new PageTextContent() { ContentArea = template.PageData.Text8, Value = data.ContentData8 };
            if (template.PageData.Text9 != null && !String.IsNullOrEmpty(template.PageData.Text9.Name))
                ret.ContentArea9 = new PageTextContent() { ContentArea = template.PageData.Text9, Value = data.ContentData9 };
            if (template.PageData.Text10 != null && !String.IsNullOrEmpty(template.PageData.Text10.Name))
                ret.ContentArea10 = new PageTextContent() { ContentArea = template.PageData.Text10, Value = data.ContentData10 };
            if (template.PageData.Text11 != null && !String.IsNullOrEmpty(template.PageData.Text11.Name))
                ret.ContentArea11 = new PageTextContent() { ContentArea = template.PageData.Text11, Value = data.ContentData11 };
            if (template.PageData.Text12 != null && !String.IsNullOrEmpty(template.PageData.Text12.Name))
                ret.ContentArea12 = new PageTextContent() { ContentArea = template.PageData.Text12, Value = data.ContentData12 };
            if (template.PageData.Text13 != null && !String.IsNullOrEmpty(template.PageData.Text13.Name))
                ret.ContentArea13 = new PageTextContent() { ContentArea = template.PageData.Text13, Value = data.ContentData13 };
            if (template.PageData.Text14 != null && !String.IsNullOrEmpty(template.PageData.Text14.Name))
                ret.ContentArea14 = new PageTextContent() { ContentArea = template.PageData.Text14, Value = data.ContentData14 };
            if (template.PageData.Text15 != null && !String.IsNullOrEmpty(template.PageData.Text15.Name))
                ret.ContentArea15 = new PageTextContent() { ContentArea = template.PageData.Text15, Value = data.ContentData15 };
            if (template.PageData.Text16 != null && !String.IsNullOrEmpty(template.PageData.Text16.Name))
                ret.ContentArea16 = new PageTextContent() { ContentArea = template.PageData.Text16, Value = data.ContentData16 };
            if (template.PageData.Text17 != null && !String.IsNullOrEmpty(template.PageData.Text17.Name))
                ret.ContentArea17 = new PageTextContent() { ContentArea = template.PageData.Text17, Value = data.ContentData17 };
            if (template.PageData.Text18 != null && !String.IsNullOrEmpty(template.PageData.Text18.Name))
                ret.ContentArea18 = new PageTextContent() { ContentArea = template.PageData.Text18, Value = data.ContentData18 };
            if (template.PageData.Text19 != null && !String.IsNullOrEmpty(template.PageData.Text19.Name))
                ret.ContentArea19 = new PageTextContent() { ContentArea = template.PageData.Text19, Value = data.ContentData19 };
            if (template.PageData.Text20 != null && !String.IsNullOrEmpty(template.PageData.Text20.Name))
                ret.ContentArea20 = new PageTextContent() { ContentArea = template.PageData.Text20, Value = data.ContentData20 };

            // File areas follow the same rule as text areas: Image1 to Image10 are shown only if
            // named, and each is paired with the URL stored in FileUrl1 to FileUrl10.
            if (template.PageData.Image1 != null && !String.IsNullOrEmpty(template.PageData.Image1.Name))
                ret.File1 = new PageFileContent() { FileArea = template.PageData.Image1, Value = data.FileUrl1 };
            if (template.PageData.Image2 != null && !String.IsNullOrEmpty(template.PageData.Image2.Name))
                ret.File2 = new PageFileContent() { FileArea = template.PageData.Image2, Value = data.FileUrl2 };
            if (template.PageData.Image3 != null && !String.IsNullOrEmpty(template.PageData.Image3.Name))
                ret.File3 = new PageFileContent() { FileArea = template.PageData.Image3, Value = data.FileUrl3 };
            if (template.PageData.Image4 != null && !String.IsNullOrEmpty(template.PageData.Image4.Name))
                ret.File4 = new PageFileContent() { FileArea = template.PageData.Image4, Value = data.FileUrl4 };
            if (template.PageData.Image5 != null && !String.IsNullOrEmpty(template.PageData.Image5.Name))
                ret.File5 = new PageFileContent() { FileArea = template.PageData.Image5, Value = data.FileUrl5 };
            if (template.PageData.Image6 != null && !String.IsNullOrEmpty(template.PageData.Image6.Name))
                ret.File6 = new PageFileContent() { FileArea = template.PageData.Image6, Value = data.FileUrl6 };
            if (template.PageData.Image7 != null && !String.IsNullOrEmpty(template.PageData.Image7.Name))
                ret.File7 = new PageFileContent() { FileArea = template.PageData.Image7, Value = data.FileUrl7 };
            if (template.PageData.Image8 != null && !String.IsNullOrEmpty(template.PageData.Image8.Name))
                ret.File8 = new PageFileContent() { FileArea = template.PageData.Image8, Value = data.FileUrl8 };
            if (template.PageData.Image9 != null && !String.IsNullOrEmpty(template.PageData.Image9.Name))
                ret.File9 = new PageFileContent() { FileArea = template.PageData.Image9, Value = data.FileUrl9 };
            if (template.PageData.Image10 != null && !String.IsNullOrEmpty(template.PageData.Image10.Name))
                ret.File10 = new PageFileContent() { FileArea = template.PageData.Image10, Value = data.FileUrl10 };

            ret.SubPages = GetSubPages(pageId);

            // Null description, keywords and template id are replaced with empty values, so the
            // editor never receives null for these properties.
            ret.Properties = new PageProperties()
            {
                Name = page.EntityName,
                Description = page.EntityDescription ?? "",
                IsPublished = data.IsPublished,
                Keywords = data.Keywords ?? new string[0],
                TemplateId = data.TemplateId ?? "",
            };

            return ret;
        }

        /// <summary>
        /// Returns the names of the direct child pages of a page, taken from the entity_folder
        /// table. Only rows with the content behavior type that pass the LogicalDeleteHelper delete
        /// condition are read. Rows with a null name are skipped, and no rows or no table gives an
        /// empty array.
        /// </summary>
        private string[] GetSubPages(string pageId)
        {
            System.Data.DataSet ds = orm.RunQuery(new SimpleSelectStatement("entity_folder",
              new AbstractWhereSet[] {
                new AndWhereSet(
                  new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, pageId) { FieldConverter = new KeyFieldConverter() },
                  new FieldWhereCondition("folder_behavior_type", QueryMatchType.Equals, typeof(ContentFolderBehavior).FullName),
                  LogicalDeleteHelper.GetDeletedWhere()) },
              new System.Collections.Generic.List<string>(new[] { "entity_name" })));

            var ret = new System.Collections.Generic.List<string>();

            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    if (!row.IsNull("entity_name"))
                        ret.Add((string)row["entity_name"]);
                }
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Saves the editor's result for a page. The title and description are always overwritten,
        /// all twenty text areas are replaced, and the properties are applied when present. Every
        /// text area the template defines and whose value changed is listed in an HTML quick
        /// comment on the page. The caller needs CanEdit, but the data is read with
        /// SystemUserContext.
        /// </summary>
        public void PageEditCompleted(AbstractUserContext userContext, string pageId, PageEditCompletedData pageEditCompletedData)
        {
            if (String.IsNullOrEmpty(pageId))
                throw new ArgumentException("pageId cannot be null nor empty", "pageId");

            Folder.Folder page = orm.Fetch(pageId);
            if (page == null)
                throw new Exception(String.Format("Page with id '{0}' does not exist", pageId));

            FolderService.EnsureUserContextPermissions(userContext, pageId, FolderPermission.CanEdit);

            // here we use system user context because we have to access to template folder
            ContentData data = FetchData(new SystemUserContext(), pageId);

            data.Title = pageEditCompletedData.PageTitle;

            data.Description = pageEditCompletedData.Description;

            StringBuilder sb = new StringBuilder();
            // The template is looked up with the page's current TemplateId, before any TemplateId
            // from the properties is applied below. The change summary therefore uses the area
            // names of the template the page had when editing started.
            PageTemplate template = new ORM<PageTemplate>().Fetch(data.TemplateId);

            if (template != null)
            {
                // These comparisons must run before the assignments below, while data still holds
                // the old values. Moving them after the overwrite would make every area compare
                // equal, and no change comment would be posted.
                if (template.PageData.Text1 != null) AddCommentIfChanged(sb, data.ContentData1, pageEditCompletedData.ContentArea1, template.PageData.Text1.Name);
                if (template.PageData.Text2 != null) AddCommentIfChanged(sb, data.ContentData2, pageEditCompletedData.ContentArea2, template.PageData.Text2.Name);
                if (template.PageData.Text3 != null) AddCommentIfChanged(sb, data.ContentData3, pageEditCompletedData.ContentArea3, template.PageData.Text3.Name);
                if (template.PageData.Text4 != null) AddCommentIfChanged(sb, data.ContentData4, pageEditCompletedData.ContentArea4, template.PageData.Text4.Name);
                if (template.PageData.Text5 != null) AddCommentIfChanged(sb, data.ContentData5, pageEditCompletedData.ContentArea5, template.PageData.Text5.Name);
                if (template.PageData.Text6 != null) AddCommentIfChanged(sb, data.ContentData6, pageEditCompletedData.ContentArea6, template.PageData.Text6.Name);
                if (template.PageData.Text7 != null) AddCommentIfChanged(sb, data.ContentData7, pageEditCompletedData.ContentArea7, template.PageData.Text7.Name);
                if (template.PageData.Text8 != null) AddCommentIfChanged(sb, data.ContentData8, pageEditCompletedData.ContentArea8, template.PageData.Text8.Name);
                if (template.PageData.Text9 != null) AddCommentIfChanged(sb, data.ContentData9, pageEditCompletedData.ContentArea9, template.PageData.Text9.Name);
                if (template.PageData.Text10 != null) AddCommentIfChanged(sb, data.ContentData10, pageEditCompletedData.ContentArea10, template.PageData.Text10.Name);
                if (template.PageData.Text11 != null) AddCommentIfChanged(sb, data.ContentData11, pageEditCompletedData.ContentArea11, template.PageData.Text11.Name);
                if (template.PageData.Text12 != null) AddCommentIfChanged(sb, data.ContentData12, pageEditCompletedData.ContentArea12, template.PageData.Text12.Name);
                if (template.PageData.Text13 != null) AddCommentIfChanged(sb, data.ContentData13, pageEditCompletedData.ContentArea13, template.PageData.Text13.Name);
                if (template.PageData.Text14 != null) AddCommentIfChanged(sb, data.ContentData14, pageEditCompletedData.ContentArea14, template.PageData.Text14.Name);
                if (template.PageData.Text15 != null) AddCommentIfChanged(sb, data.ContentData15, pageEditCompletedData.ContentArea15, template.PageData.Text15.Name);
                if (template.PageData.Text16 != null) AddCommentIfChanged(sb, data.ContentData16, pageEditCompletedData.ContentArea16, template.PageData.Text16.Name);
                if (template.PageData.Text17 != null) AddCommentIfChanged(sb, data.ContentData17, pageEditCompletedData.ContentArea17, template.PageData.Text17.Name);
                if (template.PageData.Text18 != null) AddCommentIfChanged(sb, data.ContentData18, pageEditCompletedData.ContentArea18, template.PageData.Text18.Name);
                if (template.PageData.Text19 != null) AddCommentIfChanged(sb, data.ContentData19, pageEditCompletedData.ContentArea19, template.PageData.Text19.Name);
                if (template.PageData.Text20 != null) AddCommentIfChanged(sb, data.ContentData20, pageEditCompletedData.ContentArea20, template.PageData.Text20.Name);
            }

            // All twenty areas are overwritten whatever the template defines. A null area in the
            // edit data clears the stored value.
            data.ContentData1 = pageEditCompletedData.ContentArea1;
            data.ContentData2 = pageEditCompletedData.ContentArea2;
            data.ContentData3 = pageEditCompletedData.ContentArea3;
            data.ContentData4 = pageEditCompletedData.ContentArea4;
            data.ContentData5 = pageEditCompletedData.ContentArea5;
            data.ContentData6 = pageEditCompletedData.ContentArea6;
            data.ContentData7 = pageEditCompletedData.ContentArea7;
            data.ContentData8 = pageEditCompletedData.ContentArea8;
            data.ContentData9 = pageEditCompletedData.ContentArea9;
            data.ContentData10 = pageEditCompletedData.ContentArea10;
            data.ContentData11 = pageEditCompletedData.ContentArea11;
            data.ContentData12 = pageEditCompletedData.ContentArea12;
            data.ContentData13 = pageEditCompletedData.ContentArea13;
            data.ContentData14 = pageEditCompletedData.ContentArea14;
            data.ContentData15 = pageEditCompletedData.ContentArea15;
            data.ContentData16 = pageEditCompletedData.ContentArea16;
            data.ContentData17 = pageEditCompletedData.ContentArea17;
            data.ContentData18 = pageEditCompletedData.ContentArea18;
            data.ContentData19 = pageEditCompletedData.ContentArea19;
            data.ContentData20 = pageEditCompletedData.ContentArea20;

            if (pageEditCompletedData.Properties != null)
                data.IsPublished = pageEditCompletedData.Properties.IsPublished;

            // Name, description, keywords and template change only when the new value is
            // non-empty, so an empty field in the properties keeps the current value instead of
            // clearing it. IsPublished is the exception: it is copied whenever Properties is
            // present.
            if (pageEditCompletedData.Properties != null)
            {
                if (!String.IsNullOrEmpty(pageEditCompletedData.Properties.Name)) page.EntityName = pageEditCompletedData.Properties.Name;
                if (!String.IsNullOrEmpty(pageEditCompletedData.Properties.Description)) page.EntityDescription = pageEditCompletedData.Properties.Description;
                if (pageEditCompletedData.Properties.Keywords.Length > 0) data.Keywords = pageEditCompletedData.Properties.Keywords;
                if (!String.IsNullOrEmpty(pageEditCompletedData.Properties.TemplateId)) data.TemplateId = pageEditCompletedData.Properties.TemplateId;
            }

            // The updated ContentData is attached to the folder so that one Save stores both the
            // renamed folder and its data.
            page.ExtensionData = data;

            Save(userContext, page);

            // The comment is posted only after the save succeeds and only if at least one area
            // changed. The changes are wrapped in a small fixed HTML document with one styled
            // span.
            if (sb.Length > 0)
                CommentService.Instance.AddQuickComment(userContext, pageId, "<html>\r\n  <body>\r\n    <p>\r\n      <span style=\"font-size:11;font-weight:normal;font-style:normal;color:Black\">" +
                    sb.ToString() +
                    "</span>\r\n    </p>\r\n  </body>\r\n</html>");
        }

        /// <summary>
        /// Appends one change line for an area. The == on strings compares values, so identical
        /// text adds nothing, while null and "" count as different. Old "Hi" and new "Hello" in
        /// area "Content" append: 'Content' content has been changed from, newline, 'Hi', newline,
        /// to, newline, 'Hello', followed by a br tag.
        /// </summary>
        static void AddCommentIfChanged(StringBuilder sb, String oldValue, String newValue, String label)
        {
            if (oldValue == newValue)
                return;

            sb.AppendFormat("'{0}' content has been changed from\n'{1}'\nto\n'{2}'<br/>\n", label, oldValue, newValue);
        }

        /// <summary>
        /// Returns null for a missing id or for a folder that is not a page. Otherwise it returns
        /// the SitePath held in the page's ContentData, a slash-joined path that begins with the
        /// site name, as CalcPageSitePath builds it. MovePage and RenamePage depend on that first
        /// segment.
        /// </summary>
        public string GetSitePathFromPageID(AbstractUserContext userContext, string pageId)
        {
            Folder.Folder page = GetByID(userContext, pageId);
            if (page == null || page.FolderBehaviorType != typeof(ContentFolderBehavior).FullName)
                return null;

            ContentData conData = page.GetExtensionData<ContentData>();
            return conData.SitePath;
        }

        /// <summary>
        /// Resolves a site path such as "Site/About" back to a folder id, or null when any segment
        /// is missing. The lookup ignores userContext.
        /// </summary>
        public string GetPageIDFromSitePath(AbstractUserContext userContext, string path)
        {
            TorveNor.ServiceLayer.Services.Folder.Folder page = GetPageByRelativePath(path);
            if (page == null)
                return null;
            return page.FolderID;
        }

        /// <summary>
        /// Creates a CSS record from an uploaded file in the given folder and publishes it at once
        /// to the directory from the module settings. File contents of null are stored as an empty
        /// byte array. The CssDataId is read only after Store has run.
        /// </summary>
        public static void AddCSSFromFile(AbstractUserContext userContext, string folderId, TitleDescriptionAndFile data)
        {
            if (String.IsNullOrEmpty(folderId))
                throw new ArgumentException("folderId cannot be null nor empty", "folderId");

            if (data == null)
                throw new ArgumentNullException("data");

            if (String.IsNullOrEmpty(data.Title))
                throw new Exception("CssData Name must be specified");

            if (data.File == null)
                throw new Exception("File must be specified");

            ORM<Folder.Folder> orm = new ORM<Folder.Folder>();
            if (!orm.Exists(folderId))
                throw new FolderNotFoundException(String.Format("folder '{0}' does not exist", folderId)) { FolderID = folderId };

            CssData cssData = new CssData();
            cssData.EntityFolderID = folderId;
            cssData.EntityName = data.Title;
            cssData.EntityDescription = data.Description;
            cssData.Source = CssSource.Data;
            cssData.Data = data.File.Contents ?? new byte[0];
            
            new Log("CMS").LogDebug(null, "creating new CssData '{0}' in folder '{1}'", data.Title, folderId);

            orm.Store(cssData);

            ContentPublisher.PublishCss(cssData.CssDataId, GetPublishingDirectory());
        }

        /// <summary>
        /// Replaces a CSS record's bytes from a file and republishes it. The source is always
        /// switched to CssSource.Data, so a stylesheet that came from elsewhere becomes stored
        /// data. Records without a folder are checked against the system CSS folder.
        /// </summary>
        public static void UpdateCSSFromFile(AbstractUserContext userContext, string cssDataId, FileData file)
        {
            DynamicORM orm = new DynamicORM();

            if (String.IsNullOrEmpty(cssDataId))
                throw new ArgumentException("cssDataId cannot be null nor empty", "cssDataId");

            if (file == null)
                throw new ArgumentNullException("file");

            CssData cssData = (CssData)orm.Fetch(typeof(CssData), cssDataId);
            if (cssData == null)
                throw new EntityNotFoundException(String.Format("CssData '{0}' was not found", cssDataId)) { EntityID = cssDataId, EntityTypeName = typeof(CssData).FullName };

            FolderService.EnsureUserContextPermissions(userContext, cssData.EntityFolderID ?? CSS_FOLDER_ID, FolderPermission.CanEdit);

            cssData.Source = CssSource.Data;
            cssData.Data = file.Contents ?? new byte[0];

            new Log("CMS").LogDebug(null, "updating CssData '{0}'", cssDataId);

            orm.Store(cssData);

            ContentPublisher.PublishCss(cssData.CssDataId, GetPublishingDirectory());
        }

        /// <summary>
        /// Looks up a stylesheet by entity name across all folders. The first match is decoded as
        /// UTF-8, and null is returned when none exists.
        /// </summary>
        public string GetCssContent(AbstractUserContext userContext, string cssName)
        {
            if (String.IsNullOrEmpty(cssName))
                throw new ArgumentException("cssName argument cannot be null", "cssName");

            CssData[] csss = (CssData[])orm.Fetch(typeof(CssData), new FieldWhereCondition("entity_name", QueryMatchType.Equals, cssName));

            if (csss == null || csss.Length == 0)
                return null;

            return Encoding.UTF8.GetString(csss[0].Data);
        }

        /// <summary>
        /// Returns the page tree of the site that contains pageId, with every node path rewritten
        /// as a URL relative to the given page's own default.html. This lets the result be used as
        /// links from that page.
        /// </summary>
        public SiteTreeNode GetSiteTreeForPage(AbstractUserContext userContext, string pageId)
        {
            if (String.IsNullOrEmpty(pageId))
                throw new ArgumentException("pageId cannot be null nor empty", "pageId");

            if (!orm.Exists(pageId))
                throw new FolderNotFoundException(String.Format("folder '{0}' does not exist", pageId)) { FolderID = pageId };

            string pageUrl = GetSitePathFromPageID(userContext, pageId);
            if (String.IsNullOrEmpty(pageUrl))
                throw new Exception(String.Format("GetSitePathFromPageID return an empty path for page '{0}'", pageId));
            pageUrl = "http://localhost/" + pageUrl.TrimStart('/').TrimEnd('/') + "/default.html";
            pageUrl = HttpUtility.UrlPathEncode(pageUrl);

            // start tree build
            string rootId = GetPageSitePageId(pageId);
            Folder.Folder site = orm.Fetch(rootId);
            SiteTreeNode root = BuildSiteTree(rootId, site.EntityName, "");

            // fix up paths
            WalkTree(root, (n) =>
            {
                string path = "http://localhost/" + n.Path.TrimStart('/').TrimEnd('/') + "/default.html";
                path = HttpUtility.UrlPathEncode(path);
                // From Site/About/default.html, the node Site/Team gives "../Team/default.html".
                // The page's own node gives an empty relative URL, which is replaced with
                // "default.html" so every node has a usable link.
                n.Path = CalcRelUrl(pageUrl, path);
                if (n.Path == String.Empty)
                    n.Path = "default.html";
            });

            return root;
        }

        /// <summary>
        /// Takes an untyped object and casts it to SnippetData, so any other type throws
        /// InvalidCastException. A null argument returns without storing, and no folder permission
        /// is checked.
        /// </summary>
        public void AddSnippet(AbstractUserContext userContext, object obj)
        {
            SnippetData snippetData = (SnippetData)obj;

            if (snippetData == null)
                return;

            new Log("CMS").LogDebug(null, "Creating new snippet '{0}'", snippetData.EntityName);

            orm.Store(snippetData);
        }

        /// <summary>
        /// Stores the given snippet as passed, after a CanEdit check on its folder, or on the
        /// system Snippets folder when it has none. The record is not reloaded, so every field in
        /// the argument overwrites the stored one.
        /// </summary>
        public void UpdateSnippet(AbstractUserContext userContext, SnippetData snippetData)
        {
            DynamicORM orm = new DynamicORM();

            if (String.IsNullOrEmpty(snippetData.SnippetId))
                throw new ArgumentException("snippetDataId cannot be null nor empty", "SnippetId");

            FolderService.EnsureUserContextPermissions(userContext, snippetData.EntityFolderID ?? SNIPPETS_FOLDER_ID, FolderPermission.CanEdit);

            new Log("CMS").LogDebug(null, "updating SnippetData '{0}'", snippetData.SnippetId);

            orm.Store(snippetData);
        }

        /// <summary>
        /// Returns the first snippet with that entity name, searching all folders, or null when
        /// there is none.
        /// </summary>
        public SnippetData GetSnippetByName(AbstractUserContext userContext, string snippetName)
        {
            if (String.IsNullOrEmpty(snippetName))
                throw new ArgumentException("cssName argument cannot be null", "snippetName");

            SnippetData[] snippets = (SnippetData[])orm.Fetch(typeof(SnippetData), new FieldWhereCondition("entity_name", QueryMatchType.Equals, snippetName));

            if (snippets == null || snippets.Length == 0)
                return null;

            return snippets[0];
        }

        /// <summary>
        /// Returns every snippet record; the userContext is not used to filter.
        /// </summary>
        public SnippetData[] GetSnippet(AbstractUserContext userContext)
        {
            return (SnippetData[])(orm.Fetch(typeof(SnippetData)));
        }

        /// <summary>
        /// A new page created with ContentData but no TemplateId inherits the template of its
        /// parent, when the parent is a page. After the base class creates the folder, LinksHelper
        /// is told about the new page id that base.Create returned.
        /// </summary>
        public override string Create(AbstractUserContext context, string name, string description, string parentFolderID, ContentData data)
        {
            if (data != null && data.TemplateId == null)
            {
                var page = orm.Fetch(parentFolderID);

                if (page != null && page.FolderBehaviorType == typeof(ContentFolderBehavior).FullName)
                {
                    var parentData = page.GetExtensionData<ContentData>();
                    if (parentData != null)
                        data.TemplateId = parentData.TemplateId;
                }
            }
            var ret = base.Create(context, name, description, parentFolderID, data);
            LinksHelper.UpdateLinksOnPageAdded(ret);
            return ret;
        }

        /// <summary>
        /// Sets up the CMS system tree and can run more than once, since each step first checks
        /// whether its item exists. An existing CMS folder under some other parent is moved back
        /// under "APPLICATIONS FOLDER".
        /// </summary>
        public override void Initialize()
        {
            Folder.Folder systemContentFolder = orm.Fetch(CMS_FOLDER_ID);

            if (systemContentFolder == null)
            {
                log.LogDebug(null, "Creating System/CMS folder");

                Folder.Folder folder = new Folder.Folder(CMS_FOLDER_ID, "CMS", "APPLICATIONS FOLDER");
                folder.FolderBehaviorType = typeof(CMSFolderBehavior).FullName;
                orm.Store(folder);
            }
            else if (systemContentFolder.EntityFolderID != "APPLICATIONS FOLDER")
            {
                systemContentFolder.EntityFolderID = "APPLICATIONS FOLDER";
                orm.Store(systemContentFolder);
            }

            if (!orm.Exists(TEMPLATES_FOLDER_ID))
            {
                log.LogDebug(null, "Creating System/CMS/Templates folder");

                Folder.Folder folder = new Folder.Folder(TEMPLATES_FOLDER_ID, "Templates", CMS_FOLDER_ID);
                folder.FolderBehaviorType = typeof(TemplatesFolderBehavior).FullName;
                orm.Store(folder);
            }

            // The default template is seeded once. Its NVelocity source comes from the
            // DefaultTemplate.htm.vm resource, and it has one required HTML text area named
            // "Content", which is the only area GetEditContext shows for pages that use it.
            if (!orm.Exists(typeof(PageTemplate), DEFAULT_TEMPLATE))
            {
                PageTemplate template = new PageTemplate();
                template.PageTemplateId = DEFAULT_TEMPLATE;
                template.EntityName = "Default";
                template.PageData = new PageTemplateData();
                template.PageData.NVelocityTemplate = TemplateGenerator.ExtractCode("TorveNor.ServiceLayer.Services.CMS.Templates.DefaultTemplate.htm.vm");
                template.PageData.Text1 = new PageTemplateText();
                template.PageData.Text1.Required = true;
                template.PageData.Text1.Type = PageTemplateType.HTMLText;
                template.PageData.Text1.Name = "Content";
                template.EntityFolderID = TEMPLATES_FOLDER_ID;

                orm.Store(template);
            }

            if (!orm.Exists(CSS_FOLDER_ID))
            {
                log.LogDebug(null, "Creating System/CMS/CSS folder");

                Folder.Folder folder = new Folder.Folder(CSS_FOLDER_ID, "CSS", CMS_FOLDER_ID);
                folder.FolderBehaviorType = typeof(CSSFolderBehavior).FullName;
                orm.Store(folder);
            }

            if (!orm.Exists(SNIPPETS_FOLDER_ID))
            {
                log.LogDebug(null, "Creating System/CMS/Snippet Folder");

                Folder.Folder folder = new Folder.Folder(SNIPPETS_FOLDER_ID, "Snippet", CMS_FOLDER_ID);
                folder.FolderBehaviorType = typeof(SnippetFolderBehavior).FullName;
                orm.Store(folder);
            }

            // Called for its effect on the module settings; the returned object is discarded.
            ModuleSettingsAccessor<CMSModuleSettings>.GetSettings();

            AddNotificationTypeIfNew(SITE_PUBLISHED_NOTIFICATION_TYPE);
        }

        /// <summary>
        /// Ensures the site-published notification type exists under the fixed
        /// SITE_PUBLISHED_NOTIFICATION_TYPE_ID. With no types at all, one is created directly.
        /// Otherwise the first record with the site-published name but a different id is deleted,
        /// and a new record is stored when the fetched list holds none with that name.
        /// </summary>
        void AddNotificationTypeIfNew(string notificationType)
        {
            if (String.IsNullOrEmpty(notificationType))
                throw new ArgumentException("notificationType cannot be null nor empty", "notificationType");

            ORM<NotificationType> notificationTypeORM = new ORM<NotificationType>();
            NotificationType[] notificationTypes = notificationTypeORM.Fetch();
            if (notificationTypes == null || notificationTypes.Length == 0)
            {
                notificationTypeORM.Store(new NotificationType(notificationType, true) { NotificationTypeID = CMS.Content.ContentService.SITE_PUBLISHED_NOTIFICATION_TYPE_ID });
            }
            else
            {
                var oldCMSPubType = notificationTypes.Where(n => n.EntityName == CMS.Content.ContentService.SITE_PUBLISHED_NOTIFICATION_TYPE && n.NotificationTypeID != CMS.Content.ContentService.SITE_PUBLISHED_NOTIFICATION_TYPE_ID).FirstOrDefault();
                if (oldCMSPubType != null)
                {
                    notificationTypeORM.Delete(oldCMSPubType);
                }

                if (notificationTypes.Where(n => n.EntityName == CMS.Content.ContentService.SITE_PUBLISHED_NOTIFICATION_TYPE).ToArray().Length == 0)
                {
                    var cmsPublishedType =
                        new NotificationType(notificationType, true)
                        {
                            NotificationTypeID = CMS.Content.ContentService.SITE_PUBLISHED_NOTIFICATION_TYPE_ID
                        };
                    notificationTypeORM.Store(cmsPublishedType);
                }
            }
        }

        /// <summary>
        /// The list is never filled, so this service offers no create actions for any folder.
        /// </summary>
        public override TorveNor.ServiceLayer.Actions.BaseActionType[] GetCreateMethods(Folder.Folder folder, AbstractUserContext userContext)
        {
            List<BaseActionType> retList = new List<BaseActionType>();

            return retList.ToArray();
        }

        /// <summary>
        /// Finds the template used by the page data whose entity_id equals folderId, by an inner
        /// join from the template table to the ContentData table on page_template_id = template_id.
        /// Both table names are read from the ORMEntityAttribute of each type, and the first
        /// template's TemplateList is returned.
        /// </summary>
        private string[] GetRestrictedPageTemplateNames(string folderId)
        {
            string tableName = ORMEntityAttribute.Of(typeof(PageTemplate)).GetTableName(typeof(PageTemplate));
            string tableNameData = ORMEntityAttribute.Of(typeof(ContentData)).GetTableName(typeof(ContentData));

            // Build and execute the select statement and catch the result in a typed array of data.
            var templateTable = new CompositeSelectStatement.TableDefinition(tableName) { AllFields = true };
            var dataTable = new CompositeSelectStatement.TableDefinition(tableNameData) { AllFields = false };
            var select = new CompositeSelectStatement(templateTable);

            select.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, dataTable,
                                new AndWhereSet(new WhereCondition[] {
                                    new FieldToFieldWhereCondition(String.Format("{0}.{1}", templateTable.AliasName, "page_template_id"), String.Format("{0}.{1}", dataTable.AliasName, "template_id"), QueryMatchType.Equals),
                                    new FieldWhereCondition(String.Format("{0}.{1}", dataTable.AliasName, "entity_id"), QueryMatchType.Equals, folderId) })));

            ORM<PageTemplate> orm = new ORM<PageTemplate>();
            var templates = orm.Fetch(select);
            return templates[0].PageData.TemplateList;
        }

        /// <summary>
        /// Collects the entity name of every stored page template, in the order the ORM returns
        /// them.
        /// </summary>
        private string[] GetAllTemplateNames()
        {
            ORM<PageTemplate> orm = new ORM<PageTemplate>();
            List<string> templateNames = new List<string>();
            foreach (PageTemplate template in orm.Fetch())
                templateNames.Add(template.EntityName);
            return templateNames.ToArray();
        }

        /// <summary>
        /// Creates a page after working out its template. An explicit templateId only has to exist.
        /// Without one, the parent must be a page whose own template still exists, and that
        /// template is reused. A null folderId with no template means a new site, which always
        /// needs an explicit template. The title defaults to the name, and null keywords become an
        /// empty array.
        /// </summary>
        public string CreatePage(AbstractUserContext userContext, string folderId, string name, string description, string templateId, string[] keywords)
        {
            if (String.IsNullOrEmpty(name))
                throw new ArgumentException("name");

            if (String.IsNullOrEmpty(templateId))
            {
                if (folderId != null)
                {
                    Folder.Folder page = orm.Fetch(folderId);
                    if (page == null)
                        throw new FolderNotFoundException(String.Format("parent folder specified '{0}' was not found", folderId));

                    if (page.FolderBehaviorType != typeof(ContentFolderBehavior).FullName)
                        throw new Exception(String.Format("templateId must be specified for new site '{0}'", name));

                    templateId = (page.GetExtensionData<ContentData>() == null) ? null : page.GetExtensionData<ContentData>().TemplateId;
                    if (String.IsNullOrEmpty(templateId))
                        throw new Exception(String.Format("parent page '{0}' has non template set", folderId));

                    if (!orm.Exists(typeof(PageTemplate), templateId))
                        throw new Exception(String.Format("parent page '{0}' template '{1}' does not exist", folderId, templateId));
                }
                else
                    throw new Exception(String.Format("templateId must be specified for new site '{0}'", name));
            }
            else
            {
                if (!orm.Exists(typeof(PageTemplate), templateId))
                    throw new Exception(String.Format("template '{1}' does not exist", folderId, templateId));
            }

            // Goes through the overridden Create, so LinksHelper.UpdateLinksOnPageAdded also runs
            // for pages made here.
            return Create(userContext,
                name,
                description,
                folderId,
                new ContentData()
                {
                    Title = name,
                    TemplateId = templateId,
                    Keywords = keywords ?? new string[0]
                });
        }

        /// <summary>
        /// Builds a heading model for a page: its title and creation date plus a tree of all
        /// descendant pages, newest first at each level. ChildPages stays null when PageHelper
        /// returns no sub-pages.
        /// </summary>
        public CMSPageHeaderData GetCMSPageHeaderDataByFolderID(AbstractUserContext userContext, String folderId)
        {
            Folder.Folder folder = FolderService.Instance.GetByID(userContext, folderId);
            ContentData data = folder.GetExtensionData<ContentData>();
            CMSPageHeaderData retData = new CMSPageHeaderData();
            retData.PageTitle = data.Title;
            retData.PageCreatedOn = folder.CreatedOnDate;

            var childPagesList = new List<CMSPageHeaderData>();
            var childPages = PageHelper.GetSubPages(folderId);
            if (childPages != null)
            {
                childPages = childPages.OrderByDescending(s => s.CreatedDate).ToArray();

                foreach (var subPage in childPages)
                {
                    var chlidPageHeader = new CMSPageHeaderData()
                    {
                        PageTitle = subPage.Title,
                        PageCreatedOn = subPage.CreatedDate,
                        PageURL = PageHelper.GetRelativePathToPage(subPage.PageID, folderId)
                    };

                    chlidPageHeader.ChildPages = GetSubPagesHeaderData(subPage, folderId);

                    childPagesList.Add(chlidPageHeader);
                }

                retData.ChildPages = childPagesList.ToArray();
            }
            return retData;
        }

        /// <summary>
        /// Recursive step for one RelatedPage: its sub-pages are sorted newest first and each gets
        /// its own ChildPages from a further call. The recursion ends when SubPages is null, which
        /// gives an empty array.
        /// </summary>
        CMSPageHeaderData[] GetSubPagesHeaderData(RelatedPage page, string baseFolderID) 
        {
            var dataList = new List<CMSPageHeaderData>();
            if (page.SubPages != null) 
            {
                var subpages = page.SubPages.OrderByDescending(s => s.CreatedDate).ToArray();

                foreach (var subPage in subpages) 
                {
                    var subPageHeaderData = new CMSPageHeaderData()
                                                {
														PageTitle = subPage.Title,
														PageCreatedOn = subPage.CreatedDate,
														PageURL = PageHelper.GetRelativePathToPage(subPage.PageID, baseFolderID)                                                   
                                                };
                    subPageHeaderData.ChildPages = GetSubPagesHeaderData(subPage, baseFolderID);
                    dataList.Add(subPageHeaderData);
				}
			}

			return dataList.ToArray();
		}

		/// <summary>
		/// A null fetch result is turned into an empty array, so callers can iterate without a null
		/// check.
		/// </summary>
		public PageTemplate[] GetAllTemplates(AbstractUserContext userContext)
        {
            return (PageTemplate[])(orm.Fetch(typeof(PageTemplate)) ?? new PageTemplate[0]);
        }

        /// <summary>
        /// Moves a page under another page of the same site and then rewrites links to every page
        /// whose path changes. Both site paths are computed before the move, and MoveToFolder runs
        /// only after every check has passed.
        /// </summary>
        public void MovePage(AbstractUserContext userContext, string pageId, string newParentId)
        {
            if (String.IsNullOrEmpty(pageId))
                throw new ArgumentException("pageId cannot be null nor empty", "pageId");

            if (newParentId != null && !orm.Exists(newParentId))
                throw new FolderNotFoundException(String.Format("folder '{0}' does not exist", newParentId)) { FolderID = newParentId };

            Folder.Folder page = orm.Fetch(pageId);
            if (page == null)
                throw new FolderNotFoundException(String.Format("folder '{0}' does not exist", pageId)) { FolderID = pageId };

            if (page.FolderBehaviorType != typeof(ContentFolderBehavior).FullName)
                throw new Exception(String.Format("folder '{0}' is not a page", pageId));

            FolderService.EnsureUserContextPermissions(userContext, pageId, FolderPermission.CanEdit);

            // Moving to the current parent is a no-op, and the link rewriting is skipped.
            if (page.EntityFolderID == newParentId)
                return;

            Folder.Folder newParent = orm.Fetch(newParentId);
            if (newParent.FolderBehaviorType != typeof(ContentFolderBehavior).FullName)
                throw new Exception(String.Format("new parent folder '{0}' is not a page", newParentId));

            string newParentPath = GetSitePathFromPageID(new SystemUserContext(), newParentId);
            if (String.IsNullOrEmpty(newParentPath))
                throw new Exception(String.Format("cannot calculate site path for new parent page '{0}'. GetSitePathFromPageID returned null or empty", newParentId));

            string sitePath = GetSitePathFromPageID(new SystemUserContext(), pageId);
            if (String.IsNullOrEmpty(sitePath))
                throw new Exception(String.Format("cannot calculate site path for page '{0}'. GetSitePathFromPageID returned null or empty", pageId));

            // The first path segment is the site name, so "Site/A/B" gives "Site". A new parent in
            // "Other/X" is rejected, and pages never move between sites here.
            string rootId = sitePath.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries)[0];
            if (newParentPath.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries)[0] != rootId)
                throw new Exception(String.Format("cannot page outside the site '{0}'", rootId));

            log.LogDebug(null, "moving page '{0}' under page '{1}'", pageId, newParentId);

            FolderService.Instance.MoveToFolder(userContext, typeof(Folder.Folder).FullName, pageId, newParentId);

            log.LogDebug(null, "calculating all page who's path will change");

            // sitePath was computed before the move, so each entry keeps the old path of the page
            // or descendant. The new path is read from the page's ContentData after the move, and
            // links in referring pages and in the moved page itself are rewritten from old to new.
            Dictionary<PageWithPath, List<string>> affectedPages = GetMovedPages(page, sitePath);
            foreach (KeyValuePair<PageWithPath, List<string>> kv in affectedPages)
            {
                page = Helper.GetPage(kv.Key.PageId);
                string newSitePath = page.GetExtensionData<ContentData>().SitePath;
                foreach (string contentPageId in kv.Value)
                {
                    Folder.Folder contentPage = Helper.GetPage(contentPageId);
                    LinksHelper.UpdateHtmlLinks(contentPage, kv.Key.OldSitePath, newSitePath);
                }
                LinksHelper.UpdateHtmlLinksForMovedPage(page, kv.Key.OldSitePath, newSitePath);
            }
        }

        /// <summary>
        /// Breadth-first walk from the given page over its child pages. For each it records the old
        /// site path and the ids of pages whose ContentPageLink rows point at it. Children's old
        /// paths are built from entity names, so Site/A with child B gives Site/A/B. This is right
        /// only while the names are unchanged, which is why RenamePage calls it before renaming.
        /// </summary>
        Dictionary<PageWithPath, List<string>> GetMovedPages(Folder.Folder parentPage, string sitePath)
        {
            ORM<ContentPageLink> contentPageLinkORM = new ORM<ContentPageLink>();

            Dictionary<PageWithPath, List<string>> ret = new Dictionary<PageWithPath, List<string>>();

            Queue<PageWithPath> queue = new Queue<PageWithPath>();
            queue.Enqueue(new PageWithPath() { PageId = parentPage.FolderID, OldSitePath = sitePath });

            while (queue.Count > 0)
            {
                var page = queue.Dequeue();
                List<string> affectedPageIDs = new List<string>();

                ContentPageLink[] links = contentPageLinkORM.Fetch(new FieldWhereCondition("linked_page_id", QueryMatchType.Equals, page.PageId)) ?? new ContentPageLink[0];
                foreach (ContentPageLink link in links)
                    affectedPageIDs.Add(link.PageId);

                ret.Add(page, affectedPageIDs);

                IORMEntity[] childPages = contentPageLinkORM.Fetch(typeof(Folder.Folder), new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, page.PageId) { FieldConverter = new KeyFieldConverter() }) ?? new Folder.Folder[0];
                foreach (Folder.Folder p in childPages)
                    if (Helper.IsPage(p))
                        queue.Enqueue(new PageWithPath() { PageId = p.FolderID, OldSitePath = page.OldSitePath.TrimEnd('/') + "/" + p.EntityName });
            }

            return ret;
        }

        /// <summary>
        /// Renames a page and rewrites links in every page that points at it or at one of its
        /// descendants. Renaming to the same name returns before any work.
        /// </summary>
        public void RenamePage(AbstractUserContext userContext, string pageId, string newPageName)
        {
            if (String.IsNullOrEmpty(pageId))
                throw new ArgumentException("pageId cannot be null nor empty", "pageId");

            if (String.IsNullOrEmpty(newPageName))
                throw new ArgumentException("newPageName cannot be null nor empty", "newPageName");

            Folder.Folder page = orm.Fetch(pageId);
            if (page == null)
                throw new FolderNotFoundException(String.Format("folder '{0}' does not exist", pageId)) { FolderID = pageId };

            if (page.FolderBehaviorType != typeof(ContentFolderBehavior).FullName)
                throw new Exception(String.Format("folder '{0}' is not a page", pageId));

            FolderService.EnsureUserContextPermissions(userContext, pageId, FolderPermission.CanEdit);

            if (page.EntityName == newPageName)
                return;

            string sitePath = GetSitePathFromPageID(new SystemUserContext(), pageId);
            if (String.IsNullOrEmpty(sitePath))
                throw new Exception(String.Format("cannot calculate site path for page '{0}'. GetSitePathFromPageID returned null or empty", pageId));

            log.LogDebug(null, "calculating all page who's path will change");

            // Must run before EntityName changes, because GetMovedPages builds the old descendant
            // paths from the current names.
            Dictionary<PageWithPath, List<string>> affectedPages = GetMovedPages(page, sitePath);

            page.EntityName = newPageName;

            log.LogDebug(null, "renaming page '{0}' to '{1}'", sitePath, newPageName);

            orm.Store(page);

            // Each affected page is fetched and stored again before its new SitePath is read, and
            // that value is what UpdateHtmlLinks uses as the replacement path.
            foreach (KeyValuePair<PageWithPath, List<string>> kv in affectedPages)
            {
                page = Helper.GetPage(kv.Key.PageId);
                orm.Store(page);
                string newSitePath = page.GetExtensionData<ContentData>().SitePath;
                foreach (string contentPageId in kv.Value)
                {
                    Folder.Folder contentPage = Helper.GetPage(contentPageId);
                    LinksHelper.UpdateHtmlLinks(contentPage, kv.Key.OldSitePath, newSitePath);
                }
            }
        }

        /// <summary>
        /// Sets a page's position among its siblings by swapping: any sibling page that already
        /// holds the target order takes the page's old order. Moving a page from order 2 to 0 gives
        /// the sibling at 0 order 2. Site root pages cannot be ordered, and negative orders are
        /// rejected.
        /// </summary>
        public void SetPageOrder(AbstractUserContext userContext, string pageId, int order)
        {
            if (order < 0)
                throw new ArgumentOutOfRangeException("order", "order cannot be a negative number.");

            Folder.Folder page = Helper.GetPage(pageId);

            if (Helper.IsSite(page))
                throw new Exception(String.Format("cannot set order to a Site '{0}'.", pageId));

            ContentData cd = page.GetExtensionData<ContentData>();

            if (cd.Order == order)
            {
                log.LogDebug(null, "page '{0}' already has order set to '{1}'", pageId, order);
                return;
            }

            log.LogDebug(null, "page '{0}'. current order = {1}, new order = {2}", pageId, cd.Order, order);

            log.LogDebug(null, "getting parent page '{0}'", page.EntityFolderID);

            Folder.Folder parentPage = orm.Fetch(page.EntityFolderID);

            log.LogDebug(null, "page siblings orders");

            Folder.Folder[] siblings = Helper.GetSubPages(parentPage);
            // Null entries, the page itself and sibling folders that are not pages are skipped, so
            // only real sibling pages take part in the swap.
            foreach (Folder.Folder sibling in siblings)
            {
                if (sibling == null || sibling.FolderID == pageId)
                    continue;

                if (!Helper.IsPage(sibling))
                    continue;

                if (sibling.GetExtensionData<ContentData>().Order == order)
                {
                    log.LogDebug(null, "sibling page '{0}' already have order {1}. Swapping orders.", sibling.FolderID, order);
                    sibling.GetExtensionData<ContentData>().Order = cd.Order;
                    orm.Store(sibling);
                }
            }

            log.LogDebug(null, "setting Order = {0} to page '{1}'", order, pageId);

            cd.Order = order;

            orm.Store(cd);
        }

        /// <summary>
        /// Copies a page as a new child of folderId with a new name, duplicating its ContentData,
        /// description and Hidden flag. Child pages of the source are not copied. A non-deleted
        /// page with the same name already in the target folder makes the copy fail with
        /// EntityAlreadyExistsException.
        /// </summary>
        public void CopyPage(AbstractUserContext userContext, string pageId, string folderId, string name)
        {
            Folder.Folder sourcePage = Helper.GetPage(pageId);
            if (Helper.IsSite(sourcePage))
                throw new Exception("cannot copy sites.");

            // Called only for its checks on folderId; the returned folder is not used.
            Helper.GetPage(folderId);

            long existCount = orm.RunQueryForCount(new SimpleSelectStatement("entity_folder",
                new[] {
                    new AndWhereSet(
                        new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderId) { FieldConverter = new KeyFieldConverter() },
                        new FieldWhereCondition("entity_name", QueryMatchType.Equals, name),
                        new FieldWhereCondition("folder_behavior_type", QueryMatchType.Equals, typeof(ContentFolderBehavior).FullName),
                        LogicalDeleteHelper.GetDeletedWhere()
                    ) },
                new List<string>()));

            if (existCount > 0)
            {
                throw new EntityAlreadyExistsException(String.Format("Page with name '{0}' already exists in folder '{1}'", name, folderId));
            }

            log.LogDebug(null, "making copy of page '{0}'", pageId);

            // The ContentData is cloned rather than shared, so later edits to the copy do not
            // change the source page's data object.
            Folder.Folder newPage = new Folder.Folder(name, folderId, new ContentFolderBehavior());
            ContentData newData = (ContentData)sourcePage.GetExtensionData<ContentData>().Clone();
            newPage.ExtensionData = newData;
            newPage.EntityDescription = sourcePage.EntityDescription;
            newPage.Hidden = sourcePage.Hidden;

            log.LogDebug(null, "saving new copy of page at folder '{0}' with name '{1}", folderId, name);

            ContentService.Instance.Save(userContext, newPage);
        }

        /// <summary>
        /// Stores the inverse of isVisible in ContentData.Hidden and saves the whole page through
        /// the service instance.
        /// </summary>
        public void SetPageVisibility(AbstractUserContext userContext, string pageId, bool isVisible)
        {
            Folder.Folder page = Helper.GetPage(pageId);

            page.GetExtensionData<ContentData>().Hidden = !isVisible;

            ContentService.Instance.Save(userContext, page);
        }

        /// <summary>
        /// Sets the page's template without checking that the template exists. The areas shown by
        /// GetEditContext then follow the new template's definitions.
        /// </summary>
        public void SetPageTemplate(AbstractUserContext userContext, string pageId, string templateId)
        {
            Folder.Folder page = Helper.GetPage(pageId);

            page.GetExtensionData<ContentData>().TemplateId = templateId;

            ContentService.Instance.Save(userContext, page);
        }

        /// <summary>
        /// Resolves a slash-separated site path segment by segment. "Site/About/Team" finds the
        /// site named "Site", then looks up "About" under it with SystemUserContext, then "Team"
        /// under that. Any missing segment returns null, and a path of only slashes also returns
        /// null.
        /// </summary>
        private Folder.Folder GetPageByRelativePath(string path)
        {
            if (String.IsNullOrEmpty(path))
                throw new ArgumentException("path cannot be null nor empty", "path");

            string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            // empty path?
            if (parts.Length == 0)
                return null;

            TorveNor.ServiceLayer.Services.Folder.Folder folder = GetSiteByName(parts[0]);
            if (folder == null)
                return null;

            for (int i = 1; i < parts.Length; i++)
            {
                folder = GetFolderByParentIDAndName(new SystemUserContext(), folder.FolderID, parts[i]);
                if (folder == null)
                    return null;
            }

            return folder;
        }

        /// <summary>
        /// A site is a page whose parent is not a page. The first query only finds pages with no
        /// parent at all. The fallback self-joins entity_folder, with a as the page and b as its
        /// parent, and accepts a page whose parent row is missing or has another behavior type.
        /// </summary>
        private Folder.Folder GetSiteByName(string name)
        {
            if (String.IsNullOrEmpty(name))
                throw new ArgumentException("name cannot be null nor empty", "name");

            Folder.Folder[] pages;
            pages = orm.Fetch(new FieldWhereCondition("entity_name", QueryMatchType.Equals, name),
            new FieldWhereCondition("folder_behavior_type", QueryMatchType.Equals, typeof(ContentFolderBehavior).FullName),
            new FieldWhereCondition("entity_folder_id", QueryMatchType.IsNull, null));
            if (pages != null && pages.Length > 0)
                return pages[0];

            // if we got it this far, it could be that the dbms sees the whitespaces as equals (sql server 2000)
            // so we have use the entity_folder table and do a join on itself where the b.* are null to confirm
            var select = new CompositeSelectStatement(
                new CompositeSelectStatement.TableDefinition("entity_folder", "a") { AllFields = true });
            select.Distinct = true;
            select.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.LeftJoin, new CompositeSelectStatement.TableDefinition("entity_folder", "b"),
                                new AndWhereSet(new WhereCondition[] { new FieldWhereCondition("a.entity_folder_id", QueryMatchType.EqualsToOtherField, "b.folder_id") { FieldConverter = new KeyFieldConverter() } })));
            select.WhereConditions.WhereConditions.Add(new FieldWhereCondition("a.entity_name", QueryMatchType.Equals, name));
            select.WhereConditions.WhereConditions.Add(new FieldWhereCondition("a.folder_behavior_type", QueryMatchType.Equals, typeof(ContentFolderBehavior).FullName));
            select.WhereConditions.WhereConditions.Add(new OrWhereSet(new FieldWhereCondition("b.folder_behavior_type", QueryMatchType.IsNull, null), new FieldWhereCondition("b.folder_behavior_type", QueryMatchType.DoesNotEqual, typeof(ContentFolderBehavior).FullName)));
            pages = orm.Fetch(select);
            if (pages != null && pages.Length > 0)
                return pages[0];
            else
                return null;
        }

        /// <summary>
        /// Recursively builds the page tree below rootId, one query per page for its non-deleted
        /// child pages. Paths join names under basePath, so a root "Site" with basePath "" gets
        /// "/Site" and its child "About" gets "/Site/About". Rows with a null id or name are
        /// skipped.
        /// </summary>
        private SiteTreeNode BuildSiteTree(string rootId, string name, string basePath)
        {
            SiteTreeNode root = new SiteTreeNode();
            root.Name = name;
            root.Path = basePath + "/" + name;

            List<string> columns = new List<string>();
            columns.Add("entity_name");
            columns.Add("folder_id");
            DataSet ds = orm.RunQuery(new SimpleSelectStatement("entity_folder",
              new AbstractWhereSet[] {
                new AndWhereSet(
                  new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, rootId) { FieldConverter = new KeyFieldConverter() },
                  new FieldWhereCondition("folder_behavior_type", QueryMatchType.Equals, typeof(ContentFolderBehavior).FullName),
                  LogicalDeleteHelper.GetDeletedWhere()) }, columns));

            List<SiteTreeNode> childNodes = new List<SiteTreeNode>();

            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    if (!row.IsNull("folder_id") && !row.IsNull("entity_name"))
                    {
                        SiteTreeNode node = BuildSiteTree((string)row["folder_id"], (string)row["entity_name"], root.Path);
                        childNodes.Add(node);
                    }
                }
            }

            root.Nodes = childNodes.ToArray();

            return root;
        }

        /// <summary>
        /// Returns the publish folder from the CMS module settings, creating it on disk when it
        /// does not exist yet.
        /// </summary>
        internal static IPublishedDirectory GetPublishingDirectory()
        {
            string path = ModuleSettingsAccessor<CMSModuleSettings>.GetSettings().PublishPath;
            
            DirectoryInfo directoryInfo;
            if (!Directory.Exists(path))
                directoryInfo = Directory.CreateDirectory(path);
            else
                directoryInfo = new DirectoryInfo(path);

            return new FSPublishedDirectory(directoryInfo);
        }

        public static string CalcRelUrl(string fromUrl, string toUrl)
        {
            Uri from = new Uri(fromUrl, UriKind.Absolute);
            Uri to = new Uri(toUrl, UriKind.Absolute);
            return from.MakeRelativeUri(to).OriginalString;
        }

        /// <summary>
        /// Returns the id of the topmost page above pageid, meaning the site root. The loop keeps
        /// the last page seen and stops when the parent id is null, the parent cannot be fetched,
        /// or the parent is not a page.
        /// </summary>
        string GetPageSitePageId(string pageid)
        {
            Folder.Folder parent, page = orm.Fetch(pageid);
            do
            {
                parent = page;
                if (parent.EntityFolderID == null)
                    page = null;
                else
                {
                    page = orm.Fetch(parent.EntityFolderID);
                    if (page != null && page.FolderBehaviorType != typeof(ContentFolderBehavior).FullName)
                        page = null;
                }
            }
            while (page != null);

            return parent.FolderID;
        }

        /// <summary>
        /// Visits a node before its children, depth first; a null Nodes array is treated as empty.
        /// </summary>
        void WalkTree(SiteTreeNode node, Action<SiteTreeNode> action)
        {
            action(node);
            foreach (SiteTreeNode n in (node.Nodes ?? new SiteTreeNode[0]))
                WalkTree(n, action);
        }

        /// <summary>
        /// Builds the site path by collecting names from the page up through its page ancestors,
        /// then reversing them. Team under About under Site gives "Site/About/Team". It returns
        /// null when the id is not a page and throws when a parent id points to a missing folder.
        /// </summary>
        internal static string CalcPageSitePath(string pageId)
        {
            var fMgr = new ORM<Folder.Folder>();
            Folder.Folder page = fMgr.Fetch(pageId);
            if (page == null || page.FolderBehaviorType != typeof(ContentFolderBehavior).FullName)
                return null;

            List<string> parts = new List<string>();
            while (true)
            {
                parts.Add(page.EntityName);

                if (page.EntityFolderID == null)
                {
                    page = null;
                }
                else
                {
                    string eid = page.EntityFolderID;
                    page = fMgr.Fetch(eid);
                    if (page == null)
                        throw new FolderNotFoundException(String.Format("folder '{0}' was not found", eid)) { FolderID = eid };
                    if (page.FolderBehaviorType != typeof(ContentFolderBehavior).FullName)
                        page = null;
                }
                if (page == null)
                    break;
            }

            parts.Reverse();

            return String.Join("/", parts.ToArray());
        }

        /// <summary>
        /// Calls action once for each of the twenty text areas that the page's template defines
        /// with a non-null name. Each call gets the page data, the matching ContentData property
        /// (ContentData1 to ContentData20) and the area definition, so a caller can read or set the
        /// value through reflection. A null action returns before any validation.
        /// </summary>
        internal static void ForEachTextArea(ContentData pageData, Action<ContentData, PropertyInfo, PageTemplateText> action)
        {
            if (action == null)
                return;

            if (pageData == null)
                throw new ArgumentNullException("pageData");

            var typeORM = new ORM<Folder.Folder>();

            if (String.IsNullOrEmpty(pageData.TemplateId))
                throw new Exception("page has no template");

            PageTemplate pdt = (PageTemplate)typeORM.Fetch(typeof(PageTemplate), pageData.TemplateId);

            if (pdt == null)
                throw new EntityNotFoundException(String.Format("template '{0}' does not exist", pageData.TemplateId)) { EntityTypeName = typeof(PageTemplate).FullName, EntityID = pageData.TemplateId };

            if (pdt.PageData == null)
                throw new Exception(String.Format("PageTemplate entity '{0}' has no data associated with it", pageData.TemplateId));

            for (int i = 1; i <= 20; i++)
            {
                // Properties are found by name, so these loops rely on PageTemplateData exposing
                // Text1 to Text20 and ContentData exposing ContentData1 to ContentData20. A
                // renamed property throws instead of being skipped.
                var templateP = typeof(PageTemplateData).GetProperty("Text" + i);
                if (templateP == null)
                    throw new Exception(String.Format("datatype has changed, property '{0}' was not found", "PageTemplateData.Text" + i));

                var areaData = (PageTemplateText)templateP.GetValue(pdt.PageData, null);
                if (areaData == null || areaData.Name == null)
                    continue;

                var pageDataP = typeof(ContentData).GetProperty("ContentData" + i);
                if (pageDataP == null)
                    throw new Exception(String.Format("datatype has changed, property '{0}' was not found", "ContentData.ContentData" + i));

                action(pageData, pageDataP, areaData);
            }
        }

        /// <summary>
        /// Copies a page under folderId with its current name. CopyPage rejects duplicate names, so
        /// copying into the page's own parent fails with EntityAlreadyExistsException.
        /// </summary>
        internal static void CopyPageActionCallback(AbstractUserContext userContext, string pageId, string folderId)
        {
            Folder.Folder page = Helper.GetPage(pageId);
            ContentService.Instance.CopyPage(userContext, pageId, folderId, page.EntityName);
        }

        /// <summary>
        /// Accepts only a picked PageTemplate, whose id then becomes the page's template through
        /// SetPageTemplate.
        /// </summary>
        internal static void SetTemplateActionCallback(AbstractUserContext userContext, string pageId, FolderEntityData entityData)
        {
            if (entityData.PickEntityType != typeof(PageTemplate).FullName)
                throw new Exception("only a page template can be selected");

            ContentService.Instance.SetPageTemplate(userContext, pageId, entityData.PickEntityID);
        }
    }
}
