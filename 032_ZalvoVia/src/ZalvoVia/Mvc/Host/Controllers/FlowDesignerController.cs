/*
 * Serves the flow and matrix rule designer pages, their script and layer partials, and the
 * property grids that edit parts of a designer session. Each designer action builds its model from
 * the id and instance id. Only when the designer is opened in a layer does it load the element to
 * name the header and call Initialize. The context editor actions resolve an edit context id from
 * the flow or matrix rule edit service under the current user context. They pass that id to
 * GetProperyGridView, which registers an editor, takes a snapshot and renders the shared property
 * grid partial with OK and Cancel hidden.
 */
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models.FlowDesigner;
using ZalvoVia.Mvc.Host.Models.Home;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using ZalvoVia.Security;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc;

namespace ZalvoVia.Mvc.Host.Controllers
{
	public class FlowDesignerController : DecisionsController
	{
		public ActionResult FlowDesigner(String flowId, string instanceId, bool inLayer = false)
		{
			// Rejects a null, empty or whitespace-only id before any model is built, naming the
			// parameter in the exception.
			if (string.IsNullOrWhiteSpace(flowId))
				throw new ArgumentNullException("flowId");

			FlowDesignerModel model = new FlowDesignerModel(instanceId)
			{
				ThemeFilePath = GenerateThemeData(),
				FlowId = flowId
			};
			// In layer mode the registration is fetched by the flow id to supply the header name,
			// and the header enables save and close and marks no debugger as available.
			if (inLayer)
			{
				AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
				ElementRegistration element = ServiceHolder.ConfigurationStorageService.GetByID(userContext, model.FlowId);
				model.HeaderModel = new DesignerHeaderModel()
				{
					Name = element.Name,
					ElementAttribute = ElementType.Flow,
					CanSave = true,
					CanClose = true,
					NoDebuggerAvailable=true,
					IsOpenInLayer=true
				};
				// Initialize runs only on the layer path, after the header has been set.
				model.Initialize();
			}
			else
			{
				// Outside a layer the header sets only IsOpenInLayer to false, leaving its name
				// and flags at their defaults.
				model.HeaderModel = new DesignerHeaderModel()
				{
					IsOpenInLayer = false,
				};
			}
			
			return View("FlowDesigner", model);
		}
		/// <summary>
		/// This and the following layer actions each return a named partial view with no model and
		/// no service call.
		/// </summary>
		public ActionResult Scripts()
		{
			return PartialView("FlowDesignerScripts");
		}
		public ActionResult DBScripts()
		{
			return PartialView("DependencyBrowser_Scripts");
		}
		public ActionResult GetSelectionLayer()
		{
			return PartialView("SelectionLayer");
		}
		public ActionResult GetAnnotationLayer()
		{
			return PartialView("AnnotationLayer");
		}
		public ActionResult GetQuickAddLayer()
		{
			return PartialView("QuickAddLayer");
		}
		public ActionResult GetMultiSelectionLayer()
		{
			return PartialView("MultiSelectionLayer");
		}

		public ActionResult GetContextEditorForStep(string flowSessionId, string flowStepId, bool includeMapping)
		{
			AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
			// includeMapping is passed straight through to the service, and the returned context
			// id feeds the shared property grid view.
			string contextId = ServiceHolder.FlowEditService.GetEditContextForStep(userContext, flowSessionId, flowStepId, includeMapping);
			return GetProperyGridView(contextId);
		}

		public ActionResult GetContextEditorForAnnotation(string flowSessionId, string annotationId)
		{
			AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();

			string contextId = ServiceHolder.FlowEditService.GetEditContextForAnnotation(userContext, flowSessionId, annotationId);

			return GetProperyGridView(contextId);
		}

