/*
 * Tests how the flow designer's start step handles its input data. The first test creates a
 * temporary flow registration, opens an edit session on it and adds two input diagrams through the
 * data designer service. It then checks that each diagram gets an ignore mapping and that the
 * step's input data matches, and reopens the editor to confirm the state was kept. The other three
 * tests open one existing flow and update a single input diagram. They check that the inline
 * mapping resets to ignore when the type or list setting changes, and stays as it was when neither
 * changes.
 */
using JaltaTec.UnitTests.Tests.Services.ConfigurationStorage;
using Decisions.UnitTests.Tests.Design.InputData;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service.Edit.InputData;
using TorveNor.Design.Flow.Service.Edit.InputData.DisplayData;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Linq;
using static Decisions.UnitTests.Tests.Design.InputData.DataDesignerAssert;
using DesignFlowStartStep = TorveNor.Design.Flow.StepImplementations.StartStep;
using DesignImplFlowStep = TorveNor.Design.Flow.FlowStep;
using DesignImplFlow = TorveNor.Design.Flow.Flow;
using DesignAPIFlowService = TorveNor.Design.Flow.Service.FlowService;
using static FlowAssertion;

namespace JaltaTec.UnitTests.Tests.Design.Flow.CoreSteps
{
    [FrameworkUnitTestCategory("Flow Steps")]
    public class StartStepTests : AuthenticatedTest
    {
        /// <summary>
        /// Identifies an existing flow that the three mapping-change tests open. Each of them
        /// updates the same diagram id, so that diagram must be on this flow's start step input
        /// surface as a non-list string with a select-value mapping.
        /// </summary>
        private const string TestMappingChangeFlowId = "55580ef5-ae84-11eb-93d4-9eb6d0e0433d";

