using System;

namespace TorveNor.Design.Flow
{
	/// <summary>
	/// Indicates that the path can be shown by the debugger.
	/// <remarks>Flags</remarks>
	/// </summary>
	[Flags]
	public enum RuleOutputVisibility
	{
		/// <summary>
		/// Bit values: True = 1, False = 2, MissingData = 4, so TrueAndFalse = 3 and All = 7.
		/// </summary>
		TrueAndFalse = (1 << (int)RuleOutputPath.True) + (1 << (int)RuleOutputPath.False),
		TrueOnly = (1 << (int)RuleOutputPath.True),
		FalseOnly = (1 << (int)RuleOutputPath.False),
        MissingData = (1 << (int)RuleOutputPath.MissingData),
        All = (1 << (int)RuleOutputPath.True) + (1 << (int)RuleOutputPath.False) +(1 << (int)RuleOutputPath.MissingData)
    }
}
