/*
 * Connection settings handed to the directory steps: server, account name and password. They are
 * serialized as data members and tagged with designer labels and a display order, with the
 * password marked as password text.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace ActiveDirectory
{
    [DataContract]
    public class ADStepSettings
    {
        public ADStepSettings() { }

        public ADStepSettings(string serverIp, string userName, string pwd)
        {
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
        /// Yields text such as "dc01 as admin"; the password is not part of it.
        /// </summary>
        public override string ToString()
        {
            return ServerIPorName + " as " + User;
        }
    }
}
