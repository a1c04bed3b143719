/*
 * Exposes every queue known to the messaging service as a report data source, without flattening
 * related objects into the rows.
 */
using TorveNor.Design.Report;

namespace TorveNor.Data.Messaging
{
    [AutoRegisterReportElement("Message Queues", "Infrastructure")]
    public class MessageQueuesDataSource : ObjectCustomDataSource<IMessageQueue>
    {
        public override object[] GetObjectsForReport()
        {
            var outObjects = MessagingService.AllQueues;
            return outObjects;
        }

        public override bool FlattenRelatedObjects => false;
    }
}
