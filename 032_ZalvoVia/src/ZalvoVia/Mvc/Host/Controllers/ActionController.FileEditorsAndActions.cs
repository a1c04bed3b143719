/*
 * Handles property-grid editor posts and file-related actions for the action controller. Editor
 * methods send a value to one of two stores, chosen by whether the editing context id starts with
 * "DynamicContextID_": ids with that prefix go to the local DynamicObjectContextProvider, and all
 * others go to ContextProviderService with the current user context, wrapped in a DataPair named
 * "value". Files are found by name through FileDataHelper or by session id through FileHolder.
 * LoadFiles stores files in the session and returns their ids joined with '#', which is the format
 * SubmitMultiFilePickerEditorValue splits. OpenEditorWithValues reads a contact that one of the
 * Save*InTempData methods stored in TempData beforehand, and the download actions build file bytes
 * from a file reference in fixed-size chunks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;

using TorveNor.Data.DataTypes;
using TorveNor.Design.Form;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.ProjectStorage;
using TorveNor.DistributedImplementations;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions.ContextData;
using TorveNor.ServiceLayer.Actions.ContextData.ObjectModel;
using TorveNor.ServiceLayer.Actions.User.Contacts;
using TorveNor.ServiceLayer.LogInformation;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Connection;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Context;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Organization;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using ZalvoVia.Mvc.Host.Authentication;
using ZalvoVia.Mvc.Host.Data;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using ZalvoVia.Mvc.Host.Utilities;
using ZalvoVia.Security;
using Newtonsoft.Json;

using ContextProviderUtilities = TorveNor.ServiceLayer.Actions.Common.ContextProviderUtilities;
using DynamicObjectContextProvider = ZalvoVia.Mvc.Host.Models.PropertyGrid.DynamicObjectContextProvider;
using TorveNor.Data.ORMapper;

namespace ZalvoVia.Mvc.Host.Controllers
{
	public partial class ActionController : DecisionsController
	{
		// Controller method to support the SubmitCheckListEditorValue ClientAction
		// This action is called from CheckListEditorView.cshtml
		// Context Data passed from the Client for this matter:
		//  - editingContextID, the context Id for the ContextProvider held
		//  - the path associate with the editor in the ContextProvider held
		//  - the selected elments the user has checked for this editor. We are assuming its an array of strings here.

		[HttpPost, WebMethodParameterType(typeof(string), "editingContextId", SerializeAs.String), WebMethodParameterType(typeof(string), "path", SerializeAs.Primitive, true), WebMethodParameterType(typeof(string), "selectedElements", SerializeAs.Primitive, true)]
		public ActionResult SubmitCheckListEditorValue([Bind(Prefix = "editingContextId")] string editingContext, string[] path, string[] selectedElements)
		{
			// The checked items are stored as the editor's "value" entry, which is the only value
			// name this path writes.
			DataPair dp = new DataPair();
			dp.Name = "value";
			// A null selection, which happens when nothing is checked, becomes an empty array so
			// the stored value is an empty list rather than null.
			dp.OutputValue = selectedElements ?? new string[0];
			ServiceHolder.ContextProviderService.SetValue(ContextHolder.GetCurrentUserContext(), editingContext, path, dp);
			// The client needs only a successful response, so the body is empty.
			return Content(string.Empty);
		}

		// Controller method to support the UploadFileValue ClientAction!
		// This action is called from FileUploadEditorView.cshtml, mostly through Javascript
		// Context Data passed from the client for this matter:
		//  - editingContextId, the context Id for the ContextProvider used to save the newly accepted Path on the Client
		//  - the path associated with the editor in the ContextProvider
		//  - the fileName of the newly saved FileData Object, used to lookup the Path on the Server
		[HttpPost, WebMethodParameterType(typeof(string), "editingContextId", SerializeAs.String), WebMethodParameterType(typeof(string), "path", SerializeAs.Primitive, true), WebMethodParameterType(typeof(string), "fileName", SerializeAs.Primitive, true)]
		public void UploadFileValue(string editingContextId, string path, string fileName)
		{
			// converting to an array to have a common type throughout the framework
			var pathList = path.Split(new string[] { "|~|" }, StringSplitOptions.RemoveEmptyEntries);

			// The path was split on "|~|" with empty pieces dropped, so "Input|~|File" gives
			// ["Input","File"]. The file name is then resolved to the server-side file data that
			// was saved when the upload finished.
			var fileData = FileDataHelper.GetFileDataWithReferencePath(fileName);
			// If no file data matches the name, nothing is stored and the request ends without an
			// error.
			if (fileData != null)
			{
				// Only an id that begins with the prefix at index 0 counts as dynamic. That route
				// takes the file data as is, while the service route needs it wrapped in a
				// DataPair.
				if (editingContextId.IndexOf("DynamicContextID_", StringComparison.InvariantCulture) == 0)
				{
					DynamicObjectContextProvider.SetValue(editingContextId, pathList, fileData);
				}
				else
				{
					DataPair dp = new DataPair() { Name = "value", OutputValue = fileData };
					ServiceHolder.ContextProviderService.SetValue(ContextHolder.GetCurrentUserContext(), editingContextId, pathList, dp);
				}
			}
		}

		/// <summary>
		/// Clears the file editor by writing null through the same two routes that UploadFileValue
		/// uses for setting a file.
		/// </summary>
		[HttpPost, WebMethodParameterType(typeof(string), "editingContextId", SerializeAs.String), WebMethodParameterType(typeof(string), "path", SerializeAs.Primitive, true)]
		public void ResetFileDataValue(string editingContextId, string[] path, string fileName)
		{
			if (editingContextId.IndexOf("DynamicContextID_", StringComparison.InvariantCulture) == 0)
			{
				DynamicObjectContextProvider.SetValue(editingContextId, path, null);
			}
			else
			{
				DataPair dp = new DataPair() { Name = "value", OutputValue = null };
				ServiceHolder.ContextProviderService.SetValue(ContextHolder.GetCurrentUserContext(), editingContextId, path, dp);
			}
		}

		[HttpPost, WebMethodParameterType(typeof(string), "editingContextId", SerializeAs.String), WebMethodParameterType(typeof(string), "path", SerializeAs.Primitive, true),WebMethodParameterType(typeof(string), "files", SerializeAs.Primitive, true)]
		public ActionResult PickMultiFileValue(string editingContextId, string path, string files, string fileName)
		{
			// Here the path is comma-separated, unlike the "|~|" path in UploadFileValue, so
			// "Input,Files" gives ["Input","Files"].
			var refPath = path.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
			var filesFromSetting = new List<string>();
			if (!string.IsNullOrEmpty(files))
			{
				// The picked file names arrive joined with "|~|". A null or empty string leaves
				// the list empty, and an empty list is then stored.
				filesFromSetting.AddRange(files.Split(new string[] { "|~|" }, StringSplitOptions.RemoveEmptyEntries));
			}
			var filesDatas = new List<FileData>();
			foreach (var file in filesFromSetting)
			{
				// Each lookup result is added as returned, so the list keeps one entry per name in
				// the order the names were given.
				var fileData = FileDataHelper.GetFileDataWithReferencePath(file);
				filesDatas.Add(fileData);
			}
			// The dynamic route receives the List itself, and the service route receives an array
			// copy inside the "value" DataPair.
			if (editingContextId.IndexOf("DynamicContextID_", StringComparison.InvariantCulture) == 0)
			{
				DynamicObjectContextProvider.SetValue(editingContextId, refPath, filesDatas);
			}
			else
			{
				DataPair dataPair = new DataPair() { Name = "value", OutputValue = filesDatas.ToArray() };
				ServiceHolder.ContextProviderService.SetValue(ContextHolder.GetCurrentUserContext(), editingContextId, refPath, dataPair);
			}

			// The submitted fileName is echoed back as JSON.
			return Json(fileName);
		}

		[HttpPost, WebMethodParameterType(typeof(string), "filesDatas", SerializeAs.Primitive, true)]
		public ActionResult LoadFiles(string filesDatas)
		{
			var filesObjects = new List<FileData>();
			if (!string.IsNullOrEmpty(filesDatas))
			{
				// Expects a JSON array of FileData objects. A null or empty input skips this step,
				// so FileIds ends up as "" and ListItems as an empty array.
				var jsonSe = new JavaScriptSerializer();
				filesObjects = jsonSe.Deserialize<List<FileData>>(filesDatas);
			}
			var data = new Dictionary<string, object>();
			var listItems = new List<string>();
			var fileIds = string.Empty;
			foreach (var file in filesObjects)
			{
				// Each file is placed in the session. The returned id serves both as the file's
				// key and as the id attribute of its list item.
				var id = FileHolder.StorInSession(file, "");
				// Ids are joined with '#' and no separator is added before the first one, so ids
				// a, b and c give "a#b#c".
				if (string.IsNullOrEmpty(fileIds))
					fileIds = id;
				else
				{
					fileIds = fileIds + "#" + id;
				}

				// The file name is HTML-encoded before it goes into the markup, so names with
				// angle brackets or quotes display as text.
				listItems.Add("<li id='" + id + "'>" + HttpUtility.HtmlEncode(file.FileName) + "</li>");
			}
			// The JSON result has two entries: FileIds, the '#'-joined string, and ListItems, the
			// array of <li> markup strings.
			data.Add("FileIds", fileIds);
			data.Add("ListItems", listItems.ToArray());

			return Json(data);
		}

		[HttpPost, WebMethodParameterType(typeof(string), "editingContextId", SerializeAs.String), WebMethodParameterType(typeof(string), "path", SerializeAs.Primitive, true), WebMethodParameterType(typeof(string), "entityIds", SerializeAs.Primitive, true)]
		public void SubmitMultiFilePickerEditorValue(string editingContextId, string path, string entityIds)
		{
			// This split keeps empty entries, unlike the splits in UploadFileValue and
			// PickMultiFileValue.
			var refPath = path.Split(new char[] { ',' });
			var filesFromSetting = new List<string>();
			if (!string.IsNullOrEmpty(entityIds))
			{
				// Splits the '#'-joined session ids in the form LoadFiles builds. If the string is
				// null or empty, no ids are read and an empty list is stored.
				filesFromSetting.AddRange(entityIds.Split(new char[] { '#' }));
			}
			var filesDatas = new List<FileData>();
			// Each id is looked up in the session and cast directly to FileData, so an entry of
			// another type makes the cast throw.
			filesDatas.AddRange(filesFromSetting.Select(s =>(FileData)FileHolder.GetFromSession(s)));
			if (editingContextId.IndexOf("DynamicContextID_", StringComparison.InvariantCulture) == 0)
			{
				DynamicObjectContextProvider.SetValue(editingContextId, refPath, filesDatas);
			}
			else
			{
				DataPair dataPair = new DataPair() { Name = "value", OutputValue = filesDatas.ToArray() };
				ServiceHolder.ContextProviderService.SetValue(ContextHolder.GetCurrentUserContext(), editingContextId, refPath, dataPair);
			}
		}

		[HttpPost, WebMethodParameterType(typeof(string), "editorID", SerializeAs.String), WebMethodParameterType(typeof(string), "pathString", SerializeAs.Primitive, true), WebMethodParameterType(typeof(int), "itemIndex", SerializeAs.Primitive, false), WebMethodParameterType(typeof(string), "callbackOfAdvancedDialog", SerializeAs.String)]
		public ActionResult EditValueAndOpenEditor(string editorId, string pathString, int itemIndex, string callbackOfAdvancedDialog)
		{
			// The path is comma-separated. itemIndex picks one item inside the collection found at
			// that path.
			string[] path = pathString.Split(new char[] { ',' });
			ContextProviderNode node;
			string editingContextId;
			if (editorId.IndexOf("DynamicContextID_", StringComparison.InvariantCulture) == 0)
			{
				// For dynamic ids the child context is built locally. The full tree is then read
				// from its root (the empty path), and the `as` cast yields null if the context is
				// not a ReflectionContextProvider.
				var editingContext = CreateContextForPropertyWithIndex(editorId, path, itemIndex);
				ContextProviderNode tmpNode = Models.Helpers.GetDynamicObjectNodes(
					editingContext as ReflectionContextProvider,
					new string[0]);

				node = tmpNode;
				editingContextId = editingContext.ContextID;
			}
			else
			{
				//  The ContextProvider was just created, we need to generate node info along with the context Id.
				string nodeId = ServiceHolder.ContextProviderService.CreateContextForPropertyWithIndex(ContextHolder.GetCurrentUserContext(), editorId, path, itemIndex);
				// The order matters: the service first creates a node for the indexed item, then
				// registers an editor for that node to get an editing context id, and only then
				// can it take a snapshot with that id.
				editingContextId = ServiceHolder.ContextProviderService.RegisterEditor(ContextHolder.GetCurrentUserContext(),
					nodeId);

				node = ServiceHolder.ContextProviderService.GetSnapshot(ContextHolder.GetCurrentUserContext(), editingContextId);
			}
			ContextProviderNodeModel cpnm = new ContextProviderNodeModel();
			cpnm.EditingContextID = editingContextId;
			cpnm.ContextProviderNode = node;
			// The callback name is passed through to the grid view unchanged.
			ViewData["CallbackOfAdvancedDialog"] = callbackOfAdvancedDialog;
			ViewBag.IsMobileRequest = isMobileRequest;
			return PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", cpnm);
		}

		public void SaveAddressInTempData(Address address)
		{
			// The contact is kept in TempData under the key that the matching case of
			// OpenEditorWithValues reads. This call must come before that action's request.
			TempData["AddressForOpenEditorWithValues"] = (Address)address;
		}
		public void SavePhoneInTempData(Phone phone)
		{
			TempData["PhoneForOpenEditorWithValues"] = (Phone)phone;
		}
		public void SaveEmailAddressInTempData(EmailAddress emailAddress)
		{
			TempData["EmailForOpenEditorWithValues"] = (EmailAddress)emailAddress;
		}
		public void SaveImAddressInTempData(InstantMessengerAddress imAddress)
		{
			TempData["ImForOpenEditorWithValues"] = (InstantMessengerAddress)imAddress;
		}
		public void SaveOtherContactInTempData(OtherContact otherContact)
		{
			TempData["OtherContactForOpenEditorWithValues"] = (OtherContact)otherContact;
		}
		[HttpPost, WebMethodParameterType(typeof(string), "typeOfContact", SerializeAs.String), WebMethodParameterType(typeof(string), "callbackOfAdvancedDialog", SerializeAs.String)]
		public ActionResult OpenEditorWithValues(string typeOfContact, string callbackOfAdvancedDialog)
		{
			// An unmatched typeOfContact leaves a bare object as the input. A matched case whose
			// TempData entry is missing or of another type yields null through the `as` cast.
			Object inputObj = new object();
			switch (typeOfContact)
			{
				case "Address":
					inputObj = TempData["AddressForOpenEditorWithValues"] as Address;
					break;
				case "Phone":
					inputObj = TempData["PhoneForOpenEditorWithValues"] as Phone;
					break;
				case "Email":
					inputObj = TempData["EmailForOpenEditorWithValues"] as EmailAddress;
					break;
				case "IM":
					inputObj = TempData["ImForOpenEditorWithValues"] as InstantMessengerAddress;
					break;
				case "OtherContact":
					inputObj = TempData["OtherContactForOpenEditorWithValues"] as OtherContact;
					break;
			}
			FormEditServiceClient fesc = ZalvoVia.Mvc.Host.Helpers.ServiceHolder.FormEditService;
			AbstractUserContext auc = ContextHolder.GetCurrentUserContext();
			// Builds an edit context around the contact, passed under the name "Input". It then
			// registers an editor and takes a snapshot, in the same order as the service branch of
			// EditValueAndOpenEditor.
			string editorContextId = fesc.GetEditObjectContext(auc, new DataPair() { Name = "Input", OutputValue = inputObj });
			string editingContextId = ServiceHolder.ContextProviderService.RegisterEditor(auc,
				editorContextId);

			var node = ServiceHolder.ContextProviderService.GetSnapshot(auc, editingContextId);
			ContextProviderNodeModel cpnm = new ContextProviderNodeModel();
			cpnm.EditingContextID = editingContextId;
			cpnm.ContextProviderNode = node;
			ViewData["CallbackOfAdvancedDialog"] = callbackOfAdvancedDialog;
			ViewBag.IsMobileRequest = isMobileRequest;
			return PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", cpnm);
		}


		private FilteredContextProvider GetContextProviderForReportRow(object obj, string[] selectedColumns)
		{
			// Dynamic objects are read through their own design-time provider, and any other
			// object is read by reflection. The filter below is placed around either kind.
			IContextProvider innerContextProvider = obj is DynamicObject ? (IContextProvider)
				new TorveNor.Design.Properties.DynamicObjectContextProvider((DynamicObject)obj) : new ReflectionContextProvider(obj);

			return new FilteredContextProvider((IContextProvider pro, string[] path) =>
			{
				var show = true;
				// Nodes down to a certain depth are always shown: the root for plain objects, plus
				// the first level for dynamic objects. Deeper nodes are shown only if their last
				// path segment is a selected column. For example, a plain object's ["Name"] shows
				// only if "Name" is selected, while a dynamic object's ["Row"] always shows and
				// ["Row","Name"] checks "Name". With null columns, every deeper node is hidden.
				if (path.Length > (obj is DynamicObject ? 1 : 0))
				{
					show = (selectedColumns ?? new string[0]).Contains(path[path.Length - 1]);
				}
				return show;
			}, innerContextProvider, true);
		}
		public ActionResult ShowRowEditor(object obj, DynamicGridEditorModel dynamicGridEditorModel, bool isEdit = false)
		{
			var fcp = GetContextProviderForReportRow(obj, dynamicGridEditorModel.SelectedColumns);
			// The filtered provider is registered locally, and the id it returns is what later
			// editor posts from the row editor send back.
			string editingContextID = DynamicObjectContextProvider.RegisterProviderContext(fcp);
			// The node tree is read from the root of the filtered provider, so only the permitted
			// columns appear.
			ContextProviderNode node = Models.Helpers.GetContextProviderNode(fcp, new string[0]);
			// These ViewBag flags and the provider itself tell the shared property-grid views to
			// render a dynamic grid row editor.
			ViewBag.IsDynamicObject = true;
			ViewBag.IContextProvider = fcp;
			ViewBag.IsDataGridRowEditor = "1";
			ViewBag.IsMobileRequest = isMobileRequest;
			var cpnm = new ContextProviderNodeModel
			{
				ContextProviderNode = node,
				EditingContextID = editingContextID,
				EditorType = PropertyEditorType.Default
			};

			DynamicGridRowEditorModel rowEditor = new DynamicGridRowEditorModel
			{
				ContextProviderNode = cpnm,
				GridEditorModel = dynamicGridEditorModel,
				IsEdit = isEdit
			};

			return PartialView("~/Areas/HtmlPage/Views/Page/_EditRow.cshtml", rowEditor);
		}

		[HttpPost, WebMethodParameterType(typeof(string), "editorID", SerializeAs.String), WebMethodParameterType(typeof(string), "pathString", SerializeAs.Primitive, true)]
		public ActionResult GetPropertyNode(string editorId, string pathString)
		{
			// Returns only the subtree at the comma-separated path, which is used to load one node
			// of an open grid.
			string[] path = pathString.Split(new char[] { ',' });
			ContextProviderNode node;
			if (editorId.IndexOf("DynamicContextID_", StringComparison.InvariantCulture) == 0)
			{
				ContextProviderNode n = DynamicObjectContextProvider.GetPartialSnapshot(editorId, path);
				node = n;
			}
			else
			{
				node = ServiceHolder.ContextProviderService.GetPartialSnapshot(ContextHolder.GetCurrentUserContext(), editorId, path);
			}

			ContextProviderNodeModel cpnm = new ContextProviderNodeModel();
			// The incoming id and the path are passed back unchanged so the node view can address
			// later posts to the same node.
			cpnm.EditingContextID = editorId;
			cpnm.ContextProviderNode = node;
			cpnm.Path = path;

			return PartialView("~/Views/Action/PropertyGrid/PropertyNodeView.cshtml", cpnm);
		}

		[HttpPost, WebMethodParameterType(typeof(string), "entityId", SerializeAs.String), WebMethodParameterType(typeof(string), "ActionUniqueName", SerializeAs.String), WebMethodParameterType(typeof(string), "title", SerializeAs.String)]
		public ActionResult ProcessTitleDescriptionAndFileAction(string entityId, string ActionUniqueName, string title, string description, string fileName)
		{

			// The file is looked up before validation because its name is the fallback when no
			// title is given.
			FileDataWithReferencePath fileData = ZalvoVia.Mvc.Host.Helpers.FileDataHelper.GetFileDataWithReferencePath(fileName);

			//  validation
			if (string.IsNullOrEmpty(entityId)) { throw new ArgumentNullException("entityId"); }
			if (string.IsNullOrEmpty(ActionUniqueName)) { throw new ArgumentNullException("actionUniqueId"); }
			// An empty title is replaced by the uploaded file's name.
			if (string.IsNullOrEmpty(title)) { title = fileData.FileName; }
			if (description == null) { description = ""; }

			// The description arrives URL-encoded, and a null description becomes "" first.
			description = HttpUtility.UrlDecode(description);

			TitleDescriptionAndFile input = new TitleDescriptionAndFile()
			{
				Title = title,
				Description = description,
				File = fileData
			};

			ServiceHolder.CommonActionService.ProcessTitleDescriptionAndFileAction(ContextHolder.GetCurrentUserContext(), ActionUniqueName, entityId, input);
			return new EmptyResult();
		}

		[HttpPost, WebMethodParameterType(typeof(string), "entityId", SerializeAs.String), WebMethodParameterType(typeof(string), "ActionUniqueName", SerializeAs.String), WebMethodParameterType(typeof(string), "title", SerializeAs.String)]
		public ActionResult ProcessMultiTitleDescriptionAndFileAction(string entityInfo, string title, string description, string fileName)
		{
			//  validation
			if (string.IsNullOrEmpty(entityInfo)) { throw new ArgumentNullException("entityInfo"); }
			// The description here is HTML-decoded rather than URL-decoded, unlike the
			// single-entity action.
			if (string.IsNullOrEmpty(description)) { description = ""; }
			description = System.Web.HttpUtility.HtmlDecode(description);
			// Wraps the text in a full HTML document styled Arial 12px, so "Hi" becomes
			// "<html><head></head><body style=...>Hi</body></html>".
			description = String.Format("<html><head></head><body style=\"font-family: 'Arial'; font-size: 12px\">{0}</body></html>", description);
			JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
			// entityInfo is a JSON array of EntityAction items. The whole batch is processed with
			// one shared title, description and file.
			EntityAction[] input = jsSerializer.Deserialize<EntityAction[]>(entityInfo);

			FileDataWithReferencePath fileData = ZalvoVia.Mvc.Host.Helpers.FileDataHelper.GetFileDataWithReferencePath(fileName);
			if (string.IsNullOrEmpty(title)) { title = fileData.FileName; }
			TitleDescriptionAndFile data = new TitleDescriptionAndFile()
			{
				Title = title,
				Description = description,
				File = fileData
			};

			ServiceHolder.CommonActionService.ProcessMultiTitleDescriptionAndFileAction(ContextHolder.GetCurrentUserContext(), input, data);
			return new EmptyResult();
		}

		[HttpPost, WebMethodParameterType(typeof(string), "entityId", SerializeAs.String), WebMethodParameterType(typeof(string), "ActionUniqueName", SerializeAs.String), WebMethodParameterType(typeof(string), "title", SerializeAs.String)]
		public ActionResult ProcessFileAction(string entityId, string actionUniqueId, string fileName)
		{
			//   validation
			if (string.IsNullOrEmpty(entityId)) { throw new ArgumentNullException("entityId"); }
			if (string.IsNullOrEmpty(actionUniqueId)) { throw new ArgumentNullException("actionUniqueId"); }

			// If no file name is given, validation still passes, nothing is processed and an empty
			// result is returned.
			if (!string.IsNullOrEmpty(fileName))
			{
				FileDataWithReferencePath fileData = ZalvoVia.Mvc.Host.Helpers.FileDataHelper.GetFileDataWithReferencePath(fileName);
				ServiceHolder.CommonActionService.ProcessFileAction(ContextHolder.GetCurrentUserContext(), actionUniqueId, entityId, fileData);
			}
			return new EmptyResult();
		}

		[HttpPost, WebMethodParameterType(typeof(string), "actionUniqueId", SerializeAs.String), WebMethodParameterType(typeof(string), "entityId", SerializeAs.String)]
		public FileContentResult ProcessDownloadFileAction(string actionUniqueId, string entityId)
		{
			// First asks for a stored file reference. If there is one, the bytes are fetched from
			// it in chunks. Otherwise the branch below requests the whole file from the action.
			var fileReference = ServiceHolder.CommonActionService.ProcessDownloadFileActionForFileReference(
				ContextHolder.GetCurrentUserContext(), actionUniqueId, entityId);

			if (fileReference != null)
			{
				// The chunk size is at most 50000 bytes and is reduced to the file size for
				// smaller files.
				var readMaxSize = 50000;
				var readMinIndex = 0;

				var remainingSize = fileReference.Size;

				if (readMaxSize > fileReference.Size)
				{
					readMaxSize = fileReference.Size;
				}

				var outputData = new List<byte>();

				// For a Size of 120000, the loop reads 50000 at offset 0, 50000 at 50000 and 20000
				// at 100000. The remaining size then reaches 0 and the loop breaks. A Size of 0
				// skips the loop and returns an empty file.
				for (int idx = readMinIndex; idx < fileReference.Size; idx = idx + readMaxSize)
				{
					if (remainingSize < readMaxSize)
					{
						readMaxSize = remainingSize;
					}
					FileData dataResult = ServiceHolder.FileReferenceService.GetData(ContextHolder.GetCurrentUserContext(),
						fileReference, idx, readMaxSize);
					// A null chunk adds no bytes, but the offset and the remaining size still
					// advance past it.
					if (dataResult != null) outputData.AddRange(dataResult.Contents);
					remainingSize = remainingSize - readMaxSize;

					if (remainingSize <= 0)
					{
						break;
					}
				}
				return File(outputData.ToArray(), "application/binary", fileReference.FileName);
			}
			else
			{
				// This branch runs only when there is no reference. ConvertToClient is called
				// before the null check, and a null result makes the action return null instead of
				// a file.
				FileData fileData = ServiceHolder.CommonActionService.ProcessDownloadFileAction(ContextHolder.GetCurrentUserContext(), actionUniqueId, entityId);
				FileDataHelper.ConvertToClient(fileData);
				if (fileData != null) return File(fileData.Contents.ToArray(), "application/binary", fileData.FileName);
				else return null;
			}
		}

		[HttpPost]
		[WebMethodParameterType(typeof(string), "actionUniqueId", SerializeAs.String)]
		[WebMethodParameterType(typeof(EntityAction[]), "entities", SerializeAs.String)]
		public FileContentResult ProcessMultipleDownloadFileAction(FormCollection formCollection)
		{
			// The action id is URL-decoded. The entities value is HTML-decoded and then parsed as
			// JSON with Newtonsoft.Json rather than JavaScriptSerializer.
			var actionUniqueId = HttpUtility.UrlDecode(formCollection["actionUniqueId"]);
			var entities = JsonConvert.DeserializeObject<EntityAction[]>(HttpUtility.HtmlDecode(formCollection["entities"]));
			FileData fileData = ServiceHolder.CommonActionService.ProcessDownloadFileMultipleAction(ContextHolder.GetCurrentUserContext(), actionUniqueId, entities);

			FileDataHelper.ConvertToClient(fileData);

			if (fileData != null) return File(fileData.Contents.ToArray(), "application/binary", fileData.FileName);
			else return null;
		}

		public ActionResult UploadFile(string actionUniqueId)
		{
			// Needs both the "qqfile" request value and the raw body stream, otherwise it throws a
			// generic Exception. Both are passed to the upload helper, which reads the stream.
			if (Request["qqfile"] == null || Request.InputStream == null)
				throw new Exception("No file to upload");

			ActionUploadFileHelper.Upload(actionUniqueId, Request["qqfile"],
				Request.InputStream);
			return new EmptyResult();
		}
	}
}
