/*
 * Storable, serializable pair of personalization scope settings. A new instance starts with Scope
 * set to Part and UserScope set to User by the constructor.
 */
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Page.Personalization
{
    [DataContract, Writable]
    public class PersonalizationScopeDef
    {
        public PersonalizationScopeDef()
        {
            Scope = PersonalizationScope.Part;
            UserScope = PersonalizationUserScope.User;
        }

        [DataMember, WritableValue]
        public PersonalizationScope Scope { get; set; }

        [DataMember, WritableValue]
        public PersonalizationUserScope UserScope { get; set; }
    }
}
