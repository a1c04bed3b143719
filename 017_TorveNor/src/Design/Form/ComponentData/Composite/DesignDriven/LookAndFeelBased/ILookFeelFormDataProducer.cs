/*
 * Adds to a data producer a method that returns produced data as a name-keyed dictionary, plus
 * settable lists of required and optional outputs.
 */
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;
using NorbeTix.UI.Core.FormDesignerModel;
namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased
{
	public interface ILookFeelFormDataProducer : IDataProducer
	{
        Dictionary<string, object> ProduceData();
        string[] RequiredOnOutputs { get; set; }
		string[] OptionalOnOutputs { get; set; }
	}
}
