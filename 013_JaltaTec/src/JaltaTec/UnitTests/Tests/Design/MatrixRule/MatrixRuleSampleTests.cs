/*
 * Tests exercise matrix rule sample sets through the service layer as the current user. One test
 * runs a stored behavior's sample set against a rule and checks the output counts. Four tests open
 * an edit session on one stored rule and check how each SyncSampleDataPolicy moves data
 * descriptions between the rule's declared inputs and its default sample set provider. Two tests
 * register add and edit sample sessions and check that the registered context carries the
 * registration's input data.
 */
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Service.Edit;
using Decisions.UnitTests.Tests.Design.MatrixRule;

namespace JaltaTec.UnitTests.Tests.Design.MatrixRule
{
    /// <summary>
    /// This class tests Rule Execution and Rule Behavior with input from a sampleset
    /// </summary>
    public class MatrixRuleSampleTests : AuthenticatedTest
    {
        public MatrixRuleSampleTests() : base(true) { }

        /// <summary>
        /// Runs the behavior's sample set through the rule and expects 202 samples split over two
        /// output keys, ordered False then True. The int cast truncates the percent, so 154 of 202
        /// (about 76.2) checks as 76, and 48 of 202 (about 23.8) checks as 23, not 24.
        /// </summary>
        public void SocialNetwork()
        {
            string socialNetworkBehaviorId = "cc2fc626-ecce-11e8-9e6a-2016d8b5209f";
            string ruleId = "3f36307e-e28f-11e8-ae32-9cb6d0e0433e";

            SampleSetDataCoverage coverage = MatrixRuleExecutionService.Instance.RunSampleSet(UserContextHolder.GetCurrent(), socialNetworkBehaviorId, ruleId);

            FrameworkUnitTestAssertion.AssertNotNull(coverage, "No execution statistics received");
            FrameworkUnitTestAssertion.Assert(coverage.Size == 202 && coverage.Coverage.Count() == 2, "Output Size is wrong");
            FrameworkUnitTestAssertion.Assert(coverage.Coverage[0].Count == 154 && coverage.Coverage[0].Key == "False" && (int) coverage.Coverage[0].Percent == 76, "Execution Statistics is wrong");
            FrameworkUnitTestAssertion.Assert(coverage.Coverage[1].Count == 48 && coverage.Coverage[1].Key == "True" && (int) coverage.Coverage[1].Percent == 23, "Execution Statistics is wrong");
        }

        public void SampleSetDataAreSynced_Policy_AllDataMatch()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();
            // The lambda runs inside an edit session on the stored rule, and the provider is
            // fetched from that same rule, so the assertion sees what the rule wrote.
            MatrixRuleAssertion.OpenEditSession(context, "73904184-5599-11eb-aabd-f8633fd1a537", (session, matrixRule) =>
            {
                ISampleSetDataProvider provider = SampleSetHelper.GetDefaultProvider(matrixRule);

                try
                {
                    // The policy is set first, so the assertion checks that SetDeclaredInputData
                    // itself copies the two string descriptions into the provider.
                    matrixRule.SyncSamplePolicy = SyncSampleDataPolicy.AllDataMatch;
                    DataDescription[] declaredInputData = new DataDescription[] { new DataDescription(typeof(string), "FirstName"), new DataDescription(typeof(string), "LastName") };
                    matrixRule.SetDeclaredInputData(declaredInputData);
                    FrameworkUnitTestAssertion.AssertEqual(provider.GetDataDescriptions(), declaredInputData);
                }
                finally
                {
                    // Empties the provider even when the assertion throws, so the FirstName and
                    // LastName descriptions do not stay behind for later tests that open the same
                    // rule.
                    provider.SetDataDescriptions(new DataDescription[0]);
                }
            });
        }

