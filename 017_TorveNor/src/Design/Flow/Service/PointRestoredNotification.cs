/*
 * Client event reporting that an edit session was restored to a saved point, carrying prompt
 * display data for the designer. When events for the same session merge, the target takes this
 * event's prompt data, so the most recently merged data wins.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.Design.Flow.Service
{
    [DataContract]
    public class PointRestoredNotification : IPlatformEvent, IMergeableEvent
    {
        public bool CanMergeInto(IMergeableEvent ev) =>
            ev is PointRestoredNotification point && point.SessionId == this.SessionId;

        public void MergeInto(IMergeableEvent ev)
        {
            if(ev is PointRestoredNotification point)
            {
                point.PromptDisplayData = this.PromptDisplayData;
            }
        }

        /// <summary>
        /// Has no DataMember attribute, so the data contract serializer does not write it. Merging
        /// compares it to match events of the same session.
        /// </summary>
        public string SessionId { get; set; }

        [DataMember]
        public DesignerPromptDisplayData PromptDisplayData { get; set; }

        public PointRestoredNotification()
        {

        }
    }
}
