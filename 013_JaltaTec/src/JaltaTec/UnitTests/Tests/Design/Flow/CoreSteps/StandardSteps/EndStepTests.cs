/*
 * Tests a flow's end step, checking that its declared outputs, its input mappings and the data
 * designer's input surface agree, and that a flow using them runs to completion. Most tests either
 * open an edit session on a stored flow by ID or build a temporary flow through
 * FlowAssertion.CreateAssertAndDelete. They then find the EndStep, unwrap it with GetWrappedStep,
 * and inspect InputData, DataDefinitions, DataSurface and InputMapping. Designer edits happen
 * inside DataDesignerAssert callbacks that receive a designer session, and several tests read the
 * step again after the callback to see what was written back. The expectedInputs array and the
 * constant flow and step IDs are shared by several tests, so the stored flows must keep the
 * outputs and mappings checked here.
 */
extern alias ClientPageObjects;
using System;
using System.Drawing.Imaging;
using System.Linq;
using Decisions.UnitTests.Tests.Design;
using Decisions.UnitTests.Tests.Design.InputData;
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Edit.InputData;
using TorveNor.Design.Flow.Service.Edit.InputData.DisplayData;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using DocumentFormat.OpenXml.Bibliography;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.PageObjects;
using ClientPageObjects::DecisionsTests.Utilities.PageObjects;

namespace JaltaTec.UnitTests.Tests.Design.Flow.CoreSteps.StandardSteps {
    [FrameworkUnitTestCategory("Flow Steps")]
    public class EndStepTests : AuthenticatedTest {
        /// <summary>
        /// IDs of stored flows the tests load. DataConversionEndStepId names the end step inside
        /// the conversion flow, but it is also looked up in the flows opened by
        /// DataDesignerShowsCorrectMappings_WhenStartStepHasTheSameInputs and
        /// CanSelectDataFromOtherSteps, so those flows must contain a step with the same ID.
        /// </summary>
        private const string PickFromCurrentDataEmptyFlowId = "390f4b35-af55-11eb-948a-f8633fdc1c65";
        /// <summary>
        /// Used by the three InlineMapping tests, each of which updates the same diagram ID inside
        /// this flow's end step.
        /// </summary>
        private const string TestMappingChangeFlowId = "55580ef5-ae84-11eb-93d4-9eb6d0e0433d";
        /// <summary>
        /// The conversion flow is opened in an edit session by three tests and run by one. Its end
        /// step must declare exactly the outputs in expectedInputs: a constant account, the
        /// constant 24, and a mapping from the flow input named input.
        /// </summary>
        private const string TestDataConversionEndStepFlowId = "62d00f36-9d2f-11eb-aae7-f8633fd1a537";
        private const string DataConversionEndStepId = "80765851-975f-40fb-9cfd-247997b070ee";

        /// <summary>
        /// The three outputs the conversion flow's end step must declare, in this order: string,
        /// int and Account. They are compared against InputData, DataDefinitions and the designer
        /// surface, so any change to the stored flow's outputs must be mirrored here.
        /// </summary>
        private readonly DataDescription[] expectedInputs = {
            new DataDescription(
                typeof(string),
                "textOutput"
            ),
            new DataDescription(
                typeof(int),
                "intOutput"
            ),
            new DataDescription(
                typeof(Account),
                "accountOutput"
            )
        };

        /// <summary>
        /// Passes closeAllRemoteSessionsOnDispose: true to the base test. The tests here open flow
        /// edit sessions and data designer sessions.
        /// </summary>
        public EndStepTests() : base(closeAllRemoteSessionsOnDispose: true) {
        }

