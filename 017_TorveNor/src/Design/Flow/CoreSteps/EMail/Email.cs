/*
 * Serializable email message made of a header, optional plain-text and HTML bodies, and file
 * attachments, with each stored member marked both for the Writable store and for data-contract
 * serialization. HasBodyText and HasBodyHtml are computed rather than stored, and they report
 * false for null or empty bodies.
 */
using System;
using System.Runtime.Serialization;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.EMail
{
    [Writable]
    [DataContract]
    public class Email
    {
        [WritableValue]
        [DataMember]
        public EmailHeader Header { get; set; }

        public bool HasBodyText
        {
            get { return !String.IsNullOrEmpty(BodyText); }
        }
        [WritableValue]
        [DataMember]
        public string BodyText { get; set; }

        public bool HasBodyHtml
        {
            get { return !String.IsNullOrEmpty(BodyHtml); }
        }
        [WritableValue]
        [DataMember]
        public string BodyHtml { get; set; }
        
        [WritableValue]
        [DataMember]
        public FileData[] Attachments { get; set; }

    }
}
