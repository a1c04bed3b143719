/*
 * Holds the serializable fields of an outgoing email; SendPortalUrlAction.Process requires To,
 * copies Subject and copies only the non-empty bodies.
 */
using System.CodeDom.Compiler;
using System.Runtime.Serialization;

using TorveNor.Data.DataTypes;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class SimpleEmail
    {
        [DataMember]
        public string To { get; set; }

        [DataMember]
        public string Subject { get; set; }

        [DataMember]
        public string TextBody { get; set; }

        [DataMember]
        public string HtmlBody { get; set; }

        [DataMember]
        public FileData[] Attachments { get; set; }
	}
}
