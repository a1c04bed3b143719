/*
 * A ResultData that also carries the EvaluatedStepRunInstructions given at construction, readable
 * through Instructions. The result path and values pass to the base constructors unchanged.
 */
using System.Collections.Generic;


namespace TorveNor.Design.Flow
{
    public class EvaluatedResultData : ResultData
    {
        /// <summary>
        /// Set only by the constructors; there is no setter.
        /// </summary>
        private EvaluatedStepRunInstructions instructions;

        public EvaluatedResultData(string resultPathName, EvaluatedStepRunInstructions instructions) : base(resultPathName)
        {
            this.instructions = instructions;
        }

        public EvaluatedResultData(string resultPath, Dictionary<string, object> values, EvaluatedStepRunInstructions instructions) : base(resultPath, values)
        {
            this.instructions = instructions;
        }

        public EvaluatedStepRunInstructions Instructions
        {
            get
            {
                return instructions;
            }
        }
    }
}
