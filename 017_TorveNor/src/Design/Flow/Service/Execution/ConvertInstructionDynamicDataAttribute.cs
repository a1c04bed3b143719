/*
 * Aspect attribute that does nothing before a method call. After the call, it replaces a
 * FlowExecutionStateInstruction result with the client form built by
 * FlowExecutionService.ConvertInstructionDataToClient. Any other result passes through unchanged,
 * and a failed conversion is rethrown wrapped in a LoggedException.
 */
using System;
using TorveNor.Utilities;

using TorveNor.AOP;

namespace TorveNor.Design.Flow.Service.Execution
{
    public class ConvertInstructionDynamicDataAttribute : AspectMethodAttribute
    {
        Log log = new Log(typeof (ConvertInstructionDynamicDataAttribute));

        public override AspectMethodAttribute.BeforeMethodInstructions BeforeInvoke(AspectMethodAttribute.BeforeInvokeData beforeInvokeData)
        {
            return null;
        }

        public override void AfterInvoke(AspectMethodAttribute.AfterInvokeData afterInvokeData)
        {
            // The type test is false for a null result, so null results are left as they are.
            if (afterInvokeData.ResultValue is FlowExecutionStateInstruction )
            {
                FlowExecutionStateInstruction item = (FlowExecutionStateInstruction)afterInvokeData.ResultValue;
                try
                {
                    afterInvokeData.ResultValue = FlowExecutionService.ConvertInstructionDataToClient(item);
                }
                catch (Exception e)
                {
                    throw new LoggedException("Error converting instruction data", e);
                }
            }

        }
    }
}