        /// <summary>
        /// Checks that diagrams added to a new flow's start step become its input data with ignore
        /// mappings, both right after the edit and when the editor is reopened.
        /// </summary>
        public void EditDataInDesigner()
        {
            // Captured once here and passed to every data designer call inside the nested
            // callbacks.
            AbstractUserContext user = UserContextHolder.GetCurrent();

            // Arrange - Create a flow registration to reference.
            ElementRegistrationAssertInfo elInfo = new ElementRegistrationAssertInfo
            {
                Name = "AutoTest_" + Guid.NewGuid().ToString(),
                BehaviorTypeName = typeof(DefaultFlowBehavior).FullName,
                ElementTypes = new[] { ElementType.Flow },
                FolderId = "99f95bbf-3ffe-11e4-bee4-902b3460db21"
            };

            // The rest of the test runs inside this callback and gets the created registration.
            // The GUID suffix gives each run a different name.
            ElementRegistrationAssertion.CreateAssertAndDelete(elInfo, (flowReg) =>
            {
                // Everything below works through the session id rather than the registration id.
                OpenFlowEditSession(user, flowReg.ComponentRegistrationId, (flowSessionId) =>
                {
                    // Arrange - Open the flow in the session and get the create step.
                    var flow = DesignAPIFlowService.GetFlowFromSession(flowSessionId);
                    // First() throws if the flow has no start step, so the test relies on a new
                    // flow registration already having one.
                    DesignImplFlowStep createDataStep = flow.GetStepsOfType(typeof(DesignFlowStartStep)).First();
                    // Establishes an empty baseline, so the two entries checked after the edit can
                    // only come from the diagrams added here.
                    FrameworkUnitTestAssertion.AssertIsEmpty(createDataStep.InputData, $"CreateData step should not contain input data");
                    FrameworkUnitTestAssertion.AssertIsEmpty(createDataStep.InputMapping, $"CreateData should not contain input mappings");

                    // Arrange - Prepare expected results
                    DataDescription firstNameDescription = new DataDescription(typeof(string), "FirstName");
                    DataDescription ageDescription = new DataDescription(typeof(uint), "Age");
                    // Listed in the order the diagrams are added below, because every later check
                    // compares against this array.
                    DataDescription[] expectedInputData = new[] { firstNameDescription, ageDescription };

                    // Act - Edit start step input data.
                    EditStepDataByPath(
                        flowSessionId,
                        createDataStep.Id,
                        new[] { "Flow Inputs", "InputDataSurface" },
                        (dataDesignSession) =>
                        {
                            // The diagrams are added through the service, as an editor would add
                            // them, rather than by setting the step's properties directly.
                            IDataDesignerService dataDesignerService = DataDesignerService.Instance;
                            DiagramDisplayData firstNameDisplayData, ageDisplayData;
                            // Targets the Input surface, which matches the "InputDataSurface" path
                            // opened just above.
                            firstNameDisplayData = dataDesignerService.AddDiagram(
                                user,
                                dataDesignSession.SessionId,
                                DataDesignerSurfaceType.Input,
                                new AddDiagramDisplayData
                                {
                                    Name = firstNameDescription.Name,
                                    FullTypeName = firstNameDescription.Type.FullName,
                                    IsList = firstNameDescription.IsList,
                                    View = new DiagramView(),
                                }
                                , false
                            );
                            ageDisplayData = dataDesignerService.AddDiagram(
                                user,
                                dataDesignSession.SessionId,
                                DataDesignerSurfaceType.Input,
                                new AddDiagramDisplayData
                                {
                                    Name = ageDescription.Name,
                                    FullTypeName = ageDescription.Type.FullName,
                                    IsList = ageDescription.IsList,
                                    View = new DiagramView(),
                                }
                                , false
                            );

                            // Assert - Diagram is created and has ignored input mapping.
                            FrameworkUnitTestAssertion.AssertNotNull(firstNameDisplayData.InlineMapping, $"Mapping should be known");
                            // The mapping type is compared as a name string, built with nameof so
                            // it follows the class name.
                            FrameworkUnitTestAssertion.AssertEqual(firstNameDisplayData.InlineMapping.MappingType, nameof(IgnoreInputMapping), $"Mapping should be of type Ignore");
                            // The returned display data must carry the same name, type and list
                            // flag that were sent in AddDiagramDisplayData.
                            FrameworkUnitTestAssertion.AssertEqual(firstNameDisplayData.DataDescription, firstNameDescription);
                            FrameworkUnitTestAssertion.AssertEqual(ageDisplayData.DataDescription, ageDescription);
                            FrameworkUnitTestAssertion.AssertNotNull(ageDisplayData.InlineMapping, $"Mapping should be known");
                            FrameworkUnitTestAssertion.AssertEqual(ageDisplayData.InlineMapping.MappingType, nameof(IgnoreInputMapping), $"Mapping should be of type Ignore");
                            return true;
                        }
                    );

                    //Asert - InputData og the step was changed accordingly.
                    FrameworkUnitTestAssertion.AssertEqual(createDataStep.InputData, expectedInputData);
                    // One mapping is expected for each added diagram, so there are exactly two.
                    FrameworkUnitTestAssertion.AssertEqual(createDataStep.InputMapping.Length, 2);
                    FrameworkUnitTestAssertion.Assert(createDataStep.InputMapping.All(mapping => mapping is IgnoreInputMapping), "All mappings should be Ignore");
                    // If WrappedStep is not a StartStep, this block is skipped and its three
                    // checks do not run.
                    if (createDataStep.WrappedStep is DesignFlowStartStep startStep)
                    {
                        // Input diagrams on a start step must show the CanBeNull toggle, so
                        // HideCanBeNull has to be false on every one.
                        FrameworkUnitTestAssertion.Assert(startStep.InputDataSurface.Diagrams.All(dg => dg.HideCanBeNull == false), "All diagrams should have CanBeNull shown");
                        FrameworkUnitTestAssertion.AssertEqual(startStep.InputData, expectedInputData);
                        // Converts the step's stored definitions back into data descriptions, so
                        // the persisted form is checked against the same expected array.
                        FrameworkUnitTestAssertion.AssertEqual(startStep.InputDataDefinitions.Select(ph => ph.ToDataDescription()).ToArray(), expectedInputData);
                    }

                    // A second editor is opened on the same step and makes no changes. It only
                    // reads back what the first edit saved.
                    EditStepDataByPath(
                        flowSessionId,
                        createDataStep.Id,
                        new[] { "Flow Inputs", "InputDataSurface" },
                        (dataDesignSession) =>
                        {
                            // This reads from the reopened session's surface, not from the display
                            // data returned by the earlier AddDiagram calls.
                            DataDesignerSurface inputDataSurface = dataDesignSession.GetSurface(DataDesignerSurfaceType.Input);

                            // Assert - InputData still correctly shows its input.
                            FrameworkUnitTestAssertion.AssertEqual(inputDataSurface.GetDataDescriptions(), expectedInputData);
                            // Checks the diagrams one by one as well as the surface's own
                            // description list, so a mismatch between the two would be caught.
                            FrameworkUnitTestAssertion.AssertEqual(
                                inputDataSurface.Diagrams.Select(dg => dg.DataDescription).ToArray(),
                                expectedInputData
                            );
                            // The ignore mapping must still be there after reopening, not only in
                            // the AddDiagram results.
                            FrameworkUnitTestAssertion.Assert(
                                inputDataSurface.Diagrams.All(dg => dg.InputMapping is IgnoreInputMapping), "All mappings should be Ignore"
                            );

                            // Assert - InputData diagrams have CanBeNull togle shown
                            FrameworkUnitTestAssertion.Assert(
                                inputDataSurface.Diagrams.All(dg => dg.HideCanBeNull == false),
                                "All diagrams should have CanBeNull shown"
                            );
                            return true;
                        }
                    );
                });
            });
        }

