/*
 * Data-contract event payload that pairs a rule step id with that step's action display data; both
 * members start null until set.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service
{
	[DataContract]
	public class RuleActionChangeNotification : IPlatformEvent
	{
		public RuleActionChangeNotification() { }

		[DataMember]
		public string RuleStepId { get; set; }
		[DataMember]
		public RuleActionDisplayData ActionData { get; set; }
	}
}
