using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Support
{
    /// <summary>
    /// A support request sent from the support chat.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SupportChatTicket
    {
        [DataMember]
        public string ChannelId { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string Subject { get; set; }

        [DataMember]
        public string Message { get; set; }
    }
}
