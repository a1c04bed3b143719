/*
 * Runs saved decision flows that contain champion/challenger steps and checks the values they
 * leave in flow state. Each public Run method holds three flow ids for one step kind and passes
 * them, in order, to three private checks: a plain A/B split, a step that outputs both champion
 * and challenger, and an A/B split that also outputs the challenger result. Every check loads its
 * flow by id, starts it with empty state, then reads NewIsChallenger, NewResult and, where used,
 * NewResult_Challenger from LastFlowStateData. Rule sets use separate checks because their results
 * arrive as BoolFlowSetRunResult arrays, while the subflow test reads named ResultData from a
 * synchronous run.
 */
using System;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Design.Flow
{
    /// <summary>
    /// Each public parameterless method is one test, and the class keeps no fields, so tests pass
    /// data only through the flows they start.
    /// </summary>
    public class ChampionChallengerTests : IUnitTest
    {
        #region Rule
        /// <summary>
        /// Rule, Matrix and Table tests share one pattern: aid goes to the A/B check, mcid to the
        /// champion-or-challenger check and mcaid to the A/B-with-challenger-output check. Only the
        /// flow ids and the type label used in failure messages differ.
        /// </summary>
        public void RunRuleStepTests()
        {
            string aid = "55289dc5-d045-11e8-a8e2-08606edaf372";
            string mcid = "13ff1006-d08c-11e8-a8e2-08606edaf372";
            string mcaid = "6e114fe0-d08c-11e8-a8e2-08606edaf372";
            AorB(aid, "Rule");
            OutputChampionOrChallenger(mcid, "Rule");
            AorBOutputChallenger(mcaid, "Rule");
        }
        #endregion

        #region Matrix
        public void RunMatrixRuleTests()
        {
            string aid = "bca9655a-d116-11e8-a8e2-08606edaf372";
            string mcid = "db1bf1fd-d116-11e8-a8e2-08606edaf372";
            string mcaid = "bb6ebb9b-d111-11e8-a8e2-08606edaf372";
            AorB(aid, "Matrix");
            OutputChampionOrChallenger(mcid, "Matrix");
            AorBOutputChallenger(mcaid, "Matrix");
        }
        #endregion

        #region Table
        public void RunTruthTableRuleTests()
        {
            string aid = "3bb62665-d139-11e8-a8e2-08606edaf372";
            string mcid = "2f5087d2-d13a-11e8-a8e2-08606edaf372";
            string mcaid = "1141b3d0-d136-11e8-a8e2-08606edaf372";
            AorB(aid, "Table");
            OutputChampionOrChallenger(mcid, "Table");
            AorBOutputChallenger(mcaid, "Table");
        }
        #endregion

        #region RuleSet
        /// <summary>
        /// Uses the same three-way pattern as the rule tests, but through the Set checks, which
        /// expect NewResult and NewResult_Challenger to be BoolFlowSetRunResult arrays rather than
        /// single booleans.
        /// </summary>
        public void RunRuleSetStep()
        {
            string aid = "fa775a0d-d2cd-11e8-a8e3-08606edaf372";
            string mcid = "adf0ca5e-d2d8-11e8-a8e3-08606edaf372";
            string mcaid = "5f89c198-d148-11e8-a8e2-08606edaf372";
            SetAorB(aid, "RuleSet");
            SetOutputChampionOrChallenger(mcid, "RuleSet");
            SetAorBOutputChallenger(mcaid, "RuleSet");
        }
        #endregion

        #region SubFlow
        /// <summary>
        /// Runs the subflow flow synchronously with no input data and accepts either outcome of the
        /// champion/challenger choice, as long as the output string matches that outcome.
        /// </summary>
        public void RunSubFlowStepTests()
        {
            FlowCompletedInstruction result = FlowEngine.StartSyncFlow("f597d978-f9b6-11ea-aa5f-408d5c973c5c", null);

            // FirstOrDefault with ?. turns a missing output name into null, which the
            // AssertNotNull calls below report; if a name appears twice, only the first entry is
            // read.
            var isCh = result.ResultData.FirstOrDefault(s => s.Name == "IsChallenger")?.OutputValue;
            var re = result.ResultData.FirstOrDefault(s => s.Name == "FlowChampionFlow_output")?.OutputValue;

            FrameworkUnitTestAssertion.AssertNotNull(isCh, "Flow: IsChallenger does not added in output");
            FrameworkUnitTestAssertion.AssertNotNull(re, "Flow: Result does not added in output");
            // The casts need a boxed bool and a string. For example, IsChallenger true with output
            // "New York" passes, while IsChallenger false with "New York" fails the Miami check.
            if ((bool) isCh)
                FrameworkUnitTestAssertion.AssertEqual((string) re, "New York", $"Flow: Invalid result in output, should be 'New York' but getting '{(string) re}'");
            else
                FrameworkUnitTestAssertion.AssertEqual((string) re, "Miami", $"Flow: Invalid result in output, should be 'Miami' but getting '{(string) re}'");
        }
        #endregion

        #region Actions

        #region Actions. Rule and Matrix
        /// <summary>
        /// Checks a plain A/B split: the challenger path is expected to yield false and the
        /// champion path true, so NewResult must be the negation of NewIsChallenger.
        /// </summary>
        private void AorB(string flowId, string type)
        {
            var flow = FlowEngine.GetFlow(flowId);
            // Every run starts from a new empty FlowStateData and gets a newly generated GUID
            // string as its last argument; results are read only from LastFlowStateData of the
            // returned object.
            var ftr = FlowEngine.Start(flow, new FlowStateData(), false, Guid.NewGuid().ToString());
            var nic = ftr.LastFlowStateData["NewIsChallenger"];
            var nr = ftr.LastFlowStateData["NewResult"];
            FrameworkUnitTestAssertion.Assert(nic != null, $"{type}: IsChalenger does not added in A/B");
            FrameworkUnitTestAssertion.Assert(nr != null, $"{type}: Result does not added in A/B");
            // The (bool) casts unbox the stored values, so any entry that is not a boxed bool
            // makes the cast throw. For example, NewIsChallenger true with NewResult true reports
            // an invalid result.
            if ((bool) nic) FrameworkUnitTestAssertion.Assert((bool) nr == false, $"{type}: Invalid result in A/B");
            else FrameworkUnitTestAssertion.Assert((bool) nr == true, $"{type}: Invalid result in A/B");
        }

        /// <summary>
        /// Checks a step that runs both variants and reports the champion. The expected values are
        /// fixed with no branch: NewIsChallenger false, NewResult true and NewResult_Challenger
        /// false.
        /// </summary>
        private void OutputChampionOrChallenger(string flowId, string type)
        {
            var flow = FlowEngine.GetFlow(flowId);
            var ftr = FlowEngine.Start(flow, new FlowStateData(), false, Guid.NewGuid().ToString());
            var ncr = ftr.LastFlowStateData["NewResult_Challenger"];
            var nic = ftr.LastFlowStateData["NewIsChallenger"];
            var nr = ftr.LastFlowStateData["NewResult"];
            FrameworkUnitTestAssertion.Assert(ncr != null, $"{type}: Result_challenger does not added in Champion/Challenger");
            FrameworkUnitTestAssertion.Assert(nic != null, $"{type}: IsChallenger does not added in Champion/Challenger");
            FrameworkUnitTestAssertion.Assert(nr != null, $"{type}: Challenger does not added in Champion/Challenger");
            FrameworkUnitTestAssertion.Assert((bool) nic == false, $"{type}: Is Challenger error in Champion/Challenger");
            FrameworkUnitTestAssertion.Assert((bool) ncr == false, $"{type}: Is Challenger error in Champion/Challenger");
            FrameworkUnitTestAssertion.Assert((bool) nr == true, $"{type}: Invalid result");
        }

        /// <summary>
        /// Checks an A/B split that also stores the other variant's output in NewResult_Challenger;
        /// the expected pair flips with NewIsChallenger.
        /// </summary>
        private void AorBOutputChallenger(string flowId, string type)
        {
            var flow = FlowEngine.GetFlow(flowId);
            var ftr = FlowEngine.Start(flow, new FlowStateData(), false, Guid.NewGuid().ToString());
            var ncr = ftr.LastFlowStateData["NewResult_Challenger"];
            var nic = ftr.LastFlowStateData["NewIsChallenger"];
            var nr = ftr.LastFlowStateData["NewResult"];
            FrameworkUnitTestAssertion.Assert(ncr != null, $"{type}: Result_challenger does not added in A/B output Challenger");
            FrameworkUnitTestAssertion.Assert(nic != null, $"{type}: IsChallenger does not added in A/B output Challenger");
            FrameworkUnitTestAssertion.Assert(nr != null, $"{type}: Result does not added in A/B output Challenger");
            // When NewIsChallenger is true, NewResult_Challenger must be false and NewResult true;
            // when it is false, the two values swap, so the check requires the two results to
            // differ.
            if ((bool) nic)
            {
                FrameworkUnitTestAssertion.Assert((bool) ncr == false, $"Is Challenger error in A/B output Challenger");
                FrameworkUnitTestAssertion.Assert((bool) nr == true, $"Invalid result in A/B output Challenger");
            }
            else
            {
                FrameworkUnitTestAssertion.Assert((bool) ncr == true, $"Is Chalenger error in A/B output Challenger");
                FrameworkUnitTestAssertion.Assert((bool) nr == false, $"Invalid result in A/B output Challenger");
            }
        }
        #endregion

        #region Actions. RuleSet
        /// <summary>
        /// Rule-set version of AorB with the same expectations, but NewResult is a
        /// BoolFlowSetRunResult array and only its first element's Value is compared.
        /// </summary>
        private void SetAorB(string flowId, string type)
        {
            var flow = FlowEngine.GetFlow(flowId);
            var ftr = FlowEngine.Start(flow, new FlowStateData(), false, Guid.NewGuid().ToString());
            var nic = ftr.LastFlowStateData["NewIsChallenger"];
            // A stored value of another type makes this cast throw InvalidCastException; null
            // casts to null and is reported by the assertions below.
            var nr = (Decisions.FlowSets.BoolFlowSetRunResult[]) ftr.LastFlowStateData["NewResult"];
            FrameworkUnitTestAssertion.Assert(nic != null, $"{type}: IsChalenger does not added in A/B");
            FrameworkUnitTestAssertion.Assert(nr != null, $"{type}: Result does not added in A/B");
            // Indexing [0] needs at least one element: an empty array throws
            // IndexOutOfRangeException, and any further elements are ignored.
            if ((bool) nic) FrameworkUnitTestAssertion.Assert((bool) nr[0].Value == false, $"{type}: Invalid result in A/B");
            else FrameworkUnitTestAssertion.Assert((bool) nr[0].Value == true, $"{type}: Invalid result in A/B");
        }

        /// <summary>
        /// Rule-set version of OutputChampionOrChallenger, comparing element 0 of both result
        /// arrays against the same fixed expectations.
        /// </summary>
        private void SetOutputChampionOrChallenger(string flowId, string type)
        {
            var flow = FlowEngine.GetFlow(flowId);
            var ftr = FlowEngine.Start(flow, new FlowStateData(), false, Guid.NewGuid().ToString());
            var ncr = (Decisions.FlowSets.BoolFlowSetRunResult[]) ftr.LastFlowStateData["NewResult_Challenger"];
            var nic = ftr.LastFlowStateData["NewIsChallenger"];
            var nr = (Decisions.FlowSets.BoolFlowSetRunResult[]) ftr.LastFlowStateData["NewResult"];
            FrameworkUnitTestAssertion.Assert(ncr != null, $"{type}: Result_challenger does not added in Champion/Challenger");
            FrameworkUnitTestAssertion.Assert(nic != null, $"{type}: IsChallenger does not added in Champion/Challenger");
            FrameworkUnitTestAssertion.Assert(nr != null, $"{type}: Challenger does not added in Champion/Challenger");
            FrameworkUnitTestAssertion.Assert((bool) nic == false, $"{type}: Is Challenger error in Champion/Challenger");
            FrameworkUnitTestAssertion.Assert((bool) ncr[0].Value == false, $"{type}: Is Challenger error in Champion/Challenger");
            FrameworkUnitTestAssertion.Assert((bool) nr[0].Value == true, $"{type}: Invalid result");
        }

        /// <summary>
        /// Rule-set version of AorBOutputChallenger, with the same flip on NewIsChallenger applied
        /// to element 0 of each array.
        /// </summary>
        private void SetAorBOutputChallenger(string flowId, string type)
        {
            var flow = FlowEngine.GetFlow(flowId);
            var ftr = FlowEngine.Start(flow, new FlowStateData(), false, Guid.NewGuid().ToString());
            var ncr = (Decisions.FlowSets.BoolFlowSetRunResult[])ftr.LastFlowStateData["NewResult_Challenger"];
            var nic = ftr.LastFlowStateData["NewIsChallenger"];
            var nr = (Decisions.FlowSets.BoolFlowSetRunResult[])ftr.LastFlowStateData["NewResult"];
            FrameworkUnitTestAssertion.Assert(ncr != null, $"{type}: Result_challenger does not added in A/B output Challenger");
            FrameworkUnitTestAssertion.Assert(nic != null, $"{type}: IsChallenger does not added in A/B output Challenger");
            FrameworkUnitTestAssertion.Assert(nr != null, $"{type}: Result does not added in A/B output Challenger");
            if ((bool) nic)
            {
                FrameworkUnitTestAssertion.Assert((bool) ncr[0].Value == false, $"Is Challenger error in A/B output Challenger");
                FrameworkUnitTestAssertion.Assert((bool) nr[0].Value == true, $"Invalid result in A/B output Challenger");
            }
            else
            {
                FrameworkUnitTestAssertion.Assert((bool) ncr[0].Value == true, $"Is Chalenger error in A/B output Challenger");
                FrameworkUnitTestAssertion.Assert((bool) nr[0].Value == false, $"Invalid result in A/B output Challenger");
            }
        }
        #endregion

        #endregion
    }
}
