/*
 * Flow data source behavior for testing a matrix rule. The part of the id before the first '.'
 * names the matrix rule, and all of that rule's input data descriptions are returned.
 */
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Service.Debugging
{
    public class FlowAsDataSourceForMatrixRuleBehavior : BaseFlowAsDataSourceForFlowBehavior
    {
        public override string Name
        {
            get
            {
                return "Flow As Data Source For Matrix Rule";
            }
        }
        internal override DataDescription[] GetInputs(string flowAsDataSourceId)
        {
            List<DataDescription> result = new List<DataDescription>();
            // A null id, or one with no '.', yields an empty array before any lookup happens.
            if (flowAsDataSourceId == null || !flowAsDataSourceId.Contains("."))
            {
                return result.ToArray();
            }

            string[] ids = flowAsDataSourceId.Split('.');
            string matrixRuleId = ids[0];
            MatrixRule matrixRule = MatrixRuleEngine.GetMatrixRuleById(matrixRuleId, true, false, true);

            // A missing matrix rule, or null input data, yields an empty array.
            if (matrixRule == null)
            {
                return result.ToArray();
            }
            result.AddRange(matrixRule.GetAllInputData() ?? new DataDescription[0]);
            return result.ToArray();
        }
    }
}
