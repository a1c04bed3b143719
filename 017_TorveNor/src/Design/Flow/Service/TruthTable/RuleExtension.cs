/*
 * Serializable reference to a rule by name and id, with the DataDescription used as its anchor
 * data. Each property is a plain accessor over the private field declared just below it.
 */
using System;
using System.Runtime.Serialization;

using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Service.TruthTable
{
	[DataContract]
	public class RuleExtension
	{
		[DataMember]
		public string RuleName
		{
			get { return ruleName; }
			set { ruleName = value; }
		}
		private String ruleName;

		[DataMember]
		public string RuleId
		{
			get { return ruleId; }
			set { ruleId = value; }
		}
		private String ruleId;

		[DataMember]
		public DataDescription AnchorData
		{
			get { return anchorData; }
			set { anchorData = value; }
		}
		private DataDescription anchorData;
	}
}
