/*
 * Holds one name/value pair taken from an Okta profile's unmapped properties. OktaUser builds
 * these from the SDK profile, and OktaUserProfile writes them back with SetProperty.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;

namespace Decisions.Okta
{
    [Writable]
    [DataContract]
    public class CustomAttribute
    {
        [WritableValue]
        [DataMember]
        public string Name
        {
            get; set;
        }
        
        [WritableValue]
        [DataMember]
        public string Value
        {
            get; set;
        }
        public override string ToString()
        {
            return this.Name + " : " + this.Value;
        }
    }
}
