/*
 * Facade for flow-execution extension data that keeps SimpleDataStructureFacade's database
 * storage, replaces its superclass with AbstractFlowExecutionExtensionData, and switches off
 * entity-service generation on the wrapped structure.
 */
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Data.ORMapper;

namespace TorveNor.Design.DataStructure
{
	public class FlowExecutionExtensionDataStructureFacade : SimpleDataStructureFacade
	{
        public FlowExecutionExtensionDataStructureFacade(DefinedDataStructure definedDataStructure)
            : base(definedDataStructure)
        {
            this.SuperClass = typeof(AbstractFlowExecutionExtensionData).FullName;
            definedDataStructure.GenerateEntityServiceFor = false;
        }

        
	}
}
