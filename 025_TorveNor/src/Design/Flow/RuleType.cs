using System;
using System.ComponentModel;
using TorveNor.ServiceLayer;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow
{
	/// <summary>
	/// Defines the different types of rules provided to the user.
	/// </summary>
	public enum RuleType
	{
		[Description("Logical Rule")]
		LogicalRule,
		[Description("Data Return Rule (Single)")]
		DataReturnRule,
		[Description( "Action Rule" )]
		ActionRule,
		/// <summary>
		/// The descriptions are display names. The two multiple-data types differ by returning a
		/// composite type or plain values.
		/// </summary>
		[ Description( "Data Return Rule (Multiple, Composite Type)" )]
		MultipleDataRule,
		[ Description( "Data Return Rule (Multiple)" )]
		MultipleDataRuleValueOutput
	}
}
