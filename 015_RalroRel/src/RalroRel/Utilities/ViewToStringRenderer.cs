using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Routing;
using System;
using System.IO;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Mvc.ViewFeatures.Buffers;
using Microsoft.AspNetCore.Mvc.Abstractions;

namespace RalroRel.Utilities
{
    public class ViewToStringRenderer
    {
        private IRazorViewEngine _razorViewEngine;
        private IHttpContextAccessor _httpContextAccessor;
        private ITempDataProvider _TempDataProvider;

        public ViewToStringRenderer(IHttpContextAccessor httpContextAccessor, IRazorViewEngine razorViewEngine, ITempDataProvider TempDataProvider)
        {
            _httpContextAccessor = httpContextAccessor;
            _razorViewEngine = razorViewEngine;
            _TempDataProvider = TempDataProvider;
        }

        /// <summary>
        /// Renders a Razor view synchronously to a string using the current request's HttpContext,
        /// so it must be called during a request.
        /// </summary>
        public string Render<TModel>(string viewPath, TModel model)
        {
            // The path is resolved relative to the app root. isMainPage is false, so no _ViewStart
            // is applied.
            var viewEngineResult = _razorViewEngine.GetView("~/", viewPath, false);
            if (!viewEngineResult.Success)
            {
                throw new InvalidOperationException("Couldn't find view " + viewPath);
            }

            var view = viewEngineResult.View;
            using (var sw = new StringWriter())
            {
                var ctx = new ViewContext(
                    new ActionContext(
                        _httpContextAccessor.HttpContext,
                        _httpContextAccessor.HttpContext.GetRouteData(),
                        new ActionDescriptor()),
                    view,
                    new ViewDataDictionary(
                        new EmptyModelMetadataProvider(),
                        new ModelStateDictionary()){Model=model},
                    new TempDataDictionary(
                        _httpContextAccessor.HttpContext,
                        _TempDataProvider),
                        sw,
                        new HtmlHelperOptions());
                // The async render is blocked on until it finishes, because the writer is read
                // right after and is disposed when the using block ends.
                view.RenderAsync(ctx).GetAwaiter().GetResult();
                return sw.ToString();
            }
        }
    }
}
