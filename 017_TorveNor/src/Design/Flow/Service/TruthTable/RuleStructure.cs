/*
 * Column cell extending RuleEditStructure with column index, anchor data name and verb text,
 * serialized alongside the base members.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.TruthTable
{
	[DataContract]
	public class RuleStructure : RuleEditStructure
	{
		[DataMember]
		public Int32 ColumnIndex { get; set; }
		[DataMember]
		public String AnchorDataName { get; set; }
		[DataMember]
		public String VerbInfo { get; set; }
	}
}
