/*
 * Checks the force parameters in a fixed priority and turns the winner into the numeric form of
 * its DisplayType, which is written into the query. Without a force parameter, an explicit
 * ContextDisplayType query value is used as it is. Either value goes to AddCookie, and every path
 * ends with ContinueRules so the rules after this one still run.
 */
using System;
using TorveNor.ServiceLayer.Services.Folder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Rewrite;
using Microsoft.AspNetCore.WebUtilities;
using RalroRel.Helpers;

namespace JalroTia.Middlewares.RewriteURL.Rules
{
    /// <summary>
    /// Turns the force mode parameters (?ForceMobile=true, ?ForceTablet=true, ?ForceHTML=true,
    /// ?ForceNoSL=true, ?ForceSL=true) into the ContextDisplayType parameter that ContextHolder reads,
    /// and keeps the chosen display type in the ContextDisplayType cookie for the next requests.
    /// </summary>
    public class SetForceModeParameterRule : IStandAloneRewriteRule
    {
        public const string FORCE_SL_PARAMETER = "ForceSL";
        public const string FORCE_MOBILE_PARAMETER = "ForceMobile";
        public const string FORCE_TABLET_PARAMETER = "ForceTablet";
        public const string FORCE_NO_SL_PARAMETER = "ForceNoSL";
        public const string FORCE_HTML_PARAMETER = "ForceHTML";

        public int Order
        {
            get { return 0; }
        }

        public void ApplyRule(RewriteContext context)
        {
            HttpRequest request = context.HttpContext.Request;
            DisplayType? forcedType = null;

            // force no-sl always wins.
            if (IsSet(request, FORCE_NO_SL_PARAMETER) || IsSet(request, FORCE_HTML_PARAMETER))
                forcedType = DisplayType.Html;
            else if (IsSet(request, FORCE_MOBILE_PARAMETER))
                forcedType = DisplayType.HtmlMobile;
            else if (IsSet(request, FORCE_TABLET_PARAMETER))
                forcedType = DisplayType.HtmlTablet;
            else if (IsSet(request, FORCE_SL_PARAMETER))
                forcedType = DisplayType.Silverlight;

            // Format "d" gives the enum's number, not its name. Casting StringValues gives null
            // when the key is absent and a comma-joined string when it repeats.
            string displayTypeString = forcedType?.ToString("d") ?? (string)request.Query[ContextHolder.CONTEXT_DISPLAY_TYPE];
            // Neither source gave a value, so nothing is rewritten and no cookie is written.
            if (string.IsNullOrEmpty(displayTypeString))
            {
                context.Result = RuleResult.ContinueRules;
                return;
            }

            if (forcedType != null)
            {
                // Assigning the key replaces any ContextDisplayType already in the query, so a
                // forced type beats an explicit one.
                var query = QueryHelpers.ParseQuery(request.QueryString.Value);
                query[ContextHolder.CONTEXT_DISPLAY_TYPE] = displayTypeString;
                request.QueryString = new QueryBuilder(query).ToQueryString();
            }

            context.HttpContext.AddCookie(ContextHolder.CONTEXT_DISPLAY_TYPE, displayTypeString);
            context.Result = RuleResult.ContinueRules;
        }

        private static bool IsSet(HttpRequest request, string parameter)
        {
            // Only "true" in any letter case counts; "1", "yes" or a repeated parameter do not.
            return string.Equals(request.Query[parameter], "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
