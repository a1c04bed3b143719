/*
 * Serves the designer folder view. A folder's designer items are loaded from the configuration
 * storage service and cached in ControlDataCache under Designer_Folder_Prefix plus the folder id;
 * DesignerFilter then turns them into a DesignerFilteredModel for full, filtered and paged
 * renders. Later filter requests reuse the cached array, and the tag-bar refresh clears it first
 * so the data is reloaded. Other actions render preview and thumbnail images from ImagesCache,
 * folder activity reports, knowledge base results and custom actions, and build an editable
 * notification model whose edit-complete handler saves it. The remaining actions send session-held
 * files or file references to the browser, one at a time or zipped.
 */
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Domain;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Category;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Services.KnowledgeBase;
using TorveNor.ServiceLayer.Services.Notifications;
using ZalvoVia.Security;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using ZalvoVia.Mvc.Host.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public partial class PageController : DecisionsController
    {
		/// <summary>
		/// Looks the folder up for the current user and returns the text "~/Path/" plus its
		/// FullPath, for example "~/Path/A/B" for FullPath "A/B"; only the Url of the
		/// RedirectResult is used, so the client receives that app-relative string as content, not
		/// an HTTP redirect.
		/// </summary>
		[HttpGet]
		public ActionResult NavigateToFolderURL(string folderID)
		{
			AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
			FolderServiceClient folderServiceClient = ServiceHolder.FolderService;
			var folder = folderServiceClient.GetByID(userContext, folderID);
			return Content(Redirect(String.Format("{0}{1}", "~/Path/", folder.FullPath)).Url);
		}
		/// <summary>
		/// Initial render of the folder viewer: items are sorted by Name, with no type, tag or
		/// search filter.
		/// </summary>
		public ActionResult RenderDesignerFolderView(string componentId, string folderId, string instanceId, bool hasDesignerActions = true)
		{
			var model = GetDesignerFilteredModel(componentId, folderId, instanceId, hasDesignerActions);
			return View("~/Areas/HtmlPage/Views/Page/_DesignerFolderViewer.cshtml", model);
		}
		/// <summary>
		/// Clearing the cache first makes GetDesignerFilteredModel reload the items from the
		/// service. Tags are split on commas here, while DoDesignerFiltering splits on '|'; "a,b"
		/// becomes ["a","b"], and null or empty gives an empty array.
		/// </summary>
		public ActionResult RefreshDesignerTagsFilterBar(string componentId, string folderId, string instanceId, string filterbytag, bool hasDesignerActions = true)
		{
			ClearDesignerItemCache(componentId, folderId);
			var model = GetDesignerFilteredModel(componentId, folderId, instanceId, hasDesignerActions);
			model.SelectedElementTags = string.IsNullOrEmpty(filterbytag) ? new string[0] : filterbytag.Split(',');
			return View("~/Areas/HtmlPage/Views/Page/_DesignerFolderTagsFilterBar.cshtml", model);
		}
		/// <summary>
		/// Always fetches the folder's items from the service and overwrites the cache entry, so
		/// later filter requests see the same array. It also puts a SelectList of the four sort
		/// options in ViewData["sortBylist"], which is read outside the returned model.
		/// </summary>
		private DesignerFilteredModel GetDesignerFilteredModel(string componentId, string folderId, string instanceId, bool hasDesignerActions = false)
		{
			AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
			var cfsc = ServiceHolder.ConfigurationStorageService;

			DesignerFolderItem[] items = cfsc.GetElementRegistrationDesignerItems(userContext, folderId);
			ControlDataCache.Store(PageController.Designer_Folder_Prefix + folderId, new ControlDataModel { Model = items, FolderId = folderId });

			// Name sort, with null passed for the type, tag and search arguments.
			DesignerFilteredModel model = DesignerFilter(instanceId, folderId, "Name", items, null, null, null);
			var sortByOptions = new[] { "Name", "Type", "Create Date", "Modify Date" };
			model.SortByElement = (sortByOptions).ToList();
			var query = sortByOptions.Select(s => new { Text = s, Value = s });
			var list = query.ToList();
			// Text and Value hold the same string, so it makes no difference which property serves
			// as the value field and which as the text field.
			SelectList selectList = new SelectList(list, "Text", "Value");
			ViewData["sortBylist"] = selectList;
			model.FolderId = folderId;
			model.ComponentId = componentId;
			model.InstanceId = instanceId;
			model.HasDesignerActions = hasDesignerActions;
			return model;

		}
		/// <summary>
		/// Type and tag filters arrive '|'-separated. Items come from the cache entry written by
		/// GetDesignerFilteredModel when present; otherwise they are loaded from the service and
		/// stored under the same key, so the next request hits the cache.
		/// </summary>
		public ActionResult DoDesignerFiltering(string folderid, string componentid, string instanceId, string filterby, string filterbytag, string searchText, string sortby, int currentpage = 0, int totalPages = 0, int numberOfItemsOnOnepage = 0, bool hasDesignerAction = true)
		{
			string[] selectedFilterByTypes = string.IsNullOrEmpty(filterby) ? new string[0] : filterby.Split('|');
			string[] selectedFilterByTags = string.IsNullOrEmpty(filterbytag) ? new string[0] : filterbytag.Split('|');

			List<DesignerFolderItem> designerFolderList = null;
			var existinCachetDesignerFolderItems = ControlDataCache.GetControlData(PageController.Designer_Folder_Prefix + folderid);
			if (existinCachetDesignerFolderItems != null)
			{
				// The cached Model is cast back to DesignerFolderItem[], the type both store sites
				// write.
				var items = (DesignerFolderItem[])existinCachetDesignerFolderItems.Model;
				designerFolderList = items.ToList();
			}
			else
			{
				designerFolderList = ServiceHolder.ConfigurationStorageService.GetElementRegistrationDesignerItems(UserContextHolder.GetCurrentUserContext(), folderid).ToList();
				ControlDataCache.Store(PageController.Designer_Folder_Prefix + folderid, new ControlDataModel { Model = designerFolderList.ToArray(), FolderId = folderid });
			}
			DesignerFolderItem[] designerFolderItems = designerFolderList.ToArray();
			// The two branches differ only in the search argument, so an empty searchText is
			// passed to DesignerFilter as null, the same as a missing one.
			var model = (string.IsNullOrEmpty(searchText)) ? DesignerFilter(instanceId, folderid, sortby, designerFolderItems, selectedFilterByTypes, selectedFilterByTags, null) : DesignerFilter(instanceId, folderid, sortby, designerFolderItems, selectedFilterByTypes, selectedFilterByTags, searchText);
			model.DoingFiltering = true;
			model.FolderId = folderid;
			model.ComponentId = componentid;
			model.InstanceId = instanceId;
			model.HasDesignerActions = hasDesignerAction;
			model.SelectedElementTags = selectedFilterByTags;
			model.SelectedElementTypes = selectedFilterByTypes;
			model.SelectedSearchText = searchText;
			model.SelectedSortBy = sortby;
			model.CurrentPage = currentpage;
			model.NumberOfPages = totalPages;
			// Rebuilt here because this action does not go through GetDesignerFilteredModel, and
			// the view expects ViewData["sortBylist"].
			var sortByOptions = new[] { "Name", "Type", "Create Date", "Modify Date" };
			model.SortByElement = (sortByOptions).ToList();
			var query = sortByOptions.Select(s => new { Text = s, Value = s });
			var list = query.ToList();
			SelectList selectList = new SelectList(list, "Text", "Value");
			ViewData["sortBylist"] = selectList;
			return View("~/Areas/HtmlPage/Views/Page/_DesignerFolderViewer.cshtml", model);
		}
		/// <summary>
		/// Filters a bound item array rather than the cache (type and tag filters are
		/// comma-separated), then cuts one page out of the filtered ItemSource using a 1-based
		/// currentpage.
		/// </summary>
		public ActionResult RenderDesignerItem(string instanceId, string folderid, string componentid, string filterby, string filterbytag, string searchText, string sortby, DesignerFolderItem[] designerFolderItems = null, int currentpage = 0, int totalPages = 0, int numberOfItemsOnOnepage = 0)
		{
			string[] selectedFilterByTypes = string.IsNullOrEmpty(filterby) ? new string[0] : filterby.Split(',');
			string[] selectedFilterByTags = string.IsNullOrEmpty(filterbytag) ? new string[0] : filterbytag.Split(',');
			var model = (string.IsNullOrEmpty(searchText)) ? DesignerFilter(instanceId, folderid, sortby, designerFolderItems, selectedFilterByTypes, selectedFilterByTags, null) : DesignerFilter(instanceId, folderid, sortby, designerFolderItems, selectedFilterByTypes, selectedFilterByTags, searchText);
			model.CurrentPage = currentpage;
			model.NumberOfPages = totalPages;
			model.NumberOfDesignerItemOnOnePage = numberOfItemsOnOnepage;
			model.SelectedElementTags = selectedFilterByTags;
			model.SelectedElementTypes = selectedFilterByTypes;
			model.SelectedSearchText = searchText;
			model.SelectedSortBy = sortby;
			// Start index of a 1-based page: (currentpage - 1) * pageSize. Page 3 with 10 items
			// per page starts at 20.
			int firstElementIndex = currentpage * numberOfItemsOnOnepage - numberOfItemsOnOnepage;
			int lastElementIndex;
			// Clamps the last page. With 25 items, page 3 gives 20 + 10 > 25, so last = 20 + (25 -
			// 20) - 1 = 24 and items 20..24 are kept. Page 2 gives 10 + 10 ≤ 25, so last = 19.
			if (firstElementIndex + numberOfItemsOnOnepage > model.ItemSource.Count)
			{
				lastElementIndex = firstElementIndex + (model.ItemSource.Count - firstElementIndex) - 1;
			}
			else
			{
				lastElementIndex = firstElementIndex + numberOfItemsOnOnepage - 1;
			}
			List<DesignerFolderItem> designerFolderList = new List<DesignerFolderItem>();
			// The slice replaces ItemSource only when this holds; otherwise ItemSource keeps the
			// whole filtered list.
			if (lastElementIndex <= model.ItemSource.Count)
			{
				for (var i = firstElementIndex; i <= lastElementIndex; i++)
				{
					designerFolderList.Add(model.ItemSource[i]);
				}
				model.ItemSource = designerFolderList;
			}
			model.FolderId = folderid;
			model.ComponentId = componentid;
			return View("~/Areas/HtmlPage/Views/Page/_DesignerItemsView.cshtml", model);
		}

		/// <summary>
		/// Output cached for 180 seconds on the server and the client, varying by every parameter,
		/// so a new ticks value gives a separate cache entry. Returns the full-size image, not the
		/// thumbnail.
		/// </summary>
		[OutputCache(Duration = 180, VaryByParam = "*", Location = OutputCacheLocation.ServerAndClient)]
		public ActionResult ShowPreviewImage(string elementRegistrationId, int? maxWidth = null, int? maxHeight = null, long ticks = 0)
		{
			return LoadImageResult(elementRegistrationId, false, ticks);
		}

		/// <summary>
		/// The model carries only the entity id and ticks, which the preview view needs to request
		/// the matching image.
		/// </summary>
		public ActionResult ShowPreview(string entityid, string folderId, long ticks = 0)
		{
			var model = new DesignerFilteredModel();
			model.ComponentId = entityid;
			model.ItemTicks = ticks;
			return View("~/Areas/HtmlPage/Views/Page/_DesignerItemThumbnailPreview.cshtml", model);
		}
		/// <summary>
		/// Removes both the entry keyed by the bare folder id and the one keyed by
		/// Designer_Folder_Prefix plus the folder id, so the next request reloads from the service.
		/// </summary>
		public void ClearDesignerItemCache(string componentId, string folderId)
		{
			ControlDataCache.Remove(folderId);
			ControlDataCache.Remove(PageController.Designer_Folder_Prefix + folderId);
		}
		/// <summary>
		/// Requires a non-zero ticks value and throws otherwise. Like ShowPreviewImage, the result
		/// is cached for 180 seconds per parameter set.
		/// </summary>
		[OutputCache(Duration = 180, VaryByParam = "*", Location = OutputCacheLocation.ServerAndClient)]
		public ImageResult LoadDesignerThumbnailImage(string entityId, long ticks = 0)
		{
			if (ticks == 0) throw new Exception("Ticks has not been passed to load the thumbnail image ");
			return LoadImageResult(entityId, true, ticks);
		}

		/// <summary>
		/// Takes the cached image bytes (thumbnail or full size, chosen by isThumbNail), decodes
		/// them with System.Drawing and returns the image with its own width and height. The stream
		/// stays open because Image.FromStream needs it for the life of the image.
		/// </summary>
		public ImageResult LoadImageResult(string entityId, bool isThumbNail = true, long ticks = 0)
		{
			var image = ImagesCache.GetValue(entityId, isThumbNail);
			MemoryStream ms = new MemoryStream(image);
			System.Drawing.Image returnImage = System.Drawing.Image.FromStream(ms);
			return new ImageResult(returnImage, returnImage.Width, returnImage.Height);
		}
		
		/// <summary>
		/// Both reportId and folderId must be non-blank; otherwise the response is empty content.
		/// componentId reaches the partial only through ViewData.
		/// </summary>
		public ActionResult ViewFolderActivityList(string reportId, string folderId, string componentId)
        {
			if (!String.IsNullOrWhiteSpace(reportId) && !String.IsNullOrWhiteSpace(folderId))
			{
				ReportViewResult reportViewResult = ServiceHolder.ReportViewService.LoadReportRawData(ContextHolder.GetCurrentUserContext(), reportId, folderId);
				ViewData["componentId"] = componentId;
				return PartialView("~/Areas/HtmlPage/Views/Page/_FolderActivityList.cshtml", reportViewResult);
			}
			else
			{
				return Content("");
			}
		}

		/// <summary>
		/// Renders a knowledge base result supplied by model binding; the instance id goes to the
		/// view through ViewBag.
		/// </summary>
		public ActionResult ShowKnowledgeBaseContent(KnowledgeBaseResult result, string instanceId)
		{
			ViewBag.InstanceId = instanceId;
			return View("~/Areas/HtmlPage/Views/Page/_KnowledgeBaseResult.cshtml", result);
		}

		/// <summary>
		/// Loads the folder's knowledge base items only when both ids are non-empty; otherwise the
		/// response is empty content.
		/// </summary>
		public ActionResult UpdateKnowledgeBasePart(string folderId, string componentId)
		{
			if(!string.IsNullOrEmpty(folderId) && !string.IsNullOrEmpty(componentId))
			{
				var kbs = ServiceHolder.KnowledgeBaseService;

				var report = kbs.GetKnowledgeBaseItemsByFolder(ContextHolder.GetCurrentUserContext(), folderId);
				ViewBag.componentId = componentId;
				return View("~/Areas/HtmlPage/Views/Page/_KnowledgeBasePartContentView.cshtml", report);
			}
			else return Content("");
		}

		/// <summary>
		/// Any exception, including a date that fails to parse, makes the action return null, which
		/// MVC runs as an empty result.
		/// </summary>
		public ActionResult SearchKnowledeBaseItemsByType(string searchString, string kbType, string postedAfter, string postedBefore, string postedBy, string folderId)
		{
			try
			{
				// Date strings are parsed with the current user's culture, so day and month order
				// follow that culture's format.
				System.Globalization.DateTimeFormatInfo d = UserSpecificCache.GetUserCulture().DateTimeFormat;

				DateTime? postedAfterTime;
				DateTime? postedBeforeTime;
				string[] kbTypeArr;

				if (!string.IsNullOrEmpty(postedAfter))
					postedAfterTime = Convert.ToDateTime(postedAfter, d);
				else postedAfterTime = null;

				if (!string.IsNullOrEmpty(postedBefore))
					postedBeforeTime = Convert.ToDateTime(postedBefore, d);
				else postedBeforeTime = null;

				// kbType is a comma-separated list. An empty value becomes an empty array, not
				// null.
				if (!string.IsNullOrEmpty(kbType))
				{
					kbTypeArr = kbType.Split(',');
				}
				else
				{
					kbTypeArr = new string[0];
				}

				AbstractUserContext uc = ContextHolder.GetCurrentUserContext();
				var kbsc = ServiceHolder.KnowledgeBaseService;
				KnowledgeBaseResult[] results = kbsc.SearchKnowledeBaseItemsByType(uc, searchString, postedBy, kbTypeArr, postedAfterTime, postedBeforeTime, folderId);
				ViewData["FolderID"] = folderId;
				return View("~/Areas/HtmlPage/Views/Page/_KnowledgeBasePartContentView.cshtml", results);
			}
			catch (Exception)
			{
				return null;
			}
		}


		/// <summary>
		/// Renders the supplied custom actions. componentId and isFolderBarAction reach the view
		/// only through ViewData.
		/// </summary>
		public ActionResult GetCustomActions(CustomAction[] actions, string componentId, bool isFolderBarAction = false)
		{
			ViewData["componentId"] = componentId;
			ViewData["isFolderBarAction"] = isFolderBarAction;
			return View("~/Areas/HtmlPage/Views/Page/CustomActionsView.cshtml", actions);
		}
	
		/// <summary>
		/// Builds a notification model for the folder and exposes it for editing through a
		/// ReflectionContextProvider. An existing notification's values are copied in when
		/// notificationId is given; a new one starts enabled.
		/// </summary>
		public ActionResult EditNotificationToMe(string folderID, string editingContextId, string[] excludeNotificationTypes, string notificationId = null)
		{
			string[] notificationTypes = ServiceHolder.NotificationService.GetNotificationTypes(ContextHolder.GetCurrentUserContext()).Select(type => type.EntityName).ToArray();
			// Except with a null exclude list removes nothing; as a set operation it also drops
			// duplicate type names.
			string[] validNotificationTypes = notificationTypes.Except(excludeNotificationTypes ?? new string[] { }).ToArray();
			NotifyToMeData notifyModel = new NotifyToMeData(folderID)
			{
				AvailableTypes = validNotificationTypes,
				InFolderID = folderID
			};
			if (!string.IsNullOrEmpty(notificationId))
			{
				Notification existingNotification 
					= ServiceHolder.NotificationService.GetNotification(ContextHolder.GetCurrentUserContext(), notificationId);
				notifyModel.Enabled = existingNotification.Enabled;
				notifyModel.NotificationID = existingNotification.NotificationID;
				notifyModel.NotificationTypeName = existingNotification.NotificationTypeName;
				notifyModel.NotificationModes = existingNotification.NotificationModes;
			}
			else
			{
				notifyModel.Enabled = true;
			}
			ReflectionContextProvider notificationReflectionContextProvider = new ReflectionContextProvider(notifyModel);
			// The handler is attached before registration, so the save runs when the registered
			// editing context completes.
			notificationReflectionContextProvider.AfterEditComplete += notificationReflectionContextProvider_AfterEditComplete;
			// The returned editing context id goes into the model, which the view uses to address
			// this provider.
			string editingContextID = DynamicObjectContextProvider.RegisterProviderContext(notificationReflectionContextProvider);
			ContextProviderNode node = ZalvoVia.Mvc.Host.Models.Helpers.GetDynamicObjectNodes(notificationReflectionContextProvider, new string[0]);
			ContextProviderNodeModel editModel = new ContextProviderNodeModel();
			editModel.ContextProviderNode = node;
			editModel.EditingContextID = editingContextID;
			ViewBag.IsDynamicObject = true;
			ViewBag.IContextProvider = notificationReflectionContextProvider;
			return PartialView("~/Areas/HtmlPage/Views/Page/EditNotificationToMe.cshtml", editModel);
		}

		/// <summary>
		/// Saves only on an OK result. With a NotificationID, the stored notification is reloaded,
		/// its modes, type and enabled flag are updated and it is saved through AddNotification, or
		/// nothing happens if the lookup returns null. Without one, a new notification bound to
		/// InFolderID is saved through SaveNotificationToMe.
		/// </summary>
		void notificationReflectionContextProvider_AfterEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
		{
			if (args.Result == EditCompleteType.OK)
			{
				ReflectionContextProvider senderReflectionProvider = sender as ReflectionContextProvider;
				if (senderReflectionProvider != null)
				{
					NotifyToMeData newNotificationModel = senderReflectionProvider.Target as NotifyToMeData;
					Notification notification = new Notification();
					if (newNotificationModel != null)
					{
						if (!string.IsNullOrEmpty(newNotificationModel.NotificationID))
						{
							notification = ServiceHolder.NotificationService.GetNotification(ContextHolder.GetCurrentUserContext(), newNotificationModel.NotificationID);
							if (notification != null)
							{
								notification.NotificationModes = newNotificationModel.NotificationModes;
								notification.NotificationTypeName = newNotificationModel.NotificationTypeName;
								notification.Enabled = newNotificationModel.Enabled;
								ServiceHolder.NotificationService.AddNotification(ContextHolder.GetCurrentUserContext(), notification);
							}
						}
						else
						{
							notification.NotificationModes = newNotificationModel.NotificationModes;
							notification.NotificationTypeName = newNotificationModel.NotificationTypeName;
							notification.Enabled = newNotificationModel.Enabled;
							notification.EntityFolderID = newNotificationModel.InFolderID;
							ServiceHolder.NotificationService.SaveNotificationToMe(ContextHolder.GetCurrentUserContext(), notification);

						}
					}
				}
			}
		}
		/// <summary>
		/// Reads a FileData held in session under strFileName, runs ConvertToClient on it and
		/// returns its bytes as octet-stream with the stored file name. Returns null when nothing
		/// is stored.
		/// </summary>
		public FileContentResult SingleFileDownloadFileData(string strFileName)
		{
			var file = (TorveNor.Data.DataTypes.FileData)FileHolder.GetFromSession(strFileName);
			FileDataHelper.ConvertToClient(file);
			if (file != null)
			{
				byte[] contents = file.Contents;
				return File(contents, "application/octet-stream", file.FileName);
			}
			return null;
		}

		/// <summary>
		/// Downloads a session-held file reference in chunks of at most 50000 bytes. For Size
		/// 120000 the reads are (0,50000), (50000,50000) and (100000,20000), the last shrunk
		/// because the remainder is 20000. Size 30000 gives one read. Size 0 gives an empty file.
		/// </summary>
		public FileContentResult SingleFileDownloadReference(string strFileName)
		{
			FileReferenceServiceClient fileRefClient = ServiceHolder.FileReferenceService;
			FileReference fileref = (FileReference)FileHolder.GetFromSession(strFileName);
			if (fileref != null)
			{
				int MAX_CHUNK_SIZE = 50000;
				int currentPosition = 0;
				int remainder = fileref.Size;

				if (MAX_CHUNK_SIZE > fileref.Size)
					MAX_CHUNK_SIZE = fileref.Size;

				List<byte> returnVal = new List<byte>();

				for (int i = currentPosition; i < fileref.Size; i += MAX_CHUNK_SIZE)
				{
					if (remainder < MAX_CHUNK_SIZE)
						MAX_CHUNK_SIZE = remainder;

					TorveNor.Data.DataTypes.FileData data = fileRefClient.GetData(ContextHolder.GetCurrentUserContext(), fileref, i, MAX_CHUNK_SIZE);
					// A chunk that comes back null is skipped, and its bytes are missing from the
					// result.
					if (data != null)
						returnVal.AddRange(data.Contents);

					remainder -= MAX_CHUNK_SIZE;
				}
				return File(returnVal.ToArray(), "application/octet-stream", fileref.FileName);
			}
			return null;
		}

		/// <summary>
		/// Same steps as SingleFileDownloadFileData.
		/// </summary>
		public FileContentResult MultiFileDownloadFileData(string strFileName)
		{
			var file = (TorveNor.Data.DataTypes.FileData)FileHolder.GetFromSession(strFileName);
			FileDataHelper.ConvertToClient(file);
			if (file != null)
			{
				byte[] contents = file.Contents;
				return File(contents, "application/octet-stream", file.FileName);
			}
			return null;
		}

		/// <summary>
		/// Fetches the whole referenced file in one call through GetFileData rather than in chunks.
		/// Returns null when the session holds nothing for the name.
		/// </summary>
		public FileContentResult MultiFileDownloadReference(string strFileName)
		{			
			TorveNor.Data.DataTypes.FileData file = GetFileData(strFileName);


			List<byte> returnVal = new List<byte>();

			if (file != null)
			{
				returnVal.AddRange(file.Contents);	
			}

			return file != null ? File(returnVal.ToArray(), "application/octet-stream", file.FileName) : null;
		}

		/// <summary>
		/// Looks up a FileReference in session by name and converts it to FileData; returns null
		/// when none is stored.
		/// </summary>
		public TorveNor.Data.DataTypes.FileData GetFileData(string fileName)
		{
			FileReferenceServiceClient fileRefClient = ServiceHolder.FileReferenceService;
			FileReference fileref = (FileReference)FileHolder.GetFromSession(fileName);
			TorveNor.Data.DataTypes.FileData file = fileref != null ? FileDataHelper.GetFileDataFromFileReference(fileref) : null;
			return file;
		}
		/// <summary>
		/// Zip all the files in the "strFileName" and send the object to the browser 
		/// </summary>
		/// <param name="strFileName">The comma seprated string of filename to be downloaded</param>
		/// <param name="isFileData">Check whether the incoming file is a normal file or a file reference</param>
		/// <param name="zipName">The file downloaded </param>
		/// <returns>the zip file object</returns>
		public FileContentResult MultiFileDownloadZip(string strFileName, string isFileData, string zipName)
		{
			// File names are comma-separated. Only the exact string "true" treats them as session
			// FileData; any other value, including "True", reads them as file references. An empty
			// strFileName returns null.
			if (!string.IsNullOrEmpty(strFileName))
			{
				var fileNames = strFileName.Split(',');
				List<TorveNor.Data.DataTypes.FileData> fileDataList = new List<TorveNor.Data.DataTypes.FileData>();
				foreach (var file in fileNames)
				{
					if(isFileData == "true")
					{
						var fileData = (TorveNor.Data.DataTypes.FileData)FileHolder.GetFromSession(file);
						FileDataHelper.ConvertToClient(fileData);
						fileDataList.Add(fileData);
					}
					else
					{
						fileDataList.Add(GetFileData(file));
					}
					
				}
				// Every collected entry, including any null lookup, is passed to ZipFiles, and
				// zipName is used for the archive name.
				var zippedFile = ZipUtilities.ZipFiles(zipName, fileDataList.ToArray());
				FileDataHelper.ConvertToClient(zippedFile);
				if (zippedFile != null)
				{
					byte[] contents = zippedFile.Contents;
					return File(contents, "application/octet-stream", zippedFile.FileName);
				}
			}			
			return null;
		}
	}
}
