/*
 * Exposes entity details as a registered service. Each entry point rejects a null or empty entity
 * ID or type name, then fetches the entity through FolderService or hands the request to
 * PlatformEntityDetailsProvision. The service itself holds no state; Instance resolves it through
 * ServicesHolder.
 */
using System;
using System.ServiceModel;
using System.Web;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;

namespace TorveNor.ServiceLayer.Services.EntityDetails
{
    [RegisterUser]
    [AutoRegisterService("EntityDetailsService", typeof(IEntityDetailsService))]
    public class EntityDetailsService : IEntityDetailsService
    {
        public EntityDetailsService()
        { 
        }
        
        public static IEntityDetailsService Instance
        {
            // ServicesHolder receives a factory, so a new service is created only if none is
            // registered yet.
            get {  return ServicesHolder.GetService<IEntityDetailsService>(() => new EntityDetailsService()); }
        }
        
        public PlatformEntityDetails GetDetailsForEntity(AbstractUserContext userContext, string entityId, string typeName)
        {
            // An empty string is rejected as well, but it is still reported as an
            // ArgumentNullException.
            if (string.IsNullOrEmpty(entityId))
            {
                throw new ArgumentNullException("entityId");
            }
            if (string.IsNullOrEmpty(typeName))
            {
                throw new ArgumentNullException("typeName");
            }

            // The entity decides its own shape if it implements IPlatformEntityDetailsProvider;
            // otherwise the generic details are built.
            return PlatformEntityDetailsProvision.GetEntityDetails(FolderService.FetchPlatformEntity(entityId, typeName, true, true));
        }

        /// <summary>
        /// Works only for entities that implement IValidationSource. Any other entity type makes
        /// the call fail with a business-rule error rather than return an empty result.
        /// </summary>
        public ValidationIssue[] GetValidationIssuesForEntity(AbstractUserContext userContext, string entityId, string typeName)
        {
            if (string.IsNullOrEmpty(entityId))
            {
                throw new ArgumentNullException("entityId");
            }
            if (string.IsNullOrEmpty(typeName))
            {
                throw new ArgumentNullException("typeName");
            }

            var v = FolderService.FetchPlatformEntity(entityId, typeName, true, true) as IValidationSource;
            if (v != null)
            {
                return v.GetValidationIssues();
            }

            // For example, typeName "X" and entityId "7" give the message "entity X with id: 7 -
            // is not a 'IValidationSource'".
            throw new BusinessRuleException("entity " + typeName + " with id: " + entityId + " - is not a 'IValidationSource'");
        }

        public DataPair[] GetEntityProperties(AbstractUserContext userContext, string entityId, string typeName)
        {
            if (string.IsNullOrEmpty(entityId))
            {
                throw new ArgumentNullException("entityId");
            }
            if (string.IsNullOrEmpty(typeName))
            {
                throw new ArgumentNullException("typeName");
            }

            // This overload fetches the entity with a different last flag than the other methods
            // in this class.
            return PlatformEntityDetailsProvision.GetEntityProperties(entityId, typeName);
        }

        public EntityDetailsDto GetEntityDetailsDto(AbstractUserContext userContext, string entityId, string typeName)
        {
            if (string.IsNullOrEmpty(entityId))
            {
                throw new ArgumentNullException("entityId");
            }
            if (string.IsNullOrEmpty(typeName))
            {
                throw new ArgumentNullException("typeName");
            }

            return PlatformEntityDetailsProvision.GetEntityDetailsDto(entityId, typeName);
        }
    }
}
