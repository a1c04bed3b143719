/*
 * Serializable row of column edits, carrying its order position and an array of column entries.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.TruthTable
{
	[DataContract]
	public class RuleEditStructureList
	{
		[DataMember]
		public Int32 RowOrder { get; set; }
		[DataMember]
		public RuleEditStructure[] ColumnData { get; set; }
	}
}
