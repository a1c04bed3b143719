/*
 * Exercises the rule table service against a live authenticated context. Some tests convert a
 * stored truth table into a rule table and check that both give the same first output for the same
 * inputs. Others create a fresh rule table, open an edit session and act on the rule object taken
 * from that session. The rest read, run or edit rule tables already stored under fixed ids.
 * Service edits and direct changes to the session's rule are checked on that same rule instance,
 * so header counts are read from it right after each service call.
 */
using JaltaTec.UnitTests.Design;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.RuleTable;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Flow.Service.Edit.Mapping;
using TorveNor.Design.Flow.Service.TruthTable;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaltaTec.UnitTests.Tests.Design.Rule.RuleTable
{
    [FrameworkUnitTestCategory("Rule Core")]
    public class RuleTableServiceTests : AuthenticatedTest
    {
        /// <summary>
        /// Ids of stored rule tables, truth tables and converter flows used by the run, anchor and
        /// conversion tests; these tests read or edit them but never create or delete them, so they
        /// must already exist in the target store.
        /// </summary>
        readonly string RULE_TABLE_RESOLVED_ANCHOR_ID = "bc29d6d4-d711-11ea-aa53-f8633fd1a537";
        readonly string RUN_RULE_TABLE_TEST = "baef2af0-d714-11ea-aa53-f8633fd1a537";
        readonly string RESTAURANT_TRUTH_TABLE = "1c5a92ed-3a0f-11eb-b160-9078415702bb";
        readonly string CONVERTER_FLOW_ISSUE_RULE_TABLE = "66b59700-67b0-11eb-aac9-f8633fd1a537";
        readonly string CONVERTER_FLOW_FOR_RULE_TABLE = "9bdb6a19-67c7-11eb-aac9-f8633fd1a537";

        public RuleTableServiceTests() : base(true)
        {
        }

        [UnitTestMethod]
        public void ConvertToRuleTable()
        {
            // Source truth table; its converted copy is run side by side with it for three input
            // sets.
            string truthTableId = "4e0614be-ccee-11ea-941f-f8633fdc1c65";
            // The conversion returns a registration, and its ComponentRegistrationId is what the
            // engine runs and what cleanup deletes.
            ElementRegistration ruleTable = RuleTableHelper.ConvertFromTruthTable(truthTableId, "ConvertedRuleTable");
            AssertConvertedRuleTable(ruleTable);
            // Each input set runs both tables, each with a fresh run id, and compares the first
            // output slot; that slot is cast to DataPair[], so this truth table must yield data
            // pairs as its first result.
            DataPair[] data = { new DataPair("a", "1"), new DataPair("i", 6) };
            object[] truthTableOutputs = TruthTableEngine.RunTruthTableForMultipleResults(truthTableId, data, Guid.NewGuid().ToString());
            object[] ruleTableOutputs = TruthTableEngine.RunTruthTableForMultipleResults(ruleTable.ComponentRegistrationId, data, Guid.NewGuid().ToString());

            FrameworkUnitTestAssertion.Assert(ArrayUtilities.AreArraysEqual((DataPair[])truthTableOutputs[0], (DataPair[])ruleTableOutputs[0]), "The results does not match");
            // The second and third sets change a and i (to 7, then 1), so more than one input
            // combination is compared.
            data = new[] { new DataPair("a", "2"), new DataPair("i", 7) };
            truthTableOutputs = TruthTableEngine.RunTruthTableForMultipleResults(truthTableId, data, Guid.NewGuid().ToString());
            ruleTableOutputs = TruthTableEngine.RunTruthTableForMultipleResults(ruleTable.ComponentRegistrationId, data, Guid.NewGuid().ToString());
            FrameworkUnitTestAssertion.Assert(ArrayUtilities.AreArraysEqual((DataPair[])truthTableOutputs[0], (DataPair[])ruleTableOutputs[0]), "The results does not match");

            data = new[] { new DataPair("a", "1"), new DataPair("i", 1) };
            truthTableOutputs = TruthTableEngine.RunTruthTableForMultipleResults(truthTableId, data, Guid.NewGuid().ToString());
            ruleTableOutputs = TruthTableEngine.RunTruthTableForMultipleResults(ruleTable.ComponentRegistrationId, data, Guid.NewGuid().ToString());
            FrameworkUnitTestAssertion.Assert(ArrayUtilities.AreArraysEqual((DataPair[])truthTableOutputs[0], (DataPair[])ruleTableOutputs[0]), "The results does not match");

            // Cleanup
            RuleTableService.Instance.Delete(userContext, ruleTable.ComponentRegistrationId);
        }

        /// <summary>
        /// Converts a truth table that contains disabled steps, checks that outputs match for five
        /// input sets, and checks that the converted rule keeps no disabled steps.
        /// </summary>
        [UnitTestMethod]
        public void RemovesIgnoredSteps_ConvertTruthTableToRuleTable()
        {
            string truthTableId = RESTAURANT_TRUTH_TABLE;
            ElementRegistration ruleTable = RuleTableHelper.ConvertFromTruthTable(truthTableId, "Restaurant Rule Table");
            // The conversion runs before the try, so if it throws nothing is deleted; once it
            // returns, the finally deletes the new rule table even when an assertion fails.
            try
            {
                AssertConvertedRuleTable(ruleTable);
                // Here the first output is a string, so it is compared by value with AssertEqual
                // instead of by array equality.
                DataPair[] data = { new DataPair("Session", "Fall"), new DataPair("GuestCount", 9) };

                object[] truthTableOutputs = TruthTableEngine.RunTruthTableForMultipleResults(RESTAURANT_TRUTH_TABLE, data, Guid.NewGuid().ToString());
                object[] ruleTableOutputs = TruthTableEngine.RunTruthTableForMultipleResults(ruleTable.ComponentRegistrationId, data, Guid.NewGuid().ToString());
                FrameworkUnitTestAssertion.AssertEqual((string)truthTableOutputs[0], (string)ruleTableOutputs[0], $"The results does not match. Expected: {truthTableOutputs[0]}, but got {ruleTableOutputs[0]}");

                data = new[] { new DataPair("Session", "Winter"), new DataPair("GuestCount", 12) };
                truthTableOutputs = TruthTableEngine.RunTruthTableForMultipleResults(RESTAURANT_TRUTH_TABLE, data, Guid.NewGuid().ToString());
                ruleTableOutputs = TruthTableEngine.RunTruthTableForMultipleResults(ruleTable.ComponentRegistrationId, data, Guid.NewGuid().ToString());
                FrameworkUnitTestAssertion.AssertEqual((string)truthTableOutputs[0], (string)ruleTableOutputs[0], $"The results does not match. Expected: {truthTableOutputs[0]}, but got {ruleTableOutputs[0]}");

                data = new[] { new DataPair("Session", "Winter"), new DataPair("GuestCount", 35) };
                truthTableOutputs = TruthTableEngine.RunTruthTableForMultipleResults(RESTAURANT_TRUTH_TABLE, data, Guid.NewGuid().ToString());
                ruleTableOutputs = TruthTableEngine.RunTruthTableForMultipleResults(ruleTable.ComponentRegistrationId, data, Guid.NewGuid().ToString());
                FrameworkUnitTestAssertion.AssertEqual((string)truthTableOutputs[0], (string)ruleTableOutputs[0], $"The results does not match. Expected: {truthTableOutputs[0]}, but got {ruleTableOutputs[0]}");

                data = new[] { new DataPair("Session", "Spring"), new DataPair("GuestCount", 7) };
                truthTableOutputs = TruthTableEngine.RunTruthTableForMultipleResults(RESTAURANT_TRUTH_TABLE, data, Guid.NewGuid().ToString());
                ruleTableOutputs = TruthTableEngine.RunTruthTableForMultipleResults(ruleTable.ComponentRegistrationId, data, Guid.NewGuid().ToString());
                FrameworkUnitTestAssertion.AssertEqual((string)truthTableOutputs[0], (string)ruleTableOutputs[0], $"The results does not match. Expected: {truthTableOutputs[0]}, but got {ruleTableOutputs[0]}");

                // The last set uses a guest count of zero with a different session text, checking
                // that both tables still agree on it.
                data = new[] { new DataPair("Session", "No Mutch"), new DataPair("GuestCount", 0) };
                truthTableOutputs = TruthTableEngine.RunTruthTableForMultipleResults(RESTAURANT_TRUTH_TABLE, data, Guid.NewGuid().ToString());
                ruleTableOutputs = TruthTableEngine.RunTruthTableForMultipleResults(ruleTable.ComponentRegistrationId, data, Guid.NewGuid().ToString());
                FrameworkUnitTestAssertion.AssertEqual((string)truthTableOutputs[0], (string)ruleTableOutputs[0], $"The results does not match. Expected: {truthTableOutputs[0]}, but got {ruleTableOutputs[0]}");

                // The registration is turned into a Rule so its steps can be inspected; any step
                // with IsDisabled set means the conversion kept an ignored step.
                var rule = ruleTable.CreateObject<TorveNor.Design.Flow.Rule>();
                var hasIgnoredSteps = rule.Steps.Any(item => item.IsDisabled);
                // The ids are joined only to name the offending steps in the failure message.
                var ignoredStepIds = string.Join(",", rule.Steps.Where(step => step.IsDisabled).Select(step => step.Id));
                FrameworkUnitTestAssertion.Assert(!hasIgnoredSteps, $"RuleTable should not have ignored steps as we remove them during convertion, but got {ignoredStepIds}");
            }
            finally
            {
                // ruleTable is assigned before the try, so this check only guards against a null
                // result from the conversion.
                if (ruleTable != null)
                {
                    // Cleanup
                    RuleTableService.Instance.Delete(userContext, ruleTable.ComponentRegistrationId);
                }
            }
        }

        /// <summary>
        /// Shared check for converted tables: the registration must exist, and its element
        /// attributes must contain both Rule and RuleTable.
        /// </summary>
        private void AssertConvertedRuleTable(ElementRegistration ruleTable)
        {
            FrameworkUnitTestAssertion.Assert(ruleTable != null, "Rule Table not created");
            bool assert = ruleTable.ElementAttribute.Contains(ElementType.Rule) && ruleTable.ElementAttribute.Contains(ElementType.RuleTable);
            FrameworkUnitTestAssertion.Assert(assert, $"New element registration should have {ElementType.Rule} and {ElementType.RuleTable}");
        }

        /// <summary>
        /// Runs a test body against a brand-new rule table. It creates the table with a unique
        /// name, starts an edit session, fetches the session's rule, passes the session id and the
        /// rule to the callback, then deletes the table.
        /// </summary>
        private void CreateAssertAndDelete(Action<string, TorveNor.Design.Flow.Rule> assert)
		{
			// Declared outside the try so the finally can tell whether creation succeeded; it
			// stays null if Create throws.
			string ruleId = null;
			try
			{
				// The Guid suffix keeps the name unique across runs; the first argument is a fixed
				// id passed to Create as it stands.
				ruleId = RuleTableService.Instance.Create(userContext, "e210621f-52d4-11e4-ac01-80393ac54958", $"RuleTableTest_{Guid.NewGuid().ToString()}");
				FrameworkUnitTestAssertion.AssertStringNotEmpty(ruleId, "Rule Table not created.");

				// Every edit call in the callbacks uses this session id, so it must be non-empty
				// before the callback runs.
				var ruleSessionId = RuleTableService.Instance.StartEditSession(userContext, ruleId).RuleSessionId;
				FrameworkUnitTestAssertion.AssertStringNotEmpty(ruleSessionId, "Edit session not created.");

				// Callbacks assert on this rule right after service calls, which relies on it
				// reflecting the edits made through the session.
				TorveNor.Design.Flow.Rule rule = RuleTableService.GetFlowFromSession(ruleSessionId, true);
				FrameworkUnitTestAssertion.AssertNotNull(rule, $"Rule is not retrieved by sessionId: {ruleSessionId}");
				assert(ruleSessionId, rule);
			}
			catch (Exception e)
			{
				// Any exception, including one thrown inside the callback, is reported through
				// AssertAlways with its message and stack trace instead of propagating.
				FrameworkUnitTestAssertion.AssertAlways($"Message: {e.Message}, StackTrace: {e.StackTrace}");
			}
			finally
			{
				// Delete is skipped only when Create never returned an id.
				if (!string.IsNullOrEmpty(ruleId))
				{
					// Cleanup
					RuleTableService.Instance.Delete(userContext, ruleId);
				}
			}
		}

        /// <summary>
        /// A new rule table starts with one header: adding one gives two, deleting one gives one,
        /// and then setting a single input definition must leave the count at one.
        /// </summary>
        [UnitTestMethod]
		public void AddRemoveHeaders()
		{
			CreateAssertAndDelete((ruleSessionId, rule) =>
				{
					// Add new header
					string newHeaderId = RuleTableHelper.AddHeader(rule);
					FrameworkUnitTestAssertion.Assert(rule.RuleTableHeaders.Length == 2, $"Expected 2 headers, but got {rule.RuleTableHeaders.Length}");

					// Remove created header
					RuleTableService.Instance.DeleteHeader(userContext, ruleSessionId, rule.RuleTableHeaders[0].Id);
					FrameworkUnitTestAssertion.Assert(rule.RuleTableHeaders.Length == 1, $"Expected 1 header, but got {rule.RuleTableHeaders.Length}");
					// Assigning InputDataDefinitions syncs headers to the inputs; with one header
					// and one input, nothing is added or removed.
					rule.InputDataDefinitions = new PlaceholderData[] { new PlaceholderData(new QuameVex(typeof(string)), "inp1", false) };

					// Check that headers are synced with input data definitions where headers count == input data definitions count
					FrameworkUnitTestAssertion.Assert(rule.RuleTableHeaders.Length == 1, $"Expected 1 headers, but got {rule.RuleTableHeaders.Length}");
				}
			);

		}

		/// <summary>
		/// Adds a step under the header that backs the single input, configures it and saves the
		/// rule.
		/// </summary>
		[UnitTestMethod]
		public void SetupRuleUnderTheNewHeader()
		{
			CreateAssertAndDelete((ruleSessionId, rule) =>
				{
					rule.InputDataDefinitions = new PlaceholderData[] { new PlaceholderData(new QuameVex(typeof(string)), "inp1", false) };
					string lastHeaderId = rule.RuleTableHeaders.Last().Id;

					FrameworkUnitTestAssertion.Assert(rule.RuleTableHeaders.Length == 1, $"Expected 1 headers, but got {rule.RuleTableHeaders.Length}");
					// Finds the Any group directly under the root step, then an existing step
					// inside that group; the existing step's id is passed to AddRuleStep where
					// AddRowsAndSetupSteps passes a row id from AddRow.
					RuleStep anyRoot = rule.GetStepsByParentId(rule.GetRootStep().Id, RuleStepType.AnyGroup).FirstOrDefault();
					// If no such group or step exists, FirstOrDefault gives null, the next member
					// access throws, and the wrapper reports the exception.
					RuleStep existingStep =	rule.Steps.Where(s => s.ParentGroupId == anyRoot.Id).FirstOrDefault();

					// Create a new Step in under the new header
					string newStepId = RuleTableService.Instance.AddRuleStep(userContext, ruleSessionId, lastHeaderId, existingStep.Id);
					// Sets the new step's event path to Common with the equals:is operator, then
					// gives it an editable value before saving.
					RuleTableService.Instance.SetStepWithEvents(userContext, ruleSessionId, newStepId, new[] { "Common" }, "equals:is");
					RuleEditService.Instance.SetTruthTableEditableValue(userContext,ruleSessionId, newStepId, "_test-value_");
					// SaveRule persists the session edits; the wrapper still deletes the table
					// afterwards.
					RuleTableService.Instance.SaveRule(userContext, ruleSessionId);
				}
			);
		}

		/// <summary>
		/// Two headers each get a mapping built piece by piece, two rows are added, and three steps
		/// are placed in the first row and configured.
		/// </summary>
		[UnitTestMethod]
		public void AddRowsAndSetupSteps()
		{
			CreateAssertAndDelete((ruleSessionId, rule) =>
				{
					string firstHeaderId = rule.RuleTableHeaders[0].Id;
					string newHeaderId = RuleTableHelper.AddHeader(rule);
					FrameworkUnitTestAssertion.Assert(rule.RuleTableHeaders.Length == 2, $"Expected 2 Rule Table Headers, but got {rule.RuleTableHeaders.Length}");

					// Create mapping for the first header
					SequentialEditSession seSession = RuleTableService.Instance.StartSequenceEditingSession(userContext, ruleSessionId, firstHeaderId);
					// Pieces are added in order to form a path, Flow Data and then a field; the
					// sequence session is completed before the next one is opened for the other
					// header.
					SequentialService.Instance.AddPiece(userContext, seSession.SessionId, "Flow Data");
					SequentialService.Instance.AddPiece(userContext, seSession.SessionId, "BaseUrlToPortal");
					RuleTableService.Instance.CompleteSequenceEditingSession(userContext, seSession.SessionId);

					// Create mapping for the second header
					seSession = RuleTableService.Instance.StartSequenceEditingSession(userContext, ruleSessionId, newHeaderId);
					SequentialService.Instance.AddPiece(userContext, seSession.SessionId, "Flow Data");
					SequentialService.Instance.AddPiece(userContext, seSession.SessionId, "InitiatingUserEmail");
					RuleTableService.Instance.CompleteSequenceEditingSession(userContext, seSession.SessionId);

					// Create new columns
					string columnId = RuleTableService.Instance.AddRow(userContext, ruleSessionId);
					// Only the first row receives steps; the second row is added but left empty.
					string secondColumnId = RuleTableService.Instance.AddRow(userContext, ruleSessionId);

					// Add under firstHeaderId & columnId
					var stepId_1 = RuleTableService.Instance.AddRuleStep(userContext, ruleSessionId, firstHeaderId, columnId);
					// Add under newHeaderId & columnId
					var stepId_2 = RuleTableService.Instance.AddRuleStep(userContext, ruleSessionId, newHeaderId, columnId);
					// A second step under the same header and row is accepted, which gives that
					// cell two steps.
					var stepId_3 = RuleTableService.Instance.AddRuleStep(userContext, ruleSessionId, newHeaderId, columnId);

					// The first two steps get the equals:is operator and the third gets exists,
					// all on the Common event path.
					RuleTableService.Instance.SetStepWithEvents(userContext, ruleSessionId, stepId_1, new[] { "Common" }, "equals:is");
					// Synchronize the step connected with InitiatingUserEmail
					RuleTableService.Instance.SetStepWithEvents(userContext, ruleSessionId, stepId_2, new[] { "Common" }, "equals:is");
					// Synchronize the step connected with InitiatingUserEmail
					RuleTableService.Instance.SetStepWithEvents(userContext, ruleSessionId, stepId_3, new[] { "Common" }, "exists");
				}
			);
		}

		/// <summary>
		/// Reads the header display data of a stored rule table and checks each header's anchor
		/// path and resolved value: the first header anchors on an input and the second on a Flow
		/// Data field.
		/// </summary>
		[UnitTestMethod]
		public void ResolvesAnchorValuesInHeader()
		{
			// The assertions rely on the order of the returned headers: indexes 0 and 1 must
			// follow the table's column order.
			RuleTableHeaderDisplayData[] headerData = RuleTableService.Instance.GetHeaders(userContext, RULE_TABLE_RESOLVED_ANCHOR_ID);

			FrameworkUnitTestAssertion.AssertEqual(headerData[0].AnchorInfo, "input");
			FrameworkUnitTestAssertion.AssertEqual(headerData[0].ResolvedAnchorValue, "example resolved value");

			FrameworkUnitTestAssertion.AssertEqual(headerData[1].AnchorInfo, "Flow Data.InitiatingAccount");
			FrameworkUnitTestAssertion.AssertEqual(headerData[1].ResolvedAnchorValue, "admin@sample.example");
		}

		/// <summary>
		/// With age 68, the stored table is expected to return its no-match outcome, which must be
		/// true.
		/// </summary>
		[UnitTestMethod]
		public void RunRuleTableTest_ReturnsHasNoMatchOutcomeValue()
		{
			//Arrange
			DataPair[] ruleData = new DataPair[] { new DataPair("age", 68), new DataPair("country", "Russia") };

			//Act
			object[] outputs = TruthTableEngine.RunTruthTableForMultipleResults(RUN_RULE_TABLE_TEST, ruleData, Guid.NewGuid().ToString());

			//Assert
			FrameworkUnitTestAssertion.Assert(outputs != null && outputs.Length == 1, "expected only one result");
			// The cast assumes the single output is a bool; any other type throws
			// InvalidCastException.
			bool result = (bool)outputs[0];
			FrameworkUnitTestAssertion.Assert(result, "Expected True, but goet False");

		}

		/// <summary>
		/// With age 20 and the same country, the first row is expected to match and yield false.
		/// </summary>
		[UnitTestMethod]
		public void RunRuleTableTest_FirstRowIsTruth()
		{
			//Arrange
			DataPair[] ruleData = new DataPair[] { new DataPair("age", 20), new DataPair("country", "Russia") };

			//Act
			object[] outputs = TruthTableEngine.RunTruthTableForMultipleResults(RUN_RULE_TABLE_TEST, ruleData, Guid.NewGuid().ToString());

			//Assert
			FrameworkUnitTestAssertion.Assert(outputs != null && outputs.Length == 1, "expected only one result");
			bool result = (bool)outputs[0];
			FrameworkUnitTestAssertion.Assert(!result, "Expected False, but got True");

		}

		/// <summary>
		/// Switches the first header's anchor source to a converter flow and maps the flow's inputs
		/// from flow data. It then checks that every step in that column gets the new anchor data,
		/// a RunConverterInputMapping for that flow and a cleared verb.
		/// </summary>
		[UnitTestMethod]
		public void PickConverterFlowAsAnchor()
		{
			//Arrange
			var ruleSession = RuleTableService.Instance.OpenAndGetAllEntities(userContext, CONVERTER_FLOW_ISSUE_RULE_TABLE).First(item => item.Name == "session").OutputValue as RuleEditSession;
			// OpenAndGetAllEntities returns named entities; the one named session carries the edit
			// session, and its id becomes the rule mapping context used for path selection.
			MappingContext mappingContext = new MappingContext() { SessionId = ruleSession.RuleSessionId, Type = MappingContextType.Rule };

			var rule = RuleTableService.GetFlowFromSession(ruleSession.RuleSessionId, true);
			string headerId = rule.RuleTableHeaders.First().Id;
			// All later settings and input mappings for this header go through this converter
			// context id in the context provider.
			string converterContextId = RuleTableService.Instance.GetAnchorConverterFlowContextForHeader(userContext, ruleSession.RuleSessionId, headerId);

			//! Pick ConverterFlow Anchor as a data source
			ContextProviderService.Instance.SetValue(userContext, converterContextId, new[] { "[Settings]", "ConverterFlowId" },
				new DataPair("value", CONVERTER_FLOW_FOR_RULE_TABLE));
			// Right after the flow is picked, none of its inputs are mapped, so the reason count
			// is expected to equal the flow's input count.
			var validationErrors = ContextProviderService.Instance.GetInvalidReasons(userContext, converterContextId);
			var inputsCount = ConfigurationStorageService.GetInternal(userContext, CONVERTER_FLOW_FOR_RULE_TABLE, false).InputData.Length;
			FrameworkUnitTestAssertion.AssertEqual(validationErrors.Length, inputsCount);

			//! Configure the anchor
			ContextProviderService.Instance.SetValue(userContext, converterContextId, new[] { "Inputs", "age", "age__mapping" }, new DataPair("value", "Select From Flow"));
			// Each input is switched to Select From Flow before its path is set, and the path is
			// set through SequentialService with the rule mapping context.
			SequentialService.Instance.SetFromPath(userContext, mappingContext, converterContextId, new[] { "Inputs", "age", "age__path" }, "Flow Data.InitiatingUserGroups.Count");

			ContextProviderService.Instance.SetValue(userContext, converterContextId, new[] { "Inputs", "email", "email__mapping" }, new DataPair("value", "Select From Flow"));
			SequentialService.Instance.SetFromPath(userContext, mappingContext, converterContextId, new[] { "Inputs", "email", "email__path" }, "Flow Data.BaseUrlToPortal");

			// With age and email mapped, no reasons may remain; together with the earlier count
			// check, this holds only if the flow's inputs are exactly these two.
			var errorsAfterConfigure = ContextProviderService.Instance.GetInvalidReasons(userContext, converterContextId);
			FrameworkUnitTestAssertion.AssertEqual(errorsAfterConfigure.Length, 0);

			// EditComplete with Saved closes the context edit; the checks below read the rule
			// fetched earlier, so they rely on it seeing the change.
			ContextProviderService.Instance.EditComplete(userContext, converterContextId, EditCompleteType.Saved);
			// Steps in this header's column; All returns true on an empty set, so the three checks
			// below pass without effect if the column has no steps.
			IEnumerable<RuleStep> stepsForHeader = RuleTableHelper.GetStepsForHeader(rule, headerId);
			//If ConverterFlow anchor is picked as anchor source then Anchor field should be updated
			DataDescription anchorData = RuleUtilities.GetConverterAnchorOutput(CONVERTER_FLOW_FOR_RULE_TABLE);
			FrameworkUnitTestAssertion.Assert(stepsForHeader.All(item => item.AnchorData.Equals(anchorData)), "Anchor Data should be changed for all steps in the column");

			//If ConverterFlow anchor is picked as anchor source then Anchor Mapping should be updated 
			FrameworkUnitTestAssertion.Assert(stepsForHeader.All(item => item.AnchorDataMapping is RunConverterInputMapping mapping && mapping.ConverterFlowId == CONVERTER_FLOW_FOR_RULE_TABLE), 
				"Anchor Mapping should be changed for all steps in the column to RunConverterInputMapping");
			//If ConverterFlow anchor is picked as anchor source then Verb should be reset
			FrameworkUnitTestAssertion.Assert(stepsForHeader.All(item => item.WrappedStep == null), "Verb should be reset for all steps");
		}

		/// <summary>
		/// Traces header syncing. One input gives one header, and a manual header adds a second
		/// with no anchor. Three inputs grow the count to four, two deletes bring it to two, and
		/// two inputs then give three.
		/// </summary>
		[UnitTestMethod]
		public void SyncHeadersWithInputData()
		{
			CreateAssertAndDelete((ruleSessionId, rule) =>
				{
					// InputDataDefinition: inp1:string
					rule.InputDataDefinitions = new PlaceholderData[] { new PlaceholderData(new QuameVex(typeof(string)), "inp1", false) };
					FrameworkUnitTestAssertion.Assert(rule.RuleTableHeaders.Length == 1, $"Expected 1 header, but got {rule.RuleTableHeaders.Length}");

					// A header backed by an input returns that input's name and type as its anchor
					// data.
					DataDescription dataDesc1 = rule.RuleTableHeaders[0].GetAnchorData();
					FrameworkUnitTestAssertion.Assert(dataDesc1.Name == "inp1", $"Expected 'inp1', but got '{dataDesc1.Name}'");
					FrameworkUnitTestAssertion.Assert(dataDesc1.FullTypeName == typeof(string).FullName, $"Header 'inp1'. Expected type 'String', but got '{dataDesc1.FullTypeName}'");

					// Add new header
					string newHeaderId = RuleTableHelper.AddHeader(rule);
					FrameworkUnitTestAssertion.Assert(rule.RuleTableHeaders.Length == 2, $"Expected 2 headers, but got {rule.RuleTableHeaders.Length}");
					// Set no input data for the new header
					DataDescription dataDesc = rule.RuleTableHeaders[1].GetAnchorData();
					// A header added by hand has no anchor data, so null is expected.
					FrameworkUnitTestAssertion.Assert(dataDesc == null, "Expected 'null'");

					// InputDataDefinition: inp1:bool, inp2:string, inp3:int
					rule.InputDataDefinitions = new PlaceholderData[] {
						new PlaceholderData(new QuameVex(typeof(bool)), "inp1", false),
						new PlaceholderData(new QuameVex(typeof(string)), "inp2", false),
						new PlaceholderData(new QuameVex(typeof(int)), "inp3", false)
					};
					// Check that headers are synced with input data definitions where headers count == input data definitions count
					FrameworkUnitTestAssertion.Assert(rule.RuleTableHeaders.Length == 4, $"Expected 4 headers, but got {rule.RuleTableHeaders.Length}");

					// Worked trace: inputs inp1, inp2 and inp3 against headers [inp1, manual] give
					// four headers; header 0 is retyped to bool, the manual header stays at index
					// 1, and inp2 and inp3 are appended at indexes 2 and 3.
					dataDesc1 = rule.RuleTableHeaders[0].GetAnchorData();
					FrameworkUnitTestAssertion.Assert(dataDesc1.Name == "inp1", $"Expected 'inp1', but got '{dataDesc1.Name}'");
					FrameworkUnitTestAssertion.Assert(dataDesc1.FullTypeName == typeof(bool).FullName, $"Header 'inp1'. Expected type 'String', but got '{dataDesc1.FullTypeName}'");

					// Check setting order based on headers order
					DataDescription dataDesc2 = rule.RuleTableHeaders[2].GetAnchorData();
					FrameworkUnitTestAssertion.Assert(dataDesc2.Name == "inp2", $"Expected 'inp2', but got '{dataDesc2.Name}'");
					FrameworkUnitTestAssertion.Assert(dataDesc2.FullTypeName == typeof(string).FullName, $"Header 'inp2'. Expected type 'String', but got '{dataDesc2.FullTypeName}'");

					// Check setting order based on headers order
					DataDescription dataDesc3 = rule.RuleTableHeaders[3].GetAnchorData();
					FrameworkUnitTestAssertion.Assert(dataDesc3.Name == "inp3", $"Expected 'inp3', but got '{dataDesc3.Name}'");
					FrameworkUnitTestAssertion.Assert(dataDesc3.FullTypeName == typeof(int).FullName, $"Header 'inp3'. Expected type 'int', but got '{dataDesc3.FullTypeName}'");

					// Remove header 3
					RuleTableService.Instance.DeleteHeader(userContext, ruleSessionId, rule.RuleTableHeaders[rule.RuleTableHeaders.Length - 1].Id);
					// Deleting the last header (inp3) leaves three.
					FrameworkUnitTestAssertion.Assert(rule.RuleTableHeaders.Length == 3, $"Expected 3 headers, but got {rule.RuleTableHeaders.Length}");

					// Remove header 2
					RuleTableService.Instance.DeleteHeader(userContext, ruleSessionId, newHeaderId);
					// Deleting the manual header by its id leaves the inp1 and inp2 headers.
					FrameworkUnitTestAssertion.Assert(rule.RuleTableHeaders.Length == 2, $"Expected 2 headers, but got {rule.RuleTableHeaders.Length}");

					// InputDataDefinition: inp1:int, inp3:bool
					rule.InputDataDefinitions = new PlaceholderData[] {
						new PlaceholderData(new QuameVex(typeof(int)), "inp1", false),
						new PlaceholderData(new QuameVex(typeof(bool)), "inp3", false),
					};

					// Two headers are expected to be updated and one to be created
					FrameworkUnitTestAssertion.Assert(rule.RuleTableHeaders.Length == 3, $"Expected 3 headers, but got {rule.RuleTableHeaders.Length}");
					// With inputs inp1:int and inp3:bool against headers [inp1, inp2], inp1 is
					// retyped in place, inp2 stays though it is no longer an input, and inp3 is
					// appended, which gives three headers.
					dataDesc1 = rule.RuleTableHeaders[0].GetAnchorData();
					FrameworkUnitTestAssertion.Assert(dataDesc1.Name == "inp1", $"Expected 'inp1', but got '{dataDesc1.Name}'");
					FrameworkUnitTestAssertion.Assert(dataDesc1.FullTypeName == typeof(int).FullName, $"Header 'inp1'. Expected type 'int', but got '{dataDesc1.FullTypeName}'");

					// The inp2 header keeps its earlier string type because no input redefines it.
					dataDesc2 = rule.RuleTableHeaders[1].GetAnchorData();
					FrameworkUnitTestAssertion.Assert(dataDesc2.Name == "inp2", $"Expected 'inp2', but got '{dataDesc2.Name}'");
					FrameworkUnitTestAssertion.Assert(dataDesc2.FullTypeName == typeof(string).FullName, $"Header 'inp2'. Expected type 'String', but got '{dataDesc2.FullTypeName}'");

					// The appended inp3 header comes last and takes the bool type from the new
					// definition.
					dataDesc3 = rule.RuleTableHeaders[2].GetAnchorData();
					FrameworkUnitTestAssertion.Assert(dataDesc3.Name == "inp3", $"Expected 'inp3', but got '{dataDesc3.Name}'");
					FrameworkUnitTestAssertion.Assert(dataDesc3.FullTypeName == typeof(bool).FullName, $"Header 'inp3'. Expected type 'bool', but got '{dataDesc3.FullTypeName}'");
				}
			);
		}
    }
}
