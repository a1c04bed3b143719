/*
 * Product families; the last three are Obsolete, so using them draws compiler warnings.
 */
using System;

namespace TorveNor
{
	public enum ProductFamily
	{
		Rule,
		Workflow,
		StandardProduction,
		NonProduction,
		Enterprise,
		Development,
		UnlimitedDevelopment,
		Repository,
		Personal,
		[Obsolete]
		Decisions,
		[Obsolete]
		HL7Flow,
		[Obsolete]
		UnlimitedDevelopmentServer
	}
}
