/*
 * Registers itself in Initialize as the fetcher for ElementRegistrationGenerateServiceIssue and
 * answers every lookup by creating a new issue that holds only the given id.
 */
using System;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Utilities.SystemValidation
{
    public class ElementRegistrationGenerateServiceIssueFetcher
        : IPlatformEntityFetcher, IInitializable
    {      
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            return new ElementRegistrationGenerateServiceIssue
            {
                ElementRegistrationId = id 
            };

        }

        /// <summary>
        /// Lookups for this type reach GetPlatformEntity only after this registration has run.
        /// </summary>
        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(ElementRegistrationGenerateServiceIssue), this);
        }
    }
}
