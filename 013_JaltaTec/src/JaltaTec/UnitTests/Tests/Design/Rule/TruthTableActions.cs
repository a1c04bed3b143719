/*
 * Runs stored truth-table rules and checks their outputs. The three slogan tests share
 * RunSloganTruth, which calls TruthTableService.RunRule with a slogan and a condition and compares
 * the "slogan" output of the first result. RemoveActionRemovesOutput opens the rule in an edit
 * session and runs TruthTableEngine on the session's flow before and after RemoveAction. A finally
 * block cancels the edit. ExecuteAction checks outputs by position: the main result first and the
 * "status" written by an action second.
 */
using System;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.TruthTable;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using ContextData = TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design.Rule
{
    [FrameworkUnitTestCategory("Rule Core")]
    public class TruthTableActions : IUnitTest
    {
        private const string SLOGAN_TRUTH_ID = "5d4da76d-8448-11e8-ae0d-e5a68426abe3";

        public void AppendText()
        {
            // With condition true, "Mars" is expected to come back with " is tasty" appended.
            RunSloganTruth(true, "Mars", "Mars is tasty");
        }

        public void PrependText()
        {
            // This test and DefaultChangeValueAction both pass false but expect different outputs,
            // so the outcome also depends on the slogan text. Here "Snickers" gets "ohh my "
            // prefixed.
            RunSloganTruth(false, "Snickers", "ohh my Snickers");
        }

        public void DefaultChangeValueAction()
        {
            // Here the input text is expected to be replaced outright by "Twix".
            RunSloganTruth(false, "whatever", "Twix");
        }

        private void RunSloganTruth(bool condition, string inputSlogan, string expectedSlogan)
        {
            // given
            var dataPairs = new[]
            {
                new ContextData.DataPair("slogan", inputSlogan),
                new ContextData.DataPair("condition", condition)
            };

            // when
            var result = TruthTableService.Instance.RunRule(
                UserContextHolder.GetCurrent(), 
                SLOGAN_TRUTH_ID, 
                dataPairs, 
                DataRuleExecutionType.All);
            
            // then
            FrameworkUnitTestAssertion.Assert(result != null && result.Length != 0, "Invalid result");
            // Only the first result structure is examined, even if RunRule returns more than one.
            var resultPairs = result[0];
            FrameworkUnitTestAssertion.Assert(resultPairs.RuleData != null && resultPairs.RuleData.Length != 0, "First return structure has no data");
            var sloganPair = resultPairs.RuleData.FirstOrDefault(p => p.Name == "slogan");
            FrameworkUnitTestAssertion.Assert(sloganPair != null && sloganPair.OutputValue != null, "No slogan in output");
            // The value is converted with ToString and compared with ==, which for strings is an
            // ordinal, case-sensitive value comparison.
            var outputSlogan = resultPairs.RuleData.FirstOrDefault(p => p.Name == "slogan")!.OutputValue!.ToString()!;
            FrameworkUnitTestAssertion.Assert(outputSlogan == expectedSlogan, $"Slogan received {outputSlogan}, but expected {expectedSlogan}");
        }

        public void RemoveActionRemovesOutput()
        {
            // given
            const string testId = "561e0489-2a06-11e9-ae5e-9cb6d0e0433e";
            var dataPairs = new[]
            {
                new ContextData.DataPair("Age", 24)
            };
            // The edit session is opened with a SystemUserContext rather than the current user's
            // context.
            var session = RuleEditService.Instance.OpenRuleForEditing(new SystemUserContext(), testId);
            try
            {
                // The same rule object runs both before and after RemoveAction. The test relies on
                // the removal changing the flow held by the session, which this object refers to.
                var rule = BaseEditService<TorveNor.Design.Flow.Rule, RuleStep>.GetFlowFromSession(session.RuleSessionId, true);

                // Each run passes its own new GUID string as the third argument.
                var results = TorveNor.Design.Flow.Service.TruthTable.TruthTableEngine.RunTruthTable(rule, dataPairs, Guid.NewGuid().ToString());
                // Equals(object, object) compares the result Value with "facebook" by value, and
                // exactly one result is required.
                FrameworkUnitTestAssertion.Assert(results != null && results.Length == 1 && Equals(results.LastOrDefault()?.Value, "facebook"), "Expecting 'facebook' as a result");
                RuleEditService.Instance.RemoveAction(new SystemUserContext(), session.RuleSessionId, "8693b228-f26e-47bf-93ba-f37528a1fd83");
                results = TorveNor.Design.Flow.Service.TruthTable.TruthTableEngine.RunTruthTable(rule, dataPairs, Guid.NewGuid().ToString());
                // After removal, the single result's Value must be an empty DataPair[]. The cast
                // throws InvalidCastException if Value has any other type.
                FrameworkUnitTestAssertion.Assert(results != null && results.Length == 1 && ((ContextData.DataPair[])results[0].Value).Length == 0, "Expecting no results");
            }
            finally
            {
                // Runs even when an assertion fails, so the edit session opened above is always
                // cancelled.
                RuleEditService.Instance.CancelRuleEdit(new SystemUserContext(), session.RuleSessionId);
            }
        }

        public void RunActionOnDataReturnTruthTable()
        {
            // "ok" is expected to give main result true with status "200", and "notOk" to give
            // false with status "500".
            ExecuteAction("ok", true, "200");
            ExecuteAction("notOk", false, "500");

        }

        /// <summary>
        /// internal static, so other test classes in the same assembly can call it without an
        /// instance.
        /// </summary>
        internal static void ExecuteAction(string input, bool expectedMain, string expectedChangedByActionValue)
        {
            var dataPairs = new[]
            {
                new ContextData.DataPair("status", input)
            };
            var result = TruthTableService.Instance.RunRule(
                UserContextHolder.GetCurrent(), 
                "bd792a65-513d-11e9-ae71-9cb6d0e0433e", 
                dataPairs, 
                DataRuleExecutionType.All);
            
            var resultPairs = result[0];
            FrameworkUnitTestAssertion.Assert(resultPairs.RuleData != null && resultPairs.RuleData.Length != 0, "First return structure has no data");
            // Outputs are checked by position. The assertion above only ensures one entry, so a
            // missing second entry makes index 1 throw rather than fail an assertion.
            var mainPair = resultPairs.RuleData[0];
            FrameworkUnitTestAssertion.Assert(Equals(mainPair.OutputValue, expectedMain), $"Main result received {mainPair.OutputValue}, but expected to be {expectedMain}");
            var secondPair = resultPairs.RuleData[1];
            FrameworkUnitTestAssertion.Assert(Equals(secondPair.Name, "status"), "status has to be added by action and must be the second output");
            // ToString lets a numeric 200 or the string "200" both match the expected text.
            var status = secondPair.OutputValue.ToString();
            FrameworkUnitTestAssertion.Assert(Equals(status, expectedChangedByActionValue), $"status received {status}, but expected to be {expectedChangedByActionValue}");
        }
        
    }
}
