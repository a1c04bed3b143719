/*
 * Runs stored rules by ID through RuleExecutionService with named DataPair inputs, then checks the
 * named DataPair outputs that the rule's actions add or change. Several tests run a private helper
 * twice, with condition true and then false, so that both output paths of a rule are covered.
 * RemoveActionRemovesOutput and DebugRuleActionFromSession instead open an edit session, change
 * the rule in memory and run it directly with RuleEngine. RunFlow and RunActionBasedOnRuleStep
 * find out which flow ran by asking UnitTestController for tokens, and RunRuleWithActionsFromFlow
 * checks a flow's outputs through FlowAssertion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using JaltaTec.UnitTests.Tests.Design.Flow;
using JaltaTec.UnitTests.Tests.Services.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.RuleAction;
using TorveNor.Design.Flow.RuleAction.Actions;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;


namespace JaltaTec.UnitTests.Tests.Design.Rule
{
    using Rule = TorveNor.Design.Flow.Rule;

    [FrameworkUnitTestCategory("Rule Core")]
    public class RuleActionsTests : AuthenticatedTest
    {
        public RuleActionsTests() : base(true)
        {

        }

        /// <summary>
        /// Used only by ChangeValueActionsProposeOnlyWritableData, as the folder for the temporary
        /// rule registration it creates.
        /// </summary>
        private const string ActionsFolderId = "aedef2d3-8518-11e8-ae0d-e5a68426abe3";

        private const string AppendPrependRuleId = "b10066d7-850d-11e8-ae0d-e5a68426abe3";
        /// <summary>
        /// Runs both paths, so it covers prepending as well; PrependText repeats only the false
        /// path.
        /// </summary>
        public void AppendText()
        {
            RunAppendPrependRule(true);
            RunAppendPrependRule(false);
        }
        public void PrependText()
        {
            RunAppendPrependRule(false);
        }
        private void RunAppendPrependRule(bool condition)
        {
            // With slogan "Mars", the true path must give "Mars-suffix" and the false path
            // "prefix-Mars".
            string expectedResult = condition ? "Mars-suffix" : "prefix-Mars";
            var inputList = new DataPair[]
            {
                new DataPair("slogan", "Mars"),
                new DataPair("condition", condition)
            };

            var result = RuleExecutionService.Instance.RunRuleWithData(UserContextHolder.GetCurrent(), AppendPrependRuleId, inputList);
            // The cast to DataPair[] inside the check throws InvalidCastException rather than
            // failing the assertion if the rule returns any other output type.
            FrameworkUnitTestAssertion.Assert(result != null && result.OutputValue != null && ((DataPair[])result.OutputValue).Length > 0, "Invalid result");
            DataPair[] resultContent = (DataPair[])result.OutputValue;
            FrameworkUnitTestAssertion.Assert(resultContent.Any(p => p.Name == "slogan"), "Slogan is not found in output");

            // Only the first output named "slogan" is compared, and its value is turned to text
            // with ToString before the comparison.
            var actualresult = resultContent.FirstOrDefault(p => p.Name == "slogan").OutputValue.ToString();
            FrameworkUnitTestAssertion.Assert(actualresult == expectedResult, "Slogan received " + actualresult + ", but expected " + expectedResult);
        }

        private const string CHANGE_VALUE_RULE_ID = "0af28275-85ad-11e8-ae0e-8e1e23a73f24";
        public void ChangeValue()
        {
            RunChangeValueRule(true);
            RunChangeValueRule(false);
        }
        /// <summary>
        /// The true path must replace the input account's data, and the false path only has to keep
        /// a "user" output.
        /// </summary>
        private void RunChangeValueRule(bool condition)
        {
            var user = new Account
            {
                AccountID = "inputAccountId",
                EmailAddress = "user.one@mail.example",
                LastName = "Testerson"
            };
            var inputList = new DataPair[]
            {
                new DataPair("user", user),
                new DataPair("condition", condition)
            };

            var result = RuleExecutionService.Instance.RunRuleWithData(UserContextHolder.GetCurrent(), CHANGE_VALUE_RULE_ID, inputList);
            FrameworkUnitTestAssertion.Assert(result != null && result.OutputValue != null && ((DataPair[])result.OutputValue).Length > 0, "Invalid result");
            DataPair[] resultContent = (DataPair[])result.OutputValue;

            if (condition)
            {
                FrameworkUnitTestAssertion.Assert(resultContent.Any(p => p.Name == "user"), "User is not found in output");
                var resultUser = resultContent.FirstOrDefault(p => p.Name == "user").OutputValue as Account;
                string expected_EmailAddress = "user.two@mail.example";
                string expected_LastName = "Sampleton";
                // The returned account's ID must differ from "inputAccountId", so returning the
                // input account with only its email and last name edited would fail here.
                FrameworkUnitTestAssertion.Assert(resultUser.AccountID != user.AccountID, "Account should be different than sent one");
                FrameworkUnitTestAssertion.Assert(resultUser.EmailAddress == expected_EmailAddress, "Account received " + resultUser.EmailAddress + ", but expected " + expected_EmailAddress);
                FrameworkUnitTestAssertion.Assert(resultUser.LastName == expected_LastName, "Account LastName received " + resultUser.LastName + ", but expected " + expected_LastName);
            }
            else
            {
                // No field of the account is checked on the false path; only the presence of the
                // output is asserted.
                FrameworkUnitTestAssertion.Assert(resultContent.Any(p => p.Name == "user"), "User is not found in output");
            }
        }

        private const string CHANGE_VALUE_SELECT_RULE_ID = "97983584-9675-11e8-ae15-f07cf529ac1e";
        public void ChangeValueSelect()
        {
            RunChangeValueSelectRule(true);
            RunChangeValueSelectRule(false);
        }
        private void RunChangeValueSelectRule(bool condition)
        {
            // The input puts these values in LastUSN and CreatedOnDate, while the checks below
            // read NumberOfAttempts and ArchivedDate, so the test passes only when those two
            // properties end up equal to 777 and the given date.
            var attempts = 777;
            var archiveDate = new DateTime(2018, 1, 1); 
            var user = new Account
            {
                AccountID = "inputAccountId",
                EmailAddress = "user.one@mail.example",
                LastName = "Testerson",
                LastUSN = attempts,
                CreatedOnDate = archiveDate,
            };
            var inputList = new DataPair[]
            {
                new DataPair("user", user),
                new DataPair("condition", condition)
            };

            var result = RuleExecutionService.Instance.RunRuleWithData(UserContextHolder.GetCurrent(), CHANGE_VALUE_SELECT_RULE_ID, inputList);
            FrameworkUnitTestAssertion.Assert(result != null && result.OutputValue != null && ((DataPair[])result.OutputValue).Length > 0, "Invalid result");
            DataPair[] resultContent = (DataPair[])result.OutputValue;
            FrameworkUnitTestAssertion.Assert(resultContent.Any(p => p.Name == "user"), "User is not found in output");
            var resultUser = resultContent.FirstOrDefault(p => p.Name == "user").OutputValue as Account;
            // object.Equals compares boxed values by their own Equals, so NumberOfAttempts must
            // hold an int 777; a long or other numeric type with the same value would not count as
            // equal.
            if (condition)
                FrameworkUnitTestAssertion.Assert(object.Equals(resultUser.NumberOfAttempts, attempts), $"Account NumberOfAttempts received {resultUser.NumberOfAttempts}, but expected {attempts}");
            else
                FrameworkUnitTestAssertion.Assert(object.Equals(resultUser.ArchivedDate, archiveDate), $"Account ArchivedDate received {resultUser.ArchivedDate}, but expected {archiveDate}");
        }

        private const string ADD_TO_LIST_RULE_ID = "2c75e6d4-85bc-11e8-ae0e-8e1e23a73f24";
        public void AddToList()
        {
            RunAddToListRule(true);
            RunAddToListRule(false);
        }
        private void RunAddToListRule(bool condition)
        {
            // The rule is given three items, "a", "b" and "c", and must add exactly one more at
            // the end: "trueItem" on the true path, "falseItem" on the false one.
            string expected = condition ? "trueItem" : "falseItem";
            string[] inputList = new[] { "a", "b", "c" };

            var inputs = new DataPair[]
            {
                new DataPair("list", inputList),
                new DataPair("condition", condition)
            };

            var result = RuleExecutionService.Instance.RunRuleWithData(UserContextHolder.GetCurrent(), ADD_TO_LIST_RULE_ID, inputs);
            FrameworkUnitTestAssertion.Assert(result != null && result.OutputValue != null && ((DataPair[])result.OutputValue).Length > 0, "Invalid result");
            DataPair[] resultContent = (DataPair[])result.OutputValue;
            FrameworkUnitTestAssertion.Assert(resultContent.Any(p => p.Name == "list"), "list is not found in output");
            string[] resultList = resultContent.FirstOrDefault(p => p.Name == "list").OutputValue as string[];
            // A length of 4 and index 3 follow from the three input items plus the one added by
            // the action.
            FrameworkUnitTestAssertion.Assert(resultList.Length == 4, $"list length is {resultList.Length}, but expected - 4");
            FrameworkUnitTestAssertion.Assert(resultList[3] == expected, "list has last item - " + resultList[3] + ", but expected - " + expected);
        }

        public void RunFlow()
        {
            RunFlow(true);
            RunFlow(false);
        }
        /// <summary>
        /// The rule takes only a condition and must return an empty DataPair array; its effect is
        /// seen through the token left by the flow that ran.
        /// </summary>
        private void RunFlow(bool condition)
        {
            var inputList = new DataPair[]
                {
                    new DataPair("condition", condition)
                };

            var result = RuleExecutionService.Instance.RunRuleWithData(UserContextHolder.GetCurrent(),"ecf2f13d-a164-11e8-ae1b-d67029357dac", inputList);
            // The pattern match fails the check both when the result is null and when its output
            // is not a DataPair array.
            FrameworkUnitTestAssertion.Assert((result?.OutputValue is DataPair[] dataPair && dataPair.Length == 0), "Invalid result");
            // True must run the linked flow, which leaves the "LINKED" token; false must run the
            // shared flow, which leaves "SHARED".
            if (condition)
                FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("LINKED"),
                    "Linked flow should have been executed");
            else 
                FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("SHARED"),
                    "Shared flow should have been executed");
        }

        /// <summary>
        /// Runs the same rule first with false and then with true, because the first check needs
        /// the "Action Flow" token to be absent and the second run is expected to add it.
        /// </summary>
        public void RunActionBasedOnRuleStep()
        {
            var inputList = new DataPair[]
                {
                    new DataPair("condition", false)
                };

            DataPair result = RuleExecutionService.Instance.RunRuleWithData(UserContextHolder.GetCurrent(), "34aef353-a172-11e8-b43a-08002706cc86", inputList);
            FrameworkUnitTestAssertion.Assert(!UnitTestController.HasToken("Action Flow"), "Action flow should have not been executed");

            inputList = new DataPair[]
                {
                    new DataPair("condition", true)
                };

            result = RuleExecutionService.Instance.RunRuleWithData(UserContextHolder.GetCurrent(), "34aef353-a172-11e8-b43a-08002706cc86", inputList);
            FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("Action Flow"), "Action flow should have been executed");
        }

        public void RemoveActionRemovesOutput()
        {
            string ruleID = "eab7ec99-2cab-11e9-ae5e-9cb6d0e0433e";

            var inputList = new DataPair[]
                {
                    new DataPair("inputtext", "test")
                };

            // The session is opened with a SystemUserContext and cancelled in the finally block,
            // so it is closed even when an assertion or the run throws.
            RuleEditSession session = RuleEditService.Instance.OpenRuleForEditing(new SystemUserContext(), ruleID);
            try
            {
                Rule rule = BaseEditService<Rule, RuleStep>.GetFlowFromSession(session.RuleSessionId, true);

                object runResult;
                // RunRule works on the in-memory rule from the session, with a fresh GUID string
                // for each run.
                runResult = RuleEngine.RunRule(rule, inputList, Guid.NewGuid().ToString());

                DataPair[] results = runResult as DataPair[];

                // Before the edit the rule must give two outputs: the main value true and the text
                // "test" with "-appended" added by the action.
                FrameworkUnitTestAssertion.Assert(results != null && results != null && results.Length == 2
                    && object.Equals(results[0]?.OutputValue, true)
                    && object.Equals(results[1]?.OutputValue, "test-appended"),
                    "Expecting 'test-appended' in results");

                // Removes one action, by its ID, from the rule held in the session.
                RuleEditService.Instance.RemoveAction(new SystemUserContext(), session.RuleSessionId, "12db5af2-3882-405a-b5ac-67add117129c");

                // Called on the same in-memory rule after the action is removed and before it runs
                // again.
                rule.BeforeLiveEvaluate();

                runResult = RuleEngine.RunRule(rule, inputList, Guid.NewGuid().ToString());
                // With the action gone the result is expected to be the bare value true rather
                // than a DataPair array, since no output is added any more.
                FrameworkUnitTestAssertion.Assert(object.Equals(runResult, true), "Expect only True in results");


            }
            finally
            {
                RuleEditService.Instance.CancelRuleEdit(new SystemUserContext(),session.RuleSessionId);
            }

        }


        /// <summary>
        /// Runs the logical rule with a "status" input and needs exactly two outputs: first the
        /// boolean main result, then "status" as rewritten by an action; for example "ok" must give
        /// true and "200".
        /// </summary>
        internal static void AssertLogicalRuleActionResult(string input, bool expectedMain, string expectedResultStatus)
        {
            var inputList = new DataPair[]
            {
                new DataPair("status", input)
            };

            var result = RuleExecutionService.Instance.RunRuleWithData(UserContextHolder.GetCurrent(), "8786c3b6-513f-41af-892a-b1d775b62160", inputList);
            FrameworkUnitTestAssertion.Assert(result != null && result.OutputValue != null && ((DataPair[])result.OutputValue).Length == 2, "Invalid result");
            DataPair[] resultContent = (DataPair[])result.OutputValue;

            // Outputs are read by position, so the order main result then status is part of what
            // is checked.
            DataPair actualResult = resultContent[0];
            FrameworkUnitTestAssertion.Assert(object.Equals(actualResult.OutputValue, expectedMain), $"Main result received {actualResult.OutputValue}, but expected to be {expectedMain}");
            DataPair actualStatus = resultContent[1];
            FrameworkUnitTestAssertion.Assert(object.Equals(actualStatus.Name, "status"), "Status has to be added by action and must be the second output");
            // ToString is called on the status value, so a null status output throws instead of
            // failing the assertion.
            var receivedResultStatus = actualStatus.OutputValue.ToString();
            FrameworkUnitTestAssertion.Assert(object.Equals(receivedResultStatus, expectedResultStatus), "Status received " + receivedResultStatus + ", but expected to be " + expectedResultStatus);
        }

        /// <summary>
        /// Three cases cover the true path, the false path and a null status; "notOk" and null both
        /// take the false path but must give different status codes, "500" and "404".
        /// </summary>
        public void RunActionOnLogicalRuleType()
        {
            AssertLogicalRuleActionResult("ok", true, "200");
            AssertLogicalRuleActionResult("notOk", false, "500");

            //null input is expecteted to go through false path
            AssertLogicalRuleActionResult(null, false, "404");
        }

        /// <summary>
        /// Like the logical variant, but the main result is a text value compared through ToString,
        /// and the second output must be "First Entity" as changed by an action.
        /// </summary>
        internal static void AssertDataReturnRuleActionResult(string input, string expectedMain, string expectedChangedByActionValue)
        {
            var inputList = new DataPair[]
            {
                new DataPair("First Entity", input)
            };

            var result = RuleExecutionService.Instance.RunRuleWithData(UserContextHolder.GetCurrent(), "624fdb3c-50a2-11e9-ae71-9cb6d0e0433e.565e178b-971b-46da-b6d9-611783f834ef", inputList);
            FrameworkUnitTestAssertion.Assert(result != null && result.OutputValue != null && ((DataPair[])result.OutputValue).Length == 2, "Invalid result");
            DataPair[] resultContent = (DataPair[])result.OutputValue;

            DataPair actualResult = resultContent[0];
            FrameworkUnitTestAssertion.Assert(object.Equals(actualResult.OutputValue.ToString(), expectedMain), string.Format("Main result received {0}, but expected to be {1}", actualResult.OutputValue, expectedMain));
            DataPair actualFirstEntity = resultContent[1];
            FrameworkUnitTestAssertion.Assert(object.Equals(actualFirstEntity.Name, "First Entity"), "First Entity has to be added by action and must be the second output");
            var receivedResultFirstEntity = actualFirstEntity.OutputValue.ToString();
            FrameworkUnitTestAssertion.Assert(object.Equals(receivedResultFirstEntity, expectedChangedByActionValue), "First Entity received " + receivedResultFirstEntity + ", but expected to be " + expectedChangedByActionValue);
        }

        /// <summary>
        /// Each input maps to its own sort result and code: "ok" to FirstEntitySortsFirst and
        /// "200", "notOk" to SecondEntitySortsFirst and "500", null to FirstAndSecondSortSame and
        /// "404".
        /// </summary>
        public void RunActionOnDataReturnRuleType()
        {
            AssertDataReturnRuleActionResult("ok", "FirstEntitySortsFirst", "200");
            AssertDataReturnRuleActionResult("notOk", "SecondEntitySortsFirst", "500");

            //null input is expecteted to go through false path
            AssertDataReturnRuleActionResult(null, "FirstAndSecondSortSame", "404");
        }
        /// <summary>
        /// Runs the same flow with three SERIAL values; each time PB must be "SB || " followed by
        /// the serial, e.g. "8888" gives "SB || 8888".
        /// </summary>
        public void RunRuleWithActionsFromFlow()
        {
            FlowAssertion.AssertFlowResult("479e6144-3179-11ea-80dd-00155d0a2c10", new DataPair[]
            {
                new DataPair("SERIAL", "4444")
            }, new DataPair[]
            {
                new DataPair("PB", "SB || 4444")
            });

            FlowAssertion.AssertFlowResult("479e6144-3179-11ea-80dd-00155d0a2c10", new DataPair[]
            {
                new DataPair("SERIAL", "8888")
            }, new DataPair[]
            {
                new DataPair("PB", "SB || 8888")
            });

            FlowAssertion.AssertFlowResult("479e6144-3179-11ea-80dd-00155d0a2c10", new DataPair[]
            {
                new DataPair("SERIAL", "ok")
            }, new DataPair[]
            {
                new DataPair("PB", "SB || ok")
            });
        }
        /// <summary>
        /// For every public type found for BaseChangeMappingRuleAction, asks which data under the
        /// rule's "List" and "Number" inputs it would propose to change, and expects none for
        /// either.
        /// </summary>
        public void ChangeValueActionsProposeOnlyWritableData()
        {
            ElementRegistrationAssertInfo info = new ElementRegistrationAssertInfo()
            {
                Name = "ChangeValueActionsProposeOnlyWritableData",
                ElementTypes = new ElementType[] { ElementType.Rule },
                FolderId = ActionsFolderId
            };

            ElementRegistrationAssertion.CreateAssertAndDelete(info, (reg =>
            {
                Rule rule = reg.GetObject<Rule>(true);
                // The rule gets a string input "List", built with a third argument of true, and a
                // plain int input "Number".
                rule.InputData = new DataDescription[]
                {
                    new DataDescription(typeof(string), "List", true),
                    new DataDescription(typeof(int), "Number"),
                };
                
                Type[] types = TypeUtilities.FindAllPublicTypes(typeof(BaseChangeMappingRuleAction));
                foreach (Type changeMappingRuleActionType in types)
                {
                    // Activator.CreateInstance needs a public parameterless constructor on each
                    // found type.
                    BaseChangeMappingRuleAction changeMappingRuleAction = Activator.CreateInstance(changeMappingRuleActionType) as BaseChangeMappingRuleAction;
                    DataDescription[] dataDescriptions = changeMappingRuleAction.GetDataDescriptionsToChange(rule, "List");
                    FrameworkUnitTestAssertion.Assert(dataDescriptions.Length == 0, "No hepers should be proposed under List by action " + changeMappingRuleActionType.Name);

                    DataDescription[] dataDescriptionsForInteger = changeMappingRuleAction.GetDataDescriptionsToChange(rule, "Number");
                    FrameworkUnitTestAssertion.Assert(dataDescriptionsForInteger.Length == 0, "No helpers should be proposed under Number by action " + changeMappingRuleActionType.Name);
                }
            }));
        }

        /// <summary>
        /// Adds a run-flow action with a new empty flow to a rule opened for editing, then runs the
        /// rule and expects true.
        /// </summary>
        public void DebugRuleActionFromSession()
        {
            RuleAssertion.OpenRuleEditSession(UserContextHolder.GetCurrent(), "cc70de79-a762-11eb-93d0-9eb6d0e0433d", (_, rule) =>
            {
                // The GUID in the flow name keeps it different from any flow left by an earlier
                // run.
                string flowName = LinkedRuleActionFlowBehavior.CreateFlow(rule, "Test Action Flow " + Guid.NewGuid().ToString(), rule.FolderId);
                rule.AddRunFlowActionWithFlow("ffad97e5-e755-41e9-870a-3c434adad4f7", RuleOutputPath.Out, flowName);
                // The new flow's start and end steps are connected so that the flow can run
                // through without other steps.
                FlowAssertion.ConnectStartAndEndFlowSteps(flowName);

                try
                {
                    object runResult = RuleEngine.RunRule(rule, null, Guid.NewGuid().ToString());
                    // A null or non-boolean result counts as false here, so only a boolean true
                    // passes.
                    FrameworkUnitTestAssertion.Assert(((runResult as bool? ?? false) == true), "Result should be TRUE");
                }
                catch (LoggedException e)
                {
                    // Only an error raised while running the RunFlowRuleAction is turned into a
                    // failed assertion; any other LoggedException is thrown again unchanged.
                    if (e.Message.Contains($"Error running action {typeof(RunFlowRuleAction)}"))
                    {
                        FrameworkUnitTestAssertion.AssertAlways("BusinessRuleException should not be thrown");
                    }
                    else
                        throw;
                }
            });
        }
    }
}
