/*
 * Exercises flow steps end to end by starting flows synchronously through FlowEngine by id,
 * passing named DataPair inputs and reading the returned instruction's ResultData. Each test picks
 * a result entry, either the first one or one chosen by Name, and casts its OutputValue to the
 * type it expects before comparing it with fixed values. Tests that create records wrap the work
 * in try/finally so the cleanup step runs even when an assertion fails partway. Ordered array
 * results all go through AssertValuesSequenceEqual, so element order matters as much as content.
 */
namespace JaltaTec.UnitTests.Tests.Design.Flow.CoreSteps
{
    using System;
    using System.Linq;

    using JaltaTec.UnitTests.Tests.Utilities;

    using TorveNor.Design.Flow;
    using TorveNor.Design.Flow.Mapping;
    using TorveNor.ServiceLayer.Services.Accounts;
    using TorveNor.ServiceLayer.Services.ContextData;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Utilities.FrameworkUnitTests;

    using Newtonsoft.Json.Linq;

    [FrameworkUnitTestCategory("Flow Steps")]
    class FlowStepsTest : AuthenticatedTest
    {
        /// <summary>
        /// Passes true to the AuthenticatedTest base; the userContext used by the account test is
        /// not declared here and is reached through that base.
        /// </summary>
        public FlowStepsTest() : base(true)
        {
        }

        /// <summary>
        /// Runs the setup flow first, then several fetch flows against the data it created, and
        /// finally the teardown flow. The setup flow id is also reused with Run Type "ForTest" to
        /// fetch by folder.
        /// </summary>
        public void FetchEntitiesStepWithCriteria()
        {
            // Flows related to TestData Entity to fetch result based on diffrent criteria filter.
            string entityId = "199c5b01-f41f-11ea-956a-1c1b0d5450bd";
            string entityIdWithAllIndexField = "1d0e3033-0eef-11eb-95d9-1c1b0d5450bd";
            string testSetUpflowId = "21e695d2-12ca-11eb-95eb-1c1b0d5450bd";

            // The try/finally guarantees the teardown run even if a fetch throws or an assertion
            // stops the test, so the next run does not start with leftover records.
            try
            {
                // TestSetUp to add test data.
                FlowEngine.StartSyncFlow(testSetUpflowId, new DataPair("Run Type", "TestSetUp"));

                var flowInstruction = FlowEngine.StartSyncFlow(entityId, new DataPair("State To Filter", "Requested"));
                // FirstOrDefault() takes the first result entry regardless of its name, so the
                // fetch flow is expected to expose the filtered names as its first output, typed
                // as string[].
                string[] dataStrings = (string[])flowInstruction.ResultData.FirstOrDefault().OutputValue;
                // "Requested" yields L, M and X while "Released" below yields A and G, so the two
                // state filters split the same five features between them.
                string[] expectedStrings = { "Feature L", "Feature M", "Feature X" };
                this.AssertValuesSequenceEqual(dataStrings, expectedStrings, "Fail: Flow output data does not match after filtering with BASE TYPE criteria: State To Filter:Requested");

                flowInstruction = FlowEngine.StartSyncFlow(entityId, new DataPair("State To Filter", "Released"));
                dataStrings = (string[])flowInstruction.ResultData.FirstOrDefault().OutputValue;
                expectedStrings = new string[] { "Feature A", "Feature G" };
                this.AssertValuesSequenceEqual(dataStrings, expectedStrings, "Fail: Flow output data does not match after filtering with BASE TYPE criteria: State To Filter:Released");

                // The boolean extension criterion splits the same five features a second way: true
                // gives A, L and X, false gives G and M.
                flowInstruction = FlowEngine.StartSyncFlow(entityIdWithAllIndexField, new DataPair("Customer Requested", true));
                dataStrings = (string[])flowInstruction.ResultData.FirstOrDefault().OutputValue;
                expectedStrings = new string[] { "Feature A", "Feature L", "Feature X" };
                this.AssertValuesSequenceEqual(dataStrings, expectedStrings, "Fail: Flow output data does not match filtering with EXTENSION TYPE criteria: Customer Requested:True");

                flowInstruction = FlowEngine.StartSyncFlow(entityIdWithAllIndexField, new DataPair("Customer Requested", false));
                dataStrings = (string[])flowInstruction.ResultData.FirstOrDefault().OutputValue;
                expectedStrings = new string[] { "Feature G", "Feature M" };
                this.AssertValuesSequenceEqual(dataStrings, expectedStrings, "Fail: Flow output data does not match filtering with EXTENSION TYPE criteria: Customer Requested:False");

                // Step Filter - Extension System Field(EntityId)
                var extensionEntityInstruction = FlowEngine.StartSyncFlow("5f7daebd-573f-11eb-96c6-1c1b0d5450bd");
                var entityData = extensionEntityInstruction.ResultData.FirstOrDefault().OutputValue;
                // Convert.ToBoolean passes a boxed bool through and parses a "True"/"False"
                // string; a null output converts to false, so the assertion fails instead of
                // throwing.
                bool equal = Convert.ToBoolean(entityData);
                FrameworkUnitTestAssertion.Assert(equal, "Fail: Flow output data does not match filtering with EXTENSION TYPE criteria: Extension Id");

                string folderId = "21abec59-d553-11ea-9515-1c1b0d5450bd";
                string childFolderId = "79ee7c2e-cd84-11ea-9513-1c1b0d5450bd";

                // With the parent folder id the result is A, G and X, while the child folder id
                // below gives L and M, so the folder filter does not pull items from the child
                // folder into the parent's result.
                flowInstruction = FlowEngine.StartSyncFlow(testSetUpflowId, new DataPair("Folder Id", folderId), new DataPair("Run Type", "ForTest"));
                dataStrings = (string[])flowInstruction.ResultData.FirstOrDefault().OutputValue;
                expectedStrings = new string[] { "Feature A", "Feature G", "Feature X" };
                this.AssertValuesSequenceEqual(dataStrings, expectedStrings, "Fail: Flow output data does not match when specifying parent folder: " + folderId);

                flowInstruction = FlowEngine.StartSyncFlow(testSetUpflowId, new DataPair("Folder Id", childFolderId), new DataPair("Run Type", "ForTest"));
                dataStrings = (string[])flowInstruction.ResultData.FirstOrDefault().OutputValue;
                expectedStrings = new string[] { "Feature L", "Feature M" };
                this.AssertValuesSequenceEqual(dataStrings, expectedStrings, "Fail: Flow output data does not match when specifying parent folder: " + folderId);
            }
            finally
            {
                // TestTearDown to remove test data.
                FlowEngine.StartSyncFlow(testSetUpflowId, new DataPair("Run Type", "TestTearDown"));
            }
        }

