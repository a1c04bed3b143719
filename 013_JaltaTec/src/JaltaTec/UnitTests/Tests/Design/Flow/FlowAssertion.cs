/*
 * Static test helpers that open flows in the edit service, run them through the flow engine and
 * compare results against expected data pairs. Edit sessions opened with OpenFlowForEditing or the
 * Action overload of OpenFlowEditSession are cancelled in finally blocks, so an assertion that
 * throws still closes them. Result checks compare output counts first, then look up each expected
 * pair by name. CreateAssertAndDelete builds a throwaway flow, opens an edit session on it, passes
 * the session id and flow to a callback, and deletes the flow afterwards.
 */
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Linq;
using Decisions.UnitTests.Tests.Design.InputData;
using TorveNor.Design.Flow.Service.Edit.InputData;
using TorveNor.Design.Flow.Service.Edit.InputData.DisplayData;

namespace JaltaTec.UnitTests.Tests.Design.Flow
{
    using Flow = TorveNor.Design.Flow.Flow;

    internal static class FlowAssertion
    {
        #region Methods

        /// <summary>
        /// Opens an edit session only to read its validation issues; the session is never saved,
        /// just cancelled in the finally block.
        /// </summary>
        internal static void AssertFlowIsValid(string flowId)
        {
            FlowEditSession editSession = FlowEditService.Instance.OpenFlowForEditing(UserContextHolder.GetCurrent(), flowId);
            try
            {
                ValidationIssue[] validationIssues = FlowEditService.Instance.GetValidationIssues(UserContextHolder.GetCurrent(), editSession.FlowSessionId);

                FrameworkUnitTestAssertion.AssertIsEmpty(validationIssues, "There are {0} validation issues", validationIssues.Length);
            }
            finally
            {
                FlowEditService.Instance.CancelFlowEdit(UserContextHolder.GetCurrent(), editSession.FlowSessionId);
            }
        }

        internal static void AssertFlowResult(string flowId, DataPair[] inputData, DataPair[] expectedResult)
        {
            // Loads the flow by id and delegates to the Flow overload, which does the actual run
            // and comparison.
            Flow flow = FlowEngine.LoadFlowByID(flowId, false, true, false);
            AssertFlowResult(flow, inputData, expectedResult);
        }

        internal static void AssertFlowResult(Flow flow, DataPair[] inputData, DataPair[] expectedResult)
        {
            // Runs the flow synchronously, so ResultData is complete when StartSyncFlow returns.
            FlowCompletedInstruction flowResult = FlowEngine.StartSyncFlow(flow, new FlowStateData(inputData));
            AssertResult(flowResult.ResultData, expectedResult);
        }

        internal static void AssertResult(DataPair[] actualResult, DataPair[] expectedResult)
        {
            // The count check catches extra actual outputs, which the per-pair loop below misses
            // because it only looks up expected names; e.g. expected [A] and actual [A, B] pass
            // the loop but fail here.
            if (actualResult.Length != expectedResult.Length)
            {
                string expected = string.Format("Data Count: {0}: \"{1}\"", expectedResult.Length, string.Join(',', expectedResult.Select(input => input.Name)));
                string actual = string.Format("Data Count: {0}: \"{1}\"", actualResult.Length,string.Join(',', actualResult.Select(item=>item.Name)));

                FrameworkUnitTestAssertion.AssertAlways("Actual and expected results are different. Expected: " + expected + " but got " + actual);
            }

            foreach (DataPair pair in expectedResult)
            {
                AssertResult(actualResult, pair);
            }
        }

        internal static string OpenFlowEditSession(AbstractUserContext userContext, string flowId)
        {
            DataPair[] dataDesignerResultData = FlowEditService.Instance.OpenAndGetAllFlowEntities(userContext, flowId);
            // Returns the session id from the "flowSessionId" pair; unlike the Action overload,
            // this one leaves the session open.
            string result = dataDesignerResultData.FirstOrDefault(dp => dp.Name == "flowSessionId").OutputValue.ToString();

            return result;
        }

        /// <summary>
        /// Runs the action with the new session id and cancels the edit afterwards, even on
        /// exception, so any change the action wants kept must be saved inside it, as
        /// ConnectStartAndEndFlowSteps does with SaveFlow.
        /// </summary>
        internal static void OpenFlowEditSession(AbstractUserContext userContext, string flowId, Action<string> action)
        {
            DataPair[] dataDesignerResultData = FlowEditService.Instance.OpenAndGetAllFlowEntities(userContext, flowId);
            string flowSessionId = dataDesignerResultData.First(dp => dp.Name == "flowSessionId").OutputValue.ToString();
            try
            {
                action(flowSessionId);
            }
            finally
            {
                FlowEditService.Instance.CancelFlowEdit(userContext, flowSessionId);
            }
        }

