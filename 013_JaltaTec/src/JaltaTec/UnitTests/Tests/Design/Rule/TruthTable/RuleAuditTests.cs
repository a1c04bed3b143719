/*
 * Checks that running a flow writes rule audit records. Each test counts the records of one audit
 * type, starts the same flow, counts again and requires the count to have grown. It then fetches
 * the records whose folder field equals a fixed id and checks the newest one by ExecutionDateTime.
 * The two tests read different tables, rule history and phrase history, that the single run fills.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Tests.Design.Rule.TruthTable
{
    [FrameworkUnitTestCategory("Rule Core")]
    public class RuleAuditTests : IUnitTest
    {
        /// <summary>
        /// Value matched against the RuleAuditKeyField column, so only audit rows for this folder
        /// are checked.
        /// </summary>
        private const string RuleAuditFolderId = "TestRuleAuditFolderID";
        private const string RuleAuditKeyField = "entity_folder_id";
        public void CaptureAuditHistoryTest()
        {
            // Baseline count taken before the run, so the later difference counts rows added
            // during this test.
            var oldRecordsCount = new ORM<RuleAuditHistory>().GetCount(false);
            // The flow's return value is ignored; the test only looks at what it stored, so audit
            // rows must already be saved when StartFlow returns.
            FlowExecutionService.Instance.StartFlow(UserContextHolder.GetCurrent(), "aa0046dd-92d3-11eb-93c7-9eb6d0e0433d");

            var newRecordsCount = new ORM<RuleAuditHistory>().GetCount(true);
            var filter = new FieldWhereCondition(RuleAuditKeyField, TorveNor.Data.ORMapper.QueryMatchType.Equals, RuleAuditFolderId);
            // ToList loads all matching rows into memory, ordering is ascending, and LastOrDefault
            // takes the newest, or null when none match.
            var record = new ORM<RuleAuditHistory>().Fetch(filter).ToList().OrderBy(a => a.ExecutionDateTime).LastOrDefault();

            FrameworkUnitTestAssertion.Assert((newRecordsCount - oldRecordsCount > 0), "Rule Audit not created");
            FrameworkUnitTestAssertion.AssertNotNull((object)record, "Rule Audit not loaded");
            FrameworkUnitTestAssertion.Assert(record.RuleName == "Test Audit Rule", "error RuleName");
            FrameworkUnitTestAssertion.Assert(!String.IsNullOrEmpty(record.RulePlainText), "Rule text should be captured");
            FrameworkUnitTestAssertion.Assert(!String.IsNullOrEmpty(record.ResultDataPlainText), "Rule result should be captured");
            // Both phrases must appear in the captured rule text; the order they appear in is not
            // checked.
            FrameworkUnitTestAssertion.Assert((record.RulePlainText.Contains(@"[Input1 is some text]") && record.RulePlainText.Contains(@"some text is some text [true]")), "Wrong Phrase Text");
            // "True" with a capital T is the text bool.ToString gives for true.
            FrameworkUnitTestAssertion.Assert(record.ResultDataPlainText == "True", "Wrong Phrase Text");
        }
        public void CapturePhraseAuditHistory()
        {
            // Same pattern as the rule history test, applied to the phrase history table.
            var oldRecordsCount = new ORM<RuleAuditPhraseHistory>().GetCount(false);
            FlowExecutionService.Instance.StartFlow(UserContextHolder.GetCurrent(), "aa0046dd-92d3-11eb-93c7-9eb6d0e0433d");

            // Requires the same flow run to write phrase rows as well as the rule row checked in
            // the other test.
            var newRecordsCount = new ORM<RuleAuditPhraseHistory>().GetCount(true);
            var filter = new FieldWhereCondition(RuleAuditKeyField, TorveNor.Data.ORMapper.QueryMatchType.Equals, RuleAuditFolderId);
            var record = new ORM<RuleAuditPhraseHistory>().Fetch(filter).ToList().OrderBy(a => a.ExecutionDateTime).LastOrDefault();

            FrameworkUnitTestAssertion.Assert((newRecordsCount - oldRecordsCount > 0), "Audit History not created");
            FrameworkUnitTestAssertion.AssertNotNull((object)record, "Audit History not loaded");
            FrameworkUnitTestAssertion.Assert(record.VerbName == "is", "error VerbName");
            FrameworkUnitTestAssertion.Assert(record.ValueData == "some text", "error ValueData");
            FrameworkUnitTestAssertion.Assert(record.ValueInfo == "some text", $"error ValueInfo: {record.ValueInfo}");
            // The expected text is the verb phrase followed by the result in brackets, matching
            // the fragment looked for in the rule text above.
            FrameworkUnitTestAssertion.Assert(record.PhraseRuleValueText == "some text is some text [true]", $"error PhraseRuleValueText: {record.PhraseRuleValueText}");
            FrameworkUnitTestAssertion.Assert(record.RuleName == "Test Audit Rule", "error RuleName");
        }
    }
}
