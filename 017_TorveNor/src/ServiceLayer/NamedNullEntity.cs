using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// Stands in for an entity that could not be found: it shows the given name and offers no
    /// actions, so callers of an entity fetcher never receive null.
    /// </summary>
    [DataContract]
    public class NamedNullEntity : IPlatformEntity
    {
        public NamedNullEntity()
        {
        }

        public NamedNullEntity(string name)
        {
            this.Name = name;
        }

        [DataMember]
        public string Name { get; set; }

        public string GetEntityShortName()
        {
            return Name;
        }

        public string GetEntityDescription()
        {
            return Name;
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[0];
        }
    }
}
