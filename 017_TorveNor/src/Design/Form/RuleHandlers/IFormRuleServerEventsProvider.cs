/*
 * This interface is internal by default; it supplies control value-changed event arguments as
 * server events.
 */
using System.Collections.Generic;
using Welnotec.Components;

namespace TorveNor.Design.Form.RuleHandlers
{
	interface IFormRuleServerEventsProvider
	{
		IEnumerable<ControlValueChangedEventArgs> GetServerEvents();
	} 
}
