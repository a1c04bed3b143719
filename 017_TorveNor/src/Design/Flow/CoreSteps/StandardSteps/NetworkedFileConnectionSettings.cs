/*
 * Holds a server address and login details for a networked file connection as a data contract. All
 * four properties carry DataMember, so all of them take part when the object is serialized or
 * deserialized through contract-based serialization. The class has no logic or checks of its own,
 * so any value, null included, is accepted and kept as given. How the domain prefix and user name
 * are combined is left to the code that reads these settings.
 */
using System.Runtime.Serialization;
using Decisions.TypeSystem.Modeling;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Xml;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.ObjectBuilder;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Utilities.Data;
using TorveNor.Design.Flow.CoreSteps.Step_Configuration;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Data.ORMapper;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    [DataContract]
    public class NetworkedFileConnectionSettings
    {
        [DataMember]
        public string ServerIPOrDNS { get; set; }
        [DataMember]
        public string DomainPrefixForUserName { get; set; }
        [DataMember]
        public string UserName { get; set; }

        /// <summary>
        /// PasswordText tags this value as a password, but it still carries DataMember and is
        /// serialized along with the other settings.
        /// </summary>
        [DataMember]
        [PasswordText]
        public string Password { get; set; }
    }
}