        public void FetchDistinctValuesStepTest()
        {
            string flowId = "57ef6621-5944-11eb-96cd-1c1b0d5450bd";
            var flowInstruction = FlowEngine.StartSyncFlow(flowId);
            // Each output is located by Name; if a name is missing, FirstOrDefault returns null
            // and reading OutputValue throws, which fails the test. The casts require the flow to
            // return exactly string[] and int[].
            string[] actualStringValues = (string[])flowInstruction.ResultData.FirstOrDefault(x => x.Name == "StringFieldResults").OutputValue;
            int[] actualIntValues = (int[])flowInstruction.ResultData.FirstOrDefault(x => x.Name == "IntegerFieldResults").OutputValue;
            // Expected distinct values are listed in ascending order, and the comparison is
            // order-sensitive.
            string[] expectedStringValues = { "Avery", "Blake", "Morgan", "Sydney" };
            this.AssertValuesSequenceEqual(actualStringValues, expectedStringValues, "Fail: Flow output data does not match fetching Distinct values of String field type");
            int[] expectedIntValues = { 22, 25, 27, 30 };
            this.AssertValuesSequenceEqual(actualIntValues, expectedIntValues, "Fail: Flow output data does not match fetching Distinct values of Integer field type");
        }

        public void CreateAccountStepTest()
        {
            string flowId = "83502d62-2a77-11eb-962a-1c1b0d5450bd";
            string email = "test@testing.com";
            string pass = "pass@test";
            // Starts empty so the finally block still has a value to pass to Delete when account
            // creation never returns an id.
            string responseAccountId = string.Empty;

            try
            {
                // Try to save account using flow step where Pass is equal to Email and flow step error outputs 'Password must not match email address'.
                try
                {
                    // Password equal to email is expected to be rejected with an exception.
                    var flowInstructionWithError = FlowEngine.StartSyncFlow(flowId, new DataPair("Email", email), new DataPair("Pass", email));
                }
                catch (Exception ex)
                {
                    // The business rule message is read two InnerException levels down, so the
                    // flow engine is expected to wrap the step's exception twice; a shallower
                    // chain throws NullReferenceException inside the catch.
                    FrameworkUnitTestAssertion.Assert(ex.InnerException.InnerException.Message.Contains("[BusinessRule] Password must not match email address"), "Fail: Exception message did not matched");
                }

                // Confirms the rejected run did not leave an account behind before the valid run
                // creates one with the same email.
                FrameworkUnitTestAssertion.Assert(!AccountService.ExistsByEmail(userContext, email), "Fail: Account with email " + email + " is not expected to be added as provided Password is same as Email");

                // Save account using flow step with different value as Email and Password
                var flowInstruction = FlowEngine.StartSyncFlow(flowId, new DataPair("Email", email), new DataPair("Pass", pass));
                // The first result entry carries the new account's id as a string, which the
                // finally block uses to delete the account.
                responseAccountId = (string)flowInstruction.ResultData.FirstOrDefault().OutputValue;

                FrameworkUnitTestAssertion.Assert(AccountService.ExistsByEmail(userContext, email), "Fail: Account with email " + email + " is not expected to be added as provided Password is different from Email");
            }
            finally
            {
                AccountService.Instance.Delete(userContext, responseAccountId);
            }
        }

