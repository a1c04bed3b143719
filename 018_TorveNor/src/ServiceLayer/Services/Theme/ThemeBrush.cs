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
	/// A brush (colour or gradient) applied to a control property in a given theme
	/// </summary>
	[Writable]
	[System.Runtime.Serialization.DataContractAttribute()]
	public class ThemeBrush
	{
		/// <summary>
		/// Category that this brush should be in (e.g. Framework, Application, ClientRuntime)
		/// </summary>
		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string Category { get; set; }

		/// <summary>
		/// What control or component this applies to (e.g. Label, Header)
		/// </summary>
		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string Control { get; set; }

		/// <summary>
		/// What property this colour applies to (e.g. foreground, focus)
		/// </summary>
		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string Property { get; set; }

		/// <summary>
		/// Colour that this brush should be (hex value)
		/// </summary>
		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string Color { get; set; }

		/// <summary>
		/// Gradient for this brush
		/// </summary>
		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string Gradient { get; set; }
	}
}
