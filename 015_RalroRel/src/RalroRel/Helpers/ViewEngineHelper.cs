using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.ViewEngines;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.ViewFeatures;

namespace RalroRel.Helpers
    {
    public class ViewEngineHelper
        {
        private readonly ICompositeViewEngine compositeViewEngine;

        public ViewEngineHelper(ICompositeViewEngine compositeViewEngine)
            {
            this.compositeViewEngine = compositeViewEngine;
            }

        /// <summary>
        /// Searches by name with an empty action context. isMainPage is passed to the engine as is, and
        /// only the success flag is returned.
        /// </summary>
        public bool IsViewAvailable(string viewName, bool isMainPage)
            {
            var actionContext = new ActionContext(new DefaultHttpContext(), new RouteData(), new ControllerActionDescriptor());
            return compositeViewEngine.FindView(actionContext, viewName, isMainPage).Success;
            }
        }
    }
