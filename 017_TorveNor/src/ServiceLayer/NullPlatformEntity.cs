using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// Stands in for an entity that is not there: no name, no description and no actions, so
    /// entity fetchers need not return null.
    /// </summary>
    [DataContract]
    public class NullPlatformEntity : IPlatformEntity
    {
        public string GetEntityShortName()
        {
            return string.Empty;
        }

        public string GetEntityDescription()
        {
            return string.Empty;
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[0];
        }
    }
}
