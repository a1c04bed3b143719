/*
 * Keeps one shared instance whose public list maps service URLs to component registration ids, and
 * converts service reference types to and from their display text. The list is assigned from
 * outside, so it stays null until something fills it; as a list of pairs it can hold the same URL
 * more than once.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.Data;

namespace TorveNor.Design
{
    public sealed class ElementRegistrationServiceUrlHelper
    {
        private static ElementRegistrationServiceUrlHelper _elementRegistrationServiceUrlHelper;
        private static readonly object Mutex = new object();
        public List<KeyValuePair<string, string>> ServiceUrlToComponentRegistrationIdMap;

        private ElementRegistrationServiceUrlHelper()
        {
        }

        public static ElementRegistrationServiceUrlHelper Instance()
        {
            // The lock makes the null check and the first creation one step, so concurrent first
            // callers all receive the same instance.
            lock (Mutex) return _elementRegistrationServiceUrlHelper ?? (_elementRegistrationServiceUrlHelper = new ElementRegistrationServiceUrlHelper());
        }

        public static string[] GetServiceReferenceTypes(IntegrationType integrationType)
        {
            // UiOrForm integrations are offered only IdOrPath, Id and Path; every other
            // integration type also gets Url.
            var serviceReferenceTypes =
                integrationType != IntegrationType.UiOrForm
                    ? new[]
                        {
                            ServiceReferenceType.IdOrPath, ServiceReferenceType.Id, ServiceReferenceType.Path,
                            ServiceReferenceType.Url
                        }
                    : new[]
                        {
                            ServiceReferenceType.IdOrPath, ServiceReferenceType.Id, ServiceReferenceType.Path
                        };

            return
                serviceReferenceTypes.Select(
                    srt => DisplayTextUtils.GetTextForEnum(srt)).ToArray();
        }

        public static ServiceReferenceType GetServiceReferenceTypeFromDisplayText(string displayText)
        {
            switch (displayText)
            {
                case "Id":
                    return ServiceReferenceType.Id;
                case "Path":
                    return ServiceReferenceType.Path;
                case "Url":
                    return ServiceReferenceType.Url;
                case "Id Or Path":
                    return ServiceReferenceType.IdOrPath;
                // Any unmatched text, including null, falls back to IdOrPath, the same result as
                // the "Id Or Path" text.
                default:
                    return ServiceReferenceType.IdOrPath;
            }
        }
    }
}
