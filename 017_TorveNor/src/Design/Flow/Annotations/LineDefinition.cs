/*
 * Data contract for one line series of a chart: its segment data plus a label, a color and a
 * width, each a plain serialized property with no validation.
 */
using NorbeTix.UI.Utilities;
using System;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;
using System.Runtime.Serialization;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Annotations
{
	[DataContract]
	public class LineDefinition
	{

		[DataMember]
		public SegmentData[] SegmentData { get; set; }

		private string lineLabel;
		[DataMember]
		public String LineLabel
		{
			get { return lineLabel; }
			set { lineLabel = value; }
		}
		private DesignerColor lineColor;
		[DataMember]        
		public DesignerColor LineColor
		{
			get { return lineColor; }
			set { lineColor = value; }
		}

		private int lineWidth;
		[DataMember]
		public int LineWidth
		{
			get { return lineWidth; }
			set { lineWidth = value; }
		}

		/// <summary>
		/// A null label gives just "Series: ", because string concatenation treats null as empty.
		/// </summary>
		public override string ToString()
		{
			return "Series: " + LineLabel;
		}
	}
}
