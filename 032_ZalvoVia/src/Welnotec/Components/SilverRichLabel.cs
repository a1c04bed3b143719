/*
 * Rich text display whose hidden StaticInput override stores a plain flag and skips the base
 * setter's XmlText clearing.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace Welnotec.Components
{
	/// <summary>
	/// For static output
	/// </summary>
	public class SilverRichLabel : SilverRichTextDisplay
	{
		[WritableValue]
		[PropertyHidden]
		public override bool StaticInput { get; set; }
	}
}
