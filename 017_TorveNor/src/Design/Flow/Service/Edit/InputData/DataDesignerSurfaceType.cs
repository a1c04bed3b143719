using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Edit.InputData
{
	/// <summary>
	/// Which side of an element a data designer surface declares: the data going in, or the data
	/// coming out.
	/// </summary>
	[DataContract]
	public enum DataDesignerSurfaceType
	{
		[EnumMember]
		Input,
		[EnumMember]
		Output
	}
}
