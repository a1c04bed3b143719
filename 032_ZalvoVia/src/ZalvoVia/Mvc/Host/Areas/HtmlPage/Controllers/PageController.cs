/*
 * Loads serialized page and form surfaces and renders them as HTML form or page views, and serves
 * JSON for the form designer's data tree and for mobile navigation. Surface bytes come from the
 * form designer service (by designer session), the form service (by form session) or the page
 * cache, and are deserialized into a SilverlightPageViewModel. Form models go through
 * ShowFormByViewModel, which follows a chain of background forms. Page models are first filled by
 * FillSilverlightPageViewModel and then passed to ShowPage, which checks for missing views, makes
 * sure a page context exists and sends the request parameters to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Security;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.ObjectManagement;
using TorveNor.Utilities.Reflection;
using ZalvoVia.Mvc.Host.Models;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Properties;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor.Design.Page;
using Welnotec.Designers.Flows.Executioner;
using Welnotec.Designers.Forms.Containers;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public partial class PageController : DecisionsController
    {
        public const string Designer_Folder_Prefix = "DESIGNER_FOLDER_";
        public const string CURRENT_FOLDERID = "CURRENT_FOLDERID";
        public const string CURRENT_PAGENAME = "CURRENT_PAGENAME";
        public const string NAME_INDEX_SPLITTER = "_SPLITTER_";
        private const string ZALVOVEX_DOWN_ERROR_MESSAGE = "UNABLE TO CONNECT TO SERVICE HOST MANAGER";
        
        /// <summary>
        /// Renders the designer's current surface for the session as a form. setData is false, so
        /// background forms in the chain are not given incoming data through SetIncomeData.
        /// </summary>
        public ActionResult LoadDesignerFormSurface(string elementId, string sessionId, bool isForm)
        {
            var pvm = new SilverlightPageViewModel();
            var data = ServiceHolder.FormDesignerService.GetDesignerSurface(ContextHolder.GetCurrentUserContext(), sessionId);
            ObjectGraphSerializer.Deserialize(data, pvm);

            return ShowFormByViewModel(elementId, pvm, setData: false);
        }

        /// <summary>
        /// Reads the same designer surface as LoadDesignerFormSurface. When isForm is false the
        /// surface is treated as a page: it is filled with no folder data, elementId as its
        /// configuration storage id and "Window" navigation, then rendered through ShowPage.
        /// Otherwise it is shown as a form in preview mode.
        /// </summary>
        public ActionResult ShowDesignPreview(string elementId, string sessionId, bool isForm)
        {
            var pvm = new SilverlightPageViewModel();
            var data = ServiceHolder.FormDesignerService.GetDesignerSurface(ContextHolder.GetCurrentUserContext(), sessionId);
            ObjectGraphSerializer.Deserialize(data, pvm);

            if (!isForm)
            {
                FillSilverlightPageViewModel(pvm, null, elementId, false, null, "Window");
                return ShowPage(pvm);
            }

            return ShowFormByViewModel(elementId, pvm, showPreview: true);
        }

        /// <summary>
        /// Like the form branch of ShowDesignPreview, but the surface comes from a running form
        /// session through the form service rather than from a designer session.
        /// </summary>
        public ActionResult ShowSurfacePreview(string elementId, string formSessionInfoId)
        {
            var pvm = new SilverlightPageViewModel();
            var data = ServiceHolder.FormService.GetFormSessionSurface(ContextHolder.GetCurrentUserContext(), formSessionInfoId);
            ObjectGraphSerializer.Deserialize(data, pvm);
            return ShowFormByViewModel(elementId, pvm, showPreview: true);
        }

        /// <summary>
        /// Builds the list of data descriptions for the designer's data tree from three sources, in
        /// this order: declared input data, outputs of the form's data flows, and outputs of
        /// sub-data-flow controls that are direct children of the root.
        /// </summary>
        public JsonResult GetRootFormData(string sessionId)
        {
            var pvm = new SilverlightPageViewModel();
            var data = ServiceHolder.FormDesignerService.GetDesignerSurface(ContextHolder.GetCurrentUserContext(), sessionId);
            ObjectGraphSerializer.Deserialize(data, pvm);
            if (pvm != null)
            {
                // Inputs without a TypeId are skipped, and descriptions that the helper cannot
                // resolve (null) are dropped. A null InputData array counts as empty.
                var fdd = new List<DataDescription>((pvm.InputData??new FormInputDataDescription[0])
                    .Where(i => i != null && !string.IsNullOrWhiteSpace(i.TypeId))
                    .Select(i => FormHelper.GetDataDescription(i))
                    .Where(d => d != null));

                foreach (var flow in pvm.DataFlows ?? new FormDataFlow[0])
                {
                    if(flow == null || flow.FlowOutputs == null || flow.FlowOutputs.Length ==0)
                        continue;
                    foreach (var flowOuput in flow.FlowOutputs)
                    {
                        // Outputs marked Ignore or lacking a FormDataName produce no form data, so
                        // they are left out.
                        if(flowOuput == null || flowOuput.Ignore || String.IsNullOrWhiteSpace(flowOuput.FormDataName))
                            continue;
                        var newData = flowOuput.GetDataDescription();
                        if (newData != null)
                            fdd.Add(newData);
                    }
                }
                // Marks the entries collected so far that have attribute sub-elements, so the
                // client can tell which nodes it may expand.
                foreach (var dp in fdd)
                {
                    dp.HasReadableSubElements = DataUtilities.HasSubElements(dp, DataDescriptionType.Attribute);
                }
                // A null Root passes the cast and is skipped by the check below. A non-container
                // root makes the cast throw. Only one level of children is inspected, so
                // sub-data-flow controls nested deeper are not listed.
                var container = (IFormContainer)pvm.Root;
                if (container != null && container.Children != null && container.Children.Length > 0)
                {
                    foreach (var child in container.Children)
                    {
                        if (child is ISubDataFlowControl)
                        {
                            var sdf = (ISubDataFlowControl) child;
                            foreach (var flowOutput in sdf.FlowOutputs ?? new FormDataFlowOutput[0])
                            {
                                if(flowOutput == null || flowOutput.Ignore || String.IsNullOrWhiteSpace(flowOutput.FormDataName))
                                    continue;
                                var newData = flowOutput.GetDataDescription();
                                if (newData != null)
                                    fdd.Add(newData);
                            }
                        }
                    }
                }

                return Json(fdd);
            }

            return Json(string.Empty);
        }

        /// <summary>
        /// Resolves the type from its id and returns its descriptions of the requested kind. A null
        /// result becomes an empty array, so the client always gets a JSON array.
        /// </summary>
        public JsonResult GetFormDataOnNodeExpand(string typeId, string path, DataDescriptionType descriptionType)
        {
            var decType = FormHelper.GetDecistiontype(typeId);
            var fdd = DataUtilities.GetDataDescriptionsForType(decType, descriptionType);
            if (fdd == null)
                fdd = new DataDescription[0];

            return Json(fdd);
        }

        /// <summary>
        /// Wraps the model in a run surface and builds the main component model in design mode. The
        /// form data is copied into a new dictionary for that model. If the form names a
        /// background, the background chain is rendered around it; otherwise the plain designer
        /// surface view is used.
        /// </summary>
        private ActionResult ShowFormByViewModel(string elementId, SilverlightPageViewModel pvm, bool showPreview = false, bool setData = true)
        {
            var formSurface = new BaseFormRunSurface(pvm);
            var silverlightPageViewModel = formSurface.FormObject;
            var formData = formSurface.CurrentFormData;
            var pageComponentModel = new SilverlightComponentModel(null, null)
                                       {
                                           UserContext = ContextHolder.GetCurrentUserContext(),
                                           IsForm = true,
                                           FormId = elementId,
                                           FormData = formData.ToDictionary(entry => entry.Key, entry => entry.Value),
                                           IsInDesignMode = true,
                                           IsInPreviewMode = showPreview,
                                           FormBackgroundId = silverlightPageViewModel.FormBackgroundId,
                                       };

            // Each background form may name its own background, and the loop follows those links
            // until one is empty. For example, form A with background B, where B has background C
            // and C has none, yields component models [B, C] with A as the parent model.
            if (!string.IsNullOrEmpty(silverlightPageViewModel.FormBackgroundId))
            {
                string formBackgroundId = silverlightPageViewModel.FormBackgroundId;
                var componentModels = new List<SilverlightComponentModel>();
                while (!string.IsNullOrEmpty(formBackgroundId))
                {
                    try
                    {
                        var model = UserDataCache.GetModelValue(formBackgroundId);
                        var surface = new BaseFormRunSurface(model);
                        // The background surface gets the main form's current data, so its
                        // controls render against the same values.
                        surface.CurrentFormData = formData;
                        if(setData)
                            surface.SetIncomeData();
                        var ppvm = surface.FormObject;
                        // The design and preview flags are set again on the background's model,
                        // alongside its own background id.
                        var componentModel = this.GetComponentModel(pageComponentModel, ppvm.Root);
                        componentModel.FormBackgroundId = formBackgroundId;
                        componentModel.IsInDesignMode = true;
                        componentModel.IsInPreviewMode = showPreview;
                        componentModels.Add(componentModel);
                        formBackgroundId = ppvm.FormBackgroundId;
                    }
                    catch (Exception)
                    {
                        // Any failure loading a background ends the chain quietly and keeps the
                        // models built before it. If the first background fails, the list stays
                        // empty and the plain view below is returned.
                        formBackgroundId = null;
                    }
                }
                if (componentModels.Any())
                {
                    var backModel = new BackgroundFormModel()
                           {
                               ComponentModels = componentModels.ToArray(),
                               ParentModel = GetComponentModel(pageComponentModel, silverlightPageViewModel.Root),
                           };
                    return View("~/Areas/HtmlPage/Views/Page/_FormWithBackgroundView.cshtml", backModel);
                }
            }
            return View("~/Areas/HtmlPage/Views/Page/DesignFormSurfaceView.cshtml", new FormDesignerSurfaceModel{ComponentModel = pageComponentModel, PageViewModel = silverlightPageViewModel});
        }

        /// <summary>
        /// Asks the designer service to create an input-data editor for the session, registers that
        /// editor with the context provider, and opens the context builder for the resulting
        /// context id.
        /// </summary>
        public ActionResult AddFormInputData(string sessionId)
        {
            var ctx = ContextHolder.GetCurrentUserContext();
            var editorId = ServiceHolder.FormDesignerService.AddFormInputData(ctx, sessionId);
            var contextId = ServiceHolder.ContextProviderService.RegisterEditor(ctx, editorId);
            return SetupContextBuilder(contextId, false, true);
        }

        /// <summary>
        /// Reads the background's stored data, wraps it with its id in a FormWithBackground, and
        /// writes the serialized result as configuration data of the form's component registration,
        /// replacing what was stored there. Returning null makes MVC send an empty response.
        /// </summary>
        public ActionResult AddFormBackground(string formId, string formBackgroundId)
        {
            if (string.IsNullOrEmpty(formId))
                throw new ArgumentNullException("formId");
            if (string.IsNullOrEmpty(formBackgroundId))
                throw new ArgumentNullException("formBackgroundId");

            var backgroundBytes = ServiceHolder.ConfigurationStorageService.GetConfigurationData(ContextHolder.GetCurrentUserContext(), formBackgroundId);
            var data = new BackgroundFormData();
            ObjectGraphSerializer.Deserialize(backgroundBytes, data);
            var result = ObjectGraphSerializer.Serialize(new FormWithBackground(formBackgroundId, data));
            var elementRegistration = ServiceHolder.ConfigurationStorageService.GetByID(ContextHolder.GetCurrentUserContext(), formId);
            ServiceHolder.ConfigurationStorageService.SetConfigurationData(ContextHolder.GetCurrentUserContext(), elementRegistration.ComponentRegistrationId, result);
            return null;
        }

        private ActionResult ShowPage(SilverlightPageViewModel model)
        {
            base.ViewBag.IsMobileRequest = IsMobileRequest;
                
            // The missing-view scan runs only for non-mobile requests with a root. HasAllViews
            // keeps the true value set by FillSilverlightPageViewModel unless the scan clears it.
            if (model.Root != null)
            {
                if (!IsMobileRequest)
                {
                    CheckMissingViews(model);
                }
            }

            PageServiceClient client = new PageServiceClient();
            // A context is created only when the model has none, so one created earlier, for
            // example by PreviewPage with a base context, is kept.
            if (string.IsNullOrWhiteSpace(model.PageContextId))
            {
                model.PageContextId = client.CreatePageContext(ContextHolder.GetCurrentUserContext(), String.Empty, model.FolderId, null, HttpContext.Request.RawUrl);
            }

            // Query-string values come first, then posted form values. A key present in both is
            // sent twice, once from each source.
            List<DataPair> pairs = new List<DataPair>(HttpContext.Request.QueryString.AllKeys.Select(k => 
                new DataPair(k, HttpContext.Request.QueryString[k])));
            pairs.AddRange(HttpContext.Request.Form.AllKeys.Select(k =>
                new DataPair(k, HttpContext.Request.Form[k])));
            client.SetPageParameters(ContextHolder.GetCurrentUserContext(), model.PageContextId, pairs.ToArray());

            return PartialView(ZalvoVia.Mvc.Host.Helpers.Helpers.GetView("~/Areas/HtmlPage/Views/Page/HtmlPageView.cshtml"), model);
        }

        /// <summary>
        /// Walks the root and all its descendants. Each component without a view name clears
        /// HasAllViews and adds its type name, so a type that appears more than once is listed more
        /// than once.
        /// </summary>
        private void CheckMissingViews(SilverlightPageViewModel model)
        {
            List<string> components = new List<string>();
            foreach (IFormComponent formComponent in model.Root.GetChildrenAndSelf<IFormComponent>())
            {
                if (String.IsNullOrEmpty(this.GetViewName(formComponent)))
                {
                    model.HasAllViews = false;
                    components.Add(formComponent.GetType().Name);
                }
            }
            model.MissingViewNames = components.ToArray();
        }

        /// <summary>
        /// Takes the page's stored configuration from the user cache and fills in the
        /// request-specific fields.
        /// </summary>
        internal static SilverlightPageViewModel GetSilverlightPageViewModel(FolderViewData folderData, string pageId, bool isSLPage, string pageName = null, string navigationBehavior = "Default")
        {
            SilverlightPageViewModel silverlightPageViewModel =
                UserSpecificCache.GetPageConfigurationData(pageId);
            return FillSilverlightPageViewModel(silverlightPageViewModel, folderData, pageId, isSLPage, pageName, navigationBehavior);
        }

        /// <summary>
        /// Folder id and view data are set only when folder data is given. Page name and navigation
        /// behaviour are always overwritten, even with null. model.Root must be set, because the
        /// date-range scan below walks it.
        /// </summary>
        internal static SilverlightPageViewModel FillSilverlightPageViewModel(SilverlightPageViewModel model, FolderViewData folderData, string pageId, bool isSLPage, string pageName, string navigationBehavior)
        {
            if (folderData != null)
            {
                model.FolderId = folderData.FolderID;
                model.ViewData = folderData;
            }

            model.PageName = pageName;
            model.NavigationBehaviour = navigationBehavior;
            model.HasAllViews = true;
            model.ConfigurationStorageId = pageId;
            model.IsSLPage = isSLPage;
            // Collects the components that implement IDateRangeAware and have ShowDateRangePicker
            // turned on.
            model.DateRangeAwareComponents = model.Root.GetChildrenAndSelf<IFormComponent>().Where(s => s is IDateRangeAware && (s as IDateRangeAware).ShowDateRangePicker).ToArray();
            return model;
        }

        /// <summary>
        /// Returns every global action header after the mobile filter. AllowGet lets the endpoint
        /// answer GET requests.
        /// </summary>
        public JsonResult GetFilteredGlobalActionsForMobile()
        {
            ActionHeader[] actions =
                ServiceHolder.CommonActionService.GetGlobalActionHeaders(ContextHolder.GetCurrentUserContext(), EntityActionType.All);

            actions = FilterActionsMobile(actions);
            
            return Json(actions, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds a model only to carry the folder's view data into the page filter. It then
        /// replaces Pages and ActionHeaders on the folder data with their mobile-filtered versions
        /// before returning it.
        /// </summary>
        public JsonResult GetFilteredFolderViewDataForMobile(string folderId)
        {
            FolderViewData folderViewData = SessionSpecificCache.GetFolderViewData(folderId);

            SilverlightPageViewModel silverlightPageViewModel = new SilverlightPageViewModel()
            {
                FolderId = folderId,
                PageName = folderViewData.DefaultPageName,
                IsSLPage = false,
                ViewData = folderViewData
            };
           
            folderViewData.Pages = GetFilteredPagesForMobile(silverlightPageViewModel);

            folderViewData.ActionHeaders = FilterActionsMobile(folderViewData.ActionHeaders);

            return Json(folderViewData, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Keeps actions that are neither create nor preview actions, whose HT contains "M", that
        /// allow single actions, and whose Flg has "1" as its third character; the kept actions are
        /// sorted by Name. For example, Flg "101" is kept and "110" is dropped. A null Flg compares
        /// as null and is dropped, and a Flg shorter than three characters makes Substring throw. A
        /// null input returns null rather than an empty array.
        /// </summary>
        public static ActionHeader[] FilterActionsMobile(IEnumerable<ActionHeader> filterActions)
        {
            if (filterActions == null)
                return null;
            return filterActions.Where(action => !action.IsCreateElementAction
                && !action.IsViewElementPreviewAction 
                && action.HT.Contains("M") 
                && action.AllowSingleActions 
                && action.Flg?.Substring(2,1) == "1").OrderBy(s => s.Name).ToArray();
        }

        /// <summary>
        /// Actions other than navigate actions give true. For a navigate action, Ni is split on '|'
        /// and the result is false only when the third segment is "1": "a|b|1" gives false, while
        /// "a|b" gives true.
        /// </summary>
        private static bool IsNotNavigateOnDialog(ActionHeader action)
        {
            NavigateActionHeader navAction = action as NavigateActionHeader;
            if (navAction == null) return true;

            string[] parts = navAction.Ni.Split('|');
            if (parts.Length >= 3)
            {
                return parts[2] != "1";
            }
            return true;
        }
        
        /// <summary>
        /// Keeps the folder's portal pages whose DisplayType contains the user's display type and
        /// that have at least one top-level component (searched recursively through containers)
        /// with a view. Each page is added at most once, because the loop breaks on the first
        /// match.
        /// </summary>
        private ViewPageData[] GetFilteredPagesForMobile(SilverlightPageViewModel silverlightPageViewModel)
        {
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            List<ViewPageData> mobilePages = new List<ViewPageData>();
            if (silverlightPageViewModel.ViewData.Pages != null && silverlightPageViewModel.ViewData.Pages.Length > 0)
            {
                IEnumerable<SilverlightPortalPage> filteredPages = silverlightPageViewModel.ViewData.Pages.OfType<SilverlightPortalPage>().Where(
                    s => s.DisplayType.Contains(userContext.DisplayType));
                foreach (SilverlightPortalPage page in filteredPages)
                {
                    // Each page's own configuration supplies the components; ViewData.Pages is
                    // read from the folder model passed in, since a stored page configuration
                    // carries no ViewData.
                    SilverlightPageViewModel pageModel = UserSpecificCache.GetPageConfigurationData(page.ConfigurationStorageID);
                    if (pageModel.Root != null)
                    {
                        foreach (var child in pageModel.Root.GetChildrenOneLevel<IFormComponent>())
                        {
                            // The lookup finds this page in the same array it was taken from, so
                            // it is the page passed on to be recorded.
                            if (this.HasViewForMobile(child, silverlightPageViewModel.ViewData.Pages.FirstOrDefault(s => s == page), mobilePages,
                                silverlightPageViewModel.ViewData.Pages))
                            {
                                break;
                            }
                        }
                    }
                }
            }

            return mobilePages.ToArray();
        }

        /// <summary>
        /// A failure while loading the folder is rethrown as a business rule exception. A blank id
        /// or a folder that is not found raises a plain exception.
        /// </summary>
        public ActionResult PreviewPage(string pageFolderId, string elementRegistrationId, string basePageContextId = null)
        {
            FolderViewData folderData = null;
            if (!string.IsNullOrWhiteSpace(pageFolderId))
            {
                try
                {
                    folderData = SessionSpecificCache.GetFolderViewData(pageFolderId);
                }
                catch (Exception e)
                {
                    throw new TorveNor.BusinessRuleException(e.Message, e);
                }
            }
            if(folderData == null)
                throw new Exception(string.Format("Folder Not Foung with folderID={0}", pageFolderId));
            var silverlightPageViewModel = GetSilverlightPageViewModel(folderData, elementRegistrationId, false, navigationBehavior: "Window");
            // With a base context, a new page context linked to that base is created here, so
            // ShowPage reuses it instead of creating an unlinked one.
            if (!string.IsNullOrWhiteSpace(basePageContextId))
            {
                var client = new PageServiceClient();
                silverlightPageViewModel.PageContextId = client.CreatePageContext(ContextHolder.GetCurrentUserContext(),
                    string.Empty, silverlightPageViewModel.FolderId, basePageContextId, HttpContext.Request.RawUrl);
            }

            return ShowPage(silverlightPageViewModel);
        }

        /// <summary>
        /// Containers are searched depth-first through their direct children, and the first success
        /// stops the search. A non-container with a view name adds the page to filtered (when a
        /// list is given) and returns true. The recursive call looks the page up again in orignal
        /// and gets the same page, or null when orignal is null.
        /// </summary>
        private bool HasViewForMobile(IFormComponent child, ViewPageData page = null, List<ViewPageData> filtered = null, ViewPageData[] orignal = null)
        {
            if (child is SilverContainerBase)
            {
                foreach (IFormComponent item in child.GetChildrenOneLevel<IFormComponent>())
                {
                    if (this.HasViewForMobile(item, orignal == null ? null : orignal.FirstOrDefault(s => s == page), filtered, orignal))
                    {
                        return true;
                    }
                }
            }
            else
            {
                if (!String.IsNullOrEmpty(this.GetViewName(child)))
                {
                    if(filtered != null)
                        filtered.Add(page);
                    return true;
                }
            }
            return false;
        }
    }
}
