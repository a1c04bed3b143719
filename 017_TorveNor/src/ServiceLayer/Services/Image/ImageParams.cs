/*
 * Data-contract value holding an SVG name, a width, a height and an optional color that the
 * constructor leaves null when not given.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Image
{
	[DataContract]
	public struct ImageParams
	{
		[DataMember]
		public string svgName;
		[DataMember]
		public int width;
		[DataMember]
		public int height;
		[DataMember]
		public string color;

		public ImageParams(string svgName, int width, int height, string color = null)
		{
			this.svgName = svgName;
			this.width = width;
			this.height = height;
			this.color = color;
		}
	}
}