        public void SampleSetDataAreSynced_Policy_InputDataRequired()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();
            MatrixRuleAssertion.OpenEditSession(context, "73904184-5599-11eb-aabd-f8633fd1a537", (session, matrixRule) =>
            {
                ISampleSetDataProvider provider = SampleSetHelper.GetDefaultProvider(matrixRule);

                try
                {
                    // InputDataRequired is expected to act like AllDataMatch here: declaring
                    // inputs on the rule copies them to the provider.
                    matrixRule.SyncSamplePolicy = SyncSampleDataPolicy.InputDataRequired;
                    DataDescription[] declaredInputData = new DataDescription[] { new DataDescription(typeof(string), "FirstName"), new DataDescription(typeof(string), "LastName") };
                    matrixRule.SetDeclaredInputData(declaredInputData);
                    FrameworkUnitTestAssertion.AssertEqual(provider.GetDataDescriptions(), declaredInputData);
                }
                finally
                {
                    provider.SetDataDescriptions(new DataDescription[0]);
                }
            });
        }
        
        public void SampleSetDataAreNotSynced_Policy_None()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();
            MatrixRuleAssertion.OpenEditSession(context, "73904184-5599-11eb-aabd-f8633fd1a537", (session, matrixRule) =>
            {
                ISampleSetDataProvider provider = SampleSetHelper.GetDefaultProvider(matrixRule);

                try
                {
                    // The inputs are declared exactly as in the synced tests, but under None the
                    // provider must stay empty.
                    matrixRule.SyncSamplePolicy = SyncSampleDataPolicy.None;
                    DataDescription[] declaredInputData = new DataDescription[] { new DataDescription(typeof(string), "FirstName"), new DataDescription(typeof(string), "LastName") };
                    matrixRule.SetDeclaredInputData(declaredInputData);
                    FrameworkUnitTestAssertion.AssertEqual(provider.GetDataDescriptions(), new DataDescription[0]);
                }
                finally
                {
                    provider.SetDataDescriptions(new DataDescription[0]);
                }
            });
        }

        /// <summary>
        /// Reverses the direction: the provider gets the descriptions first, and switching the
        /// policy to Force is expected to pull them into the rule's declared inputs with no call on
        /// the rule.
        /// </summary>
        public void RuleInputsAreSyncedWithSampleSet_Policy_Force()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();
            MatrixRuleAssertion.OpenEditSession(context, "73904184-5599-11eb-aabd-f8633fd1a537", (session, matrixRule) =>
            {

                ISampleSetDataProvider provider = SampleSetHelper.GetDefaultProvider(matrixRule);

                try
                {
                    // Precondition: the rule starts with no declared inputs, so the final equality
                    // can only come from the Force sync.
                    FrameworkUnitTestAssertion.AssertEqual(matrixRule.GetDeclaredInputData(), new DataDescription[0]);
                    DataDescription[] sampleInputData = new DataDescription[] { new DataDescription(typeof(string), "FirstName"), new DataDescription(typeof(string), "LastName") };
                    provider.SetDataDescriptions(sampleInputData);
                    // The policy change comes after SetDataDescriptions, so setting Force is the
                    // step that copies the descriptions into the rule.
                    matrixRule.SyncSamplePolicy = SyncSampleDataPolicy.Force;
                    FrameworkUnitTestAssertion.AssertEqual(matrixRule.GetDeclaredInputData(), sampleInputData);
                }
                finally
                {
                    provider.SetDataDescriptions(new DataDescription[0]);
                }
            });
        }

        public void ContextToAddSampleShouldHaveInputDataFromBehavior()
        {
            ElementRegistration registration = new ORM<ElementRegistration>().Fetch(TEST_RULE_WITH_INPUT_DATA_FROM_BEHAVIOR_ID);
            AbstractUserContext context = UserContextHolder.GetCurrent();
            MappingContext ctx = MappingContext.CreateFromRegistration(registration);
            // Passes null as the third argument for a new sample; the returned session id is how
            // the assertion finds the registered context.
            string sessionId =  SampleService.Instance.RegisterContextToAddSample(context, ctx, null);
            SampleDataAssertion.AssertContextHasRegistrationInputData(sessionId, registration);
        }
        
        public void ContextToEditSampleShouldHaveInputDataFromBehavior()
        {
            ElementRegistration registration = new ORM<ElementRegistration>().Fetch(TEST_RULE_WITH_INPUT_DATA_FROM_BEHAVIOR_ID);
            AbstractUserContext context = UserContextHolder.GetCurrent();
            MappingContext ctx = MappingContext.CreateFromRegistration(registration);
            // Same check as the add case, but the session edits the existing sample named by the
            // second constant.
            string sessionId = SampleService.Instance.RegisterContextToEditSample(context, ctx, TEST_SAMPLE_WITH_INPUT_DATA_FROM_BEHAVIOR_ID);
            SampleDataAssertion.AssertContextHasRegistrationInputData(sessionId, registration);
        }

        /// <summary>
        /// Stored ids the two context tests fetch: a rule registration and an existing sample.
        /// </summary>
        private const string TEST_RULE_WITH_INPUT_DATA_FROM_BEHAVIOR_ID = "16c997ec-2e4c-11eb-a464-3c58c293eedb";
        private const string TEST_SAMPLE_WITH_INPUT_DATA_FROM_BEHAVIOR_ID = "cf71f575-fb1f-463a-a8c6-503d0bc779a3";
    }
}