        private static void AssertResult(DataPair[] flowResultData, DataPair expectedResult)
        {
            // Matches by name only; the first pair with that name is compared.
            DataPair resultPair = flowResultData.FirstOrDefault(dp => dp.Name == expectedResult.Name);
            FrameworkUnitTestAssertion.AssertNotNull(resultPair, "There is no result with name " + expectedResult.Name);

            bool areEqual = false;
            Array expectedArray = expectedResult.OutputValue as Array;
            // When the expected value is an array, the actual value must also be an array;
            // otherwise areEqual stays false and the assertion fails.
            if (expectedArray != null)
            {
                Array actualArray = resultPair.OutputValue as Array;
                if (actualArray != null)
                {
                    areEqual = ArrayUtilities.AreArraysEqual(expectedArray, actualArray, true);
                }
            }
            else
            {
                // Non-array values use Object.Equals, so two nulls count as equal and boxed values
                // compare by their own Equals.
                areEqual = Object.Equals(expectedResult.OutputValue, resultPair.OutputValue);
            }

            FrameworkUnitTestAssertion.Assert(areEqual, string.Format("Output {0} has a value - {1}, but expected value is {2}", expectedResult.Name, resultPair.OutputValue, expectedResult.OutputValue));
        }

        public static void AddInputDataViaDesigner(string flowSessionId, DataDescription[] inputData, bool saveDataDesignerSession = true)
        {
            // Adds one input diagram per DataDescription inside a data designer session; the
            // callback's return value is the saveDataDesignerSession flag.
            DataDesignerAssert.EditFlowInputData(flowSessionId, (session, flow) =>
            {
                Array.ForEach(inputData, input =>
                {
                    DataDesignerService.Instance.AddDiagram(UserContextHolder.GetCurrent(), session.SessionId, DataDesignerSurfaceType.Input, new AddDiagramDisplayData(input), false);
                });
                return saveDataDesignerSession;
            });
        }

        public static void AssertEndSteps(Flow flow, string[] endStepNames)
        {
            // Only EndStep steps are read; their OutcomeName values form the set the expected
            // names are checked against.
            FlowStep[] endSteps = flow.GetStepsOfType(typeof(EndStep));
            var outcomeNames = endSteps.Select(item => ((EndStep)item.WrappedStep).OutcomeName);
            // Passes when every expected name exists among the end step outcomes; extra end steps
            // do not fail it. E.g. outcomes ["Done", "Error"] and names ["Done"] give an
            // intersection count of 1, equal to the length 1. Intersect drops duplicates, so a
            // repeated expected name makes the counts differ.
            FrameworkUnitTestAssertion.AssertEqual(outcomeNames.Intersect(endStepNames).Count(), endStepNames.Length);
        }

        internal static void CreateAssertAndDelete(Action<string, Flow> assert)
        {
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            string flowId = null;
            try
            {
                // The flow name gets a new GUID so each run creates a distinct flow.
                flowId = ConfigurationStorageService.Instance.CreateFlow(userContext, "99f95bbf-3ffe-11e4-bee4-902b3460db21", "FlowTest_" + Guid.NewGuid().ToString());
                FrameworkUnitTestAssertion.AssertStringNotEmpty(flowId, "Flow is not created.");

                string flowEditSessionId = OpenFlowEditSession(userContext, flowId);
                FrameworkUnitTestAssertion.AssertStringNotEmpty(flowEditSessionId, "Edit session not created.");

                Flow flow = FlowEditService.GetFlowFromSession(flowEditSessionId, true);
                FrameworkUnitTestAssertion.AssertNotNull(flow, "Flow is not retrieved by sessionId: " + flowEditSessionId);

                assert(flowEditSessionId, flow);
            }
            catch (Exception ex)
            {
                // Any exception from creation or from the callback is turned into a failure
                // carrying its message and stack trace.
                FrameworkUnitTestAssertion.AssertAlways("Message: " + ex.Message + ", StackTrace: " + ex.StackTrace);
            }
            finally
            {
                // If CreateFlow threw, flowId is still null and nothing is deleted.
                if (!string.IsNullOrEmpty(flowId))
                {
                    ((IBaseEntityService<ElementRegistration>)ConfigurationStorageService.Instance).Delete(userContext, flowId);
                }
            }
        }

        internal static void ConnectStartAndEndFlowSteps(string flowId)
        {
            OpenFlowEditSession(UserContextHolder.GetCurrent(), flowId, flowSessionId =>
            {
                Flow flow = FlowEditService.GetFlowFromSession(flowSessionId, true);
                // Connects the first StartStep's "done" outcome to the first EndStep.
                FlowStep step = flow.GetStepsOfType(typeof(StartStep)).FirstOrDefault();
                FlowStep nextStep = flow.GetStepsOfType(typeof(EndStep)).FirstOrDefault();

                FlowEditService.Instance.AddStepConnection(UserContextHolder.GetCurrent(), flowSessionId, step.Id, "done", 42, nextStep.Id, 42);
                // Saving here is required because the Action overload cancels the session once
                // this lambda returns.
                FlowEditService.Instance.SaveFlow(UserContextHolder.GetCurrent(), flowSessionId);
            });
        }

        internal static void AssertOutputData(Flow flow, DataDescription[] expectedDataDescriptions, string outcomeName = "Done")
        {
            // Finds the outcome scenario by exit point name, "Done" unless another is given.
            OutcomeScenarioData outcome = flow.OutcomeScenarios.FirstOrDefault(o => o.ExitPointName == outcomeName);
            FrameworkUnitTestAssertion.AssertNotNull(outcome, "Outcome with name " + outcomeName + " is not found");
            // OutputData is compared with the expected descriptions only when the outcome was
            // found.
            if (outcome != null)
                FrameworkUnitTestAssertion.AssertEqual(outcome.OutputData, expectedDataDescriptions);
        }

        #endregion Methods
    }
}
