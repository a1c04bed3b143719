/*
 * Backs the property-grid dialogs of an action controller: an Active Directory search that returns
 * HTML list items as JSON, a calendar editor and its submit handler, a data-definition path picker
 * with lazily expanded tree nodes, and a merge-text editor with its own tree expansion. Both
 * tree-expansion actions fetch a root model from ControlDataCache by ModelKey and walk a
 * dot-separated dataPath by matching node labels. They initialize the target node and return its
 * children as "label#$#flag" strings together with a data path. GetDataDefinitionTreeExpandedView
 * parses that same format, with rows joined by "|#|", into folder view models. Chosen values are
 * written back through SetValue, keyed by editing context id and property path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using ZalvoVia.Mvc.Host.Tree;
using ZalvoVia.Security;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.ContentStorage.Forms;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.Data;
using TorveNor;
using TorveNor.ServiceLayer.Services.ServerLog;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.ResourcesWeb;

namespace ZalvoVia.Mvc.Host.Controllers
{
    public partial class ActionController : DecisionsController
    {

        #region Active Directory Methods

        /// <summary>
        /// Searches Active Directory through the service, maps the hits to a key/display
        /// dictionary, sorts it by display text and wraps each entry in an li element that carries
        /// its key in data-dpath.
        /// </summary>
        public ActionResult SearchADContent(ActiveDirectoryServerRegistation serverRegistration, string isOrgUnit, string ounit, string searchText)
        {
            var returnResults = new List<string>();

            // An empty search text returns an empty JSON array without calling the directory
            // service.
            if (string.IsNullOrEmpty(searchText))
            {
                return Json(returnResults.ToArray());
            }

            // Only the exact string "True" turns on the organisational-unit search, so "true" or
            // "TRUE" give false.
            var isOrgUnitValue = isOrgUnit == "True";

            var service = ServiceHolder.ActiveDirectoryService;
            var allResults = service.SearchListForActiveDirectory(ContextHolder.GetCurrentUserContext(), serverRegistration, searchText, isOrgUnitValue);
            var dictionaryResults = new Dictionary<string, string>();

            // With no server registration the dictionary stays empty, so the response is an empty
            // array even though the search itself ran.
            if (serverRegistration != null)
            {
                dictionaryResults = ActiveDirectoryHelper.GetFolderDictionary(allResults.ToArray(), ounit);
            }

            // order results so it displays correctly in 7.3
            var orderedDictionaryResults = dictionaryResults.OrderBy(d => d.Value);

            foreach (var result in orderedDictionaryResults)
            {
                // Custom sync keeps the full key in data-dpath; every other option keeps only the
                // text before the first comma and marks the item as a leaf, so a key "a,b,c"
                // becomes "a".
                if (serverRegistration != null && serverRegistration.SyncOption == ActiveDirectorySyncOption.Custom)
                {
                    // Key and display text are both HTML-encoded before being concatenated into
                    // the markup.
                    returnResults.Add("<li data-dpath='" + HttpUtility.HtmlEncode(result.Key) + "'>" + HttpUtility.HtmlEncode(result.Value) + "</li>");
                }
                else
                {
                    returnResults.Add("<li class='jstree-leaf well-set' data-dpath='" + HttpUtility.HtmlEncode(result.Key.Split(char.Parse(","))[0]) + "'>" + HttpUtility.HtmlEncode(result.Value) + "</li>");
                }
            }

            return Json(returnResults.ToArray());
        }
        #endregion

        #region Calendar
        /// <summary>
        /// Wraps the calendar in a typed component model and hands every editor flag to the view
        /// through ViewData under the same names as the parameters.
        /// </summary>
        public ActionResult GetCalendarView(Welnotec.Components.SilverCalendar calendar, bool IsCalendarEditor, string EditingContextId, string Path,
                                            bool IsDate, bool IsNullable, string ShowRTEFilter, string callbkRTEFilter)
        {
            TypedSilverlightComponentModel<Welnotec.Components.SilverCalendar> model
                    = new TypedSilverlightComponentModel<Welnotec.Components.SilverCalendar>(calendar, null);

            ViewData["IsCalendarEditor"] = IsCalendarEditor;
            ViewData["EditingContextId"] = EditingContextId;
            ViewData["Path"] = Path;
            ViewData["IsDate"] = IsDate;
            ViewData["IsNullable"] = IsNullable;
            ViewData["ShowRTEFilter"] = ShowRTEFilter;
            ViewData["callbkRTEFilter"] = callbkRTEFilter;

            return View("~/Areas/HtmlPage/Views/Page/SilverCalendarView.cshtml", model);
        }

        public ActionResult SubmitCalendarEditorValue(string editingContextId, string path, string isDate, string isNullable, string value, string lastValue)
        {
            // An empty value becomes DateTime.MinValue; a non-empty one goes through
            // DateTime.Parse, which uses the current culture and throws FormatException on text it
            // cannot read.
            DateTime dt = string.IsNullOrEmpty(value) ? DateTime.MinValue : DateTime.Parse(value);
            // A non-empty lastValue is parsed, so it must hold a date string even though the result
            // is not used afterwards.
            DateTime ldt = string.IsNullOrEmpty(lastValue) ? DateTime.MinValue : DateTime.Parse(lastValue);
            // ToLower is called directly, so isDate and isNullable must not be null; any casing of
            // "true" counts as true.
            var date = isDate.ToLower() == "true";
            var nullable = isNullable.ToLower() == "true";

            // Null is stored only when the value is empty and the property is nullable; an empty
            // value on a non-nullable property stores DateTime.MinValue.
            if (string.IsNullOrEmpty(value) & nullable)
            {
                SetValue(editingContextId, path, null);
            }
            else
            {
                // Only the date part is stored, so any time of day in the submitted text is
                // dropped.
                SetValue(editingContextId, path, dt.Date);
            }

            return Json(string.Format("Submitted:{0}", dt.Date));
        }
        #endregion

        //Modals
        #region DataDefinitionPathEditor

        public ActionResult GetDataDefinitionPicker(string contextId, string pathString, string isInput, string sessionId)
        {
            // Any casing of "true" selects Input; every other value, including an empty string,
            // selects Output.
            var dataDescriptionType = (isInput.ToLower() == "true") ? DataDescriptionType.Input : DataDescriptionType.Output;

            ViewBag.ContextId = contextId;
            ViewBag.PathString = pathString;
            ViewBag.DataDescriptionType = dataDescriptionType;
            ViewBag.SessionId = sessionId;

            return PartialView("~/Views/Action/PropertyGrid/DataDefinitionPicker.cshtml");
        }

        /// <summary>
        /// Renders a single root folder labelled with the node's label, with HasSubFolders set so
        /// the tree shows it as expandable.
        /// </summary>
        public ActionResult GetDataDescriptionTreeView(IHtmlNodeModel node)
        {
            if (node == null)
                return new EmptyResult();

            FolderForTreeViewModel model = null;
            model = new FolderForTreeViewModel { FolderForTree = new FolderForTree { FolderID = "", FolderName = node.Label, FolderTypeName = "Folder", CreatedBy = string.Empty, Hidden = false, FullPath = string.Empty, EntityFolderID = string.Empty, ShowInTree = true, SubMenuBehavior = SubMenuBehavior.Inherit, SubMenuGroupName = string.Empty, HasSubFolders = true } };

            return PartialView("~/Views/Shared/DisplayTemplates/FolderForTreeViewModel.cshtml", model);
        }

        public ActionResult GetDataDescriptionTreeExpandedNodes(string ModelKey, string Label, string dataPath)
        {
            RootDataDefinitionNodeModel rootNodeModel = null;
            if (!string.IsNullOrWhiteSpace(ModelKey))
            {
                // The cached model is cast to RootDataDefinitionNodeModel, so a key that holds any
                // other model type throws InvalidCastException; an unknown key leaves the root
                // null and yields an empty result.
                ControlDataModel controlDataModel = ControlDataCache.GetControlData(ModelKey);
                if (controlDataModel != null)
                {
                    rootNodeModel = (RootDataDefinitionNodeModel)controlDataModel.Model;
                }
            }
            var dic = new Dictionary<string, object>();

            var dataNodes = new List<IHtmlNodeModel>();
            string parentDataPath = "";
            // Get node
            if (rootNodeModel != null && rootNodeModel.Model.Nodes.Any())
            {
                IHtmlNodeModel node = null;
                if (!string.IsNullOrWhiteSpace(dataPath))
                {
                    // For dataPath "A.B", segment A is matched among the root nodes and B among
                    // A's children, then Label is looked up among B's children. Segments are
                    // trimmed and labels are compared exactly, so matching is case-sensitive.
                    var arr = dataPath.Split(new[] { '.' });
                    IHtmlNodeModel parentNode = null;
                    foreach (var NodeInfo in arr)
                    {
                        if (parentNode == null)
                            parentNode = rootNodeModel.Model.Nodes.FirstOrDefault(n => n.Label == NodeInfo.Trim());
                        else
                            parentNode = parentNode.Children.Nodes.FirstOrDefault(n => n.Label == NodeInfo.Trim());
                    }

                    node = parentNode.Children.Nodes.FirstOrDefault(n => n.Label == Label.Trim());
                }
                else
                {
                    // Without a dataPath, Label is looked up directly among the top-level nodes.
                    node = rootNodeModel.Model.Nodes.FirstOrDefault(n => n.Label == Label.Trim());
                }

                // When no label matched, the cast yields null and the response carries an empty
                // Node list with DataPath "".
                var openNode = (HtmlNodeModelBase<DataDefinitionTreeModel>)node;
                if (openNode != null)
                {
                    // The child nodes are populated by Initialize, so it must run before Nodes is
                    // read.
                    openNode.Model.Initialize();
                    dataNodes.AddRange(openNode.Model.Nodes);
                    parentDataPath = openNode.Model.DataPath;
                }

            }

            // Each child is encoded as label, "#$#", then "true" for a leaf node or "false"
            // otherwise, for example "Name#$#true".
            dic.Add("Node", dataNodes.Select(n => n.Label + "#$#" + (n is DataDefinitionLeafNodeModel ? "true" : "false")));
            dic.Add("DataPath", parentDataPath);

            // The dictionary becomes an array of key/value pairs, so the JSON holds two entries,
            // Node and DataPath.
            return Json(dic.ToArray());
        }

        public ActionResult GetDataDefinitionTreeExpandedView(string nodeModels, string dataPath)
        {
            // Rows are separated by "|#|" and each row by "#$#"; the second part is the leaf flag,
            // so a row must contain both parts.
            var arr = nodeModels.Split(new[] { "|#|" }, StringSplitOptions.RemoveEmptyEntries);
            var folderViewModels = new List<FolderForTreeViewModel>();

            for (var i = 0; i < arr.Length; i++)
            {
                var row = arr[i].Split(new[] { "#$#" }, StringSplitOptions.RemoveEmptyEntries);
                folderViewModels.Add(new FolderForTreeViewModel
                {
                    FolderForTree = new FolderForTree
                    {
                        FolderID = "",
                        FolderName = row.First(),
                        FolderTypeName = "Folder",
                        CreatedBy = string.Empty,
                        Hidden = false,
                        FullPath = string.IsNullOrWhiteSpace(dataPath)
                                       ? string.Empty
                                       : dataPath,
                        EntityFolderID = string.Empty,
                        ShowInTree = true,
                        SubMenuBehavior = SubMenuBehavior.Inherit,
                        SubMenuGroupName = string.Empty,
                        HasSubFolders = (row[1] == "false")
                    }
                });
            }


            return PartialView("~/Views/Action/RelationsTreeView.cshtml", folderViewModels.ToArray());
        }

        public ActionResult SubmitDataDescriptionPathEditorValue(string editingContextId, string path, string selectedvalue)
        {
            // The selected path string is stored unchanged, with no parsing or validation.
            SetValue(editingContextId, path, selectedvalue);

            return new EmptyResult();
        }

        public ActionResult ClearCacheValue(string Id)
        {
            // Once the model is removed, later expansion requests with this key find no root and
            // return empty results.
            ControlDataCache.Remove(Id);
            return new EmptyResult();
        }

        #endregion

        #region MergeTextEditorDialog

        /// <summary>
        /// This action and GetMergeEditor only place the context id, session id and formatting flag
        /// in ViewBag for their partial views.
        /// </summary>
        public ActionResult GetMergeTextEditorDialog(string contextId, string sessionId, string allowFormating)
        {
            ViewBag.ContextId = contextId;
            ViewBag.SessionId = sessionId;
            ViewBag.AllowFormating = allowFormating;
            return PartialView("~/Views/Action/PropertyGrid/MergeTextEditorDialog.cshtml");
        }

        public ActionResult GetMergeEditor(string contextId, string sessionId, string allowFormating)
        {
            ViewBag.ContextId = contextId;
            ViewBag.SessionId = sessionId;
            ViewBag.AllowFormating = allowFormating;

            return PartialView("~/Views/Action/PropertyGrid/MergeEditor.cshtml");
        }

        public ActionResult GetMergeEditorTreeExpandedNodes(string ModelKey, string Label, string dataPath)
        {
            MergeEditorDataTreeModel rootNodeModel = null;
            if (!string.IsNullOrWhiteSpace(ModelKey))
            {
                // Unlike the data-definition variant, the cached model itself is the root tree and
                // holds its nodes directly; a model of any other type throws on the cast.
                ControlDataModel controlDataModel = ControlDataCache.GetControlData(ModelKey);
                if (controlDataModel != null)
                {
                    rootNodeModel = (MergeEditorDataTreeModel)controlDataModel.Model;
                }
            }

            var dic = new Dictionary<string, object>();

            var dataNodes = new List<IHtmlNodeModel>();
            string parentDataPath = "";
            // Get node
            if (rootNodeModel != null && rootNodeModel.Nodes.Any())
            {
                IHtmlNodeModel node = null;
                if (!string.IsNullOrWhiteSpace(dataPath))
                {
                    var arr = dataPath.Split(new[] { '.' });
                    IHtmlNodeModel parentNode = null;
                    foreach (var NodeInfo in arr)
                    {
                        if (parentNode == null)
                            parentNode = rootNodeModel.Nodes.FirstOrDefault(n => n.Label == NodeInfo.Trim());
                        else
                            parentNode = parentNode.Children.Nodes.FirstOrDefault(n => n.Label == NodeInfo.Trim());
                    }

                    node = parentNode.Children.Nodes.FirstOrDefault(n => n.Label == Label.Trim());
                }
                else
                {
                    node = rootNodeModel.Nodes.FirstOrDefault(n => n.Label == Label.Trim());
                }

                // A matched node that is not a MergeEditorNodeModel throws InvalidCastException
                // here, while a missing match gives null and an empty response.
                var openNode = (MergeEditorNodeModel)node;
                if (openNode != null)
                {
                    openNode.Model.Initialize();
                    dataNodes.AddRange(openNode.Model.Nodes);
                    // The returned path is the incoming dataPath plus the node's CurrentPath, so
                    // dataPath "A" with CurrentPath "B" gives "A.B", and an empty dataPath gives
                    // just "B".
                    parentDataPath = string.IsNullOrWhiteSpace(dataPath)
                                         ? string.Empty +
                                           openNode.Model.CurrentPath
                                         : dataPath + "." +
                                           openNode.Model.CurrentPath;
                }

            }

            // Both branches of the test produce "false", so every child is sent as "label#$#false"
            // whatever its type.
            dic.Add("Node", dataNodes.Select(n => n.Label + "#$#" + (n is MergeEditorNodeModel ? "false" : "false")));
            dic.Add("DataPath", parentDataPath);

            return Json(dic.ToArray());
        }
        #endregion
    }
}
