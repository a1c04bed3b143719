/*
 * Renders the shared property-grid partial view for one editing context and declares
 * per-controller state for the form controller. When a non-empty editing context id is given, the
 * action takes a snapshot of that context's provider node for the current user context and wraps
 * it in a model with the id and hidden OK/Cancel buttons. It sets ViewBag flags for a dynamic
 * object and a tab-index base before rendering.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;

using NorbeTix.UI.Forms;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using ZalvoVia.Mvc.Host.Models.Properties.Edit;
using ZalvoVia.Security;

using TorveNor.Design.Flow;
using TorveNor.Design.Properties;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public partial class FormController : DecisionsController
    {
        #region Property Functions

        // Shared basic property editor for the current user.
        public ActionResult GetPropertyGridView(string editingContextId, int taborder)
        {
            // A null or empty id renders nothing and returns an empty result instead of a view.
            if (!string.IsNullOrEmpty(editingContextId))
            {
                ContextProviderNode nodeSnapshot = ZalvoVia.Mvc.Host.Helpers.ServiceHolder.ContextProviderService.GetSnapshot(ContextHolder.GetCurrentUserContext(), editingContextId);

                var contextProviderModel = new ContextProviderNodeModel
                {
                    ContextProviderNode = nodeSnapshot,
                    EditingContextID = editingContextId,
                    HideOkCancelButtons = true
                };

                ViewBag.IsDynamicObject = true;
                // Each tab order gets its own block of 1000 indexes; for example, a taborder of 3
                // gives a base of 3000.
                ViewBag.tabIndex = taborder * 1000;

                return PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", contextProviderModel);
            }

            return new EmptyResult();
        }
        #endregion

        /// <summary>
        /// These rule dictionaries start as null, so any code reading them must handle null until
        /// they are assigned.
        /// </summary>
        internal TorveNor.Utilities.Data.SyncDictionary<string, Tuple<FormVisibilityRule, bool?>> visibilityRulesCache = null;
        internal TorveNor.Utilities.Data.SyncDictionary<string, List<string>> componentVisibilityRules = null;
        internal TorveNor.Utilities.Data.SyncDictionary<string, List<string>> componentEnableRules = null;

        FormComponentsValidationFactory _componentsValidationFactory = new FormComponentsValidationFactory();

        /// <summary>
        /// Evaluated once, when the controller instance is constructed, not on each action call.
        /// </summary>
        readonly bool isMobileRequest = Helpers.Helpers.IsMobileOrMobileTablet();
    }
}
