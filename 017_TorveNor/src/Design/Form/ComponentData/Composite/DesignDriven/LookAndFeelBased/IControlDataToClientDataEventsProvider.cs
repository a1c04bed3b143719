/*
 * Extends the control-to-client data converter with one call that takes a string-keyed dictionary
 * of server data and returns control server events.
 */
using System.Collections.Generic;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased
{
	public interface IControlDataToClientDataEventsProvider : IControlDataToClientDataConverter
	{
		IDecisionsControlServerEvent[] SetServerDataAndGetEvents(IDictionary<string, object> serverData);
	}
}
