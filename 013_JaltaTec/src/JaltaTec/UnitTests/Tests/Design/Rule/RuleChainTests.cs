/*
 * Runs stored rule chains and checks their outputs, then covers the edit and copy paths for the
 * four kinds of rule a chain step can own: statement, sequential, truth table and matrix.
 * Execution tests start a chain by its id through RuleChainEngine.RunRuleChain or
 * FlowEngine.StartSyncFlow, then check the count, names and values of the returned data pairs.
 * Save tests add a new rule step to a project flow opened for editing, build the rule id from the
 * flow id and the step id, then open and save that rule. Copy tests copy a chain, derive each rule
 * id from the copy's id and a known step id, and inspect the copied rule. Save and copy tests
 * delete the ids they built in a finally block, so cleanup runs even when a call or an assertion
 * throws.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.RuleChaining;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design.Rule
{
    using Flow = TorveNor.Design.Flow.Flow;
    using MatrixRule = TorveNor.Design.Flow.MatrixRule;

    /// <summary>
    /// The tests depend on configuration records that already exist in storage under the ids they
    /// hard-code. Execution tests build no fixtures of their own, so each expected value below
    /// holds only for the chain stored under that id.
    /// </summary>
    [FrameworkUnitTestCategory("Rule Core")]
    class RuleChainTests : AuthenticatedTest
    {
        /// <summary>
        /// Shared by all tests and used only by the copy tests, to check that a record with the
        /// derived rule id exists before the rule is loaded through its own engine.
        /// </summary>
        private static readonly ORM<ElementRegistration> Orm = new ORM<ElementRegistration>();

        /// <summary>
        /// Every edit, save, copy and delete call below passes UserContextHolder.GetCurrent() as
        /// the acting user context.
        /// </summary>
        public RuleChainTests() : base(true) { }

        // Execution tests

        public void InputsPassed()
        {
            // Supplying in1 satisfies the chain's inputs, so it runs and returns three pairs, one
            // of them named Result.
            const string RChainId = "05dd4533-b1e5-11e8-ae22-9cb6d0e0433e"; // Test chain, BRE/Design/Rule/Test Rule Chain,
                
            DataPair[] res = RuleChainEngine.RunRuleChain(RChainId, new DataPair[] { new DataPair("in1", "passed") });
            // The message builds "0" when res is null, so formatting the message cannot throw
            // before the assertion reports.
            FrameworkUnitTestAssertion.Assert(res != null && res.Length == 3, $"Result has {( res == null ? "0" : res.Length.ToString())} items, but expected 3");
            // The pair is looked up by name because the order of the three outputs is not
            // asserted. FirstOrDefault with ?. yields null when Result is missing, which then
            // fails the Equals check.
            object result = res.FirstOrDefault(dp => dp.Name == "Result")?.OutputValue;
            FrameworkUnitTestAssertion.Assert(Equals(result, "evaluated"), $"Result is {result}, but expected 'evaluated'");
        }
        public void InputsNotPassed()
        {
            const string RChainId = "05dd4533-b1e5-11e8-ae22-9cb6d0e0433e"; // Test chain, BRE/Design/Rule/Test Rule Chain,
                
            // An empty input array leaves in1 unsupplied. Instead of running, the engine returns a
            // single pair named RunRuleChain.NOT_SUPPLIED_INPUTS_NAME.
            DataPair[] res = RuleChainEngine.RunRuleChain(RChainId, new DataPair[] { });
            FrameworkUnitTestAssertion.Assert(res != null && res.Length == 1, $"Result has {(res == null ? "0" : res.Length.ToString())} items, but expected 1");
            // The value of that pair is expected to be a DataDescription array. This test requires
            // it to list exactly one missing input, named in1.
            DataDescription[] dds = res[0].OutputValue as DataDescription[];
            FrameworkUnitTestAssertion.Assert(res[0].Name == RunRuleChain.NOT_SUPPLIED_INPUTS_NAME && dds.Length == 1 && dds[0].Name == "in1", "Wrong not supplied inputs");
        }
        public void RuleWithOneOutput()
        {
            const string RChainId = "0fa4e9b2-b2a4-11e8-ae23-9cb6d0e0433e"; // Test chain, BRE/Design/Rule/Test Chain with rule,
                
            // With condition set to true, the chain's single rule step yields one output with the
            // value "yes".
            DataPair[] res = RuleChainEngine.RunRuleChain(RChainId, new DataPair[] { new DataPair("condition", true) });
            FrameworkUnitTestAssertion.Assert(res != null && res.Length == 1, "Result is wrong, expected one item");
            // With only one pair expected, it is read by index rather than by name.
            FrameworkUnitTestAssertion.Assert(Equals(res[0].OutputValue, "yes"), $"Result is {res[0].OutputValue}, but expected 'yes'");
        }
        public void RuleWithMultipleOutputs()
        {
            const string RChainId = "62e875e6-b2a4-11e8-ae23-9cb6d0e0433e"; // Test chain, BRE/Design/Rule/Test Chain with rule multiple outputs,
                
            // Same input as the single-output case, but this chain's rule writes two outputs, out1
            // and out2, which are matched by name.
            DataPair[] res = RuleChainEngine.RunRuleChain(RChainId, new DataPair[] { new DataPair("condition", true) });
            FrameworkUnitTestAssertion.Assert(res != null && res.Length == 2, $"Result is wrong, expected 2 items");
            object result = res.FirstOrDefault(dp => dp.Name == "out1")?.OutputValue;
            FrameworkUnitTestAssertion.Assert(Equals(result, "yes"), $"Result is {result}, but expected 'yes'");
            result = res.FirstOrDefault(dp => dp.Name == "out2")?.OutputValue;
            // out2 is compared with a boxed boolean true. A string "true" would not pass Equals.
            FrameworkUnitTestAssertion.Assert(Equals(result, true), $"Result is {result}, but expected 'true'");
        }
        public void RunStatementRule()
        {
            const string RChainId = "8f145976-fd32-11e8-ae45-9cb6d0e0433e"; // Test chain, BRE/Design/Rule/Statement Rule
            // This chain runs through the flow engine's synchronous start instead of RunRuleChain.
            // Its outputs are read from the ResultData of the returned FlowCompletedInstruction.
            FlowCompletedInstruction res = FlowEngine.StartSyncFlow(RChainId, new DataPair[] { new DataPair("condition", true) });
            // ResultData is checked for null first, so the Length and index checks below do not
            // throw.
            FrameworkUnitTestAssertion.AssertNotNull(res.ResultData, "Result is undefined");
            FrameworkUnitTestAssertion.Assert(res.ResultData.Length == 1, "Result must have one item");
            FrameworkUnitTestAssertion.Assert(Equals(res.ResultData[0].OutputValue, "yes"), "Expected 'yes' result");
        }
        public void TruthTableWithOneOutput()
        {
            const string RChainId = "2a528cc5-b29e-11e8-ae23-9cb6d0e0433e"; // Test chain, BRE/Design/Rule/Test chain with truth table,
                
            // The truth table chain takes no inputs and yields one boolean output, expected to be
            // true.
            DataPair[] res = RuleChainEngine.RunRuleChain(RChainId, new DataPair[] { });
            FrameworkUnitTestAssertion.Assert(res != null && res.Length == 1, "Result is wrong, expected one item");
            FrameworkUnitTestAssertion.Assert(Equals(res[0].OutputValue, true), $"Result is {res[0].OutputValue}, but expected 'true'");
        }
                public void TruthTableWithMultipleOutputs()
        {
            const string RChainId = "83078078-b29f-11e8-ae23-9cb6d0e0433e"; // Test chain, BRE/Design/Rule/Test chain with truth table multiple outputs,
                
            // Two outputs are expected from a truth table with no inputs: out1 true and out2
            // "unsecured", each found by name.
            DataPair[] res = RuleChainEngine.RunRuleChain(RChainId, new DataPair[] { });
            FrameworkUnitTestAssertion.Assert(res != null && res.Length == 2, "Result is wrong, expected 2 items");
            FrameworkUnitTestAssertion.Assert(Equals(res.FirstOrDefault(dp => dp.Name == "out1")?.OutputValue, true), $"Result is {res[0].OutputValue}, but expected 'true'");
            FrameworkUnitTestAssertion.Assert(Equals(res.FirstOrDefault(dp => dp.Name == "out2")?.OutputValue, "unsecured"), $"Result is {res[1].OutputValue}, but expected 'unsecured'");
        }
        public void RunTruthTableOneOutput()
        {
            const string RChainId = "0f898115-fd37-11e8-ae45-9cb6d0e0433e"; // Test chain, BRE/Design/Rule/Test Truth Table Rule
            // The truth table rule is run as a flow with no inputs and must give exactly one
            // result of true.
            FlowCompletedInstruction res = FlowEngine.StartSyncFlow(RChainId, new DataPair[] { });
            FrameworkUnitTestAssertion.AssertNotNull(res.ResultData, "Result is undefined");
            FrameworkUnitTestAssertion.Assert(res.ResultData.Length == 1, "Result must have one item");
            FrameworkUnitTestAssertion.Assert(Equals(res.ResultData[0].OutputValue, true), "Expected 'true' result");
        }
        public void RunMatrixRule()
        {
            const string RChainId = "52dfe4b3-fd31-11e8-ae45-9cb6d0e0433e"; // Test chain, BRE/Design/Rule/Test Matrix Rule 
            // The matrix rule is run through the same synchronous flow path with no inputs. It
            // must produce one result of true.
            FlowCompletedInstruction res = FlowEngine.StartSyncFlow(RChainId, new DataPair[] { });
            FrameworkUnitTestAssertion.AssertNotNull(res.ResultData, "Result is undefined");
            FrameworkUnitTestAssertion.Assert(res.ResultData.Length == 1, "Result must have one item");
            FrameworkUnitTestAssertion.Assert(Equals(res.ResultData[0].OutputValue, true), "Expected 'true' result");
        }
        public void RuleTableWithMultipleOutputs()
        {
            const string RChainId = "e0d5e476-139d-11eb-aa72-408d5c973c5c"; // Test chain, BRE/Design/Rule/Test Rule Table With Multiple Outputs
            // The rule table writes two outputs. IsMarried must be boolean true and Address must
            // be "New York", each matched by name.
            FlowCompletedInstruction res = FlowEngine.StartSyncFlow(RChainId, new DataPair[] { });
            DataPair[] outputs = res.ResultData;
            FrameworkUnitTestAssertion.Assert(outputs != null && outputs.Length == 2, "Result is wrong, expected 2 items");
            FrameworkUnitTestAssertion.Assert(Equals(outputs.FirstOrDefault(dp => dp.Name == "IsMarried")?.OutputValue, true), $"Result is {outputs[0].OutputValue}, but expected 'true'");
            FrameworkUnitTestAssertion.Assert(Equals(outputs.FirstOrDefault(dp => dp.Name == "Address")?.OutputValue, "New York"), $"Result is {outputs[1].OutputValue}, but expected 'New York'");
        }
        public void RunSequential()
        {
            const string RChainId = "a5ff18d8-fd4e-11e8-ae45-9cb6d0e0433e"; // Test chain, BRE/Design/Rule/Test Sequential Rule
            // The sequential rule runs as a flow with no inputs and must return one result whose
            // value is the string "sequential".
            FlowCompletedInstruction res = FlowEngine.StartSyncFlow(RChainId, new DataPair[] { });
            FrameworkUnitTestAssertion.AssertNotNull(res.ResultData, "Result is undefined");
            FrameworkUnitTestAssertion.Assert(res.ResultData.Length == 1, "Result must have one item");
            FrameworkUnitTestAssertion.Assert(Equals(res.ResultData[0].OutputValue, "sequential"), "Expected 'sequential' result");
        }

        // Editing and copying tests

        public void SavesStatementRule()
        {
            // All four save tests use this project flow as the host for the new rule step.
            const string ProjectFlowId = "64a786be-74ca-11ea-b11b-9078415702be";
            // Opening the flow for editing gives a session, and the flow object the step is added
            // to is taken from that session.
            FlowEditSession session = FlowEditService.Instance.OpenFlowForEditing(UserContextHolder.GetCurrent(), ProjectFlowId);
            Flow chain = FlowEditService.GetFlowFromSession(session.FlowSessionId, true);
            // The statement rule step is told the id of the flow it belongs to.
            var step = new FlowStep()
            {
                WrappedStep = new RuleChainBaseDecisionStep()
                {
                    FlowId = ProjectFlowId
                }
            };
            // The rule id is read after the step is added. It is built from the project flow id
            // and the new step's FlowStepId, so each added step addresses its own statement rule.
            chain.AddStep(step);
            string ruleId = RuleChainBaseDecisionStep.BuildStatementRuleId(ProjectFlowId, step.FlowStepId);
            try
            {
                // The statement rule is opened and saved through RuleEditService using the derived
                // id. Success depends on that id resolving to an editable rule.
                RuleEditSession ruleSession = RuleEditService.Instance.OpenRuleForEditing(UserContextHolder.GetCurrent(), ruleId);
                RuleEditService.Instance.SaveRule(UserContextHolder.GetCurrent(), ruleSession.RuleSessionId);
            }
            catch (Exception e)
            {
                // Any exception from opening or saving is turned into a test failure that carries
                // the exception, so the finally block still runs.
                FrameworkUnitTestAssertion.AssertAlways("Can not save RuleChain statement rule: {0}", e);
            }
            finally
            {
                // Deletes the rule record whether the save succeeded or not. The added step is not
                // deleted here.
                ConfigurationStorageService.Instance.Delete(UserContextHolder.GetCurrent(), ruleId);
            }
        }
        public void SavesSequentialRule()
        {
            const string ProjectFlowId = "64a786be-74ca-11ea-b11b-9078415702be";
            // Follows the same steps as the statement rule test, but with a sequential rule step.
            FlowEditSession session = FlowEditService.Instance.OpenFlowForEditing(UserContextHolder.GetCurrent(), ProjectFlowId);
            Flow chain = FlowEditService.GetFlowFromSession(session.FlowSessionId, true);
            var step = new FlowStep()
            {
                WrappedStep = new RuleChainBaseSequentialRuleStep()
                {
                    FlowId = ProjectFlowId
                }
            };
            // The sequential rule id is built from the project flow id and the added step's id.
            chain.AddStep(step);
            string ruleId = RuleChainBaseSequentialRuleStep.BuildSequentialRuleId(ProjectFlowId, step.FlowStepId);
            try
            {
                // A sequential rule is edited and saved as a flow through FlowEditService, not
                // through RuleEditService.
                FlowEditSession ruleSession = FlowEditService.Instance.OpenFlowForEditing(UserContextHolder.GetCurrent(), ruleId);
                FlowEditService.Instance.SaveFlow(UserContextHolder.GetCurrent(), ruleSession.FlowSessionId);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.AssertAlways("Can not save RuleChain sequential rule: {0}", e);
            }
            finally
            {
                // Cleanup deletes the derived sequential rule id through the configuration storage
                // service.
                ConfigurationStorageService.Instance.Delete(UserContextHolder.GetCurrent(), ruleId);
            }
        }
        public void SavesTruthTable()
        {
            const string ProjectFlowId = "64a786be-74ca-11ea-b11b-9078415702be";
            FlowEditSession session = FlowEditService.Instance.OpenFlowForEditing(UserContextHolder.GetCurrent(), ProjectFlowId);
            Flow chain = FlowEditService.GetFlowFromSession(session.FlowSessionId, true);
            // The truth table step is passed to the FlowStep constructor, and no FlowId is set on
            // it, unlike the statement and sequential cases.
            var step = new FlowStep(new RuleChainBaseTruthTableStep());
            chain.AddStep(step);
            string ruleId = RuleChainBaseTruthTableStep.BuildTruthTableId(ProjectFlowId, step.FlowStepId);
            try
            {
                // Truth tables are opened and saved through RuleEditService, in the same way as
                // statement rules.
                RuleEditSession ruleSession = RuleEditService.Instance.OpenRuleForEditing(UserContextHolder.GetCurrent(), ruleId);
                RuleEditService.Instance.SaveRule(UserContextHolder.GetCurrent(), ruleSession.RuleSessionId);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.AssertAlways("Can not save RuleChain TruthTable: {0}", e);
            }
            finally
            {
                ConfigurationStorageService.Instance.Delete(UserContextHolder.GetCurrent(), ruleId);
            }
        }
        public void SavesMatrixRule()
        {
            const string ProjectFlowId = "64a786be-74ca-11ea-b11b-9078415702be";
            FlowEditSession session = FlowEditService.Instance.OpenFlowForEditing(UserContextHolder.GetCurrent(), ProjectFlowId);
            Flow chain = FlowEditService.GetFlowFromSession(session.FlowSessionId, true);
            // The matrix step is passed to the FlowStep constructor without a FlowId. The rule id
            // comes from BuildMatrixRuleId.
            var step = new FlowStep(new RuleChainBaseMatrixStep());
            chain.AddStep(step);
            string ruleId = RuleChainBaseMatrixStep.BuildMatrixRuleId(ProjectFlowId, step.FlowStepId);
            try
            {
                // Matrix rules have their own edit service. The variable is named session1 because
                // session already holds the flow edit session.
                MatrixRuleEditSessionCreated session1 = MatrixRuleEditService.Instance.StartEditSession(UserContextHolder.GetCurrent(), ruleId);
                MatrixRuleEditService.Instance.SaveMatrixRule(UserContextHolder.GetCurrent(), session1.SessionId);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.AssertAlways("Can not save RuleChain MatrixRule: {0}", e);
            }
            finally
            {
                ConfigurationStorageService.Instance.Delete(UserContextHolder.GetCurrent(), ruleId);
            }
        }
        #region Copy rule chain
        public void CopiesStatementRule()
        {
            // Every copy test copies the same source chain into the same destination location and
            // differs only in the step id it checks.
            const string ChainId = "e1ee088b-6dc5-11ea-b11a-9078415702be"; // Test chain, BRE/Design/Rule/Test Rule Chain To Copy
            const string ProjectFlow = "da011315-6dc5-11ea-b11a-9078415702be"; // Test chain, BRE/Design/Rule/Copied Rule Chain Location
            // The id the statement rule step is expected to have inside the copied chain. Combined
            // with the copy's id, it gives the copied rule's id.
            const string AfterCopyRuleInChainStepId = "18869aa8-359c-4d9e-b109-1013ad341ecf";

            // Both ids start as null so that the finally block deletes only what was actually
            // created. If the copy itself throws, nothing is deleted.
            string copiedId = null;
            string ruleId = null;
            try
            {
                // Copies the chain into ProjectFlow, with null as the third argument. The returned
                // id names the new chain and is the base for the rule id.
                copiedId = ConfigurationStorageService.Instance.CreateFlowCopy(UserContextHolder.GetCurrent(), ChainId, null, ProjectFlow);
                Flow copiedFlow = FlowEngine.LoadFlowByID(copiedId, false, true, false);
                FrameworkUnitTestAssertion.AssertNotNull(copiedFlow, "Copy chain registration is not found");
                // Validation issues are requested on the loaded copy before the rule records are
                // looked up. The test asserts nothing about the returned issues.
                copiedFlow.GetValidationIssues();
                ruleId = RuleChainBaseDecisionStep.BuildStatementRuleId(copiedId, AfterCopyRuleInChainStepId);
                // First checks that a record with the derived id exists at all, then loads the
                // rule to inspect it.
                FrameworkUnitTestAssertion.Assert(Orm.Exists(ruleId), "Copy of Statement Rule is not created");
                TorveNor.Design.Flow.Rule rule = RuleEngine.LoadRuleByID(ruleId, false, true, false);
                FrameworkUnitTestAssertion.AssertNotNull(rule, "Copy of statement rule is not found");
                // The copied rule must keep the rule chain statement behavior. The message
                // includes the actual type to show what the copy produced instead.
                FrameworkUnitTestAssertion.Assert(rule.GetRuleBehavior() is RuleChainRule, "Statement Rule copy has a wrong behavior type: " + rule.GetRuleBehavior().GetType().FullName);
                // SingleOrDefault returns null when there is no equals step, which the next
                // assertion reports. It throws if the copy contains more than one.
                RuleStep equalsStep = rule.GetStepsOfType(typeof(TorveNor.Design.Flow.CoreRuleSteps.EqualsRuleStep)).SingleOrDefault();
                FrameworkUnitTestAssertion.AssertNotNull(equalsStep, "Copy of statement rule has no expected equals step");
                FrameworkUnitTestAssertion.AssertNotNull(equalsStep.AnchorData, "Equals step has no anchor set");
                // The anchor text must still read "Flow Data.BaseUrlToPortal" after the copy. This
                // confirms that the equals step's data reference was carried over.
                FrameworkUnitTestAssertion.Assert(equalsStep.AnchorDataText == "Flow Data.BaseUrlToPortal" ,"Equals step has a wrong anchor name: " + equalsStep.AnchorDataText);
            }
            finally
            {
                // The copied chain is deleted first and then the rule derived from it. Each delete
                // is guarded by its own null check.
                if (copiedId != null)
                    ConfigurationStorageService.Instance.Delete(UserContextHolder.GetCurrent(), copiedId);
                if (ruleId != null)
                    ConfigurationStorageService.Instance.Delete(UserContextHolder.GetCurrent(), ruleId);
            }
        }
        public void CopiesSequentialRule()
        {
            const string ChainId = "e1ee088b-6dc5-11ea-b11a-9078415702be"; // Test chain, BRE/Design/Rule/Test Rule Chain To Copy
            const string ProjectFlow = "da011315-6dc5-11ea-b11a-9078415702be"; // Test chain, BRE/Design/Rule/Copied Rule Chain Location
            // The step id the sequential rule step is expected to have inside the copy.
            const string AfterCopyRuleInChainStepId = "e83ce5f0-84e7-458b-b47d-c01ebc27e6b7";

            string copiedId = null;
            string ruleId = null;
            try
            {
                copiedId = ConfigurationStorageService.Instance.CreateFlowCopy(UserContextHolder.GetCurrent(), ChainId, null, ProjectFlow);
                Flow copiedFlow = FlowEngine.LoadFlowByID(copiedId, false, true, false);
                FrameworkUnitTestAssertion.AssertNotNull(copiedFlow, "Copy chain registration is not found");
                copiedFlow.GetValidationIssues();
                // The sequential rule id is derived from the copy's id, and the record is then
                // loaded as a Flow.
                ruleId = RuleChainBaseSequentialRuleStep.BuildSequentialRuleId(copiedId, AfterCopyRuleInChainStepId);
                FrameworkUnitTestAssertion.Assert(Orm.Exists(ruleId), "Copy of Sequential Rule is not created");
                Flow rule = FlowEngine.LoadFlowByID(ruleId, false, true, false);
                FrameworkUnitTestAssertion.AssertNotNull(rule, "Copy of sequential rule is not found");
                // The copied sequential rule must have RuleChainSequentialRule as its flow
                // behavior.
                FrameworkUnitTestAssertion.Assert(rule.GetFlowBehavior() is RuleChainSequentialRule, "Sequential Rule copy has a wrong behavior type: " + rule.GetFlowBehavior().GetType().FullName);
                // The source sequential rule is expected to hold exactly one placeholder step. Its
                // name must survive the copy unchanged.
                FlowStep placeholder = rule.GetStepsOfType(typeof(PlaceholderStep)).SingleOrDefault();
                FrameworkUnitTestAssertion.AssertNotNull(placeholder, "Copy of sequential rule has no expected placeholder step");
                FrameworkUnitTestAssertion.Assert(placeholder.Name == "Must Be Copied on Rule Chain Copy", "Placeholder step has a wrong name");
            }
            finally
            {
                if (copiedId != null)
                    ConfigurationStorageService.Instance.Delete(UserContextHolder.GetCurrent(), copiedId);
                if (ruleId != null)
                    ConfigurationStorageService.Instance.Delete(UserContextHolder.GetCurrent(), ruleId);
            }
        }
        public void CopiesTruthTable()
        {
            const string ChainId = "e1ee088b-6dc5-11ea-b11a-9078415702be"; // Test chain, BRE/Design/Rule/Test Rule Chain To Copy
            const string ProjectFlow = "da011315-6dc5-11ea-b11a-9078415702be"; // Test chain, BRE/Design/Rule/Copied Rule Chain Location
            // The step id the truth table step is expected to have inside the copy.
            const string AfterCopyRuleInChainStepId = "33ad8819-8277-48ee-b20b-68c2157324e6";

            string copiedId = null;
            string ruleId = null;
            try
            {
                copiedId = ConfigurationStorageService.Instance.CreateFlowCopy(UserContextHolder.GetCurrent(), ChainId, null, ProjectFlow);
                Flow copiedFlow = FlowEngine.LoadFlowByID(copiedId, false, true, false);
                FrameworkUnitTestAssertion.AssertNotNull(copiedFlow, "Copy chain registration is not found");
                copiedFlow.GetValidationIssues();
                ruleId = RuleChainBaseTruthTableStep.BuildTruthTableId(copiedId, AfterCopyRuleInChainStepId);
                FrameworkUnitTestAssertion.Assert(Orm.Exists(ruleId), "Copy of TruthTable is not created");
                TorveNor.Design.Flow.Rule rule = RuleEngine.LoadRuleByID(ruleId, false, true, false);
                FrameworkUnitTestAssertion.AssertNotNull(rule, "Copy of truth table is not found");
                // The copied truth table must keep the RuleChainTruthTable behavior.
                FrameworkUnitTestAssertion.Assert(rule.GetRuleBehavior() is RuleChainTruthTable, "TruthTable copy has a wrong behavior type");
                // As with the statement rule, the truth table must hold one equals step whose
                // anchor is still "Flow Data.BaseUrlToPortal".
                RuleStep equalsStep = rule.GetStepsOfType(typeof(TorveNor.Design.Flow.CoreRuleSteps.EqualsRuleStep)).SingleOrDefault();
                FrameworkUnitTestAssertion.AssertNotNull(equalsStep, "Copy of truth table has no expected equals step");
                FrameworkUnitTestAssertion.AssertNotNull(equalsStep.AnchorData, "Equals step has no anchor set");
                FrameworkUnitTestAssertion.Assert(equalsStep.AnchorDataText == "Flow Data.BaseUrlToPortal" ,"Equals step has a wrong anchor name: " + equalsStep.AnchorDataText);
            }
            finally
            {
                if (copiedId != null)
                    ConfigurationStorageService.Instance.Delete(UserContextHolder.GetCurrent(), copiedId);
                if (ruleId != null)
                    ConfigurationStorageService.Instance.Delete(UserContextHolder.GetCurrent(), ruleId);
            }
        }
        public void CopiesMatrixRule()
        {
            const string ChainId = "e1ee088b-6dc5-11ea-b11a-9078415702be"; // Test chain, BRE/Design/Rule/Test Rule Chain To Copy
            const string ProjectFlow = "da011315-6dc5-11ea-b11a-9078415702be"; // Test chain, BRE/Design/Rule/Copied Rule Chain Location
            // The step id the matrix step is expected to have inside the copy.
            const string AfterCopyRuleInChainStepId = "53758379-d93a-405a-a8a8-4d425a49bef9";

            string copiedId = null;
            string ruleId = null;
            try
            {
                copiedId = ConfigurationStorageService.Instance.CreateFlowCopy(UserContextHolder.GetCurrent(), ChainId, null, ProjectFlow);
                Flow copiedFlow = FlowEngine.LoadFlowByID(copiedId, false, true, false);
                FrameworkUnitTestAssertion.AssertNotNull(copiedFlow, "Copy chain registration is not found");
                copiedFlow.GetValidationIssues();
                ruleId = RuleChainBaseMatrixStep.BuildMatrixRuleId(copiedId, AfterCopyRuleInChainStepId);
                FrameworkUnitTestAssertion.Assert(Orm.Exists(ruleId), "Copy of MatrixRule is not created");
                // The copied matrix rule is loaded through MatrixRuleEngine, after its record is
                // confirmed to exist.
                MatrixRule rule = MatrixRuleEngine.GetMatrixRuleById(ruleId, false, false, false);
                FrameworkUnitTestAssertion.AssertNotNull(rule, "Copy of matrix rule is not found");
                FrameworkUnitTestAssertion.Assert(rule.GetBehavior() is RuleChainMatrixRule, "MatrixRule copy has a wrong behavior type");
                // The copied matrix must have no left flow id and must have a top flow id.
                FrameworkUnitTestAssertion.AssertIsNull(rule.LeftFlowId, "Copy of matrix rule should not have a left flow");
                FrameworkUnitTestAssertion.AssertNotNull(rule.TopFlowId, "Copy of matrix rule should have a top flow");
            }
            finally
            {
                if (copiedId != null)
                    ConfigurationStorageService.Instance.Delete(UserContextHolder.GetCurrent(), copiedId);
                if (ruleId != null)
                    ConfigurationStorageService.Instance.Delete(UserContextHolder.GetCurrent(), ruleId);
            }
        }
        #endregion
        public void RuleChainWithMultipleStepsWithSameOutputName()
        {
            // In this chain, several statement rule steps write to an output with the same name.
            const string RChainId = "94ed31a9-e90d-11ea-aa59-408d5c973c5c"; // Test chain, BRE/Design/Rule/Multuple Statement Rule With Same Output Name

            // With these two inputs, the chain returns a single pair for the shared name Result,
            // whose value must be "Miami".
            DataPair[] res = RuleChainEngine.RunRuleChain(RChainId, new DataPair[] { new DataPair("Name", "John"), new DataPair("Age", 20) });
            FrameworkUnitTestAssertion.Assert(res != null && res.Length == 1, $"Result has {(res == null ? "0" : res.Length.ToString())} items, but expected 1");
            object result = res.FirstOrDefault(dp => dp.Name == "Result")?.OutputValue;
            // AssertEqual compares the value, so an output of a different type would fail even if
            // it printed the same.
            FrameworkUnitTestAssertion.AssertEqual(result, "Miami",$"Result is {result}, but expected 'Miami'");
        }
        public void RuleChainWithMultipleSteps()
        {
            // In this chain, several steps write different outputs.
            const string RChainId = "f08c4080-e90e-11ea-aa59-408d5c973c5c"; // Test chain, BRE/Design/Rule/Chain With Multiple Steps

            // The same two inputs produce three pairs: Result, Address and IsMarried.
            DataPair[] res = RuleChainEngine.RunRuleChain(RChainId, new DataPair[] { new DataPair("Name", "John"), new DataPair("Age", 20) });
            FrameworkUnitTestAssertion.Assert(res != null && res.Length == 3, $"Result has {(res == null ? "0" : res.Length.ToString())} items, but expected 3");
            object result = res.FirstOrDefault(dp => dp.Name == "Result")?.OutputValue;
            // Each output is matched by name, so the test does not depend on the order in which
            // the steps ran.
            FrameworkUnitTestAssertion.AssertEqual(result, "New York", $"Result is {result}, but expected 'New York'");
            result = res.FirstOrDefault(dp => dp.Name == "Address")?.OutputValue;
            FrameworkUnitTestAssertion.AssertEqual(result, "Miami", $"Result is {result}, but expected 'Miami'");
            result = res.FirstOrDefault(dp => dp.Name == "IsMarried")?.OutputValue;
            // IsMarried must come back as boolean true, not as a string.
            FrameworkUnitTestAssertion.AssertEqual(result, true, $"Result is {result}, but expected 'true'");
        }
    }
}
