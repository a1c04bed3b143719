/*
 * Assembles entity details from several sources. GetEntityDetails prefers the entity's own details
 * provider and otherwise falls back to PlatformEntityDetails. GetEntityProperties uses reflection
 * to turn attribute-marked properties into display name/value pairs. GetEntityDetailsDto fetches
 * the entity once and then gathers actions, thumbnail, dependencies in both directions, and either
 * custom view data or generic details.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using RenroNix;

namespace TorveNor.ServiceLayer.Services.EntityDetails
{
    public static class PlatformEntityDetailsProvision
    {
        public static PlatformEntityDetails GetEntityDetails(IPlatformEntity entity)
        {
            var provider = entity as IPlatformEntityDetailsProvider;
            if (provider != null)
            {
                return provider.GetDetails();
            }
            return new PlatformEntityDetails(entity);
        }

        /// <summary>
        /// Fetches the entity with its last flag set to false, unlike the details paths, and then
        /// reads its properties.
        /// </summary>
        public static DataPair[] GetEntityProperties(string entityId, string typeName)
        {
            return PlatformEntityDetailsProvision.GetEntityProperties(FolderService.FetchPlatformEntity(entityId, typeName, true, false));
        }

        /// <summary>
        /// The pairs follow the order in which reflection returns the properties. A property whose
        /// conditional attribute is not visible is left out entirely rather than added with an
        /// empty value.
        /// </summary>
        public static DataPair[] GetEntityProperties(IPlatformEntity platformEntity)
        {
            List<DataPair> dataPairs = new List<DataPair>();
            // IsDefined with the base attribute type also matches
            // ConditionalIncludePropertyInEntityDetailsAttribute, so both kinds of property are
            // picked up here.
            var instancePropertyInfos = platformEntity.GetType().GetProperties()?.Where(p => p.IsDefined(typeof (IncludePropertyInEntityDetailsAttribute), false))?.ToArray();
            foreach (var propertyInfo in instancePropertyInfos)
            {
                DataPair dataPair = new DataPair();
                var detailsAttribute =
                    propertyInfo.GetCustomAttribute<IncludePropertyInEntityDetailsAttribute>();
                var visibleDetailsAttribute = detailsAttribute as ConditionalIncludePropertyInEntityDetailsAttribute;

                // A plain attribute always shows its property. A conditional one shows it only
                // when its visibility member is true.
                if (visibleDetailsAttribute == null || visibleDetailsAttribute.GetVisibilityValue(platformEntity))
                {
                    // With no value member named, the property's own value is shown. Otherwise the
                    // named member's text is shown, and that text is "" when the name cannot be
                    // resolved.
                    if (string.IsNullOrEmpty(detailsAttribute.CustomAttributeValue))
                    {
                        dataPair.OutputValue = CultureHelper.ConvertToDisplayText(propertyInfo.GetValue(platformEntity));
                    }
                    else
                    {
                        dataPair.OutputValue = CultureHelper.ConvertToDisplayText(detailsAttribute.GetCustomValue(platformEntity));
                    }

                    // The label is the custom name if one is given, else the property name; either
                    // one goes through SplitCamelCaseString.
                    if (string.IsNullOrEmpty(detailsAttribute.CustomName))
                    {
                        dataPair.Name = StringUtils.SplitCamelCaseString(propertyInfo.Name);
                    }
                    else
                    {
                        dataPair.Name = StringUtils.SplitCamelCaseString(detailsAttribute.CustomName);
                    }

                    dataPairs.Add(dataPair);
                }
            }
            return dataPairs.ToArray();
        }

        /// <summary>
        /// The entity is fetched once here. The actions, thumbnail and dependencies are looked up
        /// separately by typeName and entityId.
        /// </summary>
        public static EntityDetailsDto GetEntityDetailsDto(string entityId, string typeName)
        {
            IPlatformEntity entity = FolderService.FetchPlatformEntity(entityId, typeName, true, true);
            // DependencyFrom lists the targets of the entity's outgoing dependencies, using their
            // To fields. DependencyTo lists the sources of incoming ones, using their From fields.
            // Each entry gets its icon looked up by type and ID.
            var result = new EntityDetailsDto()
            {
                EntityId = entityId,                
                TypeName = typeName,
                ShortTypeName = entity.GetType().Name,                
                LoadValidationIssues = entity is IValidationSource,
                Actions = CommonActionService.Instance.GetActionHeadersForAnyEntity(
                    UserContextHolder.GetCurrent(), 
                    new[] {EntityActionType.Mvc, EntityActionType.MvcMobile}, 
                    typeName, 
                    entityId),
                Thumbnail = FolderService.Instance.GetImageForAnyEntity(UserContextHolder.GetCurrent(), typeName, entityId, EntityImageType.Thumbnail),
                DependencyFrom = ModuleResourceDependency.GetDependenciesFromObject(typeName, entityId)
                    .Select(dependecne => new EntityHeaderDto()
                    {
                        Name = dependecne.ToEntityName, 
                        Icon = FolderService.Instance.GetImageForAnyEntity(UserContextHolder.GetCurrent(), dependecne.ToEntityType, dependecne.ToEntityId, EntityImageType.Icon), 
                        EntityId = dependecne.ToEntityId, 
                        TypeName = dependecne.ToEntityType
                    })
                    .ToArray(),
                DependencyTo = ModuleResourceDependency.GetDependenciesToObject(typeName, entityId)
                    .Select(dependecne => new EntityHeaderDto()
                    {
                        Name = dependecne.FromEntityName,
                        Icon = FolderService.Instance.GetImageForAnyEntity(UserContextHolder.GetCurrent(), dependecne.FromEntityType, dependecne.FromEntityId, EntityImageType.Icon),
                        EntityId = dependecne.FromEntityId,
                        TypeName = dependecne.FromEntityType
                    })
                    .ToArray()
        };

            // Exactly one of CustomViewData and Data is filled, depending on whether the entity
            // supplies its own view.
            var customDetailsProvider = entity as IPlatformEntityDetailsViewProvider;
            if (customDetailsProvider != null)
            {
                result.CustomViewData = customDetailsProvider.GetViewData();
            }
            else
            {
                result.Data = PlatformEntityDetailsProvision.GetEntityDetails(entity);
            }

           

            return result;

        }
    }
}
