/*
 * Runs two stored flows by id through FlowEngine.Start, giving each the same inputs: two accounts
 * and the filter text "admin". Each test needs the flow to finish at once, so it expects a
 * FlowCompletedInstruction. It then checks that the only output is an Account array holding the
 * single account whose address contains "admin". The tests depend on flows stored under these ids,
 * with inputs named exactly as in the DataPair names.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests;


namespace JaltaTec.UnitTests.Tests.Design.Flow.CoreSteps
{
    [FrameworkUnitTestCategory("Flow Steps")]
    public class ListFlowStepTests : IUnitTest
    {
        /// <summary>
        /// This Unit Test checks if the 'RuleCollectionType' flow step extracts the right list of data from the Flow.
        /// </summary>
        public void TestRuleCollectionFilterStep()
        {
            // The $ prefix has no placeholders, so this is a plain id string. It must match a flow
            // definition the engine can load.
            string FlowId = $"c0beb359-865e-11e4-8e73-005056c00008";

            // Only the first address contains "admin", so a correct filter leaves exactly one
            // account. The pair names must match the flow's input names.
            var pair = new DataPair[]
            {
                new DataPair("All Accounts", new Account[]
                {
                    new Account { EmailAddress = "admin@whatevertest.com" },
                    new Account { EmailAddress = "jordan@vendor.example" },
                }),
                new DataPair("Accounts to Include", "admin")
            };
            FlowExecutionStateInstruction result = FlowEngine.Start(FlowId, pair);

            // `as` yields null for any other instruction type, such as one returned when the flow
            // stops before completing. The next assert reports that case.
            var endResult = result as FlowCompletedInstruction;
            FrameworkUnitTestAssertion.Assert(endResult != null, "Flow did not return flow completed instructions.");

            FrameworkUnitTestAssertion.Assert(endResult.ResultData.Length == 1, "More than one data result not intended.");
            // The cast throws InvalidCastException if the output is not an Account array, for
            // example a List.
            FrameworkUnitTestAssertion.Assert(((Account[])endResult.ResultData[0].OutputValue).Length == 1, "Rule collection filter should have returned 1 account.");

            FrameworkUnitTestAssertion.Assert(((Account[])endResult.ResultData[0].OutputValue)[0].EmailAddress.Contains("admin"), "Rule collection filter filtered wrong.");
        }

        /// <summary>
        /// This Unit Test checks if the 'FlowCollectionType' flow step extracts the right list of data from the Flow.
        /// </summary>
        public void TestFlowCollectionFilterStep()
        {
            string FlowId = $"04099589-0b1c-4191-974b-14b46cd2848c";

            var pair = new DataPair[]
            {
                new DataPair("All Accounts", new Account[]
                {
                    new Account { EmailAddress = "admin@whatevertest.com" },
                    new Account { EmailAddress = "jordan@vendor.example" },
                }),
                new DataPair("Accounts to Include", "admin")
            };
            // Same inputs as the rule collection test, so both flows must produce the same
            // filtered result.
            FlowExecutionStateInstruction result = FlowEngine.Start(FlowId, pair);

            var endResult = result as FlowCompletedInstruction;
            FrameworkUnitTestAssertion.Assert(endResult != null, "Flow did not return flow completed instructions.");

            FrameworkUnitTestAssertion.Assert(endResult.ResultData.Length == 1, "More than one data result not intended.");
            FrameworkUnitTestAssertion.Assert(((Account[])endResult.ResultData[0].OutputValue).Length == 1, "Rule collection filter should have returned 1 account.");

            FrameworkUnitTestAssertion.Assert(((Account[])endResult.ResultData[0].OutputValue)[0].EmailAddress.Contains("admin"), "Flow collection filter filtered wrong.");
        }
    }
}
