using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.CoreSteps.DataForm
{
    /// <summary>
    /// Behavior of data form flows: flows offered as "Add" on folders and as "Edit" on stored
    /// records. They are started with the id of the record (a new one for Add) and the folder it
    /// is stored in, and their save step records the flow id on the data so the record can be
    /// edited with the same flow.
    /// </summary>
    public class DataFormFlowBehavior : DefaultFlowBehavior
    {
        public override string Name
        {
            get { return "Data Form Flow"; }
        }

        /// <summary>
        /// The record id and folder id the actions pass in come before the flow's own inputs; an
        /// input of the same name defined on the flow is replaced.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            List<DataDescription> inputs = new List<DataDescription>
            {
                new DataDescription(typeof(string), DataFormUtility.DATA_FORM_ENTITY_ID),
                new DataDescription(typeof(string), DataFormUtility.DATA_FORM_FOLDER_ID)
            };
            inputs.AddRange((base.ProcessInputDeclaration(flow, inputData) ?? new DataDescription[0])
                .Where(dd => dd != null && dd.Name != DataFormUtility.DATA_FORM_ENTITY_ID && dd.Name != DataFormUtility.DATA_FORM_FOLDER_ID));
            return inputs.ToArray();
        }
    }
}
