/*
 * Connection settings that every step takes: server, account and password. PropertyClassification
 * gives them display labels and positions 0 to 2, and PasswordText marks the password field.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;


namespace ActiveDirectory
{
    [DataContract]
    public class ADStepSettings
    {
        public ADStepSettings() { }

        public ADStepSettings(string serverIp, string userName, string pwd) {
            ServerIPorName = serverIp;
            User = userName;
            Password = pwd;

        }

        [DataMember]
        [PropertyClassification("Server IP or FQDN", 0)]
        public string ServerIPorName { get; set; }

        [DataMember]
        [PropertyClassification("Username", 1)]
        public string User { get; set; }

        [DataMember]
        [PasswordText]
        [PropertyClassification("Password", 2)]
        public string Password { get; set; }

        /// <summary>
        /// Leaves the password out; server "srv" and user "u" give "srv as u".
        /// </summary>
        public override string ToString()
        {
            return this.ServerIPorName + " as " + User;
        }
    }
}