        public void JsonSerializeStepTest()
        {
            string flowId = "d7dc4f35-04a6-11eb-985f-00155d0a0c01";

            var flowInstruction = FlowEngine.StartSyncFlow(flowId);
            // This test and the next start the same flow and each reads a different named output
            // from it.
            var resultData = flowInstruction.ResultData.FirstOrDefault(s => s.Name == "JsonSerialize_Output");

            JToken dataToken = Helpers.ValidateJSONData((string)resultData.OutputValue);

            FrameworkUnitTestAssertion.AssertNotNull(dataToken["FirstName"], $"Json data should contains FirstName but getting: {resultData}");
            // Newtonsoft's indexer returns null for an absent property, so the NotNull check
            // proves FirstName is present, and Value<string>() on a JSON null then returns null.
            FrameworkUnitTestAssertion.AssertIsNull(dataToken["FirstName"].Value<string>(), $"FirstName value should be null but getting: {resultData}");
        }

        public void JsonSerializeStepWithInputAsListTest()
        {
            string flowId = "d7dc4f35-04a6-11eb-985f-00155d0a0c01";

            var flowInstruction = FlowEngine.StartSyncFlow(flowId);
            var resultData = flowInstruction.ResultData.FirstOrDefault(s => s.Name == "JsonSerializeInputAsList_Output");

            JToken dataToken = Helpers.ValidateJSONData((string)resultData.OutputValue);

            // Count() enumerates the token's children, so the serialized list must be a JSON array
            // of exactly two objects.
            FrameworkUnitTestAssertion.AssertEqual(dataToken.Count(), 2, $"Count should equals to '2' but getting {dataToken.Count()}");

            // Here FirstName must be absent from each element, unlike the single-object output
            // above where it is present with a null value.
            FrameworkUnitTestAssertion.AssertIsNull(dataToken.First["FirstName"], $"Json data should not contains FirstName but getting: {dataToken.First["FirstName"]}");
            FrameworkUnitTestAssertion.AssertEqual(dataToken.First["EmailAddress"].Value<string>(), "a@a.com", "EmailAddress value does not matched, expected: 'a@a.com' but getting: " + dataToken.First["EmailAddress"].Value<string>());

            FrameworkUnitTestAssertion.AssertIsNull(dataToken.Last["FirstName"], $"Json data should not contains FirstName but getting: {dataToken.Last["FirstName"]}");
            FrameworkUnitTestAssertion.AssertEqual(dataToken.Last["EmailAddress"].Value<string>(), "b@b.com", "EmailAddress value does not matched, expected: 'b@b.com' but getting: " + dataToken.Last["EmailAddress"].Value<string>());
        }

