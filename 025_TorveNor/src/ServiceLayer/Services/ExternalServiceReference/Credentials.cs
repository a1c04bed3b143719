/*
 * Holds a user name and password pair as a data contract, filled either property by property after
 * the parameterless constructor or all at once through the two-argument one.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
    [DataContract]
    [Writable]
    public class Credentials
    {
        [DataMember]
        [WritableValue]
        [PropertyClassification(0, "UserName", "Credentials")]
        public string UserName { get; set; }

        [DataMember]
        [WritableValue]
        [PropertyClassification(1, "Password", "Credentials")]
        [PasswordText]
        public string Password { get; set; }
        
        public Credentials() { }

        /// <summary>
        /// Stores both values exactly as given, with no check for null or empty text.
        /// </summary>
        public Credentials(string userName, string password)
        {
            this.UserName = userName;
            this.Password = password;
        }
    }
}
