/*
 * Serializable column edit: the column id plus its values as data pairs.
 */
using System;
using System.Runtime.Serialization;

using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Service.TruthTable
{
	[DataContract]
	public class RuleEditStructure
	{
		[DataMember]
		public String ColumnId { get; set; }
		[DataMember]
		public DataPair[] Values { get; set; }
	}
}
