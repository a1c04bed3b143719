using System.Runtime.Serialization;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.Email
{
    /// <summary>
    /// One mail read from a mailbox by the email response job and handed to the email handlers and
    /// response flows.
    /// </summary>
    [DataContract]
    [Writable]
    public class EmailData
    {
        [DataMember]
        [WritableValue]
        public string From { get; set; }

        [DataMember]
        [WritableValue]
        public string[] To { get; set; }

        [DataMember]
        [WritableValue]
        public string[] Cc { get; set; }

        [DataMember]
        [WritableValue]
        public string[] Bcc { get; set; }

        [DataMember]
        [WritableValue]
        public string Subject { get; set; }

        [DataMember]
        [WritableValue]
        public string Text { get; set; }

        [DataMember]
        [WritableValue]
        public string HtmlText { get; set; }

        [DataMember]
        [WritableValue]
        public FileData[] Attachments { get; set; }
    }
}
