/*
 * Shared plumbing for the Okta calls. It builds an OktaClient from module settings, which are read
 * again on every access, so setting changes apply to the next call. It turns OktaExceptions into
 * plain exceptions with readable messages, and it collects every page of a list endpoint into one
 * array.
 */
using TorveNor.ServiceLayer;
using Okta.Core;
using Okta.Core.Clients;
using Okta.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Decisions.Okta
{
    public static class OktaUtils
    {
        private const String INVALID_TOKEN_CODE = "E0000011";
        internal static OktaSettings Settings => ModuleSettingsAccessor<OktaSettings>.GetSettings();
        internal const String NOT_FOUND_CODE = "E0000007";

        internal static string OktaURL
        {
            get
            {
                var subdomain = Settings.OktaSubdomain;
                if (subdomain.Contains("."))
                {
                    if (subdomain.Contains("://"))
                        return subdomain;
                    return "https://" + subdomain;
                }
                return "https://" + Settings.OktaSubdomain + ".okta.com";
            }
        }
        
        internal static OktaClient GetOktaClient() => new OktaClient(Settings.ApiToken, new Uri(OktaURL));

        internal static void HandleInvalidTokenExceptions(OktaException ex)
        {
            // Throws only for the invalid-token code; for any other code it returns, so the caller
            // can check for codes such as not found.
            if (ex.ErrorCode == INVALID_TOKEN_CODE) 
                throw new Exception("Error while trying to connect to Okta. Check your subdomain/URL and API token.");
        }
        
        internal static Exception GetReadableException(OktaException ex)
        {
            // Builds messages of the form "Summary (E0000001)". When causes exist it appends ":
            // Cause of error:  a,  b" after it.
            String errorSummary = ex.ErrorSummary + $" ({ex.ErrorCode})";
            if (ex.ErrorCauses != null)
            {
                errorSummary += $":    Cause of error:  {String.Join(",  ", ex.ErrorCauses.Select(x => x.ErrorSummary))}    ";
            }
            return new Exception(errorSummary);
        }

        internal static T[] GetAllPagedResults<T>(ApiClient<T> client) where T : OktaObject
        {
            List<T> results = new List<T>();
            Uri nextPage = null;
            PagedResults<T> currentPage;

            // The first request passes a null next-page Uri to get page one, 100 items per page.
            // The loop stops when IsLastPage is set, holding every result in memory. A failure on
            // any page throws and discards the pages already read.
            do
            {
                try
                {
                    currentPage = client.GetList(nextPage, 100);
                }
                catch (OktaException ex)
                {
                    HandleInvalidTokenExceptions(ex);
                    throw OktaUtils.GetReadableException(ex);
                }                
                results.AddRange(currentPage.Results);
                nextPage = currentPage.NextPage;
            } while (!currentPage.IsLastPage);

            return results.ToArray();
        }
    }
}
