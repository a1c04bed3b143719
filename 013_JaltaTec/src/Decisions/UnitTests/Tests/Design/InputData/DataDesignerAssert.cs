/*
 * Test helpers that open a Data Designer session for a flow, rule, design pattern or flow step
 * editor, check that its diagrams agree with the owner's declared data, pass the session to a
 * caller-supplied action, and then close it. Each Edit method gets the current user context,
 * starts a session (either from a mapping context alone or through a registered step editor), runs
 * the action, and hands the action's boolean to StopEdit. StopEdit saves the session on true and
 * cancels it on false. It then asserts that the session holds no leftover context providers. Two
 * extension methods check a session's change flag and its data descriptions.
 */
namespace Decisions.UnitTests.Tests.Design.InputData
{
    using TorveNor.Design.Flow;
    using TorveNor.Design.Flow.Mapping;
    using TorveNor.Design.Flow.Service;
    using TorveNor.Design.Flow.Service.Edit.InputData;
    using TorveNor.Design.Properties;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Utilities.FrameworkUnitTests;
    using System;
    using System.Linq;

    /// <summary>
    /// Asserts whether a Data Designer session or data itself is valid and does what it's supposed to do.
    /// </summary>
    public static class DataDesignerAssert
    {
        /// <summary>
        /// Asks the service, by session id, whether the session has changes. Either branch asserts,
        /// so passing false fails the test when any change is recorded.
        /// </summary>
        public static void AssertIsChanged(this DataDesignSession session, bool isChanged)
        {
            bool hasChanges = DataDesignerService.Instance.HasChanges(UserContextHolder.GetCurrent(), session.SessionId);
            if (!isChanged)
                FrameworkUnitTestAssertion.Assert(!hasChanges, "Session should not marked as Changed");
            else
                FrameworkUnitTestAssertion.Assert(hasChanges, "Session should should be marked as Changed");
        }

        /// <summary>
        /// Checks the expected descriptions twice: against the diagrams of the chosen surface, in
        /// diagram order, and against the surface's own GetDataDescriptions. Any surfaceType other
        /// than Input selects the output diagrams.
        /// </summary>
        public static void AssertDataDescriptions(this DataDesignSession session, DataDescription[] expectedInputData, DataDesignerSurfaceType surfaceType = DataDesignerSurfaceType.Input)
        {
            var diagramsDataDescriptions
                    = (surfaceType == DataDesignerSurfaceType.Input ? session.InputDiagrams : session.OutputDiagrams)
                        .Select(dg => dg.DataDescription)
                        .ToArray();
            FrameworkUnitTestAssertion.AssertEqual(diagramsDataDescriptions, expectedInputData, "Diagrams data description do not match expected data descriptions");
            FrameworkUnitTestAssertion.AssertEqual(session.GetSurface(surfaceType).GetDataDescriptions(), expectedInputData, "Diagrams data description do not match expected data descriptions");
        }

        public static void EditFlowInputData(string flowSessionId, Func<DataDesignSession, Flow, bool> action)
        {
            var userContext = UserContextHolder.GetCurrent();
            MappingContext context = new MappingContext
            {
                SessionId = flowSessionId,
                Type = MappingContextType.Flow
            };
            // The session starts from the mapping context alone, with no step editor registered,
            // unlike the step-based helpers below.
            DataDesignSession session = DataDesignerService.Instance.StartSession(userContext, context);
            var flow = FlowEditService.GetFlowFromSession(flowSessionId, true);
            // Both the count and the element-by-element check must pass before the action runs.
            // The action therefore only sees a session whose input diagrams match the flow's
            // declared inputs.
            FrameworkUnitTestAssertion.Assert(session.InputDiagrams.Length == flow.GetDeclaredInputData().Length, "Number of diagrams has to be equal to the number of flow input data");
            DataDescription[] diagramsDataDescriptions = session.InputDiagrams.Select(dg => dg.DataDescription).ToArray();
            FrameworkUnitTestAssertion.AssertEqual(diagramsDataDescriptions, flow.GetDeclaredInputData(), "Diagrams data description does not match flow input data");

            // The action's return value decides whether StopEdit saves (true) or cancels (false)
            // the session.
            bool result = action(session, flow);

            StopEdit(userContext, session, result);
        }

