/*
 * Exercises the data designer service on flows, rules and design patterns. The tests check that
 * editing sessions open with the expected diagrams, and that adding, deleting, updating, moving
 * and property-grid edits set the session's change flag. They also check that saving writes the
 * designer surface back to the edited element, while discarding leaves it unchanged. Most tests
 * open an edit session and pass a callback to a DataDesignerAssert helper; the callback's bool
 * result decides whether the designer session is saved (true) or discarded (false), as the paired
 * save and cancel tests show. Shared fixtures are found through the id constants, and several
 * tests cancel flow edits or remove created data types afterwards so those fixtures do not keep
 * the test's edits.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Tests.Design.Flow;
using JaltaTec.UnitTests.Tests.Design.Rule;
using Decisions.UnitTests.Tests.Design.DesignPattern;
using Decisions.UnitTests.Tests.Design.InputData;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Flow.Service.Edit.InputData;
using TorveNor.Design.Flow.Service.Edit.InputData.DisplayData;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace Decisions.UnitTests.Tests.Design.InputData
{
	/// <summary>
	/// The category attribute files the tests of this class under "Data Designer" in the framework
	/// test runner.
	/// </summary>
	[FrameworkUnitTestCategory("Data Designer")]
	public class DataDesignerTests : JaltaTec.UnitTests.Tests.Design.AuthenticatedTest
	{
		/// <summary>
		/// Shared test flow. The tests expect it to declare four inputs, among them "text", "num"
		/// and "date", with "text" holding a constant mapping whose value is "empty".
		/// </summary>
		private const string TestFlowId = "03054393-dc6a-11ea-b141-9078415702be";
		/// <summary>
		/// Start step of the test flow. It is used to open the input designer from the start step's
		/// property editor rather than from the flow itself.
		/// </summary>
		private const string TestFlowStartStepId = "1f8a6465-fcf4-4f96-bc62-2cefbb366f86";
		/// <summary>
		/// Shared design pattern. The tests expect four input diagrams, including "text" and
		/// "date", and an output diagram named "output_text".
		/// </summary>
		private const string DesignPatternId = "25b6ddf8-77b7-4bc8-98c1-6d6d7148f26d";
		/// <summary>
		/// Rule fixture whose input designer must still open and build four diagrams.
		/// </summary>
		private const string RuleDoesNotAllowEditInputMappings = "ebde8e22-3088-11eb-aaa2-f8633fd1a537";
		/// <summary>
		/// Folder in which SurfaceObject_is_Different_InSession_and_InFlow registers a throwaway
		/// flow, which it deletes in its finally block.
		/// </summary>
		private const string TestFolderId = "f667578d-dc69-11ea-b141-9078415702be";
		/// <summary>
		/// Report picked as the sample set for the first rule, both first and last in
		/// PickSampleSetForMultipleRules; its stored required fields are what that test asserts on.
		/// </summary>
		private const string socialNetworkReport = "d4f4b364-7b53-11eb-93b7-9eb6d0e0433d";
		/// <summary>
		/// Report picked between the two picks of socialNetworkReport, so the final assertions run
		/// after a switch away from it and back.
		/// </summary>
		private const string fiveRowReport = "299e35a0-7b54-11eb-93b7-9eb6d0e0433d";
		/// <summary>
		/// The rule whose input designer receives the sample-set picks.
		/// </summary>
		private const string pickMultipleRulesetRule1 = "34bb3dd7-7b52-11eb-93b7-9eb6d0e0433d";
		/// <summary>
		/// Second rule, held open for editing while the first one's sample set changes, and
		/// cancelled in the same cleanup.
		/// </summary>
		private const string pickMultipleRulesetRule2 = "4c8fc4a9-7b52-11eb-93b7-9eb6d0e0433d";

		public DataDesignerTests() : base(true)
		{
		}

		/// <summary>
		/// Opens the designer on the pattern and asks for five property snapshots: the pattern
		/// itself (null diagram id), one input and one output diagram, and the reduced forms of
		/// those two diagrams (last argument true). Each snapshot's EditingContextId must be found
		/// in the session's ProvidersCache.
		/// </summary>
		public void SessionOwnsContextProviders()
		{
			// arrange
			DataDesignerAssert.EditDesignPatternData(DesignPatternId, (session, _) =>
			{
				AbstractUserContext userContext = UserContextHolder.GetCurrent();

				// Index 0 on both arrays requires the pattern to have at least one input and one
				// output diagram.
				string inputDiagramId = session.InputDiagrams[0].Id;
				string outputDiagramId = session.OutputDiagrams[0].Id;

				// Act
				ContextProviderNode designPatternPropertiesSnapshot = DataDesignerService.Instance.GetPropertiesSnapshot(userContext, session.SessionId, DataDesignerSurfaceType.Input, null, false);
				ContextProviderNode inputDiagramPropertiesSnapshot = DataDesignerService.Instance.GetPropertiesSnapshot(userContext, session.SessionId, DataDesignerSurfaceType.Input, inputDiagramId, false);
				ContextProviderNode outputDiagramPropertiesSnapshot = DataDesignerService.Instance.GetPropertiesSnapshot(userContext, session.SessionId, DataDesignerSurfaceType.Output, outputDiagramId, false);

				ContextProviderNode reducedInputDiagramPropertiesSnapshot = DataDesignerService.Instance.GetPropertiesSnapshot(userContext, session.SessionId, DataDesignerSurfaceType.Input, inputDiagramId, true);
				ContextProviderNode reducedOutputDiagramPropertiesSnapshot = DataDesignerService.Instance.GetPropertiesSnapshot(userContext, session.SessionId, DataDesignerSurfaceType.Output, outputDiagramId, true);

				// Assert
				FrameworkUnitTestAssertion.AssertEqual(session.ProvidersCache.CacheCount, 5); // 2 Input + 2 Output + Info
				// Each snapshot id is checked on its own, so a provider that was handed out but
				// not cached in the session fails here even when the total count matches.
				FrameworkUnitTestAssertion.Assert(session.ProvidersCache.Exists(designPatternPropertiesSnapshot.EditingContextId), "Session should own Design Pattern context provider");
				FrameworkUnitTestAssertion.Assert(session.ProvidersCache.Exists(inputDiagramPropertiesSnapshot.EditingContextId), "Session should own Input Diagram context provider");
				FrameworkUnitTestAssertion.Assert(session.ProvidersCache.Exists(outputDiagramPropertiesSnapshot.EditingContextId), "Session should own Output Diagram context provider");
				FrameworkUnitTestAssertion.Assert(session.ProvidersCache.Exists(reducedInputDiagramPropertiesSnapshot.EditingContextId), "Session should own Reduced Input Diagram context provider");
				FrameworkUnitTestAssertion.Assert(session.ProvidersCache.Exists(reducedOutputDiagramPropertiesSnapshot.EditingContextId), "Session should own Reduced Output Diagram context provider");

				// Returning false discards the designer session; this test only reads, so nothing
				// needs writing back.
				return false;
			});
		}
		/// <summary>
		/// Opening the designer from the start step's property editor must yield the same four
		/// input diagrams as opening it on the flow directly; the callback ignores its three extra
		/// arguments.
		/// </summary>
		public void OpenSession_StartStepPropertyEditor()
		{
			AbstractUserContext userContext = UserContextHolder.GetCurrent();

			// arrange
			string sessionId = FlowAssertion.OpenFlowEditSession(userContext, TestFlowId);

			// assert
			DataDesignerAssert.EditFlowInputDataFromStartStep(sessionId, TestFlowStartStepId, (session, _, _, _) =>
			{
				FrameworkUnitTestAssertion.AssertNotNull(session.InputDesign, "Input Design should be provided");
				FrameworkUnitTestAssertion.AssertEqual(session.InputDiagrams.Length, 4);

				return false;
			});
		}
		/// <summary>
		/// Opens the input designer for an end step of the test flow, given by the literal step id,
		/// and only requires that an input design is built.
		/// </summary>
		public void OpenSession_EndStepPropertyEditor()
		{
			AbstractUserContext userContext = UserContextHolder.GetCurrent();

			// arrange
			string sessionId = FlowAssertion.OpenFlowEditSession(userContext, TestFlowId);

			// assert
			DataDesignerAssert.EditEndStepInputData(sessionId, "80765851-975f-40fb-9cfd-247997b070ee", (session, _, _, _) =>
			{
				FrameworkUnitTestAssertion.AssertNotNull(session.InputDesign, "Input Design should be provided");

				return false;
			});
		}
		/// <summary>
		/// Clears the Type of every declared flow input before the designer opens, so the session
		/// is built from inputs that are still named in the flow data but have no type; it must
		/// still produce four diagrams.
		/// </summary>
		public void OpenSession_FlowHasInputWithMissingType()
		{
			AbstractUserContext userContext = UserContextHolder.GetCurrent();

			// arrange
			string sessionId = FlowAssertion.OpenFlowEditSession(userContext, TestFlowId);
			Flow flow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(sessionId);

			// My test flow has inputs, that has no type, but mentioned in FlowData. With the old migration code, Designer fall with exception. See PLAN-6242 for details.
			foreach (var testFlowInput in flow.InputData)
			{
				// The flow comes from the live edit session, so the designer opened below sees
				// these type-less inputs.
				testFlowInput.Type = null;
			}

			// assert
			DataDesignerAssert.EditFlowInputData(sessionId, (session, _) =>
			{
				FrameworkUnitTestAssertion.AssertNotNull(session.InputDesign, "Input Design should be provided");
				FrameworkUnitTestAssertion.AssertEqual(session.InputDiagrams.Length, 4);

				return false;
			});
		}
		/// <summary>
		/// A rule that does not allow editing of input mappings must still open its input designer
		/// with four diagrams.
		/// </summary>
		public void OpenSession_RuleDoesNotAllowEditInputMappings()
		{
			AbstractUserContext userContext = UserContextHolder.GetCurrent();

			// arrange
			string sessionId = RuleAssertion.OpenRuleEditSession(userContext, RuleDoesNotAllowEditInputMappings);

			// assert
			DataDesignerAssert.EditRuleInputData(sessionId, (session, _) =>
			{
				FrameworkUnitTestAssertion.AssertNotNull(session.InputDesign, "Input Design should be provided");
				FrameworkUnitTestAssertion.AssertEqual(session.InputDiagrams.Length, 4);

				return false;
			});
		}
		public void OpensSession_DesignPattern_Has4Inputs()
		{
			// arrange
			DataDesignerAssert.EditDesignPatternData(DesignPatternId, (session, _) =>
			{
				// assert
				FrameworkUnitTestAssertion.AssertNotNull(session.InputDesign, "Input Design should be provided");
				FrameworkUnitTestAssertion.AssertEqual(session.InputDiagrams.Length, 4);

				return false;
			});
		}
		/// <summary>
		/// Takes a property snapshot of the input named "text". The test passes if the call
		/// completes; the returned node is not inspected.
		/// </summary>
		public void RegistersEditingContext_InputDiagram()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			// arrange
			DataDesignerAssert.EditDesignPatternData(DesignPatternId, (session, _) =>
			{
				// First throws if the pattern has no input named "text", which fails the test
				// before the snapshot call.
				string textInputId = session.InputDiagrams.First(item => item.DataDescription.Name == "text").Id;

				//assert
				DataDesignerService.Instance.GetPropertiesSnapshot(user, session.SessionId, DataDesignerSurfaceType.Input, textInputId, false);
				return false;
			});
		}
		/// <summary>
		/// Output-surface counterpart, using the output named "output_text".
		/// </summary>
		public void RegistersEditingContext_OutputDiagram()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			// arrange
			DataDesignerAssert.EditDesignPatternData(DesignPatternId, (session, _) =>
			{
				string outputTextId = session.OutputDiagrams.First(item => item.DataDescription.Name == "output_text").Id;

				//assert
				DataDesignerService.Instance.GetPropertiesSnapshot(user, session.SessionId, DataDesignerSurfaceType.Output, outputTextId, false);
				return false;
			});
		}
		/// <summary>
		/// Requires the pattern's designer to provide an output design once opened.
		/// </summary>
		public void OpensSession_DesignPattern_Has4Outputs()
		{
			AbstractUserContext userContext = UserContextHolder.GetCurrent();

			// arrange
			DataDesignerAssert.EditDesignPatternData(DesignPatternId, (session, _) =>
			{
				// assert
				FrameworkUnitTestAssertion.AssertNotNull(session.OutputDesign, "Output Design should be provided");
				FrameworkUnitTestAssertion.AssertEqual(session.InputDiagrams.Length, 4);

				return false;
			});
		}
		/// <summary>
		/// Adds three inputs through the helper and reads the flow back from its edit session. The
		/// fixture's four inputs plus the three new ones give 4 + 3 = 7 declared inputs.
		/// </summary>
		public void AddInputAndSave()
		{
			AbstractUserContext userContext = UserContextHolder.GetCurrent();

			// arrange
			string sessionId = FlowAssertion.OpenFlowEditSession(userContext, TestFlowId);

			// act
			DataDescription stringData = new DataDescription(typeof(string), "string_added_from_test");
			// The trailing true marks these two descriptions as lists, so the added inputs cover a
			// scalar string, a string list and a DateTime list.
			DataDescription stringListData = new DataDescription(typeof(string), "string_list_added_rom_test", true);
			DataDescription dateTimeList = new DataDescription(typeof(DateTime), "datetime_list_added_rom_test", true);

			// FlowAssertion.AddInputDataViaDesigner saves the session by default, as the call in
			// AddInputAndCancel shows by passing saveDataDesignerSession: false.
			FlowAssertion.AddInputDataViaDesigner(sessionId, new[] { stringData, stringListData, dateTimeList });

			// assert
			Flow flow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(sessionId);
			FrameworkUnitTestAssertion.Assert(flow.GetDeclaredInputData().Length == 7, "Input Data were not changed by Input Data designer");

			// The flow edit is cancelled only after the count has been read from the still-open
			// edit session.
			FlowEditService.Instance.CancelFlowEdit(userContext, sessionId);
		}
		/// <summary>
		/// Same scenario as AddInputAndSave, but the designer is opened from the start step and
		/// AddDiagram and SaveSession are called directly inside the callback.
		/// </summary>
		public void AddInputAndSave_Editor()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			// Arrange
			string flowSessionId = FlowAssertion.OpenFlowEditSession(user, TestFlowId);

			DataDescription stringData = new DataDescription(typeof(string), "string_added_from_test");
			DataDescription stringListData = new DataDescription(typeof(string), "string_list_added_rom_test", true);
			DataDescription dateTimeList = new DataDescription(typeof(DateTime), "datetime_list_added_rom_test", true);

			// Act
			DataDesignerAssert.EditFlowInputDataFromStartStep(flowSessionId, TestFlowStartStepId, (session, flow, _, _) =>
			{
				DataDesignerService.Instance.AddDiagram(user, session.SessionId, DataDesignerSurfaceType.Input, new AddDiagramDisplayData(stringData));
				DataDesignerService.Instance.AddDiagram(user, session.SessionId, DataDesignerSurfaceType.Input, new AddDiagramDisplayData(stringListData));
				DataDesignerService.Instance.AddDiagram(user, session.SessionId, DataDesignerSurfaceType.Input, new AddDiagramDisplayData(dateTimeList));
				// Saving inside the callback writes the three diagrams to the flow passed to the
				// callback, so the count of 7 can be checked before the callback returns.
				DataDesignerService.Instance.SaveSession(userContext, session.SessionId);

				// Assert
				FrameworkUnitTestAssertion.Assert(flow.GetDeclaredInputData().Length == 7, "Input Data were not changed by Input Data designer");

				FlowEditService.Instance.CancelFlowEdit(user, flowSessionId);

				// Returns false because the session was already saved explicitly above.
				return false;
			});
		}
		/// <summary>
		/// Passes saveDataDesignerSession as false, so the two added inputs are dropped and the
		/// flow still declares its original four.
		/// </summary>
		public void AddInputAndCancel()
		{
			AbstractUserContext userContext = UserContextHolder.GetCurrent();

			// arrange
			string sessionId = FlowAssertion.OpenFlowEditSession(userContext, TestFlowId);

			// act
			DataDescription stringData = new DataDescription(typeof(string), "string_added_from_test");
			DataDescription stringListData = new DataDescription(typeof(string), "string_list_added_rom_test", true);

			FlowAssertion.AddInputDataViaDesigner(sessionId, new[] { stringData, stringListData },
				saveDataDesignerSession: false);

			// assert
			Flow flow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(sessionId);
			FrameworkUnitTestAssertion.Assert(flow.GetDeclaredInputData().Length == 4, "Input Data should NOT be changed by Input Data designer");
		}
		/// <summary>
		/// Deletes the first two input diagrams and returns true to save. The count falls from 4 to
		/// 2, and the name checks confirm that the removed inputs were "text" and "num".
		/// </summary>
		public void DeleteInputAndSave()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			// arrange
			string sessionId = FlowAssertion.OpenFlowEditSession(user, TestFlowId);

			// act
			DataDesignerAssert.EditFlowInputData(sessionId, (session, flow) =>
			{
				DataDesignerService.Instance.DeleteDiagrams(user, session.SessionId, DataDesignerSurfaceType.Input, new[] { session.InputDiagrams[0].Id, session.InputDiagrams[1].Id });

				return true;
			});

			// assert
			Flow editedFlow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(sessionId);
			// Reads the flow from the edit session, after the designer has written its surface
			// back.
			FrameworkUnitTestAssertion.Assert(editedFlow.GetDeclaredInputData().Length == 2, "Input Data were not changed by Input Data designer");
			FrameworkUnitTestAssertion.Assert(editedFlow.GetDeclaredInputData().All(d => d.Name != "text"), "The 'text' was not deleted");
			FrameworkUnitTestAssertion.Assert(editedFlow.GetDeclaredInputData().All(d => d.Name != "num"), "The 'num' was not deleted");

			FlowEditService.Instance.CancelFlowEdit(user, sessionId);
		}
		/// <summary>
		/// For each of the first two inputs, takes a reduced properties snapshot and then deletes
		/// that input, before saving. The test passes if deleting a diagram whose context provider
		/// is already registered does not throw.
		/// </summary>
		public void GetContextAndDeleteInputs_ListView()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			// arrange
			string sessionId = FlowAssertion.OpenFlowEditSession(user, TestFlowId);

			// act
			DataDesignerAssert.EditFlowInputData(sessionId, (session, flow) =>
			{
				// Both ids are read up front, before the first delete changes the session's
				// diagram list.
				string firstInputId = session.InputDiagrams[0].Id;
				string secondInputId = session.InputDiagrams[1].Id;

				DataDesignerService.Instance.GetPropertiesSnapshot(user, session.SessionId, DataDesignerSurfaceType.Input, firstInputId, true);
				DataDesignerService.Instance.DeleteDiagrams(user, session.SessionId, DataDesignerSurfaceType.Input, new[] { firstInputId });

				DataDesignerService.Instance.GetPropertiesSnapshot(user, session.SessionId, DataDesignerSurfaceType.Input, secondInputId, true);
				DataDesignerService.Instance.DeleteDiagrams(user, session.SessionId, DataDesignerSurfaceType.Input, new[] { secondInputId });

				return true;
			});

			// assert
			Flow editedFlow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(sessionId);

			FlowEditService.Instance.CancelFlowEdit(user, sessionId);
		}
		/// <summary>
		/// Same deletion as DeleteInputAndSave, but returning false discards it, so the flow keeps
		/// all four inputs.
		/// </summary>
		public void DeleteInputAndCancel()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			// arrange
			string sessionId = FlowAssertion.OpenFlowEditSession(user, TestFlowId);

			// act
			DataDesignerAssert.EditFlowInputData(sessionId, (session, flow) =>
			{
				DataDesignerService.Instance.DeleteDiagrams(user, session.SessionId, DataDesignerSurfaceType.Input, new[] { session.InputDiagrams[0].Id, session.InputDiagrams[1].Id });

				return false;
			});

			// assert
			Flow editedFlow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(sessionId);
			FrameworkUnitTestAssertion.Assert(editedFlow.GetDeclaredInputData().Length == 4, "Input Data should NOT be changed by Input Data designer");
		}
		/// <summary>
		/// Adds three inputs all named "dup" (a string, a string list and a DateTime list) and
		/// saves. The first keeps the name and later clashes get a number, so after the four
		/// existing inputs, indices 4, 5 and 6 hold "dup", "dup1" and "dup2".
		/// </summary>
		public void AddInputsWithSameNameAndSave_Flow()
		{
			AbstractUserContext userContext = UserContextHolder.GetCurrent();

			// arrange
			string sessionId = FlowAssertion.OpenFlowEditSession(userContext, TestFlowId);

			// act
			DataDescription strInput = new DataDescription(typeof(string), "dup");
			DataDescription list_strInput = new DataDescription(typeof(string), "dup", true);
			DataDescription list_dateInput = new DataDescription(typeof(DateTime), "dup", true);

			FlowAssertion.AddInputDataViaDesigner(sessionId, new[] { strInput, list_strInput, list_dateInput });

			// assert
			Flow editedFlow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(sessionId);
			DataDescription[] inputData = editedFlow.GetDeclaredInputData();

			FrameworkUnitTestAssertion.Assert(inputData.Length == 7, "Input Data were not changed by Input Data designer");

			// Indices 0 to 3 are the fixture's own inputs, so the added ones start at index 4 in
			// order of addition.
			FrameworkUnitTestAssertion.Assert(inputData[4].Name == "dup", $"4th input has a name {inputData[4].Name}, but expected - dup");
			FrameworkUnitTestAssertion.Assert(inputData[5].Name == "dup1", $"5th input has a name {inputData[5].Name}, but expected - dup1");
			FrameworkUnitTestAssertion.Assert(inputData[6].Name == "dup2", $"6th input has a name {inputData[6].Name}, but expected - dup2");

			FlowEditService.Instance.CancelFlowEdit(userContext, sessionId);
		}
		/// <summary>
		/// Works on a new design pattern made by the helper, not on the shared DesignPatternId
		/// fixture.
		/// </summary>
		public void AddInputsWithSameNameAndSave_DesignPattern()
		{
			Design.DesignPattern.DesignPatternAssert.CreateDesignPattern(pattern =>
			{
				DataDesignerAssert.EditDesignPatternData(pattern.Id, (session, _) =>
				{
					// Three diagrams with the same name are added. Before saving, every one of
					// them carries validation issues, including the first.
					DataDesignerService.Instance.AddDiagram(userContext, session.SessionId, DataDesignerSurfaceType.Input, new AddDiagramDisplayData(new DataDescription(typeof(string), "input")));
					DataDesignerService.Instance.AddDiagram(userContext, session.SessionId, DataDesignerSurfaceType.Input, new AddDiagramDisplayData(new DataDescription(typeof(string), "input")));
					DataDesignerService.Instance.AddDiagram(userContext, session.SessionId, DataDesignerSurfaceType.Input, new AddDiagramDisplayData(new DataDescription(typeof(string), "input")));

					// assert
					FrameworkUnitTestAssertion.AssertNotEmpty(session.InputDiagrams[0].ValidationIssues, "Should have validation issues");
					FrameworkUnitTestAssertion.AssertNotEmpty(session.InputDiagrams[1].ValidationIssues, "Should have validation issues");
					FrameworkUnitTestAssertion.AssertNotEmpty(session.InputDiagrams[2].ValidationIssues, "Should have validation issues");

					return true;
				});

				// After the designer session is saved, the clashing names become "input", "input1"
				// and "input2" in the order the diagrams were added.
				FrameworkUnitTestAssertion.AssertEqual(pattern.InputData[0].Name, "input");
				FrameworkUnitTestAssertion.AssertEqual(pattern.InputData[1].Name, "input1");
				FrameworkUnitTestAssertion.AssertEqual(pattern.InputData[2].Name, "input2");
			});
		}
		/// <summary>
		/// Adds a string input and a DateTime list input, both with empty names. After the helper
		/// saves, no declared input may have an empty name.
		/// </summary>
		public void InputsWithEmptyNameRemovedOnSave()
		{
			AbstractUserContext userContext = UserContextHolder.GetCurrent();

			// arrange
			string sessionId = FlowAssertion.OpenFlowEditSession(userContext, TestFlowId);

			// act
			DataDescription strInput = new DataDescription(typeof(string), string.Empty);
			DataDescription list_dateInput = new DataDescription(typeof(DateTime), string.Empty, true);

			FlowAssertion.AddInputDataViaDesigner(sessionId, new[] { strInput, list_dateInput });

			// assert
			Flow editedFlow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(sessionId);

			bool hasInputWithEmptyName = editedFlow.GetDeclaredInputData().Any(input => input.Name == string.Empty);
			FrameworkUnitTestAssertion.Assert(!hasInputWithEmptyName, "Flow should not have empty inputs");

			FlowEditService.Instance.CancelFlowEdit(userContext, sessionId);
		}
		/// <summary>
		/// Applies the shared design pattern to the test flow, then adds an output with an empty
		/// name to the pattern and saves it. The stored pattern must have no null or whitespace
		/// output name in either OutputData or Outputs.
		/// </summary>
		public void OutputsWithEmptyNameRemovedOnSave()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			// arrange
			string sessionId = FlowAssertion.OpenFlowEditSession(user, TestFlowId);
			MappingContext context = new MappingContext { Type = MappingContextType.Flow, SessionId = sessionId };
			// Applying the pattern goes through the common designer service with a flow mapping
			// context bound to the edit session just opened.
			CommonDesignerService.Instance.ApplyDesignPattern(user, context, DesignPatternId);

			// act
			try
			{
				// assert
				DataDesignerAssert.EditDesignPatternData(DesignPatternId, (session, flow) =>
				{
					DataDesignerService.Instance.AddDiagram(user, session.SessionId, DataDesignerSurfaceType.Output, new AddDiagramDisplayData
					{
						Name = "",
						FullTypeName = "System.String",
						IsList = false,
						View = new DiagramView(),
					});

					return true;
				});

				// Read from EntityCache after the designer has closed, so the checks see what the
				// save stored for the shared pattern rather than the session's copy.
				DeclaredInterface responseDesignPattern = EntityCache<DeclaredInterface>.GetCache().GetById(DesignPatternId);
				FrameworkUnitTestAssertion.Assert(!responseDesignPattern.OutputData.Any(output => string.IsNullOrWhiteSpace(output.Name)), "Design Pattern has an output with empty name");
				// Outputs holds its own name per entry (DataName), so it is checked separately
				// from OutputData.
				FrameworkUnitTestAssertion.Assert(!responseDesignPattern.Outputs.Any(output => string.IsNullOrWhiteSpace(output.DataName)), "Design Pattern has an output with empty name");
			}
			catch (Exception)
			{
				// bring the test data to the original state
				DeclaredInterface responseDesignPattern = EntityCache<DeclaredInterface>.GetCache().GetById(DesignPatternId);
				// Outputs is rebuilt as placeholders from the sanitized OutputData and stored
				// before the rethrow, so later tests using DesignPatternId do not meet the empty
				// output; throw keeps the original failure.
				responseDesignPattern.Outputs = FlowUtilities.SanitizeDataDescriptions(responseDesignPattern.OutputData).Select(PlaceholderData.Create).ToArray();
				responseDesignPattern.Store();
				throw;
			}
			finally
			{
				// Runs on success and failure alike, ending the flow session opened for
				// ApplyDesignPattern.
				FlowEditService.Instance.CancelFlowEdit(user, sessionId);
			}
		}
		/// <summary>
		/// Renames the first input through its property-grid context provider, then through the
		/// UpdateDiagram API. After each step, and again after EditComplete, the diagram must show
		/// the latest name rather than a value held by the provider.
		/// </summary>
		public void ContextProviderValueDoNotOverrideDiagramName()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			// arrange
			string sessionId = FlowAssertion.OpenFlowEditSession(user, TestFlowId);

			// act
			DataDesignerAssert.EditFlowInputData(sessionId, (session, flow) =>
			{
				string diagramId = session.InputDiagrams[0].Id;

				string originalSessionId = session.SessionId;
				ContextProviderNode node = DataDesignerService.Instance.GetPropertiesSnapshot(user, originalSessionId, DataDesignerSurfaceType.Input, diagramId, false);
				// The path pairs a category with a property, here DataName under "Data
				// Definition"; the new value is passed as a DataPair named "value".
				ContextProviderService.Instance.SetValue(user, node.EditingContextId, new[] { "Data Definition", "DataName" }, new DataPair("value", "changed name: property-grid"));

				// since the context provider returns the original input data, the changed name should be preserved
				session = DataDesignerService.GetSession(originalSessionId); // refresh the session
				// Checks the property-grid rename on the refreshed session.
				FrameworkUnitTestAssertion.AssertEqual(session.InputDiagrams[0].DataDescription.Name, "changed name: property-grid");

				// direct API see another value by design, so apply the name from context provider to demonstrate that the ValueChanged does not destroy it 
				DataDesignerService.Instance.UpdateDiagram(user, originalSessionId, DataDesignerSurfaceType.Input, diagramId, new DiagramUpdateData
				{
					Name = "changed name: API",
					IsList = session.InputDiagrams[0].DataDescription.IsList,
					Type = session.InputDiagrams[0].DataDescription.Type,
				});

				// since the context provider returns the original input data, the changed name should not be reverted to the original name
				session = DataDesignerService.GetSession(originalSessionId); // refresh the session
				FrameworkUnitTestAssertion.AssertEqual(session.InputDiagrams[0].DataDescription.Name, "changed name: API");

				// trigger recreation
				ContextProviderService.Instance.EditComplete(user, node.EditingContextId, EditCompleteType.Saved);

				session = DataDesignerService.GetSession(originalSessionId); // refresh the session
				// EditComplete with Saved recreates the provider, yet the name must stay the API
				// value instead of reverting to the earlier property-grid value.
				FrameworkUnitTestAssertion.AssertEqual(session.InputDiagrams[0].DataDescription.Name, "changed name: API");

				return false;
			});
		}
		/// <summary>
		/// Opening the designer on the test flow must not, by itself, set the change flag.
		/// </summary>
		public void NoChangesWhenDesignerIsOpened()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			// arrange
			string sessionId = FlowAssertion.OpenFlowEditSession(user, TestFlowId);

			// assert
			DataDesignerAssert.EditFlowInputData(sessionId, (session, flow) =>
			{
				bool hasChanges = DataDesignerService.Instance.HasChanges(user, session.SessionId);

				FrameworkUnitTestAssertion.Assert(!hasChanges, "Input Data Session should not have changes straight away after opening");

				return false;
			});
		}
		/// <summary>
		/// Repeats the opening check on a different design pattern from DesignPatternId, so
		/// building the output surface from that pattern's outputs is covered as well.
		/// </summary>
		public void NoChangesWhenEditingDesignPattern()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			// arrange
			DataDesignerAssert.EditDesignPatternData("88a02367-1d0b-462f-9388-0876bff07af0" /* has rich output */ , (session, designPattern) =>
			{
				bool hasChanges = DataDesignerService.Instance.HasChanges(user, session.SessionId);

				FrameworkUnitTestAssertion.Assert(!hasChanges, "Input Data Session should not have changes straight away after opening");

				return false;
			});
		}
		public void NoChangesAfterAddingAndRemovingInputDiagram_IgnoreChanges()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			string sessionId = FlowAssertion.OpenFlowEditSession(user, TestFlowId);

			// assert
			DataDesignerAssert.EditFlowInputData(sessionId, (session, flow) =>
			{
				// ignoreChanges: true is passed to both the add and the delete. The
				// change flag is read between the two calls and must still be clear.
				DiagramDisplayData diagram = DataDesignerService.Instance.AddDiagram(user, session.SessionId, DataDesignerSurfaceType.Input, new AddDiagramDisplayData
				{
					Name = "new input",
					FullTypeName = "System.String",
					IsList = false,
					View = new DiagramView(),
				}, ignoreChanges: true);
				bool hasChanges = DataDesignerService.Instance.HasChanges(user, session.SessionId);
				// The added diagram is removed again, also with ignoreChanges; the flag read
				// before the removal is the value that gets asserted.
				DataDesignerService.Instance.DeleteDiagrams(user, session.SessionId, DataDesignerSurfaceType.Input, new[] { diagram.Id }, ignoreChanges: true);

				FrameworkUnitTestAssertion.Assert(!hasChanges, "Session should not have changes after adding diagram if impactIsChangedSession parameter is false");

				return false;
			});
		}
		/// <summary>
		/// Each HasChanges test below makes a single edit with ignoreChanges left at its default,
		/// then reads the flag straight away.
		/// </summary>
		public void HasChangesAfterAddingInputDiagram()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			string sessionId = FlowAssertion.OpenFlowEditSession(user, TestFlowId);

			// assert
			DataDesignerAssert.EditFlowInputData(sessionId, (session, flow) =>
			{
				DataDesignerService.Instance.AddDiagram(user, session.SessionId, DataDesignerSurfaceType.Input, new AddDiagramDisplayData
				{
					Name = "new input",
					FullTypeName = "System.String",
					IsList = false,
					View = new DiagramView(),
				});
				bool hasChanges = DataDesignerService.Instance.HasChanges(user, session.SessionId);

				FrameworkUnitTestAssertion.Assert(hasChanges, "Session should have changes after adding diagram");

				return false;
			});
		}
		/// <summary>
		/// Output-surface counterpart of the add test, run on the design pattern.
		/// </summary>
		public void HasChangesAfterAddingOutputDiagram()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			// assert
			DataDesignerAssert.EditDesignPatternData(DesignPatternId, (session, flow) =>
			{
				DataDesignerService.Instance.AddDiagram(user, session.SessionId, DataDesignerSurfaceType.Output, new AddDiagramDisplayData
				{
					Name = "new output",
					FullTypeName = "System.String",
					IsList = false,
					View = new DiagramView(),
				});
				bool hasChanges = DataDesignerService.Instance.HasChanges(user, session.SessionId);

				FrameworkUnitTestAssertion.Assert(hasChanges, "Session should have changes after adding diagram");

				return false;
			});
		}
		/// <summary>
		/// Deleting the first input alone is enough to set the flag.
		/// </summary>
		public void HasChangesAfterRemovingInputDiagram()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			string sessionId = FlowAssertion.OpenFlowEditSession(user, TestFlowId);

			// assert
			DataDesignerAssert.EditFlowInputData(sessionId, (session, flow) =>
			{
				DataDesignerService.Instance.DeleteDiagrams(user, session.SessionId, DataDesignerSurfaceType.Input, new[] { session.InputDiagrams[0].Id });
				bool hasChanges = DataDesignerService.Instance.HasChanges(user, session.SessionId);

				FrameworkUnitTestAssertion.Assert(hasChanges, "Session should have changes after removing diagram");

				return false;
			});
		}
		/// <summary>
		/// Deletes the first output diagram, so the pattern must have at least one output.
		/// </summary>
		public void HasChangesAfterRemovingOutputDiagram()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			// assert
			DataDesignerAssert.EditDesignPatternData(DesignPatternId, (session, flow) =>
			{
				DataDesignerService.Instance.DeleteDiagrams(user, session.SessionId, DataDesignerSurfaceType.Output, new[] { session.OutputDiagrams[0].Id });
				bool hasChanges = DataDesignerService.Instance.HasChanges(user, session.SessionId);

				FrameworkUnitTestAssertion.Assert(hasChanges, "Session should have changes after removing diagram");

				return false;
			});
		}
		/// <summary>
		/// The update copies IsList and Type from the current description and changes only the
		/// name, so the flag is set by the rename alone.
		/// </summary>
		public void HasChangesAfterUpdatingInputDiagram()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			// assert
			DataDesignerAssert.EditDesignPatternData(DesignPatternId, (session, flow) =>
			{
				DiagramDisplayData diagram = session.InputDiagrams[0];
				DataDesignerService.Instance.UpdateDiagram(user, session.SessionId, DataDesignerSurfaceType.Input, diagram.Id, new DiagramUpdateData
				{
					Name = "changed name",
					IsList = diagram.DataDescription.IsList,
					Type = diagram.DataDescription.Type,
				});
				bool hasChanges = DataDesignerService.Instance.HasChanges(user, session.SessionId);

				FrameworkUnitTestAssertion.Assert(hasChanges, "Session should have changes after updating diagram");

				return false;
			});
		}
		/// <summary>
		/// Output-surface counterpart of the rename test; index 0 again requires at least one
		/// output diagram.
		/// </summary>
		public void HasChangesAfterUpdatingOutputDiagram()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			// assert
			DataDesignerAssert.EditDesignPatternData(DesignPatternId, (session, flow) =>
			{
				DiagramDisplayData diagram = session.OutputDiagrams[0];
				DataDesignerService.Instance.UpdateDiagram(user, session.SessionId, DataDesignerSurfaceType.Output, diagram.Id, new DiagramUpdateData
				{
					Name = "changed name",
					IsList = diagram.DataDescription.IsList,
					Type = diagram.DataDescription.Type,
				});
				bool hasChanges = DataDesignerService.Instance.HasChanges(user, session.SessionId);

				FrameworkUnitTestAssertion.Assert(hasChanges, "Session should have changes after updating diagram");

				return false;
			});
		}
		/// <summary>
		/// Replaces the first diagram's view with a new default DiagramView. Changing only the
		/// layout data must still set the flag.
		/// </summary>
		public void HasChangesAfterUpdatingDiagramView()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			string sessionId = FlowAssertion.OpenFlowEditSession(user, TestFlowId);

			// assert
			DataDesignerAssert.EditFlowInputData(sessionId, (session, flow) =>
			{
				DiagramDisplayData diagram = session.InputDiagrams[0];
				DataDesignerService.Instance.UpdateDiagramView(user, session.SessionId, DataDesignerSurfaceType.Input, diagram.Id, new DiagramView());
				bool hasChanges = DataDesignerService.Instance.HasChanges(user, session.SessionId);

				FrameworkUnitTestAssertion.Assert(hasChanges, "Session should have changes after updating diagram view");

				return false;
			});
		}
		/// <summary>
		/// An edit made through the diagram's property-grid context provider, rather than the
		/// designer API, must also mark the session as changed.
		/// </summary>
		public void HasChangesWhenEditDiagramViaPropertyGrid()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();
			string sessionId = FlowAssertion.OpenFlowEditSession(user, TestFlowId);

			// assert
			DataDesignerAssert.EditFlowInputData(sessionId, (session, flow) =>
			{
				string diagramId = session.InputDiagrams[0].Id;
				string originalSessionId = session.SessionId;
				ContextProviderNode node = DataDesignerService.Instance.GetPropertiesSnapshot(user, originalSessionId, DataDesignerSurfaceType.Input, diagramId, false);
				ContextProviderService.Instance.SetValue(user, node.EditingContextId, new[] { "Data Definition", "DataName" }, new DataPair("value", "changed name: property-grid"));

				bool hasChanges = DataDesignerService.Instance.HasChanges(user, session.SessionId);
				FrameworkUnitTestAssertion.Assert(hasChanges, "Session should have changes after updating diagram via property grid");

				return false;
			});
		}
		/// <summary>
		/// Moves the last input up, which has a neighbour to swap with as long as the flow has at
		/// least two inputs.
		/// </summary>
		public void HasChangesWhenMoveInputUp()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			string sessionId = FlowAssertion.OpenFlowEditSession(user, TestFlowId);

			// assert
			DataDesignerAssert.EditFlowInputData(sessionId, (session, flow) =>
			{
				DataDesignerService.Instance.MoveDiagramUp(user, session.SessionId, DataDesignerSurfaceType.Input, session.InputDiagrams.Last().Id);
				bool hasChanges = DataDesignerService.Instance.HasChanges(user, session.SessionId);

				FrameworkUnitTestAssertion.Assert(hasChanges, "Session should have changes after moving input up");

				return false;
			});
		}
		/// <summary>
		/// Moves the first input down, the mirror of the previous test.
		/// </summary>
		public void HasChangesWhenMoveInputDown()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			string sessionId = FlowAssertion.OpenFlowEditSession(user, TestFlowId);

			// assert
			DataDesignerAssert.EditFlowInputData(sessionId, (session, flow) =>
			{
				DataDesignerService.Instance.MoveDiagramDown(user, session.SessionId, DataDesignerSurfaceType.Input, session.InputDiagrams.First().Id);
				bool hasChanges = DataDesignerService.Instance.HasChanges(user, session.SessionId);

				FrameworkUnitTestAssertion.Assert(hasChanges, "Session should have changes after moving input down");

				return false;
			});
		}
		/// <summary>
		/// Makes a change, saves the designer session and reads the flag while the session is still
		/// open; SaveSession must clear it.
		/// </summary>
		public void NoChangesAfterSavingInputs()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			string sessionId = FlowAssertion.OpenFlowEditSession(user, TestFlowId);

			// assert
			DataDesignerAssert.EditFlowInputData(sessionId, (session, flow) =>
			{
				DataDesignerService.Instance.MoveDiagramDown(user, session.SessionId, DataDesignerSurfaceType.Input, session.InputDiagrams.First().Id);
				DataDesignerService.Instance.SaveSession(user, session.SessionId);
				bool hasChanges = DataDesignerService.Instance.HasChanges(user, session.SessionId);

				FrameworkUnitTestAssertion.Assert(!hasChanges, "Session should not have changes after saving");

				return false;
			});
		}
		/// <summary>
		/// The info panel has its own context provider, apart from the diagram ones; setting
		/// EntityName under "[nocategory]" there must still flag the session.
		/// </summary>
		public void HasChangesWhenEditingInfoPanel()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			// arrange
			DataDesignerAssert.EditDesignPatternData(DesignPatternId, (session, _) =>
			{
				string infoContext = DataDesignerService.Instance.GetInfoPanelContext(user, session.SessionId);
				// The info panel context id is fetched from the designer first; the value is then
				// set through the generic context provider service.
				ContextProviderService.Instance.SetValue(user, infoContext, new[] { "[nocategory]", "EntityName" }, new DataPair("value", "changed name"));
				bool hasChanges = DataDesignerService.Instance.HasChanges(user, session.SessionId);

				// assert
				FrameworkUnitTestAssertion.Assert(hasChanges, "Session should have changes after editing info panel");

				return false;
			});
		}
		/// <summary>
		/// Setting a constant mapping value on the first input flags the session. SaveSession then
		/// clears the flag, checked on the same session object through AssertIsChanged.
		/// </summary>
		public void ShouldBeChangedAfterSetConstantMappingValue()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();
			string sessionId = FlowAssertion.OpenFlowEditSession(user, TestFlowId);

			// arrange
			DataDesignerAssert.EditFlowInputData(sessionId, (session, flow) =>
			{
				// act
				DataDesignerService.Instance.SetConstantMappingValue(user, session.SessionId, session.InputDiagrams.First().Id, "changed");
				DataDesignerAssert.AssertIsChanged(session, true);

				DataDesignerService.Instance.SaveSession(user, session.SessionId);
				DataDesignerAssert.AssertIsChanged(session, false);

				return false;
			});
		}
		/// <summary>
		/// Both tests share ChangeInputMapping; they differ only in whether the designer session is
		/// saved.
		/// </summary>
		public void ShouldChangeInputMappingAfterSaving() => ChangeInputMapping(doSave: true);
		public void ShouldNotChangeInputMappingAfterNotSaving() => ChangeInputMapping(doSave: false);
		private void ChangeInputMapping(bool doSave)
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			// arrange
			string sessionId = FlowAssertion.OpenFlowEditSession(user, TestFlowId);
			// Holds the flow taken from the callback, so its mapping can be inspected after the
			// designer session has closed.
			Flow testFlow = null;

			DataDesignerAssert.EditFlowInputData(sessionId, (session, flow) =>
			{
				testFlow = flow;

				// act
				DiagramDisplayData input = session.InputDiagrams.First(d => d.DataDescription.Name == "text");
				DataDesignerService.Instance.SetConstantMappingValue(user, session.SessionId, input.Id, "changed");
				DataDesignerAssert.AssertIsChanged(session, true);

				// Returning doSave makes the helper save or discard the changed mapping.
				return doSave;
			});

			// assert
			ConstantInputMapping inputMapping = testFlow.GetInputMapping("text") as ConstantInputMapping;
			// With a save, the "text" input's constant mapping must read "changed"; without one it
			// must still read "empty", the fixture's starting value.
			if (doSave)
				FrameworkUnitTestAssertion.Assert(inputMapping.Value as string == "changed", "Input value should be changed");
			else
				FrameworkUnitTestAssertion.Assert(inputMapping.Value as string == "empty", "Input value should be un-changed");
		}
		/// <summary>
		/// Asks configuration storage for the new-item factories under "DataTypes/Integration" in
		/// the folder "MY__DESIGNS__FOLDER__ID", and only requires that at least one is found.
		/// </summary>
		public void CreateNewDataTypeAction()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			// act
			NewRegistrationFactory[] registrations = ConfigurationStorageService.Instance.GetNewRegistrationCategories(user, "MY__DESIGNS__FOLDER__ID", "DataTypes/Integration");

			// assert
			FrameworkUnitTestAssertion.AssertNotEmpty(registrations, "Factories for \"DataTypes/Integration\" not found");
		}
		/// <summary>
		/// Requests the data fields of the "date" input for the dotted path "date.Day"; only a
		/// non-null result is checked.
		/// </summary>
		public void GetSubFields()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			// arrange
			DataDesignerAssert.EditDesignPatternData(DesignPatternId, (session, _) =>
			{
				DiagramDisplayData dateDiagram = session.InputDiagrams.First(item => item.DataDescription.Name == "date");

				// act
				DataDescription[] subFields = DataDesignerService.Instance.GetDataFields(user, session.SessionId, DataDesignerSurfaceType.Input, dateDiagram.Id, "date.Day");

				// assert
				FrameworkUnitTestAssertion.Assert(subFields != null, "Sub fields are not found");

				return false;
			});
		}
		public void SurfaceObject_is_Different_InSession_and_InFlow()
		{
			// Test for Flow2.0 Input Data Designer Singleton
			// Make sure that Surface Object in flow is not changed in session, but only after Save action
			AbstractUserContext user = UserContextHolder.GetCurrent();

			// Arrange
			string flowId = ElementRegistrationUtils.Create(TestFolderId, $"Test Flow {Guid.NewGuid()}",
				ElementType.Flow);
			// Starts empty so the finally block can tell whether the edit session was ever opened
			// before cancelling it.
			string flowSessionId = "";
			try
			{
				// Act
				flowSessionId = FlowAssertion.OpenFlowEditSession(user, flowId);
				DataDesignerAssert.EditFlowInputData(flowSessionId, (session, _) =>
				{
					// The new flow starts with no input diagrams, so the counts below come only
					// from the two AddDiagram calls.
					FrameworkUnitTestAssertion.AssertEqual(session.InputDesign.Diagrams.Length, 0);

					DataDesignerService.Instance.AddDiagram(user, session.SessionId, DataDesignerSurfaceType.Input,
						new AddDiagramDisplayData
						{
							FullTypeName = typeof(string).FullName,
							Name = "strInput",
						});
					// The second diagram has an empty name. Saving leaves it out of the flow while
					// the session keeps it.
					DataDesignerService.Instance.AddDiagram(user, session.SessionId, DataDesignerSurfaceType.Input,
						new AddDiagramDisplayData
						{
							FullTypeName = typeof(string).FullName,
							Name = "",
						});
					FrameworkUnitTestAssertion.AssertEqual(session.InputDesign.Diagrams.Length, 2);

					// Save not empty diagram
					DataDesignerService.Instance.SaveSession(user, session.SessionId);

					// After saving, the flow's surface holds 1 diagram (only "strInput") while the
					// session's design still holds 2. The two surfaces are separate instances, so
					// the flow gets a filtered copy rather than the session's object.
					DataDesignerSurface flowSurfaceObject = BaseEditService<Flow, FlowStep>.GetFlowFromSession(flowSessionId).InputDataSurface;
					FrameworkUnitTestAssertion.AssertEqual(flowSurfaceObject.Diagrams.Length, 1);
					FrameworkUnitTestAssertion.AssertEqual(session.InputDesign.Diagrams.Length, 2);
					FrameworkUnitTestAssertion.Assert(!ReferenceEquals(flowSurfaceObject, session.InputDesign),
						"Surface reference should be different in session ann in flow");
					return false;
				});
			}
			finally
			{
				if (!string.IsNullOrWhiteSpace(flowSessionId))
				{
					FlowEditService.Instance.CancelFlowEdit(user, flowSessionId);
				}

				// The throwaway flow's registration is deleted whether or not the assertions
				// passed.
				new ORM<ElementRegistration>().Delete(flowId);
			}
		}
		/// <summary>
		/// Adds an input with an empty name and asks for fields on the path ".Currency", whose part
		/// before the dot is that empty name. The call must still return a non-null array.
		/// </summary>
		public void GetSubFields_WhenEmptyInputName()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			// arrange
			DataDesignerAssert.EditDesignPatternData(DesignPatternId, (session, _) =>
			{
				DiagramDisplayData diagram = DataDesignerService.Instance.AddDiagram(user, session.SessionId, DataDesignerSurfaceType.Input, new AddDiagramDisplayData
				{
					Name = "",
					FullTypeName = "System.Int32",
					IsList = false,
					View = new DiagramView(),
				});

				// act
				DataDescription[] subFields = DataDesignerService.Instance.GetDataFields(user, session.SessionId, DataDesignerSurfaceType.Input, diagram.Id, ".Currency");

				// assert
				FrameworkUnitTestAssertion.Assert(subFields != null, "Sub fields are not found");

				return false;
			});
		}
		/// <summary>
		/// Deletes the "date" input (four inputs down to three), then builds a new data type from
		/// the remaining inputs through a create-data-type context. After submission the three
		/// inputs are replaced by a single diagram named after the new type.
		/// </summary>
		public void CreateDataTypeFromInputs()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			// arrange
			string sessionId = FlowAssertion.OpenFlowEditSession(user, TestFlowId);
			DataDesignerAssert.EditFlowInputData(sessionId, (session, _) =>
			{
				string diagramId = session.InputDiagrams.FirstOrDefault(item => item.DataDescription.Name == "date").Id;
				DataDesignerService.Instance.DeleteDiagrams(user, session.SessionId, DataDesignerSurfaceType.Input, new[] { diagramId });

				DataDesignSession changedSession = DataDesignerService.GetSession(session.SessionId);
				FrameworkUnitTestAssertion.AssertEqual(changedSession.InputDiagrams.Length, 3);

				// The context targets the input surface and the literal folder id. The new type's
				// name is set through the context provider before it is submitted.
				string contextId = DataDesignerService.Instance.CreateDataTypeContext(user, session.SessionId, DataDesignerSurfaceType.Input, "MY__DESIGNS__FOLDER__ID");
				ContextProviderService.Instance.SetValue(user, contextId, new[] { "New Data", "DataName" }, new DataPair("value", "NewInputDataType"));

				// act
				try
				{
					DataDesignerService.Instance.SubmitCreateDataTypeContext(user, session.SessionId, contextId);
					DataDesignSession changedSession2 = DataDesignerService.GetSession(session.SessionId);

					// assert
					FrameworkUnitTestAssertion.AssertEqual(changedSession2.InputDiagrams.Length, 1);
					FrameworkUnitTestAssertion.AssertEqual(changedSession2.InputDiagrams[0].DataDescription.Name, "NewInputDataType");
				}
				finally
				{
					// The created type is stored as "MyApps.NewInputDataType" and is removed by
					// that full name even when an assertion above fails.
					DataStructureService.Instance.RemoveDataStructureByName(user, "MyApps.NewInputDataType");
				}
				return false;
			});
		}
		/// <summary>
		/// Output-surface version on the design pattern: after submission, the outputs collapse
		/// into a single diagram named "NewOutputDataType".
		/// </summary>
		public void CreateDataTypeFromOutputs()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			// arrange
			DataDesignerAssert.EditDesignPatternData(DesignPatternId, (session, _) =>
			{
				// Asserts the pattern's four inputs first; the new type is built from the output
				// surface only, and the later assertions look only at outputs.
				FrameworkUnitTestAssertion.AssertEqual(session.InputDiagrams.Length, 4);
				string contextId = DataDesignerService.Instance.CreateDataTypeContext(user, session.SessionId, DataDesignerSurfaceType.Output, "MY__DESIGNS__FOLDER__ID");
				ContextProviderService.Instance.SetValue(user, contextId, new[] { "New Data", "DataName" }, new DataPair("value", "NewOutputDataType"));

				// act
				try
				{
					DataDesignerService.Instance.SubmitCreateDataTypeContext(user, session.SessionId, contextId);
					DataDesignSession changedSession = DataDesignerService.GetSession(session.SessionId);

					// assert
					FrameworkUnitTestAssertion.AssertEqual(changedSession.OutputDiagrams.Length, 1);
					FrameworkUnitTestAssertion.AssertEqual(changedSession.OutputDiagrams[0].DataDescription.Name, "NewOutputDataType");



				}
				finally
				{
					// Removes the created output type by its full stored name, whether or not the
					// assertions passed.
					DataStructureService.Instance.RemoveDataStructureByName(user, "MyApps.NewOutputDataType");
				}
				return false;
			});
		}
		/// <summary>
		/// Picks the social network report as the rule's sample set, switches to the five-row
		/// report, then switches back, saving the designer each time. The social network report's
		/// required fields must end up as exactly five: ID, Gender, Age, Site and Times.
		/// </summary>
		public void PickSampleSetForMultipleRules()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			// arrange
			RuleEditSession rule1Session = RuleEditService.Instance.OpenRuleForEditing(user, pickMultipleRulesetRule1);
			// Both rules are held in edit sessions while rule 1's sample set changes; the finally
			// block cancels both.
			RuleEditSession rule2Session = RuleEditService.Instance.OpenRuleForEditing(user, pickMultipleRulesetRule2);
			try
			{
				DataDesignerAssert.EditRuleInputData(rule1Session.RuleSessionId, (session, _) =>
				{
					// act
					DataDesignerService.Instance.PickSampleSet(user, session.SessionId, socialNetworkReport);

					// Each pick is saved by returning true, so the next callback opens the
					// designer with the previous pick already stored.
					return true;
				});

				DataDesignerAssert.EditRuleInputData(rule1Session.RuleSessionId, (session, _) =>
				{
					// act
					DataDesignerService.Instance.PickSampleSet(user, session.SessionId, fiveRowReport);

					return true;
				});

				DataDesignerAssert.EditRuleInputData(rule1Session.RuleSessionId, (session, _) =>
				{
					// act
					DataDesignerService.Instance.PickSampleSet(user, session.SessionId, socialNetworkReport);

					return true;
				});

				// assert
				ElementRegistration registration = ConfigurationStorageService.GetInternal(user, socialNetworkReport, false);
				// A registration without configuration data falls back to a new ReportDefinition
				// instead of calling GetObject.
				ReportDefinition reportDefinition = registration.HasConfiguratonData
					? registration.GetObject<ReportDefinition>()
					: new ReportDefinition();
			
				FrameworkUnitTestAssertion.Assert(reportDefinition.RequiredFields.Length == 5,
					"Required fields SHOULD contain 5 entities");
				FrameworkUnitTestAssertion.Assert(reportDefinition.RequiredFields.Any(f => f.Name == "ID"),
					"Required field missed");
				FrameworkUnitTestAssertion.Assert(reportDefinition.RequiredFields.Any(f => f.Name == "Gender"),
					"Required field missed");
				FrameworkUnitTestAssertion.Assert(reportDefinition.RequiredFields.Any(f => f.Name == "Age"),
					"Required field missed");
				FrameworkUnitTestAssertion.Assert(reportDefinition.RequiredFields.Any(f => f.Name == "Site"),
					"Required field missed");
				FrameworkUnitTestAssertion.Assert(reportDefinition.RequiredFields.Any(f => f.Name == "Times"),
					"Required field missed");
			}
			finally
			{
				// Cleanup
				RuleEditService.Instance.CancelRuleEdit(user, rule1Session.RuleSessionId);
				RuleEditService.Instance.CancelRuleEdit(user, rule2Session.RuleSessionId);
			}
		}

		/// <summary>
		/// Creates a flow, applies the design pattern to it, then tries to open the end step's
		/// input designer, which must throw because that editor is read-only.
		/// </summary>
		public void CannotEditReadonlyEditor()
		{
			AbstractUserContext user = UserContextHolder.GetCurrent();

			// arrange
			FlowAssertion.CreateAssertAndDelete((flowSessionId, flow) =>
			{
				// have to do actual guarded designer edit, so calling the actual API
				MappingContext context = new MappingContext { Type = MappingContextType.Flow, SessionId = flowSessionId };
				CommonDesignerService.Instance.ApplyDesignPattern(user, context, DesignPatternId);

				// Takes the first EndStep of the new flow; First throws if the flow has none.
				FlowStep endStep = flow.GetStepsOfType(typeof(EndStep)).First();

				// act, assert
				try
				{
					DataDesignerAssert.EditEndStepInputData(flowSessionId, endStep.Id, (session, _, _, _) => false);
					// Reached only when opening the designer did not throw; this assertion marks
					// that outcome as a failure.
					FrameworkUnitTestAssertion.AssertAlways("Session should not be opened for readonly data designer editor.");
				}
				catch (Exception e)
				{
					// this is the expected exception to be thrown; the assertion's own failure is passed on
					if (e is FrameworkAssertion) throw;
				}
			});
		}
	}
}
