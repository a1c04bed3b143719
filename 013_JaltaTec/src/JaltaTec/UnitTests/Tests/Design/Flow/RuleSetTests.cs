/*
 * Runs stored rule sets and flow sets through the flow engine and checks the results they return.
 * Most tests pass a dictionary of named inputs to RunFlowSetGetResults. That helper loads the
 * flow, starts it under a new run id and returns the DataPair array of the first completed result.
 * The two typed helpers then cast the first pair's OutputValue to a Bool or String run-result
 * array. Other tests post to the portal API and search the returned text or XML, create and delete
 * set elements, or change a folder's usage type and reopen rules to read their declared outputs.
 * Every test depends on flows, rules and folders already stored under the fixed identifiers it
 * uses.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Decisions.FlowSets;
using JaltaTec.UnitTests.Tests.Portal;
using JaltaTec.UnitTests.Tests.Utilities;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using static TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion;

namespace JaltaTec.UnitTests.Tests.Design.Flow
{
    /// <summary>
    /// Each public method takes no arguments and reports failure only through the
    /// FrameworkUnitTestAssertion helpers imported above, which are called without a class prefix.
    /// </summary>
    [FrameworkUnitTestCategory(new[] { "RuleSet", "Rule Core" })]
    public class RuleSetTests : IUnitTest
    {
        // Supplies both inputs to the rule set and expects a single run result; the assertion text
        // ties the missing second result to that rule being expired.
        public void RuleSetWithExpiredRuleEnsureDoesNotRun()
        {
            const string ruleSetId = "4fafef66-0fde-4293-a0f0-64bae262d61a";
            var inputs = new Dictionary<string, object>();
            // Keys are the rule set's input names exactly as stored, spaces included.
            // EnsureRuleSetInputsShowUpInHiddenFlow checks that this same rule set's start step
            // declares inputs.
            inputs["String Input"] = "Some Value";
            inputs["Boolean Input"] = true;

            // The helper already asserts that the first output is a non-null array, so a missing
            // result fails there rather than at the length check below.
            BoolFlowSetRunResult[] results = GetRuleRunResultsFromFlowSetRunFlow(ruleSetId, inputs);

            Assert(results.Length == 1, "Only one rule should have run because the other rule is expired.");
        }
        // Runs the same rule set with the same inputs as the test above and asserts the same
        // single-result count.
        public void RuleSetWithExpiredRuleEnsureDoesRunIfDateIsOld()
        {
            const string ruleSetId = "4fafef66-0fde-4293-a0f0-64bae262d61a";
            var inputs = new Dictionary<string, object>();
            inputs["String Input"] = "Some Value";
            inputs["Boolean Input"] = true;

            BoolFlowSetRunResult[] results = GetRuleRunResultsFromFlowSetRunFlow(ruleSetId, inputs);

            Assert(results.Length == 1, "Only one rule should have run because the other rule is expired.");
        }

        // Values given with the m suffix are boxed as decimal rather than int, so the rule
        // receives decimal values for a and c.
        public void ExternalDataTruthTableResult()
        {
            const string ruleId = "1a33ba04-61d0-47e8-b470-d1c954a2b79b";
            var inputs = new Dictionary<string, object>();
            inputs["a"] = 12m;
            inputs["b"] = "Some Value";
            inputs["c"] = 1m;
            inputs["d"] = "Some Value";
            inputs["e"] = "Some Value";

            // The string helper casts the first output to StringFlowSetRunResult[]. A rule that
            // returned bool results would throw InvalidCastException at that cast instead of
            // failing an assertion.
            StringFlowSetRunResult[] results = GetStringRuleRunResultsFromFlowSetRunFlow(ruleId, inputs);

            Assert(results.Length == 2, "Wrong Output Result");
            // Results are checked by position, so this passes only if "SYSTEM" comes before
            // "GUEST" in the returned array.
            Assert(results[0].Value.Equals("SYSTEM"), "Wrong Output Result 1");
            Assert(results[1].Value.Equals("GUEST"), "Wrong Output Result 2");
        }

        // Runs with one string input and expects exactly two results, both holding true.
        public void RuleTableResult()
        {
            const string ruleId = "2ef14f55-1851-11eb-a454-3c58c293eedb";
            var inputs = new Dictionary<string, object>();
            inputs["inputStr"] = "abc";

            BoolFlowSetRunResult[] results = GetRuleRunResultsFromFlowSetRunFlow(ruleId, inputs);

            Assert(results.Length == 2, "Wrong Output Result");
            // Value is compared through Equals against a boxed true, so any result whose value is
            // not a boolean true fails.
            Assert(results[0].Value.Equals(true), "Wrong Output Result 1");
            Assert(results[1].Value.Equals(true), "Wrong Output Result 2");
        }

        // Runs with no inputs at all. The assertion text says the single result is the expired
        // rule, listed with a message instead of a value.
        public void RuleSetWithExpiredRuleEnsureDoesShowUpWithSetting()
        {
            const string ruleSetId = "d5da69b5-e15b-4743-a54c-95f2310bf754";
            var inputs = new Dictionary<string, object>();
            BoolFlowSetRunResult[] results = GetRuleRunResultsFromFlowSetRunFlow(ruleSetId, inputs);

            Assert(results.Length == 1, "Expired rule should still show up in results, but with MESSAGE and not a value.");
        }

        public void EnsureRuleSetInputsShowUpInHiddenFlow()
        {
            const string ruleSetId = "4fafef66-0fde-4293-a0f0-64bae262d61a";
            // Uses the same three load flags as RunFlowSetGetResults, so the flow inspected here
            // is loaded the same way as the flows run elsewhere in the class.
            var ruleSetFlow = FlowEngine.LoadFlowByID(ruleSetId, false, true, false);
            // Assumes the first step wraps the start step; the cast throws InvalidCastException if
            // any other step type comes first.
            var ruleStart = (StartStep)ruleSetFlow.Steps[0].WrappedStep;
            var ruleInputs = ruleStart.Inputs;

            // Passes for any non-null, non-empty Inputs array; the names and types of the inputs
            // are not checked.
            Assert(ruleInputs != null && ruleInputs.Length != 0, "No input data found for this rule set, but there should be inputs.");
        }

        // One dictionary is reused across four runs, and only the end index is overwritten each
        // time, so "String Input" stays set for every run.
        public void RunRuleSetTestsAbortOnTrue()
        {
            const string ruleSetId = "6231f71a-c77d-43cc-b48f-9b67d29e57fd";
            var inputs = new Dictionary<string, object>();
            inputs["String Input"] = "Some Value";
            inputs["Rule Index to End On"] = 1;

            // Expected counts follow the end index: 1 gives 1 result, 2 gives 2, 3 gives 3. The
            // index 300 lies past every rule, so all four run.
            BoolFlowSetRunResult[] results = GetRuleRunResultsFromFlowSetRunFlow(ruleSetId, inputs);
            Assert(results != null, "Should have stopped at the first rule. Ruleset was null");
            Assert(results.Length == 1, $"Should have stopped at the first rule. Ruleset had {results.Length} results");
            inputs["Rule Index to End On"] = 2;
            results = GetRuleRunResultsFromFlowSetRunFlow(ruleSetId, inputs);
            Assert(results != null && results.Length == 2, "Should have stopped at the second rule.");
            inputs["Rule Index to End On"] = 3;
            results = GetRuleRunResultsFromFlowSetRunFlow(ruleSetId, inputs);
            Assert(results != null && results.Length == 3, "Should have stopped at the third rule.");
            inputs["Rule Index to End On"] = 300;
            results = GetRuleRunResultsFromFlowSetRunFlow(ruleSetId, inputs);
            Assert(results != null && results.Length == 4, "Should have run all of the rules.");
        }

        // Opens with AssertTestMissing. The runs below follow the same pattern as
        // RunRuleSetTestsAbortOnTrue, but use the key "Rule to End On" and a final index of 4
        // instead of an out-of-range value.
        public void TestConditionalRuleSetWithOrder()
        {
            AssertTestMissing("Jordan to fix");
            const string ruleSetId = "f76a5efb-55e5-437e-8db5-7f128bd595da";
            var inputs = new Dictionary<string, object>();
            inputs["Rule to End On"] = 1;

            BoolFlowSetRunResult[] results = GetRuleRunResultsFromFlowSetRunFlow(ruleSetId, inputs);
            Assert(results != null && results.Length == 1, "Should have stopped at the first rule.");
            inputs["Rule to End On"] = 2;
            results = GetRuleRunResultsFromFlowSetRunFlow(ruleSetId, inputs);
            Assert(results != null && results.Length == 2, "Should have stopped at the second rule.");
            inputs["Rule to End On"] = 3;
            results = GetRuleRunResultsFromFlowSetRunFlow(ruleSetId, inputs);
            Assert(results != null && results.Length == 3, "Should have stopped at the third rule.");
            inputs["Rule to End On"] = 4;
            results = GetRuleRunResultsFromFlowSetRunFlow(ruleSetId, inputs);
            Assert(results != null && results.Length == 4, "Should have run all of the rules.");
        }
        // Reads the raw DataPair array instead of a run-result array because this flow set returns
        // a number. Unboxing with (short) needs the boxed value to be exactly a short; a boxed int
        // would throw InvalidCastException.
        public void RunFlowSetWrappedFlowAbortOnTrue()
        {
            const string ruleSetId = "770af423-b89c-11e4-b897-d4bed9883bde";
            var inputs = new Dictionary<string, object>();
            inputs["Flow Number To Stop On"] = 1;
            inputs["Stop on True"] = true;
            var results = RunFlowSetGetResults(ruleSetId, inputs);
            // With "Stop on True" set, each requested flow number should come back unchanged: 1
            // gives 1, 2 gives 2 and 3 gives 3.
            Assert(results != null && (short)results[0].OutputValue == 1, "Should have stopped at the first rule.");
            inputs["Flow Number To Stop On"] = 2;
            results = RunFlowSetGetResults(ruleSetId, inputs);
            Assert(results != null && (short)results[0].OutputValue == 2, "Should have stopped at the second rule.");
            inputs["Flow Number To Stop On"] = 3;
            results = RunFlowSetGetResults(ruleSetId, inputs);
            Assert(results != null && (short)results[0].OutputValue == 3, "Should have stopped at the third rule.");
        }
        // With "Stop on True" false, the expected outputs swap compared with the abort-on-true
        // test: asking for flow 1 expects 2, and asking for flow 2 expects 1.
        public void RunFlowSetWrappedFlowAbortOnFalse()
        {
            const string ruleSetId = "770af423-b89c-11e4-b897-d4bed9883bde";
            var inputs = new Dictionary<string, object>();
            inputs["Flow Number To Stop On"] = 1;
            inputs["Stop on True"] = false;
            var results = RunFlowSetGetResults(ruleSetId, inputs);
            Assert(results != null && (short)results[0].OutputValue == 2, "Should have stopped at the second rule.");
            inputs["Flow Number To Stop On"] = 2;
            results = RunFlowSetGetResults(ruleSetId, inputs);
            Assert(results != null && (short)results[0].OutputValue == 1, "Should have stopped at the first rule.");
        }
        // Runs one rule set with three effective dates. Each run must list all three rules, but
        // only the rule that matches the date may actually run.
        public void RunRuleSetSpecifiedDateTests()
        {
            const string ruleSetId = "c0984e2a-8772-11e7-80ef-34f64bb288a0";
            var inputs = new Dictionary<string, object>();
            inputs["Effective Date"] = new DateTime(2017, 6, 15);
            var results = RunFlowSetGetResults(ruleSetId, inputs);
            // The first output pair holds the whole BoolFlowSetRunResult array, including rules
            // that did not run, so the cast is done here and not through the helper.
            BoolFlowSetRunResult[] outputResults = (BoolFlowSetRunResult[])results[0].OutputValue;
            Assert(outputResults != null && outputResults.Length == 3, "Should have all 3 rules in the result: " + results.Length);
            // Rules skipped for the date stay in the array with NotRun set; filtering them out
            // leaves only the rules that ran.
            BoolFlowSetRunResult[] actualResults = outputResults.Where(x => !x.NotRun).ToArray();
            Assert(actualResults.Length == 1, "Only 1 rule should have run.  If more have run the date was not respected.");
            // 15 June 2017 must select "Rule for June 2017". The later runs expect 15 July 2017 to
            // select the July rule and 15 July 2010 to select "Rule for 2010".
            Assert(actualResults[0].Name.Equals("Rule for June 2017"), "Wrong Rule was Run.");
            inputs["Effective Date"] = new DateTime(2017, 7, 15);
            results = RunFlowSetGetResults(ruleSetId, inputs);
            outputResults = (BoolFlowSetRunResult[])results[0].OutputValue;
            Assert(outputResults != null && outputResults.Length == 3, "Should have all 3 rules in the result: " + results.Length);
            actualResults = outputResults.Where(x => !x.NotRun).ToArray();
            // From here on only the first rule that ran is checked by name; unlike the June run,
            // the count of rules that ran is not asserted.
            Assert(actualResults[0].Name.Equals("Rule for July 2017"), "Wrong Rule was Run.");
            inputs["Effective Date"] = new DateTime(2010, 7, 15);
            results = RunFlowSetGetResults(ruleSetId, inputs);
            outputResults = (BoolFlowSetRunResult[])results[0].OutputValue;
            Assert(outputResults != null && outputResults.Length == 3, "Should have all 3 rules in the result: " + results.Length);
            actualResults = outputResults.Where(x => !x.NotRun).ToArray();
            Assert(actualResults[0].Name.Equals("Rule for 2010"), "Wrong Rule was Run.");
        }
        // RuleFlowSetId names the instance to run among those built from the template rule set,
        // and exactly one result is expected.
        public void RunTemplateRuleSetInstanceEnsuringOnlyCorrectInstanceIsRun()
        {
            const string ruleSetId = "ff84d03e-a34d-4cd9-8fa9-7c63e5b7108b";
            var inputs = new Dictionary<string, object>();
            inputs["SingleInput"] = "Test";
            inputs["Poo"] = "Nothing";
            inputs["RuleFlowSetId"] = "7f2466f7-b1c4-4cc3-98ab-a12ef7ea0542";
            // All three keys go into the flow as inputs. Only the count of results is checked, not
            // which rule produced the one result.
            BoolFlowSetRunResult[] results = GetRuleRunResultsFromFlowSetRunFlow(ruleSetId, inputs);
            Assert(results.Length == 1, "Only one rule should have been run");
        }

        // Same stop-on-number pattern as the wrapped-flow tests, but here the results are read as
        // a run-result array. Its length must equal the requested flow number, from 1 to 3.
        public void RunFlowSetTestsAbortOnTrue()
        {
            const string ruleSetId = "9dbc332e-e139-471a-9774-e2174cd5e3f5";
            var inputs = new Dictionary<string, object>();
            inputs["Flow Number To Stop On"] = 1;

            BoolFlowSetRunResult[] results = GetRuleRunResultsFromFlowSetRunFlow(ruleSetId, inputs);

            // This Assert overload takes a format string plus arguments, and the {0} placeholder
            // receives results.Length.
            Assert(results != null && results.Length == 1, "Should have stopped at the first rule, but returned {0} rule set results", results.Length);
            inputs["Flow Number To Stop On"] = 2;
            results = GetRuleRunResultsFromFlowSetRunFlow(ruleSetId, inputs);
            Assert(results != null && results.Length == 2, "Should have stopped at the second rule, but returned {0} rule set results", results.Length);
            inputs["Flow Number To Stop On"] = 3;
            results = GetRuleRunResultsFromFlowSetRunFlow(ruleSetId, inputs);
            Assert(results != null && results.Length == 3, "Should have stopped at the third rule, but returned {0} rule set results", results.Length);
        }

        // Passes an end index of 1 yet expects all four rules to run. The assertion text reads a
        // shorter array as the run having stopped early.
        public void EnsureRunRuleStepStepCanOverrideRuleSetSettings()
        {
            const string ruleSetId = "1909b46b-b2f5-11e4-82a5-40167ead40c2";
            var inputs = new Dictionary<string, object>();
            inputs["String Input"] = "Some Value";
            inputs["Rule Index to End On"] = 1;

            BoolFlowSetRunResult[] results = GetRuleRunResultsFromFlowSetRunFlow(ruleSetId, inputs);
            Assert(results != null && results.Length == 4, "Should have run all rules but seemed to stop early.");
        }

        // Shares one path with the bool helper: run the flow, then take only the first output
        // pair. The direct cast lets a null value through to AssertNotNull, but throws
        // InvalidCastException if the pair holds another type.
        StringFlowSetRunResult[] GetStringRuleRunResultsFromFlowSetRunFlow(string flowId, Dictionary<string, object> inputData)
        {
            var results = RunFlowSetGetResults(flowId, inputData);
            var outputResults = (StringFlowSetRunResult[])results[0].OutputValue;
            AssertNotNull(outputResults, "No rule set results were found.");
            return outputResults;
        }

        // Used by every test that expects rule results of type BoolFlowSetRunResult[] in the first
        // output pair. Any further output pairs are ignored.
        BoolFlowSetRunResult[] GetRuleRunResultsFromFlowSetRunFlow(string flowId, Dictionary<string, object> inputData)
        {
            var results = RunFlowSetGetResults(flowId, inputData);
            var outputResults = (BoolFlowSetRunResult[])results[0].OutputValue;
            AssertNotNull(outputResults, "No rule set results were found.");
            return outputResults;
        }

        // Central runner for the class: it loads a flow by id, starts it with the given inputs and
        // returns the output pairs of the first completed result. Both typed helpers, the scoring
        // tests and the date and wrapped-flow tests read their values from here.
        private static TorveNor.ServiceLayer.Services.ContextData.DataPair[] RunFlowSetGetResults(string flowId, Dictionary<string, object> inputData)
        {
            TorveNor.Design.Flow.Flow flow;
            try
            {
                flow = FlowEngine.LoadFlowByID(flowId, false, true, false);
            }
            catch
            {
                // Any exception thrown while loading is replaced by one with a fixed message and
                // no inner exception, so the failing id and cause are not carried along.
                throw new Exception("Could not load flow");
            }
            // The dictionary is wrapped in FlowStateData as the flow's starting data. A fresh GUID
            // string is passed on each call, so repeated runs within one test never share that
            // value.
            var result = FlowEngine.Start(flow, new FlowStateData(inputData), false, Guid.NewGuid().ToString());
            // The as-cast yields null for any result that is not a CompletedResult, and the
            // assertion below then reports it as missing data.
            var results = result.Result as TorveNor.Design.Flow.Service.Execution.CompletedResult;
            // The && short-circuits, so Results is never read when the cast gave null.
            Assert(results != null && results.Results.Length != 0, "No result data from rule set.");
            // Only the first entry of Results is used. Any further completed results are dropped
            // before callers see the data.
            var resultData = results.Results[0].ResultData;
            Assert(resultData != null && resultData.Length != 0, "No result data from rule set.");
            return resultData;
        }


        // Checks a summing score by finding the output pair named "Score" instead of reading by
        // index, since the run returns more than one pair. Base Value 6 must give 12 and 15 must
        // give 18.
        public void ScoringSum()
        {
            const string ruleSetId = "e48b9b10-7ece-4cdc-91cb-f5dd8fbcbd00";
            var inputs = new Dictionary<string, object>();
            // The input is a boxed int, but the score is compared with Equals against a decimal. A
            // score stored as int 12 would not equal 12m.
            inputs["Base Value"] = 6;
            var results = RunFlowSetGetResults(ruleSetId, inputs);
            Assert(results != null && results.Length > 1, "Should have run all rules but seemed to stop early.");
            var score = results.FirstOrDefault(x => x.Name == "Score");
            Assert(score != null && score.OutputValue.Equals(12m), "Expected 12, but did not get it.");
            inputs["Base Value"] = 15;
            results = RunFlowSetGetResults(ruleSetId, inputs);
            Assert(results != null && results.Length > 1, "Should have run all rules but seemed to stop early.");
            score = results.FirstOrDefault(x => x.Name == "Score");
            Assert(score != null && score.OutputValue.Equals(18m), "Expected 18, but did not get it.");
        }

        // A string input drives the maximum score: "10" must give 10, and "153" must give 100, not
        // 153.
        public void ScoringMax()
        {
            const string ruleSetId = "be8d9906-be15-4111-99fc-6eab25b87621";
            var inputs = new Dictionary<string, object>();
            inputs["Some String"] = "10";
            var results = RunFlowSetGetResults(ruleSetId, inputs);
            Assert(results != null && results.Length > 1, "Should have run all rules but seemed to stop early.");
            var score = results.FirstOrDefault(x => x.Name == "Score");
            Assert(score != null && score.OutputValue.Equals(10m), "Expected 10, but did not get it.");
            inputs["Some String"] = "153";
            results = RunFlowSetGetResults(ruleSetId, inputs);
            Assert(results != null && results.Length > 1, "Should have run all rules but seemed to stop early.");
            score = results.FirstOrDefault(x => x.Name == "Score");
            Assert(score != null && score.OutputValue.Equals(100m), "Expected 100, but did not get it.");
        }
        // Minimum scoring: input "a" must score 1 and input "b" must score 2, each compared as a
        // decimal.
        public void ScoringMin()
        {
            const string ruleSetId = "0b15a14f-3f0d-4fe7-b999-37007110d070";
            var inputs = new Dictionary<string, object>();
            inputs["String Test"] = "a";
            var results = RunFlowSetGetResults(ruleSetId, inputs);
            Assert(results != null && results.Length > 1, "Should have run all rules but seemed to stop early.");
            var score = results.FirstOrDefault(x => x.Name == "Score");
            Assert(score != null && score.OutputValue.Equals(1m), "Expected 1, but did not get it.");
            inputs["String Test"] = "b";
            results = RunFlowSetGetResults(ruleSetId, inputs);
            Assert(results != null && results.Length > 1, "Should have run all rules but seemed to stop early.");
            score = results.FirstOrDefault(x => x.Name == "Score");
            Assert(score != null && score.OutputValue.Equals(2m), "Expected 2, but did not get it.");
        }
        // Runs with an empty input dictionary, so the expected average of 3 comes only from the
        // rule set's own rules.
        public void ScoringAvg()
        {
            const string ruleSetId = "0db556bc-5b97-4766-8738-43c1555e8c82";
            var inputs = new Dictionary<string, object>();
            var results = RunFlowSetGetResults(ruleSetId, inputs);
            Assert(results != null && results.Length > 1, "Should have run all rules but seemed to stop early.");
            var score = results.FirstOrDefault(x => x.Name == "Score");
            Assert(score != null && score.OutputValue.Equals(3m), "Expected 3, but did not get it.");

        }

        // Holds only an AssertTestMissing call and runs no rule set.
        public void ScoringCustom()
        {
            AssertTestMissing("jordan");
        }
        // Runs the same template rule set as
        // RunTemplateRuleSetInstanceEnsuringOnlyCorrectInstanceIsRun, but over HTTP. The {0} slot
        // receives PortalBaseUrl, and the query string asks for API action output as JSON.
        public void RunTemplateRuleSetInstance()
        {
            var template = "{0}/Primary/?FlowId=ff84d03e-a34d-4cd9-8fa9-7c63e5b7108b&Action=api&userid=admin%40company.example&password=PASSWORD_PLACEHOLDER&outputtype=JSON";
            const string data = "{ \"Single Input\": \"TEST\", \"Poo\": \"Nothing\", \"RuleFlowSetId\": \"7f2466f7-b1c4-4cc3-98ab-a12ef7ea0542\" }";
            // The JSON body carries the inputs. The response is treated as plain text, so the
            // checks below are substring searches, not parsed JSON.
            var page = TorveNor.Design.Flow.CoreSteps.Http.HttpPost.POST(string.Format(template, TorveNor.ServiceLayer.Settings.GetSettings().PortalBaseUrl), data, false);
            if (page != null)
            {
                // Finding the login form markup means the request was answered with the sign-in
                // page instead of flow output.
                if (page.Contains("<div class=\"login\">"))
                    AssertAlways("Login page shown but not expected.");
                // The search is for the exact text "RuleResultData":true with no space after the
                // colon, so the same value serialized with different spacing would not match.
                if (page.Contains("\"RuleResultData\":true") == false)
                    AssertAlways("True result could not be found.");
            }
            else AssertAlways("No Result Data Found, but was expected");

        }

        // Same request and checks as RunTemplateRuleSetInstance, except that RuleFlowSetId carries
        // an instance name instead of a GUID. Passing therefore means the instance was found by
        // name.
        public void RunTemplateRuleSetInstanceByNameNotId()
        {
            var template = "{0}/Primary/?FlowId=ff84d03e-a34d-4cd9-8fa9-7c63e5b7108b&Action=api&userid=admin%40company.example&password=PASSWORD_PLACEHOLDER&outputtype=JSON";
            const string data = "{ \"Single Input\": \"TEST\", \"Poo\": \"Nothing\", \"RuleFlowSetId\": \"SingleInAsTEST\" }";

            var page = TorveNor.Design.Flow.CoreSteps.Http.HttpPost.POST(string.Format(template, TorveNor.ServiceLayer.Settings.GetSettings().PortalBaseUrl), data, false);
            if (page != null)
            {
                if (page.Contains("<div class=\"login\">"))
                    AssertAlways("Login page shown but not expected.");
                if (page.Contains("\"RuleResultData\":true") == false)
                    AssertAlways("True result could not be found.");
            }
            else AssertAlways("No Result Data Found, but was expected");

        }



        // Creates one evaluation set element from a template type and one from a normal type. It
        // reads each registration back and checks its element attribute and behavior type, then
        // deletes the element.
        public void CreateSetElements()
        {
            const string templateTypeId = "e343d210-eee2-4ced-84ae-0fbe57053e92";
            const string normalTypeId = "a16b1265-9892-4a9e-9a7a-ad46082f8111";

            // Starts as null so the finally block deletes only when creation returned an id; if
            // CreateSetElement throws, nothing is deleted.
            string templateElementId = null;
            try
            {
                templateElementId = TorveNor.Design.Flow.RuleSet.SetElementActions.CreateSetElement(SetElementType.Evaluation, "TemplateEvalFlow", templateTypeId);
                var reg = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), templateElementId, false);
                Assert(reg.ElementAttribute.Contains(TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType.Function), "No required ElementType");
                // BehaviorType is stored as a type name string, so it is compared with the
                // FullName of the expected behavior class. The template type expects the template
                // behavior.
                Assert(reg.BehaviorType== typeof(FlowSetDataReturnRuleTemplateFlowBehavior).FullName, $"Behavior is {reg.BehaviorType}, but expected behavior is {typeof(FlowSetDataReturnRuleTemplateFlowBehavior).FullName}");
            }
            finally
            {
                if (templateElementId != null)
                    ConfigurationStorageService.Instance.Delete(UserContextHolder.GetCurrent(), templateElementId);
            }
            // The second element gets its own try/finally, so its cleanup does not depend on the
            // first block. It is reached only if the first block completes without throwing.
            string normalElementId = null;
            try
            {
                normalElementId = TorveNor.Design.Flow.RuleSet.SetElementActions.CreateSetElement(SetElementType.Evaluation, "TestEvalFlow", normalTypeId);
                var reg = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), normalElementId, false);
                Assert(reg.ElementAttribute.Contains(TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType.Function), "No required ElementType");
                // The normal type expects the non-template behavior; the element attribute check
                // is the same as for the template element.
                Assert(reg.BehaviorType == typeof(FlowSetDataReturnRuleFlowBehavior).FullName, $"Behavior is {reg.BehaviorType}, but expected behavior is {typeof(FlowSetDataReturnRuleFlowBehavior).FullName}");
            }
            finally
            {
                if (normalElementId != null)
                    ConfigurationStorageService.Instance.Delete(UserContextHolder.GetCurrent(), normalElementId);
            }
        }

        // Checks the same conditional result three ways: a truth-table flow and an evaluation flow
        // run in-process, then a flow run through the portal API with XML output. Each must
        // produce 2020 for PetType "cat".
        public void RunConditionalRuleSet()
        {
            const string truthTableEvalPath = "f82695fe-ebfb-11e8-9359-f8633fdc1c65";
            const string evalPath = "59de0244-ebfb-11e8-9359-f8633fdc1c65";
            var inputs = new Dictionary<string, object>();
            inputs["PetType"] = "cat";
            var results = RunFlowSetGetResults(truthTableEvalPath, inputs);
            // Convert.ToInt32 accepts whatever numeric type the output holds, so a decimal 2020 or
            // an int 2020 both pass.
            Assert(results != null && Convert.ToInt32(results[0].OutputValue).Equals(2020), "Expected 2020, but did not get it.");
            results = RunFlowSetGetResults(evalPath, inputs);
            Assert(results != null && Convert.ToInt32(results[0].OutputValue).Equals(2020), "Expected 2020, but did not get it.");

            string mapUrl = Helpers.GetBaseUrl();
            // The flow id and Action=api go in the URL, while the credentials, output type and
            // PetType input are sent as POST parameters.
            string fullUrl = $"{mapUrl}/?FlowId=373830aa-cb41-43b6-8505-5eb95950d0ea&Action=api";
            var param = new Dictionary<string, string>();
            param.Add("outputtype", "XML");
            param.Add("userid", "admin@company.example");
            param.Add("password", "PASSWORD_PLACEHOLDER");
            param.Add("PetType", "cat");

            var result = PortalURLTests.MakePostRequestAndGetResponseText(fullUrl, param);
            // The XML is checked for the "Done" value before the Score element is read.
            var resultData = Helpers.ValidateXMLData(result, "Done");
            var resultResults = resultData.GetElementsByTagName("Score");
            // InnerText is compared as a string, so the number must be written exactly as "2020",
            // without decimals.
            Assert(resultResults != null && resultResults.Count > 0 && resultResults[0].InnerText.Equals("2020"),"Expected 2020, but did not get it.");
        }

        // Runs a rule set whose rule is an action. The first result must carry neither a rule
        // result nor exception details, meaning the rule finished without producing output.
        public void ActionRuleShoulNotOutputData()
        {
            var ruleFlowSetId = "26d626fe-b866-4453-a86e-206922914a2c";
            var ruleFlowSetInputs = new Dictionary<string, object>().Also(d => d.Add("input1", "input value"));
            // The as-cast gives null for a non-array output, and First() on the next line then
            // throws; First() also throws InvalidOperationException on an empty array.
            var result = RunFlowSetGetResults(ruleFlowSetId, ruleFlowSetInputs).First().OutputValue as BoolFlowSetRunResult[];
            var item = result.First();
            Assert(item.RuleResult == null, "Expected no output");
            Assert(item.ExceptionDetails == null, "Expected flow is completed successfully");
        }
        // With input "GUEST", the run must list five results, and exactly two of them may have
        // RuleResultData set to true.
        public void RuleSetWithTruthTableReturnOnlyFirstMatch()
        {
            const string ruleFlowSetId = "87956e69-f32a-4f8e-9848-7746cf92603c";
            var ruleFlowSetInputs = new Dictionary<string, object>();
            ruleFlowSetInputs["inpVal"] = "GUEST";
            var result = GetRuleRunResultsFromFlowSetRunFlow(ruleFlowSetId, ruleFlowSetInputs);
            Assert(result.Length == 5, "Only 5 results expected.");
            Assert(result.Where(x => x.RuleResultData).Count() == 2, "Only 2 true rows expected.");
        }

        // Changes the usage type stored on a rule folder three times: DataReturn, then Scoring,
        // then FlowSetData. After each save it reopens an evaluation rule, a truth table and an
        // external-data truth table and checks the outputs they declare. The last save stays in
        // place, so the folder ends with FlowSetData usage.
        public void RuleSetUsageTypeTest()
        { 
            Log log = new Log(typeof(RuleSetTests));
            const string RuleFolder = "2914125f-dcc7-426a-9c37-5de545586d09";
            const string RuleEvalId = "40b3e051-0c75-11eb-943b-f8633fdc1c65"; // EvaluationRule
            const string RuleTruthTableId = "5b18a40e-0c75-11eb-943b-f8633fdc1c65"; // TruthTable
            const string RuleTruthTableExtId = "ec5d878f-0c89-11eb-943c-f8633fdc1c65"; // ExtTruthTable

            ORM<TorveNor.ServiceLayer.Services.Folder.Folder> folderORM = new ORM<TorveNor.ServiceLayer.Services.Folder.Folder>();
            TorveNor.ServiceLayer.Services.Folder.Folder folderRuleElement = folderORM.Fetch(RuleFolder, false, false);
            // Gives null both when the folder has no extension data and when that data is another
            // type; the next assertion then fails.
            Decisions.FlowSets.FlowSetTemplateFolderData dataFolderRuleSetEval = (folderRuleElement.ExtensionData != null) ? folderRuleElement.ExtensionData as Decisions.FlowSets.FlowSetTemplateFolderData : null;
            FrameworkUnitTestAssertion.AssertNotNull(dataFolderRuleSetEval, "FlowSetTemplateFolderData is null");

            //Data return: specified outcome data of type DateTime
            log.Info("RuleSetUsageTypeTest - DataReturn");
            dataFolderRuleSetEval.UsageType = FlowSetTemplateUsage.DataReturn;
            // Data-return usage takes its outcome type from RuleOutputType; DateTime is set here
            // and checked on every rule below.
            dataFolderRuleSetEval.RuleOutputType = (DecisionsType)(new QuameVex(typeof(DateTime)));
            folderRuleElement.ExtensionData = dataFolderRuleSetEval;
            // The folder must be saved before the rules are reopened, because the reopened rules
            // are what show the new output type.
            TorveNor.ServiceLayer.Services.Folder.FolderService.Instance.Save(UserContextHolder.GetCurrent(), folderRuleElement);
            log.Info("Open EvaluationRule");
            // OpenAndGetAllRuleEntities returns named pairs, and the pair named "steps" holds the
            // step display data. First() throws if no pair has that name.
            TorveNor.Design.Flow.Service.RuleStepDisplayData[] rules = RuleEditService.Instance.OpenAndGetAllRuleEntities(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), RuleEvalId).Where(item => item.Name == "steps").First().OutputValue as TorveNor.Design.Flow.Service.RuleStepDisplayData[];
            FrameworkUnitTestAssertion.Assert(rules.Length == 2, "EvaluationRule: two steps expected");
            // With ?. a null StepResults makes the comparison false, so the assertion fails
            // instead of throwing; an empty StepResults array would still throw at [0].
            FrameworkUnitTestAssertion.Assert(rules[0].StepResults?[0].DataDescriptionName == "Specified Outcome Data", "TruthTable: wrong output");
            FrameworkUnitTestAssertion.Assert(rules[0].StepResults?[0].DataType == "DateTime", "TruthTable: wrong output");
            log.Info("Open TruthTable");
            rules = RuleEditService.Instance.OpenAndGetAllRuleEntities(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), RuleTruthTableId).Where(item => item.Name == "steps").First().OutputValue as TorveNor.Design.Flow.Service.RuleStepDisplayData[];
            FrameworkUnitTestAssertion.Assert(rules.Length == 6, "TruthTable: 6 steps expected");
            // The outcome step is found by its fixed id rather than by position, since the truth
            // table has six steps.
            FrameworkUnitTestAssertion.Assert(rules.First(s => s.Id == "6d9ce9e5-fc25-4077-932e-20653877c2cf").StepResults?[0].DataDescriptionName == "Specified Outcome Data", "TruthTable: wrong output");
            FrameworkUnitTestAssertion.Assert(rules.First(s => s.Id == "6d9ce9e5-fc25-4077-932e-20653877c2cf").StepResults?[0].DataType == "DateTime", "TruthTable: wrong output");
            log.Info("Open ExtTruthTable");
            rules = RuleEditService.Instance.OpenAndGetAllRuleEntities(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), RuleTruthTableExtId).Where(item => item.Name == "steps").First().OutputValue as TorveNor.Design.Flow.Service.RuleStepDisplayData[];
            FrameworkUnitTestAssertion.Assert(rules.Length == 4, "TruthTable: 4 steps expected");
            FrameworkUnitTestAssertion.Assert(rules.First(s => s.Id == "28463829-08cf-4636-8af6-69b7302c6699").StepResults?[0].DataDescriptionName == "Specified Outcome Data", "ExtTruthTable: wrong output");
            FrameworkUnitTestAssertion.Assert(rules.First(s => s.Id == "28463829-08cf-4636-8af6-69b7302c6699").StepResults?[0].DataType == "DateTime", "ExtTruthTable: wrong output");

            //Scoring: score of type Decimal
            log.Info("RuleSetUsageTypeTest - Scoring");
            // RuleOutputType is not reset and still holds DateTime, yet the checks below expect
            // Decimal for every rule once usage is Scoring.
            dataFolderRuleSetEval.UsageType = FlowSetTemplateUsage.Scoring;
            folderRuleElement.ExtensionData = dataFolderRuleSetEval;
            TorveNor.ServiceLayer.Services.Folder.FolderService.Instance.Save(UserContextHolder.GetCurrent(), folderRuleElement);
            log.Info("Open EvaluationRule");
            rules = RuleEditService.Instance.OpenAndGetAllRuleEntities(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), RuleEvalId).Where(item => item.Name == "steps").First().OutputValue as TorveNor.Design.Flow.Service.RuleStepDisplayData[];
            FrameworkUnitTestAssertion.Assert(rules.Length == 2, "EvaluationRule: two steps expected");
            FrameworkUnitTestAssertion.Assert(rules[0].StepResults?[0].DataDescriptionName == "Specified Outcome Data", "TruthTable: wrong output");
            // The output keeps the name "Specified Outcome Data" from the data-return case; only
            // the data type changes to Decimal.
            FrameworkUnitTestAssertion.Assert(rules[0].StepResults?[0].DataType == "Decimal", "TruthTable: wrong output");
            log.Info("Open TruthTable");
            rules = RuleEditService.Instance.OpenAndGetAllRuleEntities(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), RuleTruthTableId).Where(item => item.Name == "steps").First().OutputValue as TorveNor.Design.Flow.Service.RuleStepDisplayData[];
            FrameworkUnitTestAssertion.Assert(rules.Length == 6, "TruthTable: 6 steps expected");
            FrameworkUnitTestAssertion.Assert(rules.First(s => s.Id == "6d9ce9e5-fc25-4077-932e-20653877c2cf").StepResults?[0].DataDescriptionName == "Specified Outcome Data", "TruthTable: wrong output");
            FrameworkUnitTestAssertion.Assert(rules.First(s => s.Id == "6d9ce9e5-fc25-4077-932e-20653877c2cf").StepResults?[0].DataType == "Decimal", "TruthTable: wrong output");
            log.Info("Open ExtTruthTable");
            rules = RuleEditService.Instance.OpenAndGetAllRuleEntities(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), RuleTruthTableExtId).Where(item => item.Name == "steps").First().OutputValue as TorveNor.Design.Flow.Service.RuleStepDisplayData[];
            FrameworkUnitTestAssertion.Assert(rules.Length == 4, "TruthTable: 4 steps expected");
            FrameworkUnitTestAssertion.Assert(rules.First(s => s.Id == "28463829-08cf-4636-8af6-69b7302c6699").StepResults?[0].DataDescriptionName == "Specified Outcome Data", "ExtTruthTable: wrong output");
            FrameworkUnitTestAssertion.Assert(rules.First(s => s.Id == "28463829-08cf-4636-8af6-69b7302c6699").StepResults?[0].DataType == "Decimal", "ExtTruthTable: wrong output");

            //Logical outputs: Boolean results
            log.Info("RuleSetUsageTypeTest - Logical");
            // Logical usage is the last one saved, so this is the state the folder keeps when the
            // test ends.
            dataFolderRuleSetEval.UsageType = FlowSetTemplateUsage.FlowSetData;
            folderRuleElement.ExtensionData = dataFolderRuleSetEval;
            TorveNor.ServiceLayer.Services.Folder.FolderService.Instance.Save(UserContextHolder.GetCurrent(), folderRuleElement);
            log.Info("Open EvaluationRule");
            rules = RuleEditService.Instance.OpenAndGetAllRuleEntities(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), RuleEvalId).Where(item => item.Name == "steps").First().OutputValue as TorveNor.Design.Flow.Service.RuleStepDisplayData[];
            FrameworkUnitTestAssertion.Assert(rules.Length == 2, "EvaluationRule: two steps expected");
            // In this mode the evaluation rule is checked through its RuleResultInfo text,
            // "[True]", rather than through its step outputs.
            FrameworkUnitTestAssertion.Assert(rules[0].RuleResultInfo == "[True]", "EvaluationRule: wrong output");
            log.Info("Open TruthTable");
            rules = RuleEditService.Instance.OpenAndGetAllRuleEntities(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), RuleTruthTableId).Where(item => item.Name == "steps").First().OutputValue as TorveNor.Design.Flow.Service.RuleStepDisplayData[];
            FrameworkUnitTestAssertion.Assert(rules.Length == 6, "TruthTable: 6 steps expected");
            // The truth table's output step is now named "DefaultOutputData", and the
            // external-data table's is named "Result"; both are Boolean.
            FrameworkUnitTestAssertion.Assert(rules.First(s => s.Id == "6d9ce9e5-fc25-4077-932e-20653877c2cf").StepResults?[0].DataDescriptionName == "DefaultOutputData", "TruthTable: wrong output");
            FrameworkUnitTestAssertion.Assert(rules.First(s => s.Id == "6d9ce9e5-fc25-4077-932e-20653877c2cf").StepResults?[0].DataType == "Boolean", "TruthTable: wrong output");
            log.Info("Open ExtTruthTable");
            rules = RuleEditService.Instance.OpenAndGetAllRuleEntities(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), RuleTruthTableExtId).Where(item => item.Name == "steps").First().OutputValue as TorveNor.Design.Flow.Service.RuleStepDisplayData[];
            FrameworkUnitTestAssertion.Assert(rules.Length == 4, "TruthTable: 4 steps expected");
            FrameworkUnitTestAssertion.Assert(rules.First(s => s.Id == "28463829-08cf-4636-8af6-69b7302c6699").StepResults?[0].DataDescriptionName == "Result", "ExtTruthTable: wrong output");
            FrameworkUnitTestAssertion.Assert(rules.First(s => s.Id == "28463829-08cf-4636-8af6-69b7302c6699").StepResults?[0].DataType == "Boolean", "ExtTruthTable: wrong output");
        }

        // Runs a single rule by id, with no inputs, outside any rule set.
        public void RuleSetDataReturnRule_DifferentOutcome()
        {
            // The typed null fixes which RunRule overload is bound; a fresh GUID string is passed
            // as the run id.
            var ruleResult = TorveNor.Design.Flow.RuleEngine.RunRule("bc3098e6-a851-11eb-93d3-9eb6d0e0433d", (TorveNor.ServiceLayer.Services.ContextData.DataPair[])null, Guid.NewGuid().ToString());
            // The as-cast yields null for a non-string result, so any other result type fails the
            // comparison.
            FrameworkUnitTestAssertion.Assert(ruleResult as string == "Different result", "Rule result not expected");
        }
    }
}
