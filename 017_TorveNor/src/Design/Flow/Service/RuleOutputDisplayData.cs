/*
 * Serializable display row for one rule output: its index, data name and type, value, mapping text
 * and kind, list flag and display name, all plain settable members with no checks.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service
{
	[DataContract]
	public class RuleOutputDisplayData
	{
		[DataMember]
		public int Index { get; set; }
		[DataMember]
		public string DataDescriptionName { get; set; }
		[DataMember]
		public string DataType { get; set; }
		[DataMember]
		public string Value { get; set; }
		[DataMember]
		public string MappingText { get; set; }
		[DataMember]
		public string MappingType { get; set; }
		[DataMember]
		public bool IsList { get; set; }
		[DataMember]
		public string DisplayName { get; set; }
	}
}
