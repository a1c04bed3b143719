/*
 * Client kinds an action can target, each with a readable Description.
 */
using System.ComponentModel;

namespace TorveNor.ServiceLayer.Actions
{
	public enum EntityActionType
	{
		[Description("Silverlight")]
		Silverlight,
		/// <summary>
		/// The explicit 2 shifts the numbering, so CLI is 3, WindowsFormsOffline 4, Mvc 5,
		/// MvcMobile 6 and MvcTablet 7, while no member has the value 1.
		/// </summary>
		[Description("ASP.NET Webform")]
		WebForm = 2,
		[Description("Command Line")]
		CLI,
		[Description("Windows Form")]
		WindowsFormsOffline,
		[Description("HTML")]
		Mvc,
		[Description("HTML Mobile")]
		MvcMobile,
		[Description("HTML Tablet")]
		MvcTablet
	}
}
