/*
 * Base exception filter for MVC actions. When the exception is a FaultException<FrameworkFault>,
 * the subclass first gets to handle it through OnFrameworkFault. Otherwise, or if the subclass
 * declines, the exception is marked handled and PageController runs directly, with CommonErrorPage
 * chosen for normal requests and AjaxErrorHandling for AJAX ones.
 */
using System;
using System.ServiceModel;
using System.Web.Mvc;
using System.Web.Routing;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers;
using TorveNor;
using TorveNor.ServiceLayer.Utilities;

namespace ZalvoVia.Mvc.Host.Filters
{
    public abstract class HandleWelnoNoFrameworkFault : FilterAttribute, IExceptionFilter
    {
        public abstract bool OnFrameworkFault(ExceptionContext filterContext,FaultException<FrameworkFault> frameworkFault);

        void IExceptionFilter.OnException(ExceptionContext filterContext)
        {
            if ((filterContext.Exception is FaultException<FrameworkFault>))
            {
                var faultException = (FaultException<FrameworkFault>) filterContext.Exception;
                // A true return means the subclass has already set its own result, so the generic
                // error handling is skipped.
                if (OnFrameworkFault(filterContext, faultException)) return;
            }
            this.HandleError(filterContext);
        }

        protected void HandleError(ExceptionContext filterContext)
        {
            filterContext.ExceptionHandled = true;

            var routeData = new RouteData();
            // The exception and the child-action flag travel as route values so the error action
            // can read them.
            routeData.Values.Add("exception", (object) filterContext.Exception);
            routeData.Values.Add("isChildAction", (object) filterContext.IsChildAction);
         
            if(!filterContext.HttpContext.Request.IsAjaxRequest())
            {
                //Routing error action
                routeData.Values.Add("controller", "Page");
                routeData.Values.Add("action", "CommonErrorPage");
            }
            else if (filterContext.HttpContext.Request.IsAjaxRequest())
            {
                filterContext.ExceptionHandled = true;
                routeData.Values.Add("controller", "Page");
                routeData.Values.Add("action", "AjaxErrorHandling");
            }

            IController errorController = new PageController();
            // The error controller runs inside the current HttpContext rather than through a
            // redirect.
            errorController.Execute((System.Web.Routing.RequestContext)new RequestContext(filterContext.HttpContext, routeData));
        }
    }
}
