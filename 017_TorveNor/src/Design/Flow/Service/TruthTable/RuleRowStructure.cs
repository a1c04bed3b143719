/*
 * Serializable row pairing a rule data id with an array of RuleStructure cells, which add column
 * position and verb details.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.TruthTable
{
	[DataContract]
	public class RuleRowStructure
	{
		[DataMember]
		public String RuleDataId
		{
			get { return ruleDataId; }
			set { ruleDataId = value; }
		}
		private String ruleDataId;

		[DataMember]
		public RuleStructure[] RuleData
		{
			get { return ruleData; }
			set { ruleData = value; }
		}
		private RuleStructure[] ruleData;
	}
}
