/*
 * Update notification for one rule table header, carrying the header id and its display data. Send
 * builds it from a header and pushes it to the client session that edits the header's rule,
 * returning without sending when no such session exists.
 */
using System.Runtime.Serialization;
using TorveNor;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.RuleTable;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.Design.Flow.Service
{
	[DataContract]
	public class RuleTableHeaderNotification : RuleServiceNotification
	{
		[DataMember]
		public string HeaderId { get; private set; }

		[DataMember]
		public RuleTableHeaderDisplayData DisplayData { get; set; }

		public RuleTableHeaderNotification(string ruleId, string headerId, RuleServiceNotificationType notificationType)
			: base(ruleId, notificationType)
		{
			HeaderId = headerId;
		}

		public static void Send(RuleTableHeader header)
		{
			string ruleSessionId;
			if (BaseEditService<Rule, RuleStep>.FlowSessionExists(header.Rule, out ruleSessionId) == false)
				return;

			ClientEventsService.SendEvent(ruleSessionId, new RuleTableHeaderNotification(header.Rule.Id, header.Id, RuleServiceNotificationType.Update)
			{
				DisplayData = new RuleTableHeaderDisplayData(header)
			});
		}
	}
}
