/*
 * Describes a running form session by its id, a shared surface data dictionary, its form rules,
 * the form surface and a visibility engine.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using TorveNor.ComponentData;
using NorbeTix.UI.Forms;
using TorveNor.Design.Form.RuleHandlers;
using TorveNor.Design.Properties;
namespace TorveNor.Design.Form
{
	/// <summary>
	/// Represents a running form session
	/// </summary>
	public interface IFormSessionSurface
	{
		string Id { get; }
		IDictionary<string, object> SurfaceData { get; }
		IBaseRuleInfo[] FormRules { get; }
		FormSurface FormSurface { get; }
		/// <summary>
		/// The ConcurrentDictionary allows concurrent updates of the custom validation issues,
		/// which are keyed by rule or flow name.
		/// </summary>
		ConcurrentDictionary<string,FormInfoValidationIssue[]> CustomValidationsByRuleorFlowName { get; }
		VisiblityEngine VisiblityEngine{get;}
	}
}