        /// <summary>
        /// Changing a diagram's type from string to int must replace its inline mapping with an
        /// ignore mapping.
        /// </summary>
        public void InlineMappingIsIgnoreOnTypeChange()
        {
            AbstractUserContext user = UserContextHolder.GetCurrent();

            // Uses the shared existing flow, so no registration is created or deleted here.
            OpenFlowEditSession(user, TestMappingChangeFlowId, (flowSessionId) =>
            {
                // Arrange - Open the flow in the session and get the create step.
                var flow = DesignAPIFlowService.GetFlowFromSession(flowSessionId);
                // Same lookup as in the other tests: the first start step of the flow.
                DesignImplFlowStep createDataStep = flow.GetStepsOfType(typeof(DesignFlowStartStep)).First();

                // Act - Edit start step data.
                EditStepDataByPath(
                    flowSessionId,
                    createDataStep.Id,
                    new[] { "Flow Inputs", "InputDataSurface" },
                    (dataDesignSession) =>
                    {
                        IDataDesignerService dataDesignerService = DataDesignerService.Instance;

                        // Act - Update the diagram's type.
                        DiagramDisplayData displayData = dataDesignerService.UpdateDiagram(
                            user,
                            dataDesignSession.SessionId,
                            DataDesignerSurfaceType.Input,
                            "5b72eb48-d21a-4beb-ab2c-a8fbe7c3696c",
                            new DiagramUpdateData
                            {
                                Name = "name",
                                Type = new QuameVex(typeof(int)),
                                IsList = false
                            }
                        );

                        // Assert - Assert the changes are the ones expected.
                        FrameworkUnitTestAssertion.AssertNotNull(displayData.InlineMapping, $"Mapping should be known");
                        // The old mapping no longer fits the new type int, so the service is
                        // expected to return IgnoreInputMapping.
                        FrameworkUnitTestAssertion.AssertEqual(displayData.InlineMapping.MappingType, nameof(IgnoreInputMapping), $"Mapping should be of type IgnoreInputMapping");
                        return true;
                    }
                );
            });
        }

