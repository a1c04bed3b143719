using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Properties;
using Decisions.OAuth;
using Microsoft.OData.Client;
using System;
using System.Reflection;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference {
    /// <summary>
    /// Base for the steps on one entity set (or singleton) of an OData service reference: finds the
    /// reference, the assembly generated for it and the entity type, and creates the service
    /// context the requests go through.
    /// </summary>
    [Writable]
    public abstract class BaseODataStep : BaseFlowAwareStep {
        [WritableValue]
        protected string serviceRefId;
        [WritableValue]
        protected string entitySetName;

        private ExternalODataServiceReference serviceRef;

        protected BaseODataStep() {
        }

        protected BaseODataStep(string serviceRefId, string entitySetName) {
            this.serviceRefId = serviceRefId;
            this.entitySetName = entitySetName;
        }

        public abstract string StepName { get; }

        [PropertyHidden]
        public string EntitySetName {
            get {
                return entitySetName;
            }
        }

        /// <summary>
        /// Loaded once per step instance; null when no reference has that id.
        /// </summary>
        protected ExternalODataServiceReference ServiceRef {
            get {
                if (serviceRef == null && !string.IsNullOrEmpty(serviceRefId)) {
                    serviceRef = new ORM<ExternalODataServiceReference>().Fetch(serviceRefId);
                }
                return serviceRef;
            }
        }

        /// <summary>
        /// Whether the reference's "always cross company" option applies to this kind of step.
        /// </summary>
        protected virtual bool StepTypeAllowsCrossCompany => true;

        /// <summary>
        /// The assembly generated for the service; null when the reference is missing.
        /// </summary>
        protected Assembly FindAssembly() {
            return ServiceRef?.GetAssembly();
        }

        /// <summary>
        /// The entity type of the step's entity set; null when the reference, its assembly or the
        /// set cannot be found.
        /// </summary>
        protected Type FindEntityType() {
            Assembly assembly = FindAssembly();
            if (assembly == null || string.IsNullOrEmpty(this.EntitySetName)) {
                return null;
            }
            return ODataUtility.FindEntitySetInAssembly(assembly, this.EntitySetName)?.GetEntityType();
        }

        /// <summary>
        /// A context of the generated container type on the service's URL. Requests carry the
        /// reference's OAuth token when it has one, and ask for all companies when the reference
        /// always works cross company and the step allows it.
        /// </summary>
        protected DataServiceContext CreateContainer(Type containerType) {
            ExternalODataServiceReference reference = this.ServiceRef;
            DataServiceContext container = (DataServiceContext)Activator.CreateInstance(containerType, new Uri(reference.Url));

            if (!string.IsNullOrEmpty(reference.TokenId)) {
                OAuthToken token = new ORM<OAuthToken>().Fetch(reference.TokenId);
                if (token == null) {
                    throw new LoggedException($"OAuth token {reference.TokenId} of {reference.EntityName} not found");
                }
                container.SendingRequest2 += (sender, e) => e.RequestMessage.SetHeader("Authorization", "Bearer " + token.TokenData);
            }

            if (reference.AlwaysCrossCompany && StepTypeAllowsCrossCompany) {
                container.BuildingRequest += (sender, e) => {
                    UriBuilder builder = new UriBuilder(e.RequestUri);
                    builder.Query = string.IsNullOrEmpty(builder.Query) ? "cross-company=true" : builder.Query.TrimStart('?') + "&cross-company=true";
                    e.RequestUri = builder.Uri;
                };
            }

            return container;
        }
    }
}
