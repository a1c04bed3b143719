using TorveNor.Utilities.Serialization;
using TorveNor.Data.ORMapper.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace TorveNor.ServiceLayer.Services.Theme
{
	/// <summary>
	/// Any generic gradient scale that might be used in a given theme
	/// </summary>
	[Writable]
	[System.Runtime.Serialization.DataContractAttribute()]
	public class ThemeGradient
	{
		/// <summary>
		/// Given Name for this gradient
		/// </summary>
		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string Name { get; set; }

		/// <summary>
		/// Specific kind of gradient this is
		/// </summary>
		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute()]
		public ThemeGradientType GradientType { get; set; }

		/// <summary>
		/// Hex Value for this colour (e.g. #000), only used if this is not a gradient
		/// </summary>
		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string Color { get; set; }

		/// <summary>
		/// Starting Coordinates to draw each line, only used if this is a gradient
		/// </summary>
		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string StartPoint { get; set; }

		/// <summary>
		/// Ending Coordinates to draw each line, only used if this is a gradient
		/// </summary>
		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string EndPoint { get; set; }

		/// <summary>
		/// The set of colour transitions to draw, only used if this is a gradient
		/// </summary>
		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute()]
		public ThemeGradientBreak[] Gradients { get; set; }
	}
}
