/*
 * Sets whether a rule shows both true and false outputs or only true. It is read through
 * IRuleBehavior.OutputVisibility.
 */
using System.ComponentModel;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow
{
	public enum RuleOutputVisibility
	{
		[ Description( "True and False" )]
		TrueAndFalse,
		[ Description( "True Only" )]
		TrueOnly,		
	}
}
