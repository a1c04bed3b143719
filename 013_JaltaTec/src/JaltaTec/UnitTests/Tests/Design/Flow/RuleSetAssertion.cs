/*
 * Helpers for rule set tests. CreateAssertAndDelete creates a flow set folder, runs the test
 * callback with its id and deletes the folder afterwards. EditInputData opens a data designer
 * session on that id, checks the stored input data against the session's input diagrams, lets the
 * callback edit, and then closes the session, saving or discarding according to the callback's
 * result. AssertInputData compares four views of a rule set's input data with one expected array.
 */
namespace JaltaTec.UnitTests.Tests.Design.Flow
{
    using System;
    using System.Linq;
    using TorveNor.Data.ORMapper;
    using TorveNor.Design.Flow;
    using TorveNor.Design.Flow.Mapping;
    using TorveNor.Design.Flow.RuleSet;
    using TorveNor.Design.Flow.Service;
    using TorveNor.Design.Flow.Service.Edit.InputData;
    using TorveNor.Design.Flow.Service.Edit.InputData.DisplayData;
    using TorveNor.Design.Properties;
    using TorveNor.ServiceLayer;
    using TorveNor.ServiceLayer.Services.Folder;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Utilities;
    using TorveNor.Utilities.FrameworkUnitTests;
    using Decisions.FlowSets;
    using Decisions.UnitTests.Tests.Design.InputData;

    public static class RuleSetAssertion
    {

        /// <summary>
        /// Uses the current user context for both the create and the delete; the finally block
        /// removes the folder even when the callback's assertions throw.
        /// </summary>
        public static void CreateAssertAndDelete(string parentFolderId, string name, Action<string> onCreated)
        {
            AbstractUserContext acToUse = UserContextHolder.GetCurrent();
            string ruleSetId = null;
            try
            {
                ruleSetId = FlowSetActionFactory.CreateFlowSet(acToUse, parentFolderId, name);
                onCreated?.Invoke(ruleSetId);
            }
            finally
            {
                FolderService.Instance.DeleteFolder(acToUse, ruleSetId, false);
            }
        }

        public static void EditInputData(string ruleSetId, Func<DataDesignSession, FlowSetTemplateFolderData, bool> action)
        {
            AbstractUserContext acToUse = UserContextHolder.GetCurrent();
            // The mapping context ties the session to this rule set through the full type name of
            // the rule set mapping handler.
            DataDesignSession session = DataDesignerService.Instance.StartSession(acToUse, new MappingContext()
            {
                ElementId = ruleSetId,
                HandlerName = typeof(RuleSetMappingContextHandler).FullName,
            });
            FlowSetTemplateFolderData flowSetData = RuleSetUtility.GetFolderData(ruleSetId);
            // Before the callback runs, the stored folder data must already match what the
            // designer shows, so each edit starts from a consistent state.
            DataDescription[] expectedInputData = session.InputDiagrams.Select(dg => dg.DataDescription).ToArray();
            AssertInputData(flowSetData, expectedInputData);
            bool result = action(session, flowSetData);
            // Passes the callback's return value on to StopEdit; the tests return true to keep
            // their edits and false to discard them.
            DataDesignerAssert.StopEdit(acToUse, session, result);
        }

        public static void AssertInputData(string ruleSetId, DataDescription[] expectedInputData)
            => AssertInputData(RuleSetUtility.GetFolderData(ruleSetId), expectedInputData);

        /// <summary>
        /// All four checks use the same expected array: the declared input data, FlowInputs,
        /// InputDataDefinitions and the input data design surface must all match it.
        /// </summary>
        public static void AssertInputData(FlowSetTemplateFolderData ruleSetData, DataDescription[] expectedInputData)
        {
            FrameworkUnitTestAssertion.AssertEqual(ruleSetData.GetDeclaredInputData(), expectedInputData, "RuleSet returns different GetDeclaredInputData than expected");
            FrameworkUnitTestAssertion.AssertEqual(ruleSetData.FlowInputs.Select(f => f.ToDataDescription()).ToArray(), expectedInputData, "RuleSet has different FlowInputs than expected");
            FrameworkUnitTestAssertion.AssertEqual(ruleSetData.InputDataDefinitions.Select(p => p.ToDataDescription()).ToArray(), expectedInputData, "RuleSet has different InputDataDefinitions than expected");
            FrameworkUnitTestAssertion.AssertEqual(ruleSetData.GetInputDataDesign().GetDataDescriptions(), expectedInputData, "RuleSet has different input data on data surface than expected");
        }
    }
}
