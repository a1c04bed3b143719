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
	/// Any generic colour that might be used in a given theme
	/// </summary>
	[Writable]
	[System.Runtime.Serialization.DataContractAttribute()]
	public class ThemeColor
	{
		/// <summary>
		/// Given Name for this colour (e.g. #000-Black)
		/// </summary>
		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string Name { get; set; }

		/// <summary>
		/// Hex Value for this colour (e.g. #000)
		/// </summary>
		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string Color { get; set; }

		/// <summary>
		/// Original hex color before any casting
		/// </summary>
		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string OriginalColor { get; set; }
	}
}
