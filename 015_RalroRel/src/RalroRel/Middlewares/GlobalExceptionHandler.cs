/*
 * Turns an exception caught by ASP.NET Core's exception-handler pipeline into a response, reading
 * the error from IExceptionHandlerPathFeature and logging it before choosing what to send.
 * Framework faults with three error codes, and the session, password-change and null-context
 * exceptions, sign the user out through LogOutOnException and send them to the login page. Any
 * other error goes to ajax callers as a JSON ErrorDetails object. For page requests it becomes the
 * rendered CommonErrorPage view with status 500, or the bare encoded message if rendering fails.
 * The view renderer, portal settings and account service are supplied per request as Invoke
 * parameters.
 */
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using RalroRel.Helpers;
using RalroRel.Models;
using RalroRel.Utilities;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Extensions.Configuration;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Portal;

namespace RalroRel.Middlewares
{
    public class GlobalExceptionHandler
    {
        private readonly RequestDelegate _next;
        Log log = new Log("Exception");
        //this is the HIGHEST handler - it must never allow an exception to throw.   as such I am going to log ALL exceptions

        public GlobalExceptionHandler(RequestDelegate next)
        {
            this._next = next;
        }

        /// <summary>
        /// ASP.NET Core fills every Invoke parameter after HttpContext from dependency injection on
        /// each request, so these services need not be built in the constructor.
        /// </summary>
        public async Task Invoke(
            HttpContext context,
            ViewToStringRenderer viewToStringRenderer,
            PortalSettingsModel portalSettingsModel,
            AccountService accountService)
        {
            IExceptionHandlerPathFeature exceptionFeature = context.Features.Get<IExceptionHandlerPathFeature>();
            var exception = exceptionFeature?.Error;

            // With no recorded error (the feature is missing or its Error is null), the fixed
            // timeout text is written as it is, with no logging and no change to the status code.
            if (exception == null)
            {
                await context.Response.WriteAsync("Sorry, connection timeout error occured. Please contact your system administrator.");
                return;
            }

            // Each exception that gets this far is logged before any branch, so sign-outs and ajax
            // errors are recorded as well.
            log.Exception(exception);

            FaultException<FrameworkFault> frameworkFaultException = exception as FaultException<FrameworkFault>;

            // Framework faults are judged only by their error code; a fault with any other code
            // returns without writing a body.
            if (frameworkFaultException != null)
            {
                await this.OnFrameworkFault(context, frameworkFaultException, accountService);
                return;
            }

            // These three types skip the error page entirely and go straight to sign-out.
            if (exception is TorveNor.ServiceLayer.InvalidUserSessionException
                || exception is TorveNor.ServiceLayer.UserMustChangePassword
                || exception is TorveNor.ServiceLayer.NullContextException //if the context is null then its as if the user is not logged in.
                )
            {
                await LogOutOnException(context, accountService);
                return;
            }

            if (Helpers.Helpers.IsAjaxRequest(context.Request))
            {
                // Description is the full ToString text, stack trace included, flattened to one
                // line: for example "Boom\r\n   at X()" becomes "Boom   at X()".
                string err = exception.ToString().Replace("\r", String.Empty).Replace("\n", String.Empty).Replace(Environment.NewLine, String.Empty);
                // Title is the message without line breaks and with each ' written as \' ;
                // IsSecurityException lets the client treat security failures differently.
                ErrorDetails errorDetails = new ErrorDetails(exception.Message.Replace("\r", String.Empty).Replace("\n", String.Empty).Replace("'", "\\'"), err)
                {
                    IsSecurityException = exception is TorveNor.ServiceLayer.SecurityException
                };

                await context.Response.WriteAsync(Newtonsoft.Json.JsonConvert.SerializeObject(errorDetails));
            }
            else
            {
                PortalSettings portalSettings = portalSettingsModel.PortalSettings;
                // Matches the type name anywhere in the text except at index 0. Processing then
                // stops after setting the redirect.
                if ((exception.ToString().IndexOf("InvalidUserSessionException", StringComparison.OrdinalIgnoreCase) > 0))
                {
                    context.Response.Redirect(context.Request.GetVirtualPath() + "/Account/Logout");
                    return;
                }
                ZalvoVia.Mvc.Host.Areas.HtmlPage.Models.ErrorModel errorModel = new ZalvoVia.Mvc.Host.Areas.HtmlPage.Models.ErrorModel();
                // TimeoutException and any type derived from it get the fixed timeout text instead
                // of their own message.
                if (typeof(System.TimeoutException).IsAssignableFrom(exception.GetType()))
                {
                    errorModel.ErrorMessage = "Sorry, connection timeout error occured. Please contact your system administrator.";
                }
                else
                {
                    // The message is HTML-encoded and then upper-cased, so "Access <denied>"
                    // becomes "ACCESS &LT;DENIED&GT;", and the checks below run against this
                    // upper-case text.
                    errorModel.ErrorMessage = WebUtility.HtmlEncode(exception.Message).ToUpperInvariant();
                }
                // The encoded stack trace always goes into the model; ShowDetails, taken from the
                // portal settings, controls whether the page offers it.
                errorModel.ErrorStackTrace = WebUtility.HtmlEncode(exception.StackTrace);
                errorModel.ShowDetails = portalSettings.ShowDetailLinkOnErrorDialog;
                // The first test is case-sensitive against the upper-cased text; the other two
                // ignore case and count a match only past index 0.
                if (errorModel.ErrorMessage.Contains("DOES NOT HAVE PERMISSIONS TO USE PORTAL")
                    || (errorModel.ErrorMessage.IndexOf("MustChangePassword:You must change your password", StringComparison.InvariantCultureIgnoreCase) > 0)
                    || (errorModel.ErrorMessage.IndexOf("Offline Mode", StringComparison.InvariantCultureIgnoreCase) > 0))
                {
                    errorModel.ShowLogoutButton = true;
                }
                // The status is set before rendering, so the fallback message also goes out as a
                // 500.
                context.Response.StatusCode = 500;


                errorModel.IsServiceAvailable = true;

                string renderedMessage;
                try
                {
                    renderedMessage = viewToStringRenderer.Render("/Views/Shared/CommonErrorPage.cshtml", errorModel);
                }
                catch (Exception renderException)
                {
                    // This handler must not throw: without its error page the (encoded) message is
                    // the answer.
                    log.Exception(renderException);
                    renderedMessage = errorModel.ErrorMessage;
                }
                // Set after the try block so the rendered page and the fallback text are both sent
                // as HTML.
                context.Response.ContentType = "text/html";
                await context.Response.WriteAsync(renderedMessage);
            }
        }

