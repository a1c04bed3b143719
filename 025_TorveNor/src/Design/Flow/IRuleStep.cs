/*
 * Contract for a rule step: a data consumer with anchor data, descriptive verb and value text
 * built from input mappings, and a Run method that returns true or false.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Xml.Schema;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    public interface IRuleStep : IDataConsumer
    {
        DataDescription AnchorData { get; set; }
        
        string GetVerbInfo(IInputMapping[] mappings);
        string GetValueInfo(IInputMapping[] mappings);
        bool HasEditableValue { get; }
		bool Run(RuleStepExecutionData data);
    }
}
