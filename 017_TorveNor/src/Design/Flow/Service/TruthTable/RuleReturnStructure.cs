/*
 * Serializable result for one rule data entry: its id and the data pairs returned for it, both
 * plain field-backed properties.
 */
using System;
using System.Runtime.Serialization;

using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Service.TruthTable
{
	[DataContract]
	public class RuleReturnStructure
	{
		[DataMember]
		public String RuleDataId
		{
			get { return ruleDataId; }
			set { ruleDataId = value; }
		}
		private String ruleDataId;

		[DataMember]
		public DataPair[] RuleData
		{
			get { return ruleData; }
			set { ruleData = value; }
		}
		private DataPair[] ruleData;
	}
}
