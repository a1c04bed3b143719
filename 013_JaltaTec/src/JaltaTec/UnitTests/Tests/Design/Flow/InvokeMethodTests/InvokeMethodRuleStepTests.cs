/*
 * Runs three stored flows synchronously as the current user, each picked by id and labelled by the
 * comment above its test. Two must finish and return non-null result data. The third must fail,
 * either with a BusinessRuleException or with a LoggedException whose inner exception is
 * ErrorRunningFlowStep.
 */
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using System;

namespace JaltaTec.UnitTests.Tests.Design.Flow.InvokeMethodTests
{
    [FrameworkUnitTestCategory("InvokeMethodSteps", "Flows")]
    public class InvokeMethodRuleStepTests : IUnitTest
    {
        // Flow > DefaultNotThrowError
        public void DoNotThrowErrorIfNullForNotNullable()
        {
            string flowId = "69b80716-b1ef-11e9-9eb1-2016d8b5209f";
            // RunSyncFlow runs the whole flow before returning, so ResultData reflects its final
            // outputs.
            var r = TorveNor.Design.Flow.Service.Execution.FlowExecutionService.Instance.RunSyncFlow(UserContextHolder.GetCurrent(), flowId);
            DataPair[] outputData = r.ResultData;
            // Assert the Flow Completes without throwing a NullReferenceException because the method was not null-safe
            FrameworkUnitTestAssertion.AssertNotNull(outputData, "Wrong Flow Result", new object[0]);
        }
        // Flow > RegularThrowError
        public void ThrowsErrorIfNullForNotNullable()
        {
            string flowId = "fc24f55a-afa4-11e9-9eb1-2016d8b5209f";
            try
            {
                var r = TorveNor.Design.Flow.Service.Execution.FlowExecutionService.Instance.RunSyncFlow(UserContextHolder.GetCurrent(), flowId);
                DataPair[] outputData = r.ResultData;
                // If AssertAlways throws, that exception lands in the catch below, which accepts
                // only the expected error types.
                FrameworkUnitTestAssertion.AssertAlways("Flow Should Throw Error", new object[0]);
            }
            catch (Exception e)
            {
                // The pattern "e is LoggedException le" binds le only when the type test succeeds,
                // so InnerException is read only on a LoggedException.
                FrameworkUnitTestAssertion.Assert(e is BusinessRuleException || (e is LoggedException le && le.InnerException is ErrorRunningFlowStep), "Wrong Flow error", new object[0]);
                return;
            }
            FrameworkUnitTestAssertion.AssertAlways("Error not thrown", new object[0]);
        }
        // Flow > TreatNothingEqualsToNullableNull
        // We should treat/emit the value "Decisions.Nothing" as a normal "null" value
        public void NothingsIsTreatedAsEqualToNull()
        {
            string flowId = "6d22dcf3-b3af-11e9-9eb1-2016d8b5209f";
            var r = TorveNor.Design.Flow.Service.Execution.FlowExecutionService.Instance.RunSyncFlow(UserContextHolder.GetCurrent(), flowId);
            DataPair[] outputData = r.ResultData;
            // Assert the Flow Completes without throwing an exception because the method was not null-safe
            FrameworkUnitTestAssertion.AssertNotNull(outputData, "Wrong Flow Result", new object[0]);
        }
    }
}
