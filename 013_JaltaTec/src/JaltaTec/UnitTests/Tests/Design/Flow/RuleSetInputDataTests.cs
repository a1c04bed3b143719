/*
 * Rule set input data tests against a fixed parent folder. One test creates a new rule set, adds
 * three input diagrams through the data designer and saves. It then checks that the stored rule
 * set reports the same three input data entries. The other test reads a rule set with a fixed id
 * and checks both its stored input data and what the designer opens with, without saving.
 */
namespace JaltaTec.UnitTests.Tests.Design.Flow
{
    using System;
    using TorveNor;
    using TorveNor.Data.ORMapper;
    using TorveNor.Design.Flow;
    using TorveNor.Design.Flow.Mapping;
    using TorveNor.Design.Flow.Service.Edit.InputData;
    using TorveNor.Design.Flow.Service.Edit.InputData.DisplayData;
    using TorveNor.ServiceLayer.Services.Folder;
    using TorveNor.Utilities.FrameworkUnitTests;
    using Decisions.FlowSets;
    using Decisions.UnitTests.Tests.Design.InputData;

    [FrameworkUnitTestCategory("RuleSet")]
    public class RuleSetInputDataTests : AuthenticatedTest
    {
        /// <summary>
        /// Parent folder under which AddsInputDataToNewRuleSet creates, and then deletes, its
        /// temporary rule set.
        /// </summary>
        const string FolderId = "3e2bf148-ac20-11eb-b178-9078415702bb";

        public RuleSetInputDataTests() : base(true)
        {

        }

        public void AddsInputDataToNewRuleSet()
        {
            DataDescription[] expectedDataDescriptions = new DataDescription[]
            {
                new DataDescription(typeof(string), "str"),
                new DataDescription(typeof(int), "numbers", true),
                new DataDescription(typeof(DateTime), "date"),
            };

            RuleSetAssertion.CreateAssertAndDelete(FolderId, "AddInputData", (string ruleSetId) =>
            {
                RuleSetAssertion.EditInputData(ruleSetId, (session, _) =>
                {
                    // A freshly created rule set must open with no input diagrams, so every
                    // diagram found afterwards comes from the loop below.
                    FrameworkUnitTestAssertion.Assert(session.InputDiagrams.Length == 0, "Data Designer should be open as empty");
                    foreach (DataDescription description in expectedDataDescriptions)
                    {
                        // Each expected description becomes one input-surface diagram that carries
                        // its name, full type name and list flag.
                        AddDiagramDisplayData ondesignerSurfaceData = new AddDiagramDisplayData()
                        {
                            Name = description.Name,
                            FullTypeName = description.FullTypeName,
                            IsList = description.IsList,
                            View = new DiagramView(),
                        };
                        DataDesignerService.Instance.AddDiagram(userContext, session.SessionId, DataDesignerSurfaceType.Input, ondesignerSurfaceData, false);
                    }
                    // Returning true makes EditInputData save the session.
                    return true;
                });

                // Clears the cached Folder and FlowSetTemplateFolderData objects so the next
                // assertion reads the rule set data after the save instead of a cached copy.
                new DynamicORM().ClearCache(typeof(Folder));
                new DynamicORM().ClearCache(typeof(FlowSetTemplateFolderData));
                RuleSetAssertion.AssertInputData(ruleSetId, expectedDataDescriptions);
            });
        }

        public void HasExpectedInputDataOpenInDataDesigner()
        {
            DataDescription[] expectedDataDescriptions = new DataDescription[]
            {
                new DataDescription(typeof(string), "str"),
                new DataDescription(typeof(int), "numbers", true),
                new DataDescription(typeof(DateTime), "date"),
            };

            const string RuleSetId = "c15409d6-d4d1-453f-8c70-f7aea1254307";
            // Checks the stored data first. EditInputData then checks the stored data against the
            // session, and the callback checks the session against the expected list.
            RuleSetAssertion.AssertInputData(RuleSetId, expectedDataDescriptions);

            RuleSetAssertion.EditInputData(RuleSetId, (session, _) =>
            {
                DataDesignerAssert.AssertDataDescriptions(session, expectedDataDescriptions);
                return false; // don't save
            });
        }

    }
}