		public ActionResult GetContextEditorForFlow(string flowSessionId, string contextId)
		{
			AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
			// A caller-supplied context id is used as is; only a blank one falls back to the
			// flow's own edit context.
			if (string.IsNullOrWhiteSpace(contextId)) contextId = ServiceHolder.FlowEditService.GetEditContextForFlow(userContext, flowSessionId);
			return GetProperyGridView(contextId);
		}
		public ActionResult GetSidebarPropertyGrid(string flowSessionId, string flowStepId, string flowLinkId)
		{
			AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
			string contextId;
			// Chooses what to edit by priority: a non-blank step id wins, then a non-blank link
			// id, and with neither the whole flow is edited. For example, passing step "s1" and
			// link "l1" edits step s1 with mapping included.
			if (!string.IsNullOrWhiteSpace(flowStepId))
			{
				contextId = ServiceHolder.FlowEditService.GetEditContextForStep(userContext, flowSessionId, flowStepId, true);
			}
			else if (!string.IsNullOrWhiteSpace(flowLinkId))
			{
				contextId = ServiceHolder.FlowEditService.GetEditContextForConnection(userContext, flowSessionId, flowLinkId);
			}
			else contextId = ServiceHolder.FlowEditService.GetEditContextForFlow(userContext, flowSessionId);
			
			return GetProperyGridView(contextId);
		}
		public ActionResult GetCustomContextEditorForStep(string flowSessionId, string flowStepId, bool includeMapping)
		{
			AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
			string contextId = null;
			// First looks for a DataPair named ContextId in the step's default HTML editor data; a
			// null array is treated as empty, and null entries are skipped.
			var dataPairs = ServiceHolder.FlowEditService.GetDefaultHtmlEditorDataForStep(userContext, flowSessionId, flowStepId);
			var contextData = (dataPairs ?? new DataPair[0]).FirstOrDefault(dp => dp != null && dp.Name == "ContextId");
			// The value is kept only if it is a string; any other type leaves contextId null.
			if (contextData != null) contextId = contextData.OutputValue as string;
			// Falls back to the standard step edit context when no usable id was found, for
			// example when the pair is missing or its value is blank.
			if (string.IsNullOrWhiteSpace(contextId)) contextId = ServiceHolder.FlowEditService.GetEditContextForStep(userContext, flowSessionId, flowStepId, includeMapping);

			return GetProperyGridView(contextId);
		}

		public ActionResult GetContextEditorForMultiEntities(string flowSessionId, string[] entityIds)
		{
			AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
			// A single context id is returned for the whole set of entity ids.
			string contextId = ServiceHolder.FlowEditService.GetEditContextForEntities(userContext, flowSessionId, entityIds);
			return GetProperyGridView(contextId);
		}

		public ActionResult GetProperyGridView(string contextId)
		{
			AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
			// The editor id returned here, not the context id, is what the snapshot lookup and the
			// view's EditingContextID use.
			string editorId = ServiceHolder.ContextProviderService.RegisterEditor(userContext, contextId);

			ContextProviderNode snapshot = ServiceHolder.ContextProviderService.GetSnapshot(userContext, editorId);
			ContextProviderNodeModel contextProvider = new ContextProviderNodeModel()
			{
				EditingContextID = editorId,
				ContextProviderNode = snapshot,
				HideOkCancelButtons = true
			};
			// Renders by full path, so the partial resolves the same way regardless of the
			// controller's own view folder.
			return PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", contextProvider);
		}

		/// <summary>
		/// Mirrors FlowDesigner for matrix rules, with the same id check and the same layer and
		/// non-layer header setup, but ElementType.MatrixRule in the header.
		/// </summary>
		public ActionResult MatrixRuleDesigner(String matrixRuleId, string instanceId, bool inLayer = false)
		{
			if (string.IsNullOrWhiteSpace(matrixRuleId))
				throw new ArgumentNullException("matrixRuleId");

			MatrixRuleDesignerModel model = new MatrixRuleDesignerModel(instanceId)
			{
				ThemeFilePath = GenerateThemeData(),
				MatrixRuleId = matrixRuleId
			};
			if (inLayer)
			{
				AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
				ElementRegistration element = ServiceHolder.ConfigurationStorageService.GetByID(userContext, model.MatrixRuleId);
				model.HeaderModel = new DesignerHeaderModel()
				{
					Name = element.Name,
					ElementAttribute = ElementType.MatrixRule,
					CanSave = true,
					CanClose = true,
					NoDebuggerAvailable=true,
					IsOpenInLayer=true
				};
				model.Initialize();
			}
			else
			{
				model.HeaderModel = new DesignerHeaderModel()
				{
					IsOpenInLayer = false,
				};
			}
			
			return View("MatrixRuleDesigner", model);
		}
		public ActionResult MatrixRuleScripts()
		{
			return PartialView("MatrixRuleDesignerScripts");
		}
		public ActionResult GetContextEditorForMatrixRule(string sessionId, string contextId)
		{
			AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
			// As with flows, a blank context id falls back to the session's root edit context.
			if (string.IsNullOrWhiteSpace(contextId)) contextId = ServiceHolder.MatrixRuleEditService.GetRootEditContext(userContext, sessionId);

			return GetProperyGridView(contextId);
		}

		public ActionResult GetMatrixIntersectionPropertyGrid(string sessionId, string leftId, string topId)
		{
			AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
			// The intersection is addressed by the left and top ids within the session.
			string contextId = ServiceHolder.MatrixRuleEditService.GetEditContextForIntersection(userContext, sessionId, leftId, topId);

			return GetProperyGridView(contextId);
		}
	}
}