        public static void EditEndStepInputData(string flowSessionId, string endStepId, Func<DataDesignSession, Flow, string, string[], bool> action)
        {
            var userContext = UserContextHolder.GetCurrent();
            var flow = FlowEditService.GetFlowFromSession(flowSessionId, true);
            // The edit context comes from FlowEditService for the given step. The same string is
            // then used to register the editor and to start the session.
            string editContext = FlowEditService.Instance.GetEditContextForStep(userContext, flowSessionId, endStepId, true);
            // Registers the step editor with the context provider service before
            // StartSessionForEditor is called with the same edit context.
            ContextProviderService.Instance.RegisterEditorAndGetSnapshot(UserContextHolder.GetCurrent(), editContext);
            // The property path inside the end step's editor that the designer session edits.
            var path = new[] { "Data", "DataSurface" };
            MappingContext context = new MappingContext
            {
                SessionId = flowSessionId,
                Type = MappingContextType.Flow
            };

            DataDesignSession session = DataDesignerService.Instance.StartSessionForEditor(userContext, editContext, path, context);
            // The action also receives the edit context and path, so it can address the same
            // editor the session was opened on.
            bool result = action(session, flow, editContext, path);

            StopEdit(userContext, session, result);
        }

        public static void EditFlowInputDataFromStartStep(string flowSessionId, string startStepId, Func<DataDesignSession, Flow, string, string[], bool> action)
        {
            var userContext = UserContextHolder.GetCurrent();
            var flow = FlowEditService.GetFlowFromSession(flowSessionId, true);
            string editContext = FlowEditService.Instance.GetEditContextForStep(userContext, flowSessionId, startStepId, true);
            ContextProviderService.Instance.RegisterEditorAndGetSnapshot(UserContextHolder.GetCurrent(), editContext);
            // Same sequence as the end-step helper, but the designer opens on the start step's
            // flow-input surface instead of its data surface.
            var path = new[] { "Flow Inputs", "InputDataSurface" };
            MappingContext context = new MappingContext
            {
                SessionId = flowSessionId,
                Type = MappingContextType.Flow
            };

            DataDesignSession session = DataDesignerService.Instance.StartSessionForEditor(userContext, editContext, path, context);
            bool result = action(session, flow, editContext, path);

            StopEdit(userContext, session, result);
        }

        public static void EditRuleInputData(string ruleSessionId, Func<DataDesignSession, Rule, bool> action)
        {
            var userContext = UserContextHolder.GetCurrent();
            MappingContext context = new MappingContext
            {
                SessionId = ruleSessionId,
                Type = MappingContextType.Rule
            };
            DataDesignSession session = DataDesignerService.Instance.StartSession(userContext, context);
            // Despite its name, this variable holds the Rule loaded from the rule session through
            // the generic edit service.
            var flow = BaseEditService<Rule, RuleStep>.GetFlowFromSession(ruleSessionId, true);
            FrameworkUnitTestAssertion.Assert(session.InputDiagrams.Length == flow.GetDeclaredInputData().Length, "Number of diagrams has to be equal to the number of flow input data");

            DataDescription[] diagramsDataDescriptions = session.InputDiagrams.Select(dg => dg.DataDescription).ToArray();
            FrameworkUnitTestAssertion.AssertEqual(diagramsDataDescriptions, flow.GetDeclaredInputData(), "Diagrams data description does not match flow input data");

            bool result = action(session, flow);

            StopEdit(userContext, session, result);
        }