        /// <summary>
        /// Keeps the type as string but sets IsList to true, which on its own must also reset the
        /// mapping to ignore.
        /// </summary>
        public void InlineMappingIsIgnoreOnIsListChange()
        {
            AbstractUserContext user = UserContextHolder.GetCurrent();

            OpenFlowEditSession(user, TestMappingChangeFlowId, (flowSessionId) =>
            {
                // Arrange - Open the flow in the session and get the create step.
                var flow = DesignAPIFlowService.GetFlowFromSession(flowSessionId);
                // The step is located again here because each test opens its own session.
                DesignImplFlowStep createDataStep = flow.GetStepsOfType(typeof(DesignFlowStartStep)).First();

                // Act - Edit start step data.
                EditStepDataByPath(
                    flowSessionId,
                    createDataStep.Id,
                    new[] { "Flow Inputs", "InputDataSurface" },
                    (dataDesignSession) =>
                    {
                        IDataDesignerService dataDesignerService = DataDesignerService.Instance;

                        // Act - Update the diagram's list setting.
                        DiagramDisplayData displayData = dataDesignerService.UpdateDiagram(
                            user,
                            dataDesignSession.SessionId,
                            DataDesignerSurfaceType.Input,
                            "5b72eb48-d21a-4beb-ab2c-a8fbe7c3696c",
                            new DiagramUpdateData
                            {
                                Name = "name",
                                Type = new QuameVex(typeof(string)),
                                IsList = true
                            }
                        );

                        // Assert - Assert the changes are the ones expected.
                        FrameworkUnitTestAssertion.AssertNotNull(displayData.InlineMapping, $"Mapping should be known");
                        // Only the list flag differs from the stored diagram, and that is enough
                        // to expect IgnoreInputMapping.
                        FrameworkUnitTestAssertion.AssertEqual(displayData.InlineMapping.MappingType, nameof(IgnoreInputMapping), $"Mapping should be of type IgnoreInputMapping");
                        return true;
                    }
                );
            });
        }

        /// <summary>
        /// Sends the diagram's current name, type and list setting, to check that an update that
        /// changes nothing keeps the existing mapping.
        /// </summary>
        public void InlineMappingIsNotChangedForTheSameType()
        {
            AbstractUserContext user = UserContextHolder.GetCurrent();

            OpenFlowEditSession(user, TestMappingChangeFlowId, (flowSessionId) =>
            {
                // Arrange - Open the flow in the session and get the create step.
                var flow = DesignAPIFlowService.GetFlowFromSession(flowSessionId);
                DesignImplFlowStep createDataStep = flow.GetStepsOfType(typeof(DesignFlowStartStep)).First();

                // Act - Edit start step data.
                EditStepDataByPath(
                    flowSessionId,
                    createDataStep.Id,
                    new[] { "Flow Inputs", "InputDataSurface" },
                    (dataDesignSession) =>
                    {
                        IDataDesignerService dataDesignerService = DataDesignerService.Instance;

                        // Act - Update the diagram with its current type.
                        DiagramDisplayData displayData = dataDesignerService.UpdateDiagram(
                            user,
                            dataDesignSession.SessionId,
                            DataDesignerSurfaceType.Input,
                            "5b72eb48-d21a-4beb-ab2c-a8fbe7c3696c",
                            new DiagramUpdateData
                            {
                                Name = "name",
                                Type = new QuameVex(typeof(string)),
                                IsList = false
                            }
                        );

                        // Assert - Assert the changes are the ones expected.
                        FrameworkUnitTestAssertion.AssertNotNull(displayData.InlineMapping, $"Mapping should be known");
                        // With nothing changed, the mapping already stored on the flow comes back.
                        // It is compared as a literal string, not with nameof.
                        FrameworkUnitTestAssertion.AssertEqual(displayData.InlineMapping.MappingType, "SelectValueInputMapping", $"Mapping should be of type Ignore");
                        return true;
                    }
                );
            });
        }

        public StartStepTests() : base(true)
        {
        }
    }
}
