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
	/// A single colour transition within a theme gradient
	/// </summary>
	[Writable]
	[System.Runtime.Serialization.DataContractAttribute()]
	public class ThemeGradientBreak
	{
		/// <summary>
		/// The percentage of the width / height you would like this transition to take place
		/// </summary>
		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute()]
		public double Offset { get; set; }

		/// <summary>
		/// Colour that should appear at the given offset (hex)
		/// </summary>
		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string Color { get; set; }
	}
}
