/*
 * Decides how CMS content folders behave: whether a folder is a site or a page, which actions its
 * users get, which documents may be added to it, and which extra view data and view pages it
 * exposes. GetFolderActions filters the inherited action list and then appends page actions when
 * the caller may edit. It adds upload actions for each named image slot of the page's template,
 * and publishing actions for sites. GetAdditionalFolderViewData sends twenty raw-HTML flags under
 * CMS_CONTENT_EDIT_DATA_NAME, and CommitAdditionalFolderData reads the same twenty flags back in
 * the same order and stores them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.CMS.Templates;
using TorveNor.ServiceLayer.Utilities;
using System.Net.Mail;
using System.IO;
using TorveNor.Data;
using System.Web;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Portal;

namespace TorveNor.ServiceLayer.Services.CMS.Content
{
	/// <summary>
	/// Folder behavior for CMS sites and pages, selected when a folder's FolderBehaviorType equals
	/// this class's full name, which several methods here compare against.
	/// </summary>
	public class ContentFolderBehavior : DefaultFolderBehavior
	{
		/// <summary>
		/// Configuration storage ID of the edit page: GetViewPages offers that page only if a
		/// registration with this ID exists, and uses the ID as the page's ConfigurationStorageID.
		/// </summary>
		private const string CMS_EDIT_PAGE_ID = "9f9f77b9-6ba7-4b51-993e-c6fd17927d0d";
		/// <summary>
		/// Name of the DataPair holding the twenty raw-HTML flags; the getter and the commit method
		/// both look pairs up by this exact name, so it must stay the same in both.
		/// </summary>
		private const string CMS_CONTENT_EDIT_DATA_NAME = "CMSContEditData";

		// Overrides
		public override string GetFolderShortTypeName(Folder.Folder f)
		{
            // A folder with no parent folder is always reported as a site.
            if (f.EntityFolderID != null)
            {
                ORM<Folder.Folder> orm = new ORM<Folder.Folder>();
                // Loads the parent folder; if the ID resolves to nothing, the folder falls through
                // to "Site".
                Folder.Folder parent = orm.Fetch(f.EntityFolderID);

                if (parent != null)
                {
                    // Compares full type names as strings, so a folder directly under a content
                    // folder is a "Page", e.g. a page nested in a site; a content folder under any
                    // other kind of folder is a "Site".
                    if (parent.FolderBehaviorType == typeof(ContentFolderBehavior).FullName)
                        return "Page";
                }
            }

			return "Site";
		}
		/// <summary>
		/// Builds the action list in three stages: filter the proposed actions, add editing actions
		/// if the caller has CanEdit, then add publishing actions for sites. The order of retVal is
		/// the order of addition; Order and DisplayType set on each action carry the intended
		/// ranking.
		/// </summary>
		public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
		{
			// Preconditions: the folder must exist and be a content folder, otherwise an exception
			// is thrown before any action is built.
			if(folder == null)
				throw new ArgumentNullException("folder");
			if(folder.FolderBehaviorType != typeof(ContentFolderBehavior).FullName)
				throw new ArgumentException("folder is not a ContentFolder", "folder");

			// isSite governs three things below: whether the generic "Move To" survives, whether
			// the page-only actions are added, and whether publishing actions are added.
			bool isSite = Helper.IsSite(folder);

			List<BaseActionType> retVal = new List<BaseActionType>();
			// Proposed actions are mutated in place (DisplayType, Order) before being added, so
			// the caller's objects change too.
			foreach(BaseActionType action in proposedActions)
			{
                // Dropped: every add-subfolder-with-behavior action, the generic "Move To" on
                // pages ("Move Page To" replaces it), the inherited "Set Name and Description"
                // (re-added below for editors), and any action that adds an entity type other than
                // Comment, Document, Assignment or Folder.
                if (action is TorveNor.ServiceLayer.Services.Folder.AddSubFolderWithBehavior)
                {
                    // ignore
                    continue;
                }
				else if(!isSite && action.Name == "Move To")
					continue;
				else if(action.Name == "Set Name and Description")
					continue;
				else if(action.ActionAddsType != null && action.ActionAddsType != typeof(TorveNor.ServiceLayer.Services.Comment.Comment) && action.ActionAddsType != typeof(TorveNor.ServiceLayer.Services.Document.Document) && action.ActionAddsType != typeof(Assignments.Assignment) && action.ActionAddsType != typeof(TorveNor.ServiceLayer.Services.Folder.Folder))
					continue;
				else
				{
					// Survivors start hidden; only the Manage and Add branches below promote them.
					action.DisplayType = ActionDisplayType.None;
					// Manage actions are kept only if their name contains "Move", "Export",
					// "Manage" or "Delete" (case-sensitive) or "URL" (any case); e.g. "Delete
					// Page" is kept as Secondary with order 10, while "Archive" is skipped by the
					// continue.
					if (action.Category == "Manage")
					{
                        if (action.Name.Contains("Move") || action.Name.Contains("Export") ||
                            action.Name.Contains("Manage") || action.Name.ToUpper().Contains("URL") ||
                            action.Name.Contains("Delete"))
						{
							action.DisplayType = ActionDisplayType.Secondary;
							action.Order = 10;
						}
						else
							continue;
					}
					// Every Add action that passed the filter is shown as Secondary.
					if (action.Category == "Add")
					{
						action.DisplayType = ActionDisplayType.Secondary;
						action.Order = 10;
					}
					// Reached by all surviving actions, including those outside Manage and Add,
					// which stay hidden with their original Order.
					retVal.Add(action);
				}
			}

			// Get account that requested the actions
			Account userAccount = UserContextHolder.GetCurrent().GetAccount();
			// A caller context without an account makes the whole call fail, even for sites that
			// would only get publishing actions.
			if(userAccount == null)
				throw new Exception("account is null");

			// The site path is fetched before the permission check because both the "View Page"
			// URL and the "View Published Site" URL are built from it.
			string path = ContentService.Instance.GetSitePathFromPageID(UserContextHolder.GetCurrent(), folder.FolderID);

			// Don't allow edit if they don't have permission
			if(FolderPermissionHelper.VerifyAccountPermission(folder.FolderID, userAccount, FolderPermission.CanEdit))
			{
				// Everything from here to the end of this block is offered only to accounts with
				// CanEdit on the folder; the title prompt is pre-filled with the page's current
				// content title.
				retVal.Add(new GetStringAction("Set Title", "Let you specify the page title", "Manage",
					ContentService.Instance.SetContentTitle, "Set Page Title", "Title",
					ContentService.Instance.GetContentTitle(UserContextHolder.GetCurrent(), folder.FolderID), GetTextType.ShortText)
				           {
				           	DisplayType = ActionDisplayType.None,
				           	Order = 10
				           });
				// Replacement for the inherited action removed above; it forwards to FolderService
				// and pre-fills null name or description with empty strings.
				retVal.Add(new GetTitleAndDescriptionAction("Set Name and Description",
					"Changes the folder's name and description",
					"Manage", delegate(AbstractUserContext context, string folderId, TitleAndDescription titleAndDescData)
					          	{
					          		// The callback rejects a missing answer instead of passing
					          		// nulls to SetNameAndDescription.
					          		if(titleAndDescData == null)
					          			throw new ArgumentNullException("titleAndDescData");
					          		FolderService.Instance.SetNameAndDescription(context, folderId, titleAndDescData.Title,
					          		                                             titleAndDescData.Description);
					          	}, "Set Name and Description", "Type new name and description",
					new TitleAndDescription(folder.EntityName ?? "", folder.EntityDescription ?? ""), TextType.HTML));
				
				// An empty path would produce a broken view URL, so the call fails here; this
				// check only runs for editors.
				if(string.IsNullOrEmpty(path))
					throw new Exception("page path cannot be null nor empty");

				// UrlPathEncode escapes characters such as spaces but keeps slashes, so path
				// "news/my page" gives "../sites/news/my%20page/view.html"; Order 1 puts it ahead
				// of the order-4 and order-10 actions.
				retVal.Add(new OpenUrlAction("View Page", "", null,
					String.Format("../sites/{0}/view.html",
					              HttpUtility.UrlPathEncode(path)), true, false, 768, 1024, true)
				           {
				           	DisplayType = ActionDisplayType.Primary,
				           	Order = 1
				           });

				// Renaming is limited to one page at a time because AllowGroupActions is false.
				retVal.Add(new GetStringAction("Rename Page", "Sets a new name to the page", "Manage",
					ContentService.Instance.RenamePage, "Set New Name", "Page Name", folder.EntityName, GetTextType.ShortText)
				           {
				           	AllowGroupActions = false,
				           	DisplayType = ActionDisplayType.None,
				           	Order = 10
				           });

				// The picker is limited to PageTemplate entities; the chosen template is applied
				// by ContentService.SetTemplateActionCallback.
				retVal.Add(new FolderEntityBrowseSearchAction("Set Template", "Set page template", "Manage",
				                                              ContentService.SetTemplateActionCallback,
				                                              new FolderEntityData
				                                              {
				                                              	PickEntityType =
				                                              		typeof(PageTemplate).FullName
				                                              })
				           {
				           	DisplayType = ActionDisplayType.None,
				           	Order = 10
				           });

				// Page data is required from here on; a folder without ContentData makes the call
				// throw, and every action gathered so far is discarded.
				ContentData cData = folder.ExtensionData as ContentData;
				if(cData == null)
					throw new Exception(string.Format("there's no ContentData associated with page '{0}'", folder.FolderID ?? ""));

				// Move, order, copy and visibility actions exist only for pages, not for the site
				// root.
				if(!isSite)
				{
					retVal.Add(new SelectFolderAction("Move Page To", "Moves page to a diferent place in the site",
					                                  ContentService.Instance.MovePage));

					// The prompt starts from the page's stored Order, and 0 and 9 are passed as
					// the limits.
					retVal.Add(new GetIntAction("Set Order", "Sets page order", ContentService.Instance.SetPageOrder,
					                            "Set Page Order", "Order", cData.Order, 0, 9));

					retVal.Add(new SelectFolderAction("Copy Page To", "Copies page to a specified folder", null,
					                                  ContentService.CopyPageActionCallback));

					// Only the opposite of the current state is offered, e.g. a hidden page gets
					// only "Turn Visibility On".
					if(cData.Hidden)
						retVal.Add(
							new SimpleAction("Turn Visibility On", "Turn on page visibility", (context, id) =>
							                                                                  ContentService.Instance.SetPageVisibility(context, id,
							                                                                                                            true)));
					else
						retVal.Add(
							new SimpleAction("Turn Visibility Off", "Turn off page visibility",
							                 (context, id) => ContentService.Instance.SetPageVisibility(context, id, false)));
				}

				// A page with no template gets no upload actions.
				if(cData.TemplateId != null)
				{
					ORM<PageTemplate> pageTemplateOrm = new ORM<PageTemplate>();
					// A template ID that no longer resolves, or a template without PageData, also
					// yields no upload actions.
					PageTemplate template = pageTemplateOrm.Fetch(cData.TemplateId);
					// Each of the ten image slots below yields an upload action only when the slot
					// exists and has a non-empty name; the name is shown in the label, e.g. a slot
					// named "Banner" gives "Add 'Banner'".
					if (template != null && template.PageData != null)
					{
						// Slot 1 callback: stores the upload as a document in the page folder,
						// gets that document's data URL, writes it into FileUrl1 and saves the
						// folder with its data. Slot N writes FileUrlN in the same way.
						if(template.PageData.Image1 != null && !string.IsNullOrEmpty(template.PageData.Image1.Name))
							retVal.Add(new GetTitleDescriptionAndFileAction(string.Format("Add '{0}'", template.PageData.Image1.Name), "", null,
							                                                (user, id, answer) =>
							                                                {
							                                                	// The document must be created first, because the
							                                                	// URL is looked up by the new document's ID.
							                                                	string docID = DocumentService.Instance.AddDocument(user, id, answer);
							                                                	string documentDataUrl = DocumentService.Instance.GetDocumentDataURL(user, docID, null);

							                                                	// The content data is re-read inside the callback
							                                                	// instead of reusing cData, so the save starts from
							                                                	// the stored state at the time of upload.
							                                                	ContentData contentData = ContentService.Instance.FetchData(user, id);
							                                                	if (contentData != null)
							                                                	{
							                                                		contentData.FileUrl1 = documentDataUrl;
							                                                	}
							                                                	ContentService.Instance.SaveFolderWithData(user, id, contentData);
							                                                }, "Add File", "Add File", null, TextType.HTML)
							           {
							           	// EnsureFileNotEmpty is the only check requested; the
							           	// title and description of the upload may be left empty.
							           	ActionAddsType = typeof(Document.Document),
							           	EnsureTitleNotEmpty = false,
							           	EnsureDescriptionNotEmpty = false,
							           	EnsureFileNotEmpty = true
							           });
						// Same steps as slot 1, with the URL going to FileUrl2.
						if(template.PageData.Image2 != null && !string.IsNullOrEmpty(template.PageData.Image2.Name))
							retVal.Add(new GetTitleDescriptionAndFileAction(string.Format("Add '{0}'", template.PageData.Image2.Name), "", null,
																			(user, id, answer) =>
																			{
																				string docID = DocumentService.Instance.AddDocument(user, id, answer);
																				string documentDataUrl = DocumentService.Instance.GetDocumentDataURL(user, docID, null);

																				ContentData contentData = ContentService.Instance.FetchData(user, id);
																				if (contentData != null)
																				{
																					// Only the slot's own URL field changes; other
																					// FileUrl fields keep their stored values.
																					contentData.FileUrl2 = documentDataUrl;
																				}
																				ContentService.Instance.SaveFolderWithData(user, id, contentData);
																			}, "Add File", "Add File", null, TextType.HTML)
																			{
																				ActionAddsType = typeof(Document.Document),
																				EnsureTitleNotEmpty = false,
																				EnsureDescriptionNotEmpty = false,
																				EnsureFileNotEmpty = true
																			});
						// Same steps as slot 1, with the URL going to FileUrl3.
						if(template.PageData.Image3 != null && !string.IsNullOrEmpty(template.PageData.Image3.Name))
							retVal.Add(new GetTitleDescriptionAndFileAction(string.Format("Add '{0}'", template.PageData.Image3.Name), "", null,
							                                                (user, id, answer) =>
							                                                {
							                                                	string docID = DocumentService.Instance.AddDocument(user, id, answer);
							                                                	string documentDataUrl = DocumentService.Instance.GetDocumentDataURL(user, docID, null);

							                                                	ContentData contentData = ContentService.Instance.FetchData(user, id);
							                                                	if (contentData != null)
							                                                	{
							                                                		contentData.FileUrl3 = documentDataUrl;
							                                                	}
							                                                	ContentService.Instance.SaveFolderWithData(user, id, contentData);
							                                                }, "Add File", "Add File", null, TextType.HTML)
							           {
							           	ActionAddsType = typeof(Document.Document),
							           	EnsureTitleNotEmpty = false,
							           	EnsureDescriptionNotEmpty = false,
							           	EnsureFileNotEmpty = true
							           });
						// Same steps as slot 1, with the URL going to FileUrl4.
						if(template.PageData.Image4 != null && !string.IsNullOrEmpty(template.PageData.Image4.Name))
							retVal.Add(new GetTitleDescriptionAndFileAction(string.Format("Add '{0}'", template.PageData.Image4.Name), "", null,
							                                                (user, id, answer) =>
							                                                {
							                                                	string docID = DocumentService.Instance.AddDocument(user, id, answer);
							                                                	string documentDataUrl = DocumentService.Instance.GetDocumentDataURL(user, docID, null);

							                                                	ContentData contentData = ContentService.Instance.FetchData(user, id);
							                                                	if (contentData != null)
							                                                	{
							                                                		contentData.FileUrl4 = documentDataUrl;
							                                                	}
							                                                	ContentService.Instance.SaveFolderWithData(user, id, contentData);
							                                                }, "Add File", "Add File", null, TextType.HTML)
							           {
							           	ActionAddsType = typeof(Document.Document),
							           	EnsureTitleNotEmpty = false,
							           	EnsureDescriptionNotEmpty = false,
							           	EnsureFileNotEmpty = true
							           });
						// Same steps as slot 1, with the URL going to FileUrl5.
						if(template.PageData.Image5 != null && !string.IsNullOrEmpty(template.PageData.Image5.Name))
							retVal.Add(new GetTitleDescriptionAndFileAction(string.Format("Add '{0}'", template.PageData.Image5.Name), "", null,
							                                                (user, id, answer) =>
							                                                {
							                                                	string docID = DocumentService.Instance.AddDocument(user, id, answer);
							                                                	string documentDataUrl = DocumentService.Instance.GetDocumentDataURL(user, docID, null);

							                                                	ContentData contentData = ContentService.Instance.FetchData(user, id);
							                                                	if (contentData != null)
							                                                	{
							                                                		contentData.FileUrl5 = documentDataUrl;
							                                                	}
							                                                	ContentService.Instance.SaveFolderWithData(user, id, contentData);
							                                                }, "Add File", "Add File", null, TextType.HTML)
							           {
							           	ActionAddsType = typeof(Document.Document),
							           	EnsureTitleNotEmpty = false,
							           	EnsureDescriptionNotEmpty = false,
							           	EnsureFileNotEmpty = true
							           });
						// Same steps as slot 1, with the URL going to FileUrl6.
						if(template.PageData.Image6 != null && !string.IsNullOrEmpty(template.PageData.Image6.Name))
							retVal.Add(new GetTitleDescriptionAndFileAction(string.Format("Add '{0}'", template.PageData.Image6.Name), "", null,
							                                                (user, id, answer) =>
							                                                {
							                                                	string docID = DocumentService.Instance.AddDocument(user, id, answer);
							                                                	string documentDataUrl = DocumentService.Instance.GetDocumentDataURL(user, docID, null);

							                                                	ContentData contentData = ContentService.Instance.FetchData(user, id);
							                                                	if (contentData != null)
							                                                	{
							                                                		contentData.FileUrl6 = documentDataUrl;
							                                                	}
							                                                	ContentService.Instance.SaveFolderWithData(user, id, contentData);
							                                                }, "Add File", "Add File", null, TextType.HTML)
							           {
							           	ActionAddsType = typeof(Document.Document),
							           	EnsureTitleNotEmpty = false,
							           	EnsureDescriptionNotEmpty = false,
							           	EnsureFileNotEmpty = true
							           });
						// Same steps as slot 1, with the URL going to FileUrl7.
						if(template.PageData.Image7 != null && !string.IsNullOrEmpty(template.PageData.Image7.Name))
							retVal.Add(new GetTitleDescriptionAndFileAction(string.Format("Add '{0}'", template.PageData.Image7.Name), "", null,
							                                                (user, id, answer) =>
							                                                {
							                                                	string docID = DocumentService.Instance.AddDocument(user, id, answer);
							                                                	string documentDataUrl = DocumentService.Instance.GetDocumentDataURL(user, docID, null);

							                                                	ContentData contentData = ContentService.Instance.FetchData(user, id);
							                                                	if (contentData != null)
							                                                	{
							                                                		contentData.FileUrl7 = documentDataUrl;
							                                                	}
							                                                	ContentService.Instance.SaveFolderWithData(user, id, contentData);
							                                                }, "Add File", "Add File", null, TextType.HTML)
							           {
							           	ActionAddsType = typeof(Document.Document),
							           	EnsureTitleNotEmpty = false,
							           	EnsureDescriptionNotEmpty = false,
							           	EnsureFileNotEmpty = true
							           });
						// Same steps as slot 1, with the URL going to FileUrl8.
						if(template.PageData.Image8 != null && !string.IsNullOrEmpty(template.PageData.Image8.Name))
							retVal.Add(new GetTitleDescriptionAndFileAction(string.Format("Add '{0}'", template.PageData.Image8.Name), "", null,
							                                                (user, id, answer) =>
							                                                {
							                                                	string docID = DocumentService.Instance.AddDocument(user, id, answer);
							                                                	string documentDataUrl = DocumentService.Instance.GetDocumentDataURL(user, docID, null);

							                                                	ContentData contentData = ContentService.Instance.FetchData(user, id);
							                                                	if (contentData != null)
							                                                	{
							                                                		contentData.FileUrl8 = documentDataUrl;
							                                                	}
							                                                	ContentService.Instance.SaveFolderWithData(user, id, contentData);
							                                                }, "Add File", "Add File", null, TextType.HTML)
							           {
							           	ActionAddsType = typeof(Document.Document),
							           	EnsureTitleNotEmpty = false,
							           	EnsureDescriptionNotEmpty = false,
							           	EnsureFileNotEmpty = true
							           });
						// Same steps as slot 1, with the URL going to FileUrl9.
						if(template.PageData.Image9 != null && !string.IsNullOrEmpty(template.PageData.Image9.Name))
							retVal.Add(new GetTitleDescriptionAndFileAction(string.Format("Add '{0}'", template.PageData.Image9.Name), "", null,
							                                                (user, id, answer) =>
							                                                {
							                                                	string docID = DocumentService.Instance.AddDocument(user, id, answer);
							                                                	string documentDataUrl = DocumentService.Instance.GetDocumentDataURL(user, docID, null);

							                                                	ContentData contentData = ContentService.Instance.FetchData(user, id);
							                                                	if (contentData != null)
							                                                	{
							                                                		contentData.FileUrl9 = documentDataUrl;
							                                                	}
							                                                	ContentService.Instance.SaveFolderWithData(user, id, contentData);
							                                                }, "Add File", "Add File", null, TextType.HTML)
							           {
							           	ActionAddsType = typeof(Document.Document),
							           	EnsureTitleNotEmpty = false,
							           	EnsureDescriptionNotEmpty = false,
							           	EnsureFileNotEmpty = true
							           });
						// Same steps as slot 1, with the URL going to FileUrl10.
						if(template.PageData.Image10 != null && !string.IsNullOrEmpty(template.PageData.Image10.Name))
							retVal.Add(new GetTitleDescriptionAndFileAction(string.Format("Add '{0}'", template.PageData.Image10.Name), "", null,
							                                                (user, id, answer) =>
							                                                {
							                                                	string docID = DocumentService.Instance.AddDocument(user, id, answer);
							                                                	string documentDataUrl = DocumentService.Instance.GetDocumentDataURL(user, docID, null);

							                                                	ContentData contentData = ContentService.Instance.FetchData(user, id);
							                                                	if (contentData != null)
							                                                	{
							                                                		contentData.FileUrl10 = documentDataUrl;
							                                                	}
							                                                	ContentService.Instance.SaveFolderWithData(user, id, contentData);
							                                                }, "Add File", "Add File", null, TextType.HTML)
							           {
							           	ActionAddsType = typeof(Document.Document),
							           	EnsureTitleNotEmpty = false,
							           	EnsureDescriptionNotEmpty = false,
							           	EnsureFileNotEmpty = true
							           });
					}
				}
			}

			// Publishing actions depend only on the folder being a site, not on the CanEdit check
			// above.
			if (isSite)
			{
				// The publishing directory is resolved when the actions are built and captured by
				// the callback, so a later settings change does not affect this action instance.
				IPublishedDirectory publishedDirectory = ContentService.GetPublishingDirectory();
				retVal.Add(new SimpleAction("Publish Site", "Publishes site", "Publishing", (context, siteId) =>
				{
					// Only the site ID and captured directory are handed to ContentPublisher; the
					// action does no further work itself.
					ContentPublisher.PublishSiteAsync(siteId, publishedDirectory);
				})
				{
					DisplayType = ActionDisplayType.Primary,
					Order = 4
				});

				// Without a known local web root, no "View Published Site" action is offered.
				string webRootPath = WebHostLocator.GetWebHostLocalPath();
				if(webRootPath != null)
				{
					string publishingPath = ModuleSettingsAccessor<CMSModuleSettings>.GetSettings().PublishPath;
					// A plain string prefix test: the published site is reachable over the web
					// only when the publish folder lies under the web root.
					if(publishingPath.StartsWith(webRootPath))
					{
						// Only the last folder name of the publish path is used, e.g. publish path
						// C:\web\published with site path "news" gives
						// "../published/news/view.html" before MakePortalUrl; a trailing separator
						// would make that segment empty.
						string url = PortalHelper.MakePortalUrl(string.Format("../{0}/{1}/view.html", publishingPath.Split(Path.DirectorySeparatorChar).Last(), path));
						retVal.Add(new OpenUrlAction("View Published Site", "Opens published site in new window", "Publishing", url, false, false, 768, 1024, true)
						{
							DisplayType = ActionDisplayType.Primary,
							Order = 4
						});
					}
				}
			}

			// Editing, page and publishing actions follow the filtered proposed actions in the
			// array.
			return retVal.ToArray();
		}
		/// <summary>
		/// Only documents are checked, and only for duplicate names within the same folder; every
		/// other entity type is always accepted.
		/// </summary>
		public override bool CanAddEntity(AbstractFolderEntity folderEntity)
		{
            if (folderEntity is Document.Document)
            {
                Document.Document doc = (Document.Document)folderEntity;

                // Makes sure there aren't multiple documents of the same name in the same folder.
                List<WhereCondition> whereClauses = new List<WhereCondition>();
                // Matches documents with exactly the same entity name.
                whereClauses.Add(new FieldWhereCondition("entity_name", QueryMatchType.Equals, folderEntity.EntityName));
                // The folder ID goes through KeyFieldConverter, so it is compared in the key form
                // the database stores.
                whereClauses.Add(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderEntity.EntityFolderID) { FieldConverter = new KeyFieldConverter() });
                // When the document already has an ID, that row is excluded, so re-saving a
                // document under its own name does not count as a duplicate.
                if(doc.DocumentID != null)
                    whereClauses.Add(new FieldWhereCondition("document_id", QueryMatchType.DoesNotEqual, doc.DocumentID));
                // Adds the logical-delete condition from LogicalDeleteHelper to the same AND set.
                whereClauses.Add(LogicalDeleteHelper.GetDeletedWhere(null));

                DynamicORM orm = new DynamicORM();
                // The table name comes from the Document type's ORM attribute, so the count query
                // stays aligned with the entity's mapping.
                string table = ORMEntityAttribute.Of(typeof(Document.Document)).GetTableName(typeof(Document.Document));
		        // All conditions are joined with AND and only a row count is requested, with no
		        // columns selected.
		        long result = orm.RunQueryForCount(new SimpleSelectStatement(table, new AbstractWhereSet[] { new AndWhereSet(whereClauses.ToArray()) }, new List<string>()));

                // Any match blocks the add, e.g. adding "report.pdf" to a page that already holds
                // an active "report.pdf" gives a count of 1 and returns false after logging a
                // warning.
                if(result > 0) // Document named $name already exists
                {
                    // Null names and folder IDs are replaced by empty strings so the warning text
                    // can always be formatted.
                    new Log("Service Layer").LogWarn(null, String.Format("a document named '{0}' already exists in page folder '{1}'", doc.EntityName ?? "", folderEntity.EntityFolderID ?? ""));
                    return false;
                }
            }

			return true;
		}

		/// <summary>
		/// Applies the twenty raw-HTML flags sent back by the client; quietly does nothing when
		/// there is no data, no matching pair, or no ContentData on the folder.
		/// </summary>
		public override void CommitAdditionalFolderData(Folder.Folder folder, DataPair[] data)
		{
			if(data == null)
				return;

			// Attempts to find the CMSContEditData datapair
			DataPair contentEdit = data.FirstOrDefault(d => d.Name == CMS_CONTENT_EDIT_DATA_NAME);

			// If there is no datapair return
			if(contentEdit == null)
				return;

			// Get the content to edit
			ContentData contentData = folder.GetExtensionData<ContentData>();

			// Folders without ContentData are skipped without error, matching the getter, which
			// sends no flags for them.
			if(contentData == null)
				return;

			// Any value that is not a bool array becomes null here and is then rejected by the
			// next check.
			bool[] boolArray = contentEdit.OutputValue as bool[];

			// The array must have exactly twenty entries, one per raw-HTML flag; e.g. nineteen
			// flags make the commit throw without changing anything.
			if(boolArray == null || boolArray.Length != 20)
				throw new Exception("CMSContEditData sent is wrong");

			// Set the CMS content data to the changed values
			contentData.ShowRawHtmlContent1 = boolArray[0];
			// Index i sets ShowRawHtmlContent(i+1); this order must match the array built in
			// GetAdditionalFolderViewData.
			contentData.ShowRawHtmlContent2 = boolArray[1];
			contentData.ShowRawHtmlContent3 = boolArray[2];
			contentData.ShowRawHtmlContent4 = boolArray[3];
			contentData.ShowRawHtmlContent5 = boolArray[4];
			contentData.ShowRawHtmlContent6 = boolArray[5];
			contentData.ShowRawHtmlContent7 = boolArray[6];
			contentData.ShowRawHtmlContent8 = boolArray[7];
			contentData.ShowRawHtmlContent9 = boolArray[8];
			contentData.ShowRawHtmlContent10 = boolArray[9];
			contentData.ShowRawHtmlContent11 = boolArray[10];
			contentData.ShowRawHtmlContent12 = boolArray[11];
			contentData.ShowRawHtmlContent13 = boolArray[12];
			contentData.ShowRawHtmlContent14 = boolArray[13];
			contentData.ShowRawHtmlContent15 = boolArray[14];
			contentData.ShowRawHtmlContent16 = boolArray[15];
			contentData.ShowRawHtmlContent17 = boolArray[16];
			contentData.ShowRawHtmlContent18 = boolArray[17];
			contentData.ShowRawHtmlContent19 = boolArray[18];
			contentData.ShowRawHtmlContent20 = boolArray[19];

			// Store the content
			ORM<ContentData> orm = new ORM<ContentData>();
			// Only the ContentData record is stored here; the folder record itself is not saved by
			// this method.
			orm.Store(contentData);
		}
		/// <summary>
		/// Adds the raw-HTML flags to the base view data so a client can edit them and send them
		/// back through CommitAdditionalFolderData.
		/// </summary>
		public override DataPair[] GetAdditionalFolderViewData(Folder.Folder f)
		{
			// Get the Pairs
			List<DataPair> pairs = new List<DataPair>(base.GetAdditionalFolderViewData(f) ?? new DataPair[0]);

			// Get the content data of the folder
			ContentData contentData = f.GetExtensionData<ContentData>();

			// The pair is added only when the folder has ContentData; element i is
			// ShowRawHtmlContent(i+1), the same order the commit method reads.
			if(contentData != null)
				pairs.Add(new DataPair(CMS_CONTENT_EDIT_DATA_NAME, new bool[]
				                                                   {
				                                                   	contentData.ShowRawHtmlContent1,
				                                                   	contentData.ShowRawHtmlContent2,
				                                                   	contentData.ShowRawHtmlContent3,
				                                                   	contentData.ShowRawHtmlContent4,
				                                                   	contentData.ShowRawHtmlContent5,
				                                                   	contentData.ShowRawHtmlContent6,
				                                                   	contentData.ShowRawHtmlContent7,
				                                                   	contentData.ShowRawHtmlContent8,
				                                                   	contentData.ShowRawHtmlContent9,
				                                                   	contentData.ShowRawHtmlContent10,
				                                                   	contentData.ShowRawHtmlContent11,
				                                                   	contentData.ShowRawHtmlContent12,
				                                                   	contentData.ShowRawHtmlContent13,
				                                                   	contentData.ShowRawHtmlContent14,
				                                                   	contentData.ShowRawHtmlContent15,
				                                                   	contentData.ShowRawHtmlContent16,
				                                                   	contentData.ShowRawHtmlContent17,
				                                                   	contentData.ShowRawHtmlContent18,
				                                                   	contentData.ShowRawHtmlContent19,
				                                                   	contentData.ShowRawHtmlContent20
				                                                   }));
			// Base pairs come first, followed by the CMS flags pair if present.
			return pairs.ToArray();
		}
		/// <summary>
		/// Adds the CMS edit page to the inherited view pages, but only when its registration
		/// exists in configuration storage.
		/// </summary>
		public override ViewPageData[] GetViewPages(Folder.Folder folder)
		{
			// The lookup runs as the system user, so whether the page appears does not depend on
			// the caller's rights.
			ElementRegistration reg = ConfigurationStorageService.Instance.GetByID(new SystemUserContext(), CMS_EDIT_PAGE_ID);
			// Without a registration, only the inherited view pages are returned.
			if(reg == null)
				return base.GetViewPages(folder);

			// A null base result is treated as empty; Union keeps the base pages first and drops
			// an identical entry if one is already there.
			return (base.GetViewPages(folder) ?? new ViewPageData[0]).Union(new ViewPageData[]
			                                       {
			                                       	new SilverlightPortalPage()
			                                       	{
			                                       		// The page is tied to the same registration ID that
			                                       		// was just checked and is offered for the two
			                                       		// Silverlight display types.
			                                       		ConfigurationStorageID = CMS_EDIT_PAGE_ID,
			                                       		ViewPageName = "CMS Edit Page",
			                                       		DisplayType = new DisplayType[]
			                                       		              {DisplayType.Silverlight, DisplayType.HtmlWithSilverlight}
			                                       	}
			                                       }).ToArray();
		}

	}
}
