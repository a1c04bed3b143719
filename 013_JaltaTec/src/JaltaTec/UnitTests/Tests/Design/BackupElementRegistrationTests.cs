/*
 * Integration tests for element registration checkpoints: each test fetches a stored registration
 * by a fixed id, takes a checkpoint through TestBackup, edits the deserialized object, writes it
 * back with SetData and Store, restores the checkpoint and fetches the registration again to
 * assert the original values came back. TestBackup has to run before the edits so that the
 * checkpoint holds the unchanged data, and the id it returns is what RestoreBackup receives. The
 * tests change stored registrations in place.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Text;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design
{
    [FrameworkUnitTestCategory("Configuration Storage")]
    public class BackupElementRegistrationTests : IUnitTest
    {
        /// <summary>
        /// Ids of the registrations that the tests read, change and restore; nothing here creates
        /// them, so the tests assume records with these ids are already stored.
        /// </summary>
        private static readonly string flowId = "57d64b6a-2610-11e9-9e7c-2016d8b5209f";
        private static readonly string matrixRuleId = "b08a5d89-2612-11e9-9e7c-2016d8b5209f";
        private static readonly string textMergeId = "5e3459ca-a3b9-45a1-ae37-c86ce201a087";

        public void FlowBackup()
        {
            //Get flow registration
            var flowReg = new ORM<ElementRegistration>().Fetch(flowId);
            //Get flow object
            var flow = flowReg.GetObject<TorveNor.Design.Flow.Flow>();
            //Save values for comparison
            var flowName = flow.Name;
            // The step count is taken before the edit; AddStep below raises it by one, so equality
            // after the restore shows that the checkpoint data replaced the stored flow.
            var flowStepsCount = flow.GetSteps().Length;

            //Test backup
            var backupId = TestBackup(flowReg, "This is a flow backup");

            //Change something in the flow's registration
            flow.Name = "New Flow Name";
            flow.AddStep(new FlowStep() { Name = "New Flow Step" });

            //Serialize changed flow into registration
            flowReg.SetData(ObjectGraphSerializer.Serialize(flow));
            // Store persists the changed data; without it only the in-memory copy would differ,
            // the restore would have nothing to undo, and the re-fetch below would pass trivially.
            flowReg.Store();

            //Restore backup
            ElementRegistrationBackup.RestoreBackup(new SystemUserContext(), backupId);

            //Assert changes were undone
            flowReg = new ORM<ElementRegistration>().Fetch(flowId);
            // The flow is fetched again from the store rather than reusing the local object, which
            // still holds the edited name and the extra step.
            flow = flowReg.GetObject<TorveNor.Design.Flow.Flow>();

            FrameworkUnitTestAssertion.Assert(flowName == flow.Name, "Flow Name not restored");
            FrameworkUnitTestAssertion.Assert(flowStepsCount == flow.GetSteps().Length, "Flow Steps not restored");
        }

        public void MatrixRuleBackup()
        {
            //Grabing matrix rule to test backups on
            var matrixRuleReg = new ORM<ElementRegistration>().Fetch(matrixRuleId);

            var matrixRule = matrixRuleReg.GetObject<TorveNor.Design.Flow.MatrixRule>();
            var matrixRuleName = matrixRule.Name;

            // Both leftFlowReg here and flowReg below are fetched by LeftFlowId, so the two flow
            // registrations refer to the same stored id.
            var leftFlowReg = new ORM<ElementRegistration>().Fetch(matrixRule.LeftFlowId);

            var leftFlow = leftFlowReg.GetObject<TorveNor.Design.Flow.Flow>();
            var leftFlowName = leftFlow.Name;

            //Getting flow connected to matrix rule
            var flowReg = new ORM<ElementRegistration>().Fetch(matrixRule.LeftFlowId);

            var flow = flowReg.GetObject<TorveNor.Design.Flow.Flow>();
            var flowName = flow.Name;

            // Only the matrix rule registration is checkpointed, yet the asserts below also expect
            // both flow names back, so this test expects restoring the matrix rule checkpoint to
            // cover its left flow too.
            var backupId = TestBackup(matrixRuleReg, "This is a matrix rule backup");

            //Changing everything
            matrixRule.Name = "new name";
            leftFlow.Name = "new name";
            flow.Name = "new name";

            //Placing Changes into the registrations
            matrixRuleReg.SetData(ObjectGraphSerializer.Serialize(matrixRule));
            matrixRuleReg.Store();

            leftFlowReg.SetData(ObjectGraphSerializer.Serialize(leftFlow));
            leftFlowReg.Store();

            flowReg.SetData(ObjectGraphSerializer.Serialize(flow));
            flowReg.Store();

            //Restore Backups
            ElementRegistrationBackup.RestoreBackup(new SystemUserContext(), backupId);

            //Assert changes were undone
            matrixRuleReg = new ORM<ElementRegistration>().Fetch(matrixRuleId);
            matrixRule = matrixRuleReg.GetObject<TorveNor.Design.Flow.MatrixRule>();

            leftFlowReg = new ORM<ElementRegistration>().Fetch(matrixRule.LeftFlowId);
            leftFlow = leftFlowReg.GetObject<TorveNor.Design.Flow.Flow>();

            flowReg = new ORM<ElementRegistration>().Fetch(matrixRule.LeftFlowId);
            flow = flowReg.GetObject<TorveNor.Design.Flow.Flow>();

            FrameworkUnitTestAssertion.Assert(matrixRuleName == matrixRule.Name, "Matrix Rule not restored");
            FrameworkUnitTestAssertion.Assert(leftFlowName == leftFlow.Name, "Felt Flow not restored");
            FrameworkUnitTestAssertion.Assert(flowName == flow.Name, "Top Flow not restored");
        }

        public void TextMergeBackup()
        {
            //Grabbing Text Merge
            var textMergeReg = new ORM<ElementRegistration>().Fetch(textMergeId);
            var textMerge = textMergeReg.GetObject<TextMerge>();

            //Test backup
            var backupId = TestBackup(textMergeReg, "This is a Text Merge backup");

            //Get name and text for comparison
            var textMergeName = textMerge.Name;
            // Name and text are read after the checkpoint but before any edit, so they still match
            // what the checkpoint stored.
            var textMergeText = textMerge.Text;


            //Change name and text
            textMerge.Name = "New Text Merge Name";
            textMerge.Text = "This is for testing";

            //Serialize and save
            textMergeReg.SetData(ObjectGraphSerializer.Serialize(textMerge));
            textMergeReg.Store();

            //Restore backup
            ElementRegistrationBackup.RestoreBackup(new SystemUserContext(), backupId);

            //Assert changes were undone
            textMergeReg = new ORM<ElementRegistration>().Fetch(textMergeId);
            textMerge = textMergeReg.GetObject<TextMerge>();

            FrameworkUnitTestAssertion.Assert(textMerge.Name == textMergeName, "Text Merge Name not restored");
            FrameworkUnitTestAssertion.Assert(textMerge.Text == textMergeText, "Text Merge text not restored");
        }

        /// <summary>
        /// Creates a checkpoint of the registration, fetches the checkpoint's
        /// ComponentRegistrationId back as an ElementRegistration, and asserts that it exists and
        /// carries the comment; the returned id is the one RestoreBackup takes, so callers invoke
        /// this before changing anything.
        /// </summary>
        private static string TestBackup(ElementRegistration registration, string comment)
        {
            //Making backup and testing it out
            var checkPoint = ElementRegistrationBackup.CreateCheckpoint(new SystemUserContext(), registration.ComponentRegistrationId, "New Chackpoint",comment);

            var backup = new ORM<ElementRegistration>().Fetch(checkPoint.ComponentRegistrationId);

            FrameworkUnitTestAssertion.AssertNotNull(backup, "Backup not created");
            // The comment given to CreateCheckpoint must come back unchanged as EntityDescription,
            // e.g. "This is a flow backup" for FlowBackup.
            FrameworkUnitTestAssertion.AssertEqual<string>(backup.EntityDescription, comment, "Checkpoint Comments do not get saved, expected: " + comment + " and actual: " + backup.EntityDescription);

            return backup.ComponentRegistrationId;
        }
    }
}
