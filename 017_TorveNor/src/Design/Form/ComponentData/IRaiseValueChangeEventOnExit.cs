/*
 * Holds a flag for whether value-change events are raised only when the control is exited.
 */
namespace TorveNor.Design.Form.ComponentData
{
	public interface IRaiseValueChangeEventOnExit
	{
		bool RaiseValueChangeEventOnlyOnExit{get;set;}
	}
}
