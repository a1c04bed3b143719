using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// Base for actions on one element registration: the registration is the entity the action is
    /// invoked on, so its handlers receive its id through InvokeEntityId.
    /// </summary>
    [DataContract]
    public abstract class RegistrationElementAction : BaseActionType
    {
        protected RegistrationElementAction(string name, string description, string category, string elementRegistrationId)
            : base(name, description, category)
        {
            this.InvokeEntityId = elementRegistrationId;
            this.InvokeEntityType = typeof(ElementRegistration).FullName;
        }
    }
}
