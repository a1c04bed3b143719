/*
 * Bit flags for log severity; All, 0x1f, sets all five level bits.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor
{
	[Flags]
	public enum LogSeverity
	{
		None = 0,
		Debug = 1,
		Info = 2,
		Warn = 4,
		Error = 8,
		Fatal = 16,
		All = 0x1f
	}	
}
