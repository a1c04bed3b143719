using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Utilities.Notification
{
    /// <summary>
    /// An SMTP server mail is sent through: the platform's default one (Settings.xml) or one a
    /// flow step names.
    /// </summary>
    [DataContract]
    [Writable]
    public class SmtpServerSettings
    {
        [DataMember]
        [WritableValue]
        public string ServerAddress { get; set; }

        [DataMember]
        [WritableValue]
        public int Port { get; set; } = 25;

        [DataMember]
        [WritableValue]
        public bool RequiresAuthentication { get; set; }

        [DataMember]
        [WritableValue]
        public bool UseSSL { get; set; }

        [DataMember]
        [WritableValue]
        public string Username { get; set; }

        [DataMember]
        [WritableValue]
        public string Password { get; set; }
    }
}
