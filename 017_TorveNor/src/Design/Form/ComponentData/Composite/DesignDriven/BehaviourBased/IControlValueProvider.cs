/*
 * Exposes a control's current values as data pairs and lets those values be set from a form data
 * dictionary.
 */
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.ContextData;
namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased
{
	public interface IControlValueProvider
	{
		DataPair[] ControlValues { get; }
		void SetControlValue(FormDataDictionary dataDictionary);
	}
}
