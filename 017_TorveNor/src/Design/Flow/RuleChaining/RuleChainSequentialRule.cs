using System;
using System.Collections.Generic;
using System.Linq;

using TorveNor.Design.Flow;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.RuleChaining
{
    /// <summary>
    /// Sequential rule for chained rules whose inputs are the result data of the flow named by its
    /// Id, not user-declared flow inputs.
    /// </summary>
    public class RuleChainSequentialRule : SequentialRuleFlowBehavior
    {
        public override string Name
        {
            get
            {
                return "Rule Chain Sequential Rule";
            }
        }

        public override bool IsUserSettable
        {
            get
            {
                return false;
            }
        }

        public override string GetUserMessage(Flow f)
        {
            return "Configure 'end step' with rule result data.";
        }

        public override bool ShowFlowInputs
        {
            get
            {
                return false;
            }
        }
        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            // inputData is null at design time
            DataDescription[] incoming = base.ProcessInputDeclaration(flow, inputData) ?? new DataDescription[0];

            List<DataDescription> inputs = new List<DataDescription>();

            // incoming is empty at run-time
            // flow ID will be null on design time from the dialog opening
            if (flow.Id != null && flow.Id.Contains("."))
            {
                // Id is read as "object.flow"; only the first two dot-separated parts are used, so
                // "Obj.Flow.X" resolves to object "Obj", flow "Flow".
                string[] ids = flow.Id.Split('.');
                string objName = ids[0];
                string flowName = ids[1];

                FlowStep[] steps = null;
                DataDescription[] data = FlowEditService.GetDataDescriptionForFlowAndStep(objName, flowName, out steps, false);
                for (int i = 0; i < data.Length; i++)
                {
                    // copy results to the inputs for this rule
                    DataDescription dd = data[i];

                    // A result is added only if its name is neither already declared nor already
                    // gathered, so duplicates keep the first occurrence.
                    if (incoming.FirstOrDefault(d => dd.Name == d.Name) == null && inputs.FirstOrDefault(d => d.Name == dd.Name) == null)
                    {
                        inputs.Add(dd);
                    }
                }
            }

            // Declared inputs come first, then the gathered results; with no usable Id only the
            // declared inputs are returned.
            return incoming.Concat(inputs).ToArray();
        }

        public override string FavoritesAndRecentKey
        {
            get
            {
                return "SyncFlow";
            }
        }
    }
}
