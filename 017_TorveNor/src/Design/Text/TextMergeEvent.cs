/*
 * Serializable platform event reporting that the named property of the text merge with the given
 * id changed. Both values are carried as data members.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.Runtime.Serialization;

namespace TorveNor.Design.Text
{
    [DataContract]
    public sealed class TextMergeEvent : IPlatformEvent
    {
        public TextMergeEvent(string textMergeId, string changedPropertyName)
        {
            this.TextMergeId = textMergeId;
            this.ChangedPropertyName = changedPropertyName;
        }

        [DataMember]
        public string TextMergeId { get; set; }
        
        [DataMember]
        public string ChangedPropertyName { get; set; }
    }
}