        [Test]
        public void CheckDataDescriptionConversion_FlowEndStepHas3Outputs()
        {
            // OpenFlowEditSession returns an edit session ID, and GetFlowFromSession uses it to
            // reach the flow being edited. The variable named flowId holds that session ID, not
            // the flow's own ID.
            var flowId = FlowAssertion.OpenFlowEditSession(userContext, TestDataConversionEndStepFlowId);
            var endStep = BaseEditService<TorveNor.Design.Flow.Flow, FlowStep>.GetFlowFromSession(flowId).GetStepById(DataConversionEndStepId).GetWrappedStep<EndStep>();
            // Compares each of three views with expectedInputs: InputData, DataDefinitions
            // converted by ToDataDescription, and the data surface's descriptions. Each assertion
            // builds its own message, so a failure shows which view diverged and what it held.
            void AssertInputData(EndStep step)
            {
                var actualData = step.InputData;
                var message =
                    $"Expected inputs: {expectedInputs.ToDisplayText()} but got {actualData.ToDisplayText()}";
                FrameworkUnitTestAssertion.Assert(ArrayUtilities.AreArraysEqual(actualData, expectedInputs, false), message);

                var dataDefinitions = step.DataDefinitions.Select(item => item.ToDataDescription()).ToArray();
                var dataDefinitionsMessage =
                    $"Expected inputs: {expectedInputs.ToDisplayText()} but got {dataDefinitions.ToDisplayText()}";
                FrameworkUnitTestAssertion.Assert(ArrayUtilities.AreArraysEqual(dataDefinitions, expectedInputs, false), dataDefinitionsMessage);

                var dataSurface = step.DataSurface.GetDataDescriptions();
                var dataSurfaceMessage =
                    $"Expected inputs: {expectedInputs.ToDisplayText()} but got {dataSurface.ToDisplayText()}";
                FrameworkUnitTestAssertion.Assert(ArrayUtilities.AreArraysEqual(dataSurface, expectedInputs, false), dataSurfaceMessage);
            }

            void AssertMappings(EndStep step)
            {
                // Each output is found by name, not by position. accountOutput must be a constant
                // whose EmailAddress field holds the expected value, intOutput must be the
                // constant 24, and textOutput must be a select-value mapping from the flow input
                // named input. textInput uses FirstOrDefault, so a missing mapping reaches the
                // assertion as null instead of throwing here.
                var accountInput = step.FlowStep.InputMapping.First(item => item.InputDataName == "accountOutput");
                MappingAssert.AssertConstantMappingValueField(accountInput, (Account account) => account.EmailAddress, "sample.user@mail.example");
                var constIntInput = step.FlowStep.InputMapping.First(item => item.InputDataName == "intOutput");
                MappingAssert.AssertConstantMappingValue(constIntInput, 24);
                var textInput = step.FlowStep.InputMapping.FirstOrDefault(item => item.InputDataName == "textOutput");
                MappingAssert.AssertSelectValueMappingPath(textInput, "input");
            }

            // Both helpers run against the same unwrapped step. The data check comes first, so a
            // wrong set of outputs is reported before any mapping details.
            AssertInputData(endStep);
            AssertMappings(endStep);
        }

        [Test]
        public void CheckConversionFlowExecutesCorrectly()
        {
            // Runs the stored flow synchronously with "test string" as its input named input. The
            // textOutput mapping is expected to pass that value straight through to the result.
            var flowCompleted = FlowEngine.StartSyncFlow(TestDataConversionEndStepFlowId, new DataPair("input", "test string"));
            AssertOutputPairs(flowCompleted);
        }

        /// <summary>
        /// Reads each result by name and type. textOutput must echo the input, intOutput must be
        /// 24, and accountOutput must be an Account whose EmailAddress matches the constant set in
        /// the flow.
        /// </summary>
        internal static void AssertOutputPairs(TorveNor.Design.Flow.Service.Execution.FlowCompletedInstruction completed)
        {
            var outputData = completed.ResultData;
            FrameworkUnitTestAssertion.AssertEqual(DataPair.GetValue<string>(outputData, "textOutput"), "test string");
            FrameworkUnitTestAssertion.AssertEqual(DataPair.GetValue<int>(outputData, "intOutput"), 24);
            FrameworkUnitTestAssertion.AssertEqual(DataPair.GetValue<Account>(outputData, "accountOutput").EmailAddress, "sample.user@mail.example");
        }

        [Test]
        public void OldStepOpenedInDataDesignerWithCorrectInputsAndMappings()
        {
            // Opens the conversion flow's end step in the data designer. The callback checks that
            // the designer's input surface shows the same mappings and descriptions as the step
            // itself. It returns false, like the other callbacks here that only read the surface,
            // while the callbacks that add diagrams return true.
            var flowSessionId = FlowAssertion.OpenFlowEditSession(userContext, TestDataConversionEndStepFlowId);
            DataDesignerAssert.EditEndStepInputData(flowSessionId, DataConversionEndStepId,
                (session, _, _, _) =>
                {
                    AssertSurfaceInputMapping(session.InputDesign);
                    DataDescriptionAssert.AssertEqualTo(session.InputDesign.GetDataDescriptions(), expectedInputs);
                    return false;
                });
        }

