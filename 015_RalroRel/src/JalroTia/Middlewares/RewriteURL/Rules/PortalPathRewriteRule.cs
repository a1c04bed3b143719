using System;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Rewrite;
using Microsoft.AspNetCore.WebUtilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace JalroTia.Middlewares.RewriteURL.Rules
{
    /// <summary>
    /// The portal's own addresses: "/studio/..." (where the login sends designers) is the portal in the
    /// studio mode, and "/{instance}/..." and "/{instance}/{H|StudioH|M|T}/..." (the portal base URL of
    /// each display) are the portal itself. Both are rewritten to the path after the prefix; the studio ones carry
    /// ForceStudio=true, which AuthenticateRequestMiddleware turns into the Force-Studio header. The View Integration
    /// Details URLs "?folderId={id}&amp;action=viewapi" and "?{element type}Id={id}&amp;action=viewapi" go on to
    /// ViewIntegration/ViewIntegrationDetails, the element's id as its componentRegistrationId.
    /// </summary>
    public class PortalPathRewriteRule : ITorsanixRewriteRule
    {
        private static readonly string[] displayPrefixes = { "H", "StudioH", "M", "T" };

        public int Order
        {
            get { return 0; }
        }

        public void ApplyRule(RewriteContext context)
        {
            context.Result = RuleResult.ContinueRules;
            HttpRequest request = context.HttpContext.Request;
            string[] segments = (request.Path.Value ?? string.Empty).Split('/');

            int prefixLength;
            bool studio;
            if (segments.Length > 1 && string.Equals(segments[1], "studio", StringComparison.OrdinalIgnoreCase))
            {
                prefixLength = 1;
                studio = true;
            }
            else if (segments.Length > 1 && string.Equals(segments[1], TorveNor.ServiceLayer.Settings.GetSettings().DefaultInstanceName, StringComparison.OrdinalIgnoreCase))
            {
                prefixLength = segments.Length > 2 && displayPrefixes.Contains(segments[2], StringComparer.OrdinalIgnoreCase) ? 2 : 1;
                studio = prefixLength == 2 && string.Equals(segments[2], "StudioH", StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                return;
            }

            request.Path = "/" + string.Join("/", segments.Skip(prefixLength + 1));
            if (request.Path == "/" && string.Equals(request.Query["action"], "viewapi", StringComparison.OrdinalIgnoreCase))
            {
                request.Path = "/ViewIntegration/ViewIntegrationDetails";
                request.QueryString = request.QueryString.Add("componentRegistrationId", Enum.GetNames(typeof(ElementType)).Select(t => (string)request.Query[t + "Id"]).FirstOrDefault(v => !string.IsNullOrEmpty(v)) ?? string.Empty);
            }
            if (studio)
            {
                var query = QueryHelpers.ParseQuery(request.QueryString.Value);
                query["ForceStudio"] = "true";
                request.QueryString = new QueryBuilder(query).ToQueryString();
            }
        }
    }
}
