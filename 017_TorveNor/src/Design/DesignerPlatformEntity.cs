/*
 * Wraps an ElementRegistration so it can be handed out as an IPlatformEntity, passing requests for
 * the short name and description straight through to the registration.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design
{
    public class DesignerPlatformEntity : IPlatformEntity
    {
        private ElementRegistration data;

        public DesignerPlatformEntity(ElementRegistration data)
        {
            this.data = data;
        }

        public string GetEntityShortName()
        {
            return data.GetEntityShortName();
        }

        public string GetEntityDescription()
        {
            return data.GetEntityDescription();
        }

        /// <summary>
        /// Returns an empty array whatever the user context or requested action types, so callers
        /// get no actions for this entity.
        /// </summary>
        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[0];
        }
    }
}