        /// <summary>
        /// Looks up each of the three diagrams by DataName and asserts that it exists before
        /// checking its mapping, so a missing diagram fails with a named message instead of a null
        /// reference. It checks the same values as AssertMappings above, but reads them from
        /// designer diagrams.
        /// </summary>
        internal static void AssertSurfaceInputMapping(DataDesignerSurface surface)
        {
            var accountDiagram = surface.Diagrams.FirstOrDefault(item => item.DataName == "accountOutput");
            FrameworkUnitTestAssertion.AssertNotNull(accountDiagram, "Diagram \"accountOutput\" not found");
            MappingAssert.AssertConstantMappingValueField(accountDiagram.InputMapping, (Account account) => account.EmailAddress, "sample.user@mail.example");
            var intDiagram = surface.Diagrams.FirstOrDefault(item => item.DataName == "intOutput");
            FrameworkUnitTestAssertion.AssertNotNull(intDiagram, "Diagram \"intOutput\" not found");
            MappingAssert.AssertConstantMappingValue(intDiagram.InputMapping, 24);
            var strDiagram = surface.Diagrams.FirstOrDefault(item => item.DataName == "textOutput");
            FrameworkUnitTestAssertion.AssertNotNull(strDiagram, "Diagram \"textOutput\" not found");
            MappingAssert.AssertSelectValueMappingPath(strDiagram.InputMapping, "input");
        }

        [Test]
        public void ChangedMappingIsDisplayedInDataDesigner()
        {
            // Adds a select-value mapping for intOutput that points at the group-count path of the
            // edit-session flow. It then opens the designer on the same session and checks that
            // the new path is shown. The diagram count must stay at three, showing that no extra
            // diagram was created for the remapped output.
            void Run(string sessionId, TorveNor.Design.Flow.Flow flow)
            {
                const string expectedPath = "Flow Data.CurrentUserGroups.Count";
                var endStep = flow.GetStepsOfType(typeof(EndStep)).FirstOrDefault(step => step.Id == DataConversionEndStepId);
                FrameworkUnitTestAssertion.AssertNotNull(endStep, "End step not found");
                // The new mapping is made on the flow taken from the edit session. The designer
                // session opened next, on that same session, is expected to show it.
                endStep.AddInputMapping(new SelectValueInputMapping("intOutput", expectedPath, endStep), false);

                DataDesignerAssert.EditEndStepInputData(sessionId, DataConversionEndStepId,
                    (session, _, _, _) =>
                    {
                        FrameworkUnitTestAssertion.AssertEqual(session.InputDesign.Diagrams.Length, 3);
                        var intDiagram = session.InputDesign.Diagrams.FirstOrDefault(item => item.DataName == "intOutput");
                        FrameworkUnitTestAssertion.AssertNotNull(intDiagram, "intOutput diagram not found");
                        MappingAssert.AssertSelectValueMappingPath(intDiagram.InputMapping, expectedPath);

                        return false;
                    });
            }

            // The flow passed to Run is read from the same edit session that the designer is
            // opened on inside Run.
            var flowSessionId = FlowAssertion.OpenFlowEditSession(userContext, TestDataConversionEndStepFlowId);
            Run(flowSessionId, BaseEditService<TorveNor.Design.Flow.Flow, FlowStep>.GetFlowFromSession(flowSessionId));
        }

