/*
 * Toolbox item kinds, marked DataContract and EnumMember so data contract serialization includes
 * each value.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
	[DataContract]
	public enum FlowStepToolboxItemType
	{
		[EnumMember]
		Step,
		[EnumMember]
		Form,
		[EnumMember]
		Flow,
		[EnumMember]
		Rule,
		[EnumMember]
		Report
	}
}
