/*
 * Lets a child control raise server events and switch raising of value-changed events on or off.
 */
using Welnotec.Components;
namespace TorveNor.Design.Form.ComponentData.CompositeControls
{
	interface IChildEventsProvider
	{
		void RaiseControlEvents(params IDecisionsControlServerEvent[] events);
		bool RaiseValueChangedEvent { get; set; }
	}
}