        [Test]
        public void NewlyAddingInputsHaveUnknownMapping()
        {
            // CreateAssertAndDelete hands the callback a fresh flow and its session ID. The test
            // first asserts that the end step has no inputs or mappings, so any mapping seen later
            // can only come from the added diagrams.
            FlowAssertion.CreateAssertAndDelete((sessionId, flow) =>
            {
                var endStep = flow.GetStepsOfType(typeof(EndStep)).First();
                FrameworkUnitTestAssertion.AssertIsEmpty(endStep.InputData, "End step should not contain input data");
                FrameworkUnitTestAssertion.AssertIsEmpty(endStep.InputMapping, "End step should not contain input mappings");

                DataDesignerAssert.EditEndStepInputData(sessionId, endStep.Id,
                    (session, _, _, _) =>
                    {
                        // Name: string
                        var addedDiagram = DataDesignerService.Instance.AddDiagram(userContext, session.SessionId, DataDesignerSurfaceType.Input, new AddDiagramDisplayData(new DataDescription(typeof(string), "strInput")), false);
                        // A diagram added through the designer service must come back without an
                        // inline mapping, which is the unknown state this test checks.
                        FrameworkUnitTestAssertion.AssertIsNull(addedDiagram.InlineMapping, "Mapping should null for \"strInput\"");

                        // IsList: true
                        addedDiagram = DataDesignerService.Instance.AddDiagram(userContext, session.SessionId, DataDesignerSurfaceType.Input, new AddDiagramDisplayData(new DataDescription(typeof(DateTime), "dateTimeInput", true)), false);
                        // The list case is checked separately. The DateTime diagram is created
                        // with the list flag set, and it must also come back with no mapping.
                        FrameworkUnitTestAssertion.AssertIsNull(addedDiagram.InlineMapping, "Mapping should null for \"dateTimeInput\"");

                        return true;
                    });
            });
        }

        [Test]
        public void MappingsAndInputsAreAddedWhenAddingInputsViaDataDesigner()
        {
            // Adds two diagrams directly on the designer surface, each with a constant mapping.
            // After the designer callback it reads the end step again to check that both inputs
            // and both mappings were written back to the step.
            FlowAssertion.CreateAssertAndDelete((sessionId, flow) =>
            {
                var endStep = flow.GetStepsOfType(typeof(EndStep)).First();
                FrameworkUnitTestAssertion.AssertIsEmpty(endStep.InputData, "End step should not contain input data");
                FrameworkUnitTestAssertion.AssertIsEmpty(endStep.InputMapping, "End step should not contain input mappings");

                DataDesignerAssert.EditEndStepInputData(sessionId, endStep.Id,
                    (session, _, _, _) =>
                    {
                        // The diagram's description and IsList are set to agree with the mapping's
                        // InputDataName, InputDataTypeName and InputDataIsList, which ties the
                        // mapping to the diagram by name.
                        session.InputDesign.AddDiagram(new DataDiagram
                        {
                            DataDescription = new DataDescription(typeof(string), "FirstName"),
                            IsList = false,
                            InputMapping = new ConstantInputMapping
                            {
                                InputDataIsList = false,
                                Value = "Robin",
                                InputDataName = "FirstName",
                                InputDataTypeName = typeof(string).FullName
                            }
                        });

                        session.InputDesign.AddDiagram(new DataDiagram
                        {
                            DataDescription = new DataDescription(typeof(int), "Age"),
                            IsList = false,
                            InputMapping = new ConstantInputMapping
                            {
                                InputDataIsList = false,
                                Value = 35,
                                InputDataName = "Age",
                                InputDataTypeName = typeof(uint).FullName
                            }
                        });

                        return true;
                    });

                // The step is fetched again from the flow instead of reusing the earlier
                // reference. Mappings are checked by index, so the order of the two AddDiagram
                // calls decides which mapping sits at 0 and which at 1.
                endStep = flow.GetStepsOfType(typeof(EndStep)).First();
                FrameworkUnitTestAssertion.AssertEqual(endStep.InputData.Length, 2);
                FrameworkUnitTestAssertion.AssertEqual(endStep.InputMapping.Length, 2);
                MappingAssert.AssertConstantMappingValue(endStep.InputMapping[0], "Robin");
                MappingAssert.AssertConstantMappingValue(endStep.InputMapping[1], 35);
            });
        }

        [Test]
        public void DataDesignerShowsCorrectMappings_WhenStartStepHasTheSameInputs()
        {
            var user = UserContextHolder.GetCurrent();
            // Loads a stored flow whose start step has the same inputs as its end step. The
            // designer for the end step must show a single diagram that carries the end step's own
            // constant.
            var sessionId = FlowAssertion.OpenFlowEditSession(user, "6d73991b-a663-11eb-aaf2-f8633fd1a537");

            var desiredId = DataConversionEndStepId;
            DataDesignerAssert.EditEndStepInputData(sessionId, desiredId, (session, _, _, _) =>
            {
                FrameworkUnitTestAssertion.AssertEqual(session.InputDiagrams.Length, 1);
                // Step input data mapping should be: "end step value 1"
                MappingAssert.AssertConstantMappingValue(session.InputDesign.Diagrams.First().InputMapping, "end step value 1");
                return false;
            });
        }

