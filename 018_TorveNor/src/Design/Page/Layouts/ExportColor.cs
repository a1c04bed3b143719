/*
 * Serializable colour for exports, held as four int channels. Clone returns a new instance with
 * the same A, R, G and B values, so later edits to the copy leave the source unchanged.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Page.Layouts
{
    [DataContract]
	public sealed class ExportColor
	{
		[DataMember]
		public int A { get; set; }

		[DataMember]
		public int R { get; set; }

		[DataMember]
		public int G { get; set; }

		[DataMember]
		public int B { get; set; }

		public ExportColor Clone()
		{
			var clone = new ExportColor();
			clone.A = this.A;
			clone.R = this.R;
			clone.G = this.G;
			clone.B = this.B;
			return clone;

		}
	}
}
