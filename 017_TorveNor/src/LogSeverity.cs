/*
 * Severity flags; Verbose equals Debug plus Info, and All sets all five bits.
 */
using System;

namespace TorveNor
{
	[Flags]
	public enum LogSeverity
	{
		None = 0x00,
		Debug = 0x01,
		Info = 0x02,
		Verbose = 0x03,
		Warn = 0x04,
		Error = 0x08,
		Fatal = 0x10,
		All = 0x1f
	}
}
