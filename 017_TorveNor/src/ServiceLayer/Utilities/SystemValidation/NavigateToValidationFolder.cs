/*
 * Provides a fixed entity whose single action opens the system validation folder. During
 * initialization it registers itself as the fetcher for its own type, and it answers every fetch
 * with this same instance whatever id is asked for.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;

namespace TorveNor.ServiceLayer.Utilities.SystemValidation
{
    public class NavigateToValidationFolder : IPlatformEntity, IPlatformEntityFetcher, IInitializable
    {
        public string GetEntityShortName()
        {
            return "Navigate To Validation Folder";
        }

        public string GetEntityDescription()
        {
            return null;
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[]
            {
                new NavigateToFolderAction("View Issues", null, null, Constants.SYSTEM_VALIDATION_FOLDER_ID)
            };
        }

        public IPlatformEntity GetPlatformEntity(string id, System.Type type)
        {
            return this;
        }

        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(
                typeof(NavigateToValidationFolder), this);
        }
    }
}
