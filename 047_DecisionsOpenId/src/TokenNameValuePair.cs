/*
 * Holds one name and value pair, the element type of the two token pair inputs that the OpenID
 * login flow declares. Both properties are serialized data members.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Data.ORMapper.SearchConditions;
using TorveNor.Design.ConfigurationStorage;
using System.Security.Authentication;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Configuration;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.Mapping;

namespace Decisions.OpenId
{
    [DataContract]
    [Writable]
    public class TokenNameValuePair
    {
        [DataMember]
        [WritableValue]
        public string Name { get; set; }

        [DataMember]
        [WritableValue]
        public string Value { get; set; }

        /// <summary>
        /// Formats as name:value, showing "(empty)" for a null or empty value; for example, Name
        /// "sub" with an empty Value gives "sub:(empty)". A null Name gives an empty prefix.
        /// </summary>
        public override string ToString()
        {
            return Name + ":" + (string.IsNullOrEmpty(Value) ? "(empty)" : Value);
        }
    }
}
