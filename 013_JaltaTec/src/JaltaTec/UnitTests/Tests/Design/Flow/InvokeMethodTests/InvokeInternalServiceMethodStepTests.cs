/*
 * These tests run fixed flows synchronously through FlowExecutionService.RunSyncFlow and judge
 * each one by the exception type it raises or by its ResultData. Every test follows the same
 * pattern: run the flow in a try block, then decide pass or fail from the caught exception's type,
 * or from the code path reached when nothing is thrown.
 */
using System;
using TorveNor;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design.Flow.InvokeMethodTests
{
    [FrameworkUnitTestCategory("InvokeMethodSteps", "Flows")]
    public class InvokeInternalServiceMethodStepTests : IUnitTest
    {
        /// <summary>
        /// Passes only when the flow throws a BusinessRuleException; any other exception type leads
        /// to the "Wrong Flow error" assertion.
        /// </summary>
        public void ThrowsErrorIfNullForNotNullable()
        {
            string flowId = "35777f8c-a962-11e9-9ead-2016d8b5209f"; // DoNotNullToSomeNotNullableMethod
            try
            {
                FlowCompletedInstruction triggerResult = FlowExecutionService.Instance.RunSyncFlow(UserContextHolder.GetCurrent(), flowId);
                var result = triggerResult.ResultData;
                FrameworkUnitTestAssertion.AssertAlways("Flow Should Throw Error");
            }
            catch (Exception e)
            {

                if (!(e is BusinessRuleException))
                    FrameworkUnitTestAssertion.AssertAlways("Wrong Flow error");

                return;
            }
            FrameworkUnitTestAssertion.AssertAlways("Error not thrown");
        }


        /// <summary>
        /// Fails only if the flow throws a BusinessRuleException; a normal completion, or any other
        /// exception type, returns without failing.
        /// </summary>
        public void DoNotThrowErrorIfNullForNotNullable()
        {
            string flowId = "277b4c45-afa1-11e9-9eb1-2016d8b5209f"; // NullToSomeNotNullableMethod
            try
            {
                FlowCompletedInstruction triggerResult = FlowExecutionService.Instance.RunSyncFlow(UserContextHolder.GetCurrent(), flowId);
                var result = triggerResult.ResultData;
                return;
            }
            catch (Exception e)
            {

                if (e is BusinessRuleException)
                    FrameworkUnitTestAssertion.AssertAlways("Wrong Flow error");
                return;
            }
            FrameworkUnitTestAssertion.AssertAlways("Error not thrown");
        }

        /// <summary>
        /// No exception handling: an error from the flow fails the test directly; otherwise only a
        /// null ResultData fails, and a non-null value's content is not checked.
        /// </summary>
        public void NothingsIsTreatedAsEqualToNull()
        {
            string flowId = "92637445-b3af-11e9-9eb1-2016d8b5209f"; // NothingToStringMethod
            
            FlowCompletedInstruction triggerResult = FlowExecutionService.Instance.RunSyncFlow(UserContextHolder.GetCurrent(), flowId);
            var result = triggerResult.ResultData;
            if (result == null)
                FrameworkUnitTestAssertion.AssertAlways("Wrong Flow Result");
        }

        /// <summary>
        /// A caught LoggedException fails the test and any other exception type passes; completing
        /// without an exception reaches the "Error not thrown" assertion.
        /// </summary>
        public void CreateAccountInternalMethodStepError()
        {
            string flowId = "bfa1aa08-271f-11ea-819c-9eb6d0e0433d"; // CreateAccountInternalMethodStepError
            try
            {
                FlowCompletedInstruction triggerResult = FlowExecutionService.Instance.RunSyncFlow(UserContextHolder.GetCurrent(), flowId);
                var result = triggerResult.ResultData;
            }
            catch (Exception e)
            {
                if (e is LoggedException)
                    FrameworkUnitTestAssertion.AssertAlways("Wrong Flow error");
                return;
            }
            FrameworkUnitTestAssertion.AssertAlways("Error not thrown");
        }

        /// <summary>
        /// Same pattern as the test above, except that a caught ArgumentNullException is the type
        /// that fails it.
        /// </summary>
        public void FileUploadInternalMethodStepError()
        {
            string flowId = "61db8357-2724-11ea-819c-9eb6d0e0433d"; // FileUploadInternalMethodStepError
            try
            {
                FlowCompletedInstruction triggerResult = FlowExecutionService.Instance.RunSyncFlow(UserContextHolder.GetCurrent(), flowId);
                var result = triggerResult.ResultData;
            }
            catch (Exception e)
            {
                if (e is ArgumentNullException)
                    FrameworkUnitTestAssertion.AssertAlways("Wrong Flow error");
                return;
            }
            FrameworkUnitTestAssertion.AssertAlways("Error not thrown");
        }
    }
}