        [Test]
        public void DiagramWithEmptyNameIsRemoved()
        {
            var user = UserContextHolder.GetCurrent();
            // Adds two diagrams with empty names, one string and one DateTime list. After the
            // designer callback, the end step's data surface must contain no diagram with an empty
            // DataName.
            FlowAssertion.CreateAssertAndDelete((flowSessionId, flow) =>
            {
                var endStep = flow.GetStepsOfType(typeof(EndStep)).First();
                DataDesignerAssert.EditEndStepInputData(flowSessionId, endStep.Id, (session, _, _, _) =>
                {
                    DataDesignerService.Instance.AddDiagram(user, session.SessionId, DataDesignerSurfaceType.Input,
                        new AddDiagramDisplayData(new DataDescription(typeof(string), string.Empty)), false);
                    DataDesignerService.Instance.AddDiagram(user, session.SessionId, DataDesignerSurfaceType.Input,
                        new AddDiagramDisplayData(new DataDescription(typeof(DateTime), string.Empty, isList: true)), false);
                    return true;
                });

                var hasEmpotyInputs = endStep.GetWrappedStep<EndStep>().DataSurface.Diagrams.Any(input => input.DataName == string.Empty);
                FrameworkUnitTestAssertion.Assert(!hasEmpotyInputs, "End Step should not have empty inputs");
            });
        }

        [Test]
        public void DiagramsShouldNotLosePositions()
        {
            var user = UserContextHolder.GetCurrent();
            // Adds two list diagrams and snapshots their views. It then appends a third definition
            // directly through InputDataDefinitions. Afterwards the first two views must equal the
            // snapshot, so rebuilding the definitions must not reset the diagrams that already
            // exist.
            FlowAssertion.CreateAssertAndDelete((flowSessionId, flow) =>
            {
                var endStep = flow.GetStepsOfType(typeof(EndStep)).First();
                DataDesignerAssert.EditEndStepInputData(flowSessionId, endStep.Id, (session, _, _, _) =>
                {
                    DataDesignerService.Instance.AddDiagram(user, session.SessionId, DataDesignerSurfaceType.Input,
                        new AddDiagramDisplayData(new DataDescription(typeof(DateTime), "input1", isList: true)), false);
                    DataDesignerService.Instance.AddDiagram(user, session.SessionId, DataDesignerSurfaceType.Input,
                       new AddDiagramDisplayData(new DataDescription(typeof(DateTime), "input2", isList: true)), false);
                    return true;
                });

                var endStepWrapper = endStep.GetWrappedStep<EndStep>();
                var beforeRenameDiagrams = GetDiagramViews(endStepWrapper);
                // Concat keeps the existing definitions first, so the two original diagrams are
                // expected at the front after the assignment. Take(2) below depends on that order.
                endStepWrapper.InputDataDefinitions = endStepWrapper.InputDataDefinitions.Concat(new[]
                {
                    new EndStepDataDescription
                    {
                        Name = "New input", Type = new QuameVex(typeof(string))
                    }
                }).ToArray();
                var afterRenameDiagrams = GetDiagramViews(endStepWrapper).Take(2).ToArray();

                FrameworkUnitTestAssertion.AssertEqual(beforeRenameDiagrams, afterRenameDiagrams);
            });
        }

        /// <summary>
        /// Projects each surface diagram into a DiagramView, so that snapshots taken at different
        /// moments can be compared with AssertEqual.
        /// </summary>
        internal static DiagramView[] GetDiagramViews(EndStep end)
        {
            return end.DataSurface.Diagrams.Select(item => new DiagramView(item)).ToArray();
        }

