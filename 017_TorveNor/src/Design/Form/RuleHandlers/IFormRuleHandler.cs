using NorbeTix.UI.Forms;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
namespace TorveNor.Design.Form.RuleHandlers
{
	/// <summary>
	/// Handles the running of a form rule, and its communications
	///	with the form designer control.
	///	On the client side, this class needs to show a busy indicator,
	///	run the rule, and respond to events get sent back from the
	///	rule handler, and take appropriate action.
	/// </summary>
	public interface IFormRuleHandler
	{
		/// <summary>
		/// Unique for each rule run within the form session.
		/// </summary>
		string RuleId { get; }
		FormSessionInfo FormSession{get;}
		IFormContainer RootContainer{get;set;}

		/// <summary>
		/// Turns the rule's output data pairs into server events for the form; called after Run.
		/// </summary>
		IEnumerable<DecisionsFormInfoServerEvent> ProcessResults(DataPair[] result);
		/// <summary>
		/// The tracking ids tie this rule run to the flow step that started it.
		/// </summary>
		void Run(DataPair[] dataPairs, String flowTrackingId, String flowStepTrackingId);
	}
}
