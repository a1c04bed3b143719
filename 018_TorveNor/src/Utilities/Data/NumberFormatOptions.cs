/*
 * Two-member enum with Description display labels; Default is 0 and so the default value.
 */
using System.ComponentModel;

namespace TorveNor.Utilities.Data
{
	public enum NumberFormatOptions
	{
		[Description("Portal Settings")]
		Default,

		[Description("Custom")]
		Custom
	}
}