        [Test]
        public void InputDiagramTileFlow_EndStepHasOutput_ExtensionDataIsMissing()
        {
            // A stored flow whose end step has outputs, read through FlowEngine.GetFlow rather
            // than an edit session. The step must report its two outputs and two mappings: a
            // constant string and a select-value path into flow data.
            var flowId = "d76bd34d-a28f-11eb-aaf0-f8633fd1a537";
            var flow = FlowEngine.GetFlow(flowId);

            var expectedData = new[]
            {
                new DataDescription(typeof(string), "strInput"),
                new DataDescription(typeof(Account), "accountInput")
            };
            var step = flow.GetStepsOfType(typeof(EndStep)).First();
            var endStep = step.GetWrappedStep<EndStep>();
            DataDescriptionAssert.AssertEqualTo(endStep.InputData, expectedData);

            var strMapping = step.InputMapping.First(item => item.InputDataName == "strInput");
            MappingAssert.AssertConstantMappingValue(strMapping, "I'm constant value");

            var accountMapping = step.InputMapping.First(item => item.InputDataName == "accountInput");
            MappingAssert.AssertSelectValueMappingPath(accountMapping, "Flow Data.CurrentAccount");
        }

        [Test]
        public void PickFromCurrentData()
        {
            // Setting PickFromFlowData to the name of a flow input must add that input as a flow
            // output and create a select-value mapping from the same name. Clearing the list must
            // remove both.
            FlowAssertion.CreateAssertAndDelete((_, flow) =>
            {
                var input = new DataDescription(typeof(string), "input");
                flow.InputData = new[] { input };
                var step = flow.GetStepsOfType(typeof(EndStep)).First();
                var endStep = step.GetWrappedStep<EndStep>();
                endStep.PickFromFlowData = new[] { input.Name };

                FlowAssertion.AssertOutputData(flow, new[] { input }, "Done");
                MappingAssert.AssertSelectValueMappingByName(step.InputMapping, input.Name, input.Name);

                // GetCurrentEngine can return null, so ClearEngine runs only when an engine
                // exists. This happens before the second half of the test checks the flow's
                // outputs again.
                var engine = FlowEngine.GetCurrentEngine(false);
                if (engine != null)
                {
                    FlowEngine.ClearEngine(engine.FlowTrackingID, false);
                }

                // An empty array, not null, is assigned, so the step sees an empty pick list.
                endStep.PickFromFlowData = Array.Empty<string>();

                // With nothing picked, the flow must report no outputs and no mapping for input.
                FlowAssertion.AssertOutputData(flow, Array.Empty<DataDescription>(), "Done");
                MappingAssert.AssertMappingIsMissing(step.InputMapping, input.Name);
            });
        }

        [Test]
        public void SetInputDataDefinitionsWithFlowDataName()
        {
            // Reaches the same state as PickFromCurrentData in a different way, by appending a
            // definition built with FromDataDescription and the flow data name. The result must be
            // the same output and the same select-value mapping.
            FlowAssertion.CreateAssertAndDelete((_, flow) =>
            {
                var input = new DataDescription(typeof(string), "input");
                flow.InputData = new[] { input };
                var step = flow.GetStepsOfType(typeof(EndStep)).First();
                var endStep = step.GetWrappedStep<EndStep>();
                endStep.InputDataDefinitions = endStep.InputDataDefinitions.Concat(new[]
                {
                    EndStepDataDescription.FromDataDescription(input, endStep, input.Name)
                }).ToArray();

                FlowAssertion.AssertOutputData(flow, new[] { input }, "Done");
                MappingAssert.AssertSelectValueMappingByName(step.InputMapping, input.Name, input.Name);
            });
        }


        [Test]
        public void InlineMappingIsUnknownOnTypeChange()
        {
            var user = UserContextHolder.GetCurrent();
            // Opens the mapping change flow and edits its end step's data surface by path.
            // UpdateDiagram targets one diagram by ID and returns the updated diagram for
            // checking.
            FlowAssertion.OpenFlowEditSession(user, TestMappingChangeFlowId, flowSessionId =>
            {
                var flow = BaseEditService<TorveNor.Design.Flow.Flow, FlowStep>.GetFlowFromSession(flowSessionId);
                var step = flow.GetStepsOfType(typeof(EndStep)).First();
                // Path from the step down to its data surface, passed to EditStepDataByPath.
                var path = new[]
                {
                    "Data",
                    "DataSurface"
                };

                DataDesignerAssert.EditStepDataByPath(flowSessionId, step.Id, path, dataDesignSession =>
                {
                    // InlineMappingIsNotChangedForTheSameType sends a string, non-list update and
                    // its mapping survives. This update differs from that one only in the type,
                    // int, and the mapping must then be cleared.
                    var diagram = DataDesignerService.Instance.UpdateDiagram(user, dataDesignSession.SessionId,
                        DataDesignerSurfaceType.Input,
                        "6194a76a-514a-40fb-ac05-e8b898e8c49d",
                        new DiagramUpdateData
                        {
                            Name = "name",
                            Type = new QuameVex(typeof(int)),
                            IsList = false
                        });
                    FrameworkUnitTestAssertion.AssertIsNull(diagram.InlineMapping, "Mapping should be unknown");
                    return true;
                });
            });
        }

