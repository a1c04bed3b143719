using TorveNor.ComponentData;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased
{
	/// <summary>
	/// Enables an object from the behaviourBased namespace to provide the outccontrol some events to handle - for events made avaiable by the OutcomeBased behavior 
	/// </summary>
	public interface IControlEventsProvider
	{
		/// <summary>
		/// Trigger types the behaviour adds to those the control already handles.
		/// </summary>
		FormTriggerType[] ProvidedEvents{get;}
	}
} 