        public static void EditDesignPatternData(string designPatternId, Func<DataDesignSession, DeclaredInterface, bool> action)
        {
            var userContext = UserContextHolder.GetCurrent();

            // No mapping context is built here; the session is started directly from the design
            // pattern id.
            DataDesignSession session = DataDesignerService.Instance.StartSessionForDesignPattern(userContext, designPatternId, null);
            var declaredInterface = new TorveNor.Data.ORMapper.ORM<DeclaredInterface>().Fetch(designPatternId);

            FrameworkUnitTestAssertion.Assert(session.InputDiagrams.Length == declaredInterface.GetDeclaredInputData().Length, "Number of diagrams has to be equal to the number of design pattern input data");
            // Output diagrams are only checked by count. The element-by-element comparison below
            // covers input data only.
            FrameworkUnitTestAssertion.Assert(session.OutputDiagrams.Length == declaredInterface.OutputData.Length, "Number of diagrams has to be equal to the number of design pattern output data");

            var diagramsDataDescriptions = session.InputDiagrams.Select(dg => dg.DataDescription).ToArray();
            FrameworkUnitTestAssertion.AssertEqual(diagramsDataDescriptions, declaredInterface.GetDeclaredInputData(), "Diagrams data description does not match flow input data");

            bool result = action(session, declaredInterface);

            StopEdit(userContext, session, result);
        }

        /// <summary>
        /// Must be called exactly once per session started by these helpers, and only after the
        /// action has run, because it closes the session.
        /// </summary>
        internal static void StopEdit(AbstractUserContext userContext, DataDesignSession session, bool save)
        {
            if (save) {
                DataDesignerService.Instance.SaveSession(userContext, session.SessionId);
            } else {
                DataDesignerService.Instance.CancelSession(userContext, session.SessionId);
            }
            // Takes a snapshot of the provider cache, so the count in the failure message matches
            // the array that was asserted empty.
            var providers = session.ProvidersCache.ToArray();
            FrameworkUnitTestAssertion.AssertIsEmpty(providers, $"All context providers should be completed when session has been closed, but got {providers.Length} uncompleted context providers.");
        }

        public delegate bool OpenDataDesignerHandler(DataDesignSession dataDesignSession);

        /// <summary>
        /// Internal overload taking the single-argument handler. Like the public version, it
        /// targets the Data/DataSurface path, but it goes through EditStepDataByPath.
        /// </summary>
        internal static void EditEndStepInputData(string flowSessionId, string endStepId, OpenDataDesignerHandler action)
            => EditStepDataByPath(flowSessionId, endStepId, new[] { "Data", "DataSurface" }, action);

        /// <summary>
        /// Uses the same Data/DataSurface path as the end-step overload; only the step id differs.
        /// </summary>
        internal static void EditCreateDataStepInputData(string flowSessionId, string createDataStepId, OpenDataDesignerHandler action)
            => EditStepDataByPath(flowSessionId, createDataStepId, new[] { "Data", "DataSurface" }, action);

        public static void EditStepDataByPath(string flowSessionId, string stepId, string[] path, OpenDataDesignerHandler handler)
        {
            var userContext = UserContextHolder.GetCurrent();
            var flow = FlowEditService.GetFlowFromSession(flowSessionId, true);
            // Builds the edit context string directly instead of asking FlowEditService. For
            // session "s1", flow id "f1" and step "st1" it produces "FLOW_STEP|s1|f1|st1|true".
            string editContext = $"FLOW_STEP|{flowSessionId}|{flow.Id}|{stepId}|true";
            ContextProviderService.Instance.RegisterEditorAndGetSnapshot(UserContextHolder.GetCurrent(), editContext);

            // Unlike the other flow helpers, this mapping context also carries the StepId, tying
            // the session to the specific step.
            MappingContext context = new MappingContext
            {
                SessionId = flowSessionId,
                Type = MappingContextType.Flow,
                StepId = stepId
            };

            DataDesignSession session = DataDesignerService.Instance.StartSessionForEditor(userContext, editContext, path, context);
            // Only the session is handed to the handler. Callers that need the edit context or
            // path must use the Func-based helpers above.
            bool result = handler(session);

            StopEdit(userContext, session, result);
        }
    }
}
