/*
 * Flow data source behavior for testing a flow. The id is split on '.' into a flow id and a step
 * id, and the data descriptions available at that step are returned with constants filtered out.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Service.Debugging
{
    public class FlowAsDataSourceForFlowBehavior : BaseFlowAsDataSourceForFlowBehavior
    {
        public override string Name
        {
            get
            {
                return "Flow As Data Source For Flow";
            }
        }

        internal override DataDescription[] GetInputs(string flowAsDataSourceId)
        {

            List<DataDescription> result = new List<DataDescription>();
            // A null id, or one with no '.', yields an empty array. For F1.S2 the flow is F1 and
            // the step is S2; any parts after a second '.' are ignored.
            if (flowAsDataSourceId == null || !flowAsDataSourceId.Contains("."))
            {
                return result.ToArray();
            }
            string[] ids = flowAsDataSourceId.Split('.');
            string flowId = ids[0];
            string stepId = ids[1];
            FlowStep[] stepList;
            // Constants are requested through includeConstants and then dropped by name with
            // Flow.IsConstantName. The stepList output is not used.
            result.AddRange(FlowEditService.GetDataDescriptionForFlowAndStep(flowId, stepId, out stepList, includeConstants: true).Where(dd => !Flow.IsConstantName(dd.Name)));
            return result.ToArray();
        }

    }
}