        /// <summary>
        /// Each of the three codes first gets its own debug line and then the same sign-out; other
        /// codes write nothing to the response.
        /// </summary>
        public async Task OnFrameworkFault(HttpContext context, FaultException<TorveNor.ServiceLayer.Utilities.FrameworkFault> frameworkFault, AccountService accountService)
        {
            if (frameworkFault.Detail.ErrorCode == 30110)
            {
                log.Debug("Must Change Password, we are signing it out: {0}", frameworkFault.Detail.ToString());
            }

            if (frameworkFault.Detail.ErrorCode == 30003)
            {
                log.Debug("Invalid Session, we are signing it out: {0}", frameworkFault.Detail.ToString());
            }
            if (frameworkFault.Detail.ErrorCode == 30000)
            {
                log.Debug("Null User Context, we are signing it out: {0}", frameworkFault.Detail.ToString());
            }

            if (frameworkFault.Detail.ErrorCode == 30110 ||
                frameworkFault.Detail.ErrorCode == 30003 ||
                frameworkFault.Detail.ErrorCode == 30000)
            {
                await LogOutOnException(context, accountService);
            }
        }

        private async Task LogOutOnException(HttpContext context, AccountService accountService)
        {
            string sessionId = string.Empty;
            if (context.User.Identity.IsAuthenticated)
            {
                // An unauthenticated user keeps the empty string, and a missing claim gives null,
                // so the check below treats both in the same way.
                sessionId = context.User.Claims.FirstOrDefault(t => t.Type == "SessionId")?.Value;
            }

            // The server session is ended before the local cookie is removed, and only when a
            // SessionId was found; the redirect below happens either way.
            if (!string.IsNullOrEmpty(sessionId))
            {
                //the session may already be logged out.
                accountService.Logout(new TorveNor.ServiceLayer.Utilities.SessionUserContext() { SessionValue = sessionId }); // Ensure that is invalidates
                await context.SignOutAsync("Cookies");
            }

            // If the request is an ajax request we need to send a javascript redirect to the login page
            if (Helpers.Helpers.IsAjaxRequest(context.Request))
            {
                await context.Response.WriteAsync("<script>window.location='" + context.Request.GetVirtualPath() + "/account/login'</script>");
            }
            else
            {
                // Page requests get a redirect response instead of a body.
                context.Response.Redirect(context.Request.GetVirtualPath() + "/Account/Login");
            }
        }
    }

    /// <summary>
    /// Shape of the JSON sent to ajax callers; Newtonsoft writes its three properties under their
    /// own names: Title, Description and IsSecurityException.
    /// </summary>
    public class ErrorDetails
    {
        public ErrorDetails(string title, string description)
        {
            Title = title;
            Description = description;
        }

        public string Title { get; set; }
        public string Description { get; set; }
        public bool IsSecurityException { get; set; }
    }
}