        public void JsonSerializeStepTestWithIgnoreNull()
        {
            // This flow id is shared with JsonDeserializeStepTest, which reads a different output.
            string flowId = "eb571b85-04a5-11eb-985f-00155d0a0c01";

            var flowInstruction = FlowEngine.StartSyncFlow(flowId);
            var resultData = flowInstruction.ResultData.FirstOrDefault(s => s.Name == "JsonSerialize_Output");

            JToken dataToken = Helpers.ValidateJSONData((string)resultData.OutputValue);

            // With null values ignored during serialization, the property is omitted entirely, so
            // the indexer returns null.
            FrameworkUnitTestAssertion.AssertIsNull(dataToken["LastName"], $"Json data should not contains FirstName but getting: {resultData}");
        }

        public void JsonDeserializeStepTest()
        {
            string flowId = "eb571b85-04a5-11eb-985f-00155d0a0c01";

            var flowInstruction = FlowEngine.StartSyncFlow(flowId);
            var resultData = flowInstruction.ResultData.FirstOrDefault(s => s.Name == "JsonDeserialize_Output");

            // The as cast yields null rather than throwing when the output is not an Account, and
            // AssertNotNull reports that case.
            var accountInfo = resultData.OutputValue as Account;
            FrameworkUnitTestAssertion.AssertNotNull(accountInfo, $"Output type should be Account but getting: {resultData}");
            FrameworkUnitTestAssertion.Assert(accountInfo.EmailAddress.Equals("a@a.com"), "Wrong output value, expected EmailAddress 'a@a.com' but getting: " + accountInfo.EmailAddress);
        }

        public void DynamicEvaluationExpressionStepTest()
        {
            string flowId = "654f25bf-1eb0-11eb-9612-1c1b0d5450bd";
            // Expression data without division operator.
            var flowInstruction = FlowEngine.StartSyncFlow(flowId, new DataPair("Current", 50), new DataPair("Total", 200));
            // Unboxing with a (decimal) cast succeeds only if the boxed value is exactly decimal;
            // a boxed double or int would throw InvalidCastException.
            decimal expressionResult = (decimal)flowInstruction.ResultData.FirstOrDefault().OutputValue;
            // Both expected values are consistent with Current / Total × 100: 50 / 200 × 100 = 25
            // here, and 70 / 300 × 100 = 23.333… below.
            FrameworkUnitTestAssertion.Assert(expressionResult == 25, $"Fail: Dynamic Evaluation Expression step output did not match, Expected: '25', Actual: '{expressionResult}'");

            // Expression data with division operator.
            flowInstruction = FlowEngine.StartSyncFlow(flowId, new DataPair("Current", 70), new DataPair("Total", 300));
            expressionResult = (decimal)flowInstruction.ResultData.FirstOrDefault().OutputValue;
            // decimal.Round defaults to banker's rounding, which only matters at a midpoint;
            // 23.3333… rounds to 23.33 either way, so the exact comparison can hold.
            expressionResult = decimal.Round(expressionResult, 2); // Round upto 2 digits.
            FrameworkUnitTestAssertion.Assert(expressionResult == 23.33M, $"Fail: Dynamic Evaluation Expression step output did not match, Expected: '23.33', Actual: '{expressionResult}'");
        }

        /// <summary>
        /// SequenceEqual checks length and element order using default equality, so the same values
        /// in a different order fail. A null actual array makes SequenceEqual throw, and the
        /// failure message lists both arrays joined with commas.
        /// </summary>
        private void AssertValuesSequenceEqual<T>(T[] actualValues, T[] expectedValues, string failMessage)
        {
            FrameworkUnitTestAssertion.Assert(actualValues.SequenceEqual(expectedValues), $"{failMessage}, Expected : {string.Join(", ", expectedValues)}, Actual : {string.Join(", ", actualValues)}");
        }
    }
}
