/*
 * Serves the designer's HTTP endpoints: it loads a session's serialized designer surface into a
 * page view model and renders it in design mode or as a preview. It can also attach a stored
 * background asset to a form. The user context is read once in the constructor and shared by the
 * actions. Both loading actions funnel forms through ShowFormByViewModel, which builds the
 * component and surface models that the design view renders.
 */
using System;
using RalroRel.Helpers;
using RalroRel.Models;
using RalroRel.Overrides;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using RalroRel.ViewComponents;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.ViewEngines;
using System.Dynamic;
using TorveNor;
using TorveNor.Design.Flow;

namespace RalroRel.Areas.HtmlPage.Controllers
{
    [Authorize]
    [Area("HtmlPage")]
    public class FormDesignerController : Controller
    {
        private readonly ContextHolder contextHolder;
        private readonly AbstractUserContext userContext;
        private readonly FormDesignerService formDesignerService;
        public FormDesignerController(ContextHolder contextHolder, FormDesignerService formDesignerService)
        {
            this.contextHolder = contextHolder;
            this.formDesignerService = formDesignerService;
            // Captured once per controller instance. ShowFormByViewModel reads the context again
            // from contextHolder rather than using this field.
            this.userContext = contextHolder.GetCurrentUserContext();
        }

        [Route("HtmlPage/Page/LoadPageDesignerSurface")]
        public IActionResult LoadPageDesignerSurface(string elementId, string sessionId, bool isForm)
        {
            var model = new SilverlightPageViewModel();
            // Deserialize fills the existing model in place from the bytes stored for this
            // designer session.
            ObjectGraphSerializer.Deserialize(formDesignerService.GetDesignerSurface(userContext, sessionId), model);
            // Renders without preview. The caller's isForm decides whether the component model is
            // flagged as a form or as a page.
            return ShowFormByViewModel(elementId, model, false, false, sessionId, isForm);
        }

        [Route("HtmlPage/Page/ShowDesignPreview")]
        public IActionResult ShowDesignPreview(string elementId, string sessionId, bool isForm)
        {
            var model = new SilverlightPageViewModel();
            ObjectGraphSerializer.Deserialize(formDesignerService.GetDesignerSurface(userContext, sessionId), model);
            // Pages preview through the ShowPage view component with IsInPreviewMode set. Forms
            // preview through the design surface view with showPreview true.
            if (!isForm)
            {
                model.IsInPreviewMode = true;
                PageController.FillSilverlightPageViewModel(model, null, elementId, false, null, "Window");
                return ViewComponent(typeof(ShowPage), model);
            }
            // isForm is left at its default of true, since only forms reach this line.
            return ShowFormByViewModel(elementId, model, true, true, sessionId);
        }

        [Route("HtmlPage/Page/AddFormBackground")]
        public IActionResult AddFormBackground([FromServices] ConfigurationStorageService configurationStorageService, string formId, string formBackgroundId, string sessionId = "")
        {
            // Empty strings are rejected as well as null, and both raise ArgumentNullException.
            if (String.IsNullOrEmpty(formId))
                throw new ArgumentNullException("formId");
            if (String.IsNullOrEmpty(formBackgroundId))
                throw new ArgumentNullException("formBackgroundId");

            var bytes = configurationStorageService.GetConfigurationData(userContext, formBackgroundId);
            var formAsset = new BackgroundFormData();
            ObjectGraphSerializer.Deserialize(bytes, formAsset);

            // The wrapper stores the background id together with its deserialized data, and these
            // bytes replace the form's stored configuration.
            bytes = ObjectGraphSerializer.Serialize(new FormWithBackground(formBackgroundId, formAsset));
            // The bytes are written under the registration's ComponentRegistrationId, not under
            // formId itself.
            ElementRegistration formRegistration = configurationStorageService.GetByID(userContext, formId);
            configurationStorageService.SetConfigurationData(userContext, formRegistration.ComponentRegistrationId, bytes);
            // An empty content response signals completion to the caller.
            return Content("");
        }


        [Route("HtmlPage/Page/ShowFormByViewModel")]
        private IActionResult ShowFormByViewModel(string elementId, SilverlightPageViewModel pvm, bool showPreview = false, bool setData = true, string sessionId = "", bool isForm = true)
        {
            var uc = contextHolder.GetCurrentUserContext();
            // IsPage is always the inverse of IsForm. The background id comes from the
            // deserialized page model.
            var scm = new SilverlightComponentModel(null, null)
            {
                UserContext = uc,
                IsForm = isForm,
                IsPage = !isForm,
                FormId = elementId,
                IsInDesignMode = true,
                IsInPreviewMode = showPreview,
                FormBackgroundId = pvm.FormBackgroundId,
                DesignerSessionId = sessionId
            };

            // Pairs the component settings with the page model so the design view receives both in
            // one object.
            var model = new FormDesignerSurfaceModel
            {
                ComponentModel = scm,
                PageViewModel = pvm
            };
            return View("~/Areas/HtmlPage/Views/Page/DesignFormSurfaceView.cshtml", model);
        }
    }
}
