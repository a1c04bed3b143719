/*
 * Stores a diagram's position, size and stacking order as a serializable record. The parameterless
 * constructor keeps the defaults: left 20, top 20, width 370, height 370, ZIndex 0.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Edit.InputData
{
	[DataContract]
	public record DiagramView
	{
		public DiagramView()
		{

		}

		/// <summary>
		/// Copies the diagram's layout, overriding every default.
		/// </summary>
		internal DiagramView(DataDiagram diagram)
		{
			Left = diagram.Left;
			Top = diagram.Top;
			Width = diagram.Width;
			Height = diagram.Height;
			ZIndex = diagram.ZIndex;
		}

		[DataMember]
		public double Left { get; set; } = 20;
		[DataMember]
		public double Top { get; set; } = 20;
		[DataMember]
		public double Width { get; set; } = 370;
		[DataMember]
		public double Height { get; set; } = 370;
		[DataMember]
		public int ZIndex { get; set; } = 0;
	}
}