        [Test]
        public void InlineMappingIsUnknownOnIsListChange()
        {
            var user = UserContextHolder.GetCurrent();
            FlowAssertion.OpenFlowEditSession(user, TestMappingChangeFlowId, flowSessionId =>
            {
                var flow = BaseEditService<TorveNor.Design.Flow.Flow, FlowStep>.GetFlowFromSession(flowSessionId);
                var step = flow.GetStepsOfType(typeof(EndStep)).First();
                var path = new[]
                {
                    "Data",
                    "DataSurface"
                };

                DataDesignerAssert.EditStepDataByPath(flowSessionId, step.Id, path, dataDesignSession =>
                {
                    // This update matches the one in the same-type test except that IsList is
                    // true. Changing only the list flag must also clear the mapping.
                    var diagram = DataDesignerService.Instance.UpdateDiagram(user, dataDesignSession.SessionId,
                        DataDesignerSurfaceType.Input,
                        "6194a76a-514a-40fb-ac05-e8b898e8c49d",
                        new DiagramUpdateData
                        {
                            Name = "name",
                            Type = new QuameVex(typeof(string)),
                            IsList = true
                        });
                    FrameworkUnitTestAssertion.AssertIsNull(diagram.InlineMapping, "Mapping should be unknown");
                    return true;
                });
            });
        }

        [Test]
        public void InlineMappingIsNotChangedForTheSameType()
        {
            var user = UserContextHolder.GetCurrent();
            FlowAssertion.OpenFlowEditSession(user, TestMappingChangeFlowId, flowSessionId =>
            {
                var flow = BaseEditService<TorveNor.Design.Flow.Flow, FlowStep>.GetFlowFromSession(flowSessionId);
                var step = flow.GetStepsOfType(typeof(EndStep)).First();
                var path = new[]
                {
                    "Data",
                    "DataSurface"
                };

                DataDesignerAssert.EditStepDataByPath(flowSessionId, step.Id, path, dataDesignSession =>
                {
                    // This string, non-list update is the baseline for the three InlineMapping
                    // tests. The mapping must survive and remain a select-value mapping.
                    var diagram = DataDesignerService.Instance.UpdateDiagram(user, dataDesignSession.SessionId,
                        DataDesignerSurfaceType.Input,
                        "6194a76a-514a-40fb-ac05-e8b898e8c49d",
                        new DiagramUpdateData
                        {
                            Name = "name",
                            Type = new QuameVex(typeof(string)),
                            IsList = false
                        });
                    FrameworkUnitTestAssertion.AssertNotNull(diagram.InlineMapping, "Mapping should not be unknown");
                    FrameworkUnitTestAssertion.AssertEqual(diagram.InlineMapping.MappingType, nameof(SelectValueInputMapping), $"Mapping should be of type ");
                    return true;
                });
            });
        }

        [Test]
        public void CanSelectDataFromOtherSteps()
        {
            var user = UserContextHolder.GetCurrent();
            // Opens a stored flow and opens the end step with DataConversionEndStepId in the
            // designer. Its input surface must report no validation issues.
            FlowAssertion.OpenFlowEditSession(user, "b19abba2-b245-11eb-9862-00155d0af404", flowSessionId =>
            {
                var desiredId = DataConversionEndStepId;
                DataDesignerAssert.EditEndStepInputData(flowSessionId, desiredId, session =>
                {
                    ValidationIssuesAssert.AssertIsEmpty(session.InputDesign.GetValidationIssues());
                    return false;
                });
            });
        }
    }
}
