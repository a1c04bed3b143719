/*
 * Static checks for a service URL property, each returning either an array with one Fatal,
 * breaking issue tied to ServiceUrl or an empty array when the check passes. One check restricts
 * the characters used, one requires the URL to be unique among registrations, and one requires a
 * URL when the reference type is Url.
 */
using TorveNor.Design;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;


namespace TorveNor.Utilities.validation.Rules
{
    public class UrlValidationRules
    {
        public static ValidationIssue[] RunPartialUrlRule(string partialUrl)
        {
            List<ValidationIssue> validationIssues = new List<ValidationIssue>();

            if (!String.IsNullOrEmpty(partialUrl))
            {
                // The first group greedily takes the leading run of allowed characters and the
                // second captures everything from the first other character, so the pattern always
                // matches and a non-empty second group marks failure; for example api/v1 passes
                // while api?v=1 fails at the question mark.
                Regex regex = new Regex(@"^([0-9a-zA-Z-._~/]*)(.*)", RegexOptions.Compiled);
                var match = regex.IsMatch(partialUrl);
                if (match)
                {
                    if (!string.IsNullOrEmpty(regex.Match(partialUrl).Groups[2].Value))
                    {
                        ValidationIssue vi = new ValidationIssue(Translation.Translate("Property") + " Service Url is not a valid Partial URL. Characters allowed are " + Translation.Translate("'0-9', 'A-Z', 'a-z', '.', '_', '~', '/'") + ".", "", BreakLevel.Fatal) { IsBreakingIssue = true, ReferenceProperty = "ServiceUrl" };
                        validationIssues.Add(vi);
                    }
                }
            }

            return validationIssues.ToArray();
        }

        public static ValidationIssue[] RunUniqueUrlRule(string serviceUrl, string componentRegistrationId)
        {
            List<ValidationIssue> validationIssues = new List<ValidationIssue>();

            // An empty URL is not checked for uniqueness; the registration id is passed with the
            // URL to the uniqueness check.
            if (!String.IsNullOrEmpty(serviceUrl))
            {
                if (!ElementRegistration.IsServiceUrlUnique(serviceUrl, componentRegistrationId))
                {
                    ValidationIssue vi = new ValidationIssue(Translation.Translate("Property") + " Service Url " + Translation.Translate("must be unique") + ".", "", BreakLevel.Fatal) { IsBreakingIssue = true, ReferenceProperty = "ServiceUrl" };
                    validationIssues.Add(vi);
                }
            }

            return validationIssues.ToArray();
        }

        public static ValidationIssue[] RunEmptyPartialUrlRule(string partialUrl, TorveNor.Design.ServiceReferenceType serviceReferenceType)
        {
            List<ValidationIssue> validationIssues = new List<ValidationIssue>();

            // Only the Url reference type requires a value; an empty URL with any other type
            // produces no issue.
            if (String.IsNullOrEmpty(partialUrl) && serviceReferenceType == ServiceReferenceType.Url)
            {
                ValidationIssue vi = new ValidationIssue(Translation.Translate("Property") + " Service Url " + Translation.Translate("must be specified if the ") + "Service Reference Type " + Translation.Translate("is ") + " Url.", "", BreakLevel.Fatal) { IsBreakingIssue = true, ReferenceProperty = "ServiceUrl" };
                validationIssues.Add(vi);
            }

            return validationIssues.ToArray();
        }
    }
}
