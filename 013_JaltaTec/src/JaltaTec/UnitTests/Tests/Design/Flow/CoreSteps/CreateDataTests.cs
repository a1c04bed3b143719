/*
 * Tests the CreateData flow step in two ways: some tests run stored flows through FlowEngine and
 * check the values the step emits, and others open a flow edit session and drive the data designer
 * on the step's "Data"/"DataSurface" path. The designer tests then read back the input data,
 * inline mappings and CanBeNull flags that the designer wrote to the FlowStep and to its wrapped
 * CreateDataStep. The callbacks that add or update diagrams return true, and the checks on the
 * step follow only after EditStepDataByPath has returned. The two private helpers reopen the
 * designer just to read diagram flags, and AssertResult checks the outputs of a flow that runs
 * with no inputs. Beyond the flow IDs held in constants, the only state the tests share is the
 * userContext inherited from AuthenticatedTest.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Tests.Design.Flow.CoreSteps;
using JaltaTec.UnitTests.Tests.Services.ConfigurationStorage;
using Decisions.UnitTests.Tests.Design.InputData;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Edit.InputData;
using TorveNor.Design.Flow.Service.Edit.InputData.DisplayData;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.Data;
using Decisions.UnitTests.Tests.Design;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor;

namespace JaltaTec.UnitTests.Tests.Design.Flow.CoreSteps
{
    using Flow = TorveNor.Design.Flow.Flow;

    /// <summary>
    /// Groups every test in this class under the "Flow Steps" category of the framework test
    /// runner.
    /// </summary>
    [FrameworkUnitTestCategory("Flow Steps")]
    public class CreateDataTests : AuthenticatedTest
    {
        private const string TestMappingChangeFlowId = "55580ef5-ae84-11eb-93d4-9eb6d0e0433d"; // Design flow to test mapping change
        /// <summary>
        /// Used by RunFlowWithCreateDataStep and TestFlowWithCreateDataStepConfig, so a change to
        /// the stored flow affects both: one checks its run result and the other checks its step
        /// configuration.
        /// </summary>
        private const string FlowBeforeSwitchToDesignerSurfaceId = "371fd89c-a383-11eb-8450-00155d086400";

        /// <summary>
        /// Runs a flow with no inputs and expects each output to hold its type's default value: an
        /// empty string rather than null for str, 0 for int, 0.0 for double, false for bool, and
        /// null for the reference-typed Person.
        /// </summary>
        public void ShouldHaveCorrectDefaultValues()
        {
            const string createDataTypeFlowId = "04160378-4987-11e9-b46a-08002706cc86"; // Executing flow with CreateData step

            // The `as` cast gives null if the engine returns any other instruction type, so the
            // Assert just below reports that case before the lookups dereference
            // completedInstruction.
            FlowCompletedInstruction completedInstruction = FlowEngine.Start(createDataTypeFlowId, Array.Empty<DataPair>()) as FlowCompletedInstruction;
            FrameworkUnitTestAssertion.Assert(completedInstruction != null, "Flow did not return flow completed instructions.");

            // First throws if no output has the given name, and each explicit cast throws if the
            // boxed type differs (for example a long where int is expected), so a wrong output
            // shape fails the test before the value checks run.
            string stringValue = (string)completedInstruction.ResultData.First(item => item.Name == "str").OutputValue;
            int intValue = (int)completedInstruction.ResultData.First(item => item.Name == "int").OutputValue;
            double doubleValue = (double)completedInstruction.ResultData.First(item => item.Name == "double").OutputValue;
            bool boolValue = (bool)completedInstruction.ResultData.First(item => item.Name == "bool").OutputValue;
            object personValue = completedInstruction.ResultData.First(item => item.Name == "Person").OutputValue;

            // The check is against string.Empty, so a null str output would fail here even though
            // the null Person output is the expected result two lines below.
            FrameworkUnitTestAssertion.Assert(stringValue == string.Empty, "str output should be equals empty string");
            FrameworkUnitTestAssertion.Assert(intValue == 0, "int output should be equals 0");
            FrameworkUnitTestAssertion.Assert(doubleValue == 0.0, "double output should be equals 0");
            FrameworkUnitTestAssertion.Assert(boolValue == false, "bool output should be equals false");
            FrameworkUnitTestAssertion.AssertIsNull(personValue, "Person output should be null");
        }

        /// <summary>
        /// The true flag is passed unchanged to AuthenticatedTest; the edit-session tests below use
        /// the userContext field inherited from it.
        /// </summary>
        public CreateDataTests() : base(true)
        {
        }

        /// <summary>
        /// Runs the same flow twice with opposite inputs (John/34/true, then Dwayne/44/false) and
        /// checks that the output object reflects each run's own values, so a value left over from
        /// the first run would be caught by the second set of asserts.
        /// </summary>
        public void CreateComplexTypeDataTest()
        {
            const string createComplexTypeDataFlow = "d6f43fcc-ece7-11ea-aa59-408d5c973c5c";
            // Despite its name, this array holds the flow's inputs; each DataPair name must match
            // an input name that the flow declares.
            var flow = new DataPair[]
            {
                new DataPair("FirstName", "John"),
                new DataPair("Age", 34),
                new DataPair("IsMarried", true),
            };

            // The person object is taken as the first entry of ResultData, so the flow must list
            // it first; if ResultData is empty, FirstOrDefault returns null and the GetValue call
            // on the next line throws.
            var result = FlowEngine.StartSyncFlow(createComplexTypeDataFlow, flow);
            var personDataPair = result.ResultData.FirstOrDefault();
            // GetValue reads a member of the output object by name, and each cast must match the
            // member's runtime type: Age is unboxed as int, so a stored long or decimal would
            // throw.
            var firstName = (string)personDataPair.OutputValue.GetValue("FirstName");
            var age = (int)personDataPair.OutputValue.GetValue("Age");
            var isMarried = (bool)personDataPair.OutputValue.GetValue("IsMarried");

            FrameworkUnitTestAssertion.AssertEqual(firstName, "John", "FirstName value does not matched, Expected: John and getting: " + firstName);
            FrameworkUnitTestAssertion.AssertEqual(age, 34, $"Age value does not matched, Expected: 34 and getting: {age}");
            FrameworkUnitTestAssertion.AssertEqual(isMarried, true, $"IsMarried value does not matched, Expected: true and getting: {isMarried}");

            // The flow and result variables are reused for the second run, and IsMarried flips to
            // false so that a value stuck at true from the first run would fail the last assert.
            flow = new DataPair[]
            {
                new DataPair("FirstName", "Dwayne"),
                new DataPair("Age", 44),
                new DataPair("IsMarried", false),
            };

            result = FlowEngine.StartSyncFlow(createComplexTypeDataFlow, flow);
            personDataPair = result.ResultData.FirstOrDefault();
            firstName = (string)personDataPair.OutputValue.GetValue("FirstName");
            age = (int)personDataPair.OutputValue.GetValue("Age");
            isMarried = (bool)personDataPair.OutputValue.GetValue("IsMarried");

            FrameworkUnitTestAssertion.AssertEqual(firstName, "Dwayne", "FirstName value does not matched, Expected: Dwayne and getting: " + firstName);
            FrameworkUnitTestAssertion.AssertEqual(age, 44, $"Age value does not matched, Expected: 44 and getting: {age}");
            FrameworkUnitTestAssertion.AssertEqual(isMarried, false, $"IsMarried value does not matched, Expected: false and getting: {isMarried}");
        }

        /// <summary>
        /// Uses the same inputs and checks as CreateComplexTypeDataTest against a different flow
        /// ID, reading the first output value with GetValue in the same way as a single object.
        /// </summary>
        public void CreateListOfComplexTypeDataTest()
        {
            // The local name matches the one in CreateComplexTypeDataTest, but it holds a
            // different flow ID.
            const string createComplexTypeDataFlow = "a673995d-ecee-11ea-aa59-408d5c973c5c";
            var flow = new DataPair[]
            {
                new DataPair("FirstName", "John"),
                new DataPair("Age", 34),
                new DataPair("IsMarried", true),
            };

            var result = FlowEngine.StartSyncFlow(createComplexTypeDataFlow, flow);
            var personDataPair = result.ResultData.FirstOrDefault();
            var firstName = (string)personDataPair.OutputValue.GetValue("FirstName");
            var age = (int)personDataPair.OutputValue.GetValue("Age");
            var isMarried = (bool)personDataPair.OutputValue.GetValue("IsMarried");

            FrameworkUnitTestAssertion.AssertEqual(firstName, "John", "FirstName value does not matched, Expected: John and getting: " + firstName);
            FrameworkUnitTestAssertion.AssertEqual(age, 34, $"Age value does not matched, Expected: 34 and getting: {age}");
            FrameworkUnitTestAssertion.AssertEqual(isMarried, true, $"IsMarried value does not matched, Expected: true and getting: {isMarried}");

            flow = new DataPair[]
            {
                new DataPair("FirstName", "Dwayne"),
                new DataPair("Age", 44),
                new DataPair("IsMarried", false),
            };

            result = FlowEngine.StartSyncFlow(createComplexTypeDataFlow, flow);
            personDataPair = result.ResultData.FirstOrDefault();
            firstName = (string)personDataPair.OutputValue.GetValue("FirstName");
            age = (int)personDataPair.OutputValue.GetValue("Age");
            isMarried = (bool)personDataPair.OutputValue.GetValue("IsMarried");

            FrameworkUnitTestAssertion.AssertEqual(firstName, "Dwayne", "FirstName value does not matched, Expected: Dwayne and getting: " + firstName);
            FrameworkUnitTestAssertion.AssertEqual(age, 44, $"Age value does not matched, Expected: 44 and getting: {age}");
            FrameworkUnitTestAssertion.AssertEqual(isMarried, false, $"IsMarried value does not matched, Expected: false and getting: {isMarried}");
        }

        /// <summary>
        /// Builds a flow from scratch inside a temporary element registration, wires Start →
        /// CreateData → End, and adds two inputs through the data designer. It checks what the
        /// designer writes back to the step, then reopens the designer to check that the saved
        /// values load back unchanged.
        /// </summary>
        public void EditDataViaDesigner()
        {
            #pragma warning disable CS0618
            // A fresh GUID in the name gives each run a distinct element. CreateAssertAndDelete
            // receives this info together with a callback that is handed the resulting
            // registration.
            ElementRegistrationAssertInfo assertInfo = new ElementRegistrationAssertInfo()
            {
                Name = "AutoTest_" + Guid.NewGuid(),
                BehaviorTypeName = typeof(DefaultFlowBehavior).FullName,
                ElementTypes = new TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType[] { TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType.Flow },
                FolderId = "99f95bbf-3ffe-11e4-bee4-902b3460db21"
            };
            ElementRegistrationAssertion.CreateAssertAndDelete(
                assertInfo,
                delegate (TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration reg)
                {
                    // Opens an edit session on the new flow using its component registration ID;
                    // everything after this works through the session ID passed to the callback.
                    FlowAssertion.OpenFlowEditSession(userContext, reg.ComponentRegistrationId, delegate (string flowSessionId)
                    {
                        // Every step added below belongs to this session flow, and newStep is read
                        // again after the designer callback has made its changes. The test
                        // therefore depends on the designer editing this same step object.
                        Flow flow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(flowSessionId, true);
                        FlowStep startStep = flow.GetStepsOfType(typeof(StartStep)).First();
                        FlowStep endStep = flow.GetStepsOfType(typeof(EndStep)).First();

                        // The step is connected through its "Done" outcome on both sides, so Start
                        // reaches it and it reaches End.
                        FlowStep newStep = flow.AddStep(new FlowStep(new CreateDataStep()));
                        flow.AddStepConnection(startStep, "Done", 0, newStep, 0);
                        flow.AddStepConnection(newStep, "Done", 0, endStep, 0);

                        // A freshly wrapped CreateDataStep starts with no inputs and no mappings,
                        // which sets the baseline for the later checks that expect exactly two of
                        // each.
                        FrameworkUnitTestAssertion.AssertIsEmpty(newStep.InputData, "CreateData step should not contain input data");
                        FrameworkUnitTestAssertion.AssertIsEmpty(newStep.InputMapping, "CreateData should not contain input mappings");

                        // The expected descriptions set CanBeNull to true even though the
                        // AddDiagram calls below never set it, so these checks confirm that the
                        // designer marks CreateData inputs as nullable by itself.
                        DataDescription firstNameDescription =
                            new DataDescription(typeof(string), "FirstName")
                            {
                                CanBeNull = true
                            };
                        // Age is declared as uint, so the comparison only passes if the designer
                        // records exactly uint as the type.
                        DataDescription ageDescription =
                            new DataDescription(typeof(uint), "Age")
                            {
                                CanBeNull = true
                            };
                        // The entries are listed in the same order as the diagrams added below:
                        // FirstName first, then Age.
                        DataDescription[] expectedInputData = { firstNameDescription, ageDescription };

                        // This path is passed to every EditStepDataByPath call in the file to
                        // locate the step's data surface.
                        string[] dataDesignerApiPath = { "Data", "DataSurface" };
                        DataDesignerAssert.EditStepDataByPath(flowSessionId, newStep.Id, dataDesignerApiPath, delegate (DataDesignSession dataDesignSession)
                        {
                            var designerService = DataDesignerService.Instance;
                            // Each AddDiagram call returns display data for the new input, and its
                            // InlineMapping is checked below to show that a new input gets a
                            // constant mapping by default.
                            DiagramDisplayData firstNameInputData = designerService.AddDiagram(userContext, dataDesignSession.SessionId, DataDesignerSurfaceType.Input, new AddDiagramDisplayData
                            {
                                Name = "FirstName",
                                FullTypeName = typeof(string).FullName,
                                IsList = false,
                                View = new DiagramView()
                            }, false);
                            DiagramDisplayData ageInputData = designerService.AddDiagram(userContext, dataDesignSession.SessionId, DataDesignerSurfaceType.Input, new AddDiagramDisplayData
                            {
                                Name = "Age",
                                FullTypeName = typeof(uint).FullName,
                                IsList = false,
                                View = new DiagramView()
                            }, false);

                            // The mapping kind is compared by its MappingType string rather than
                            // by its CLR type.
                            FrameworkUnitTestAssertion.AssertNotNull(firstNameInputData.InlineMapping, "Mapping should be known");
                            FrameworkUnitTestAssertion.AssertEqual(firstNameInputData.InlineMapping.MappingType, "ConstantInputMapping", "Mapping should be of type Constant");

                            FrameworkUnitTestAssertion.AssertEqual(firstNameInputData.DataDescription, firstNameDescription);
                            FrameworkUnitTestAssertion.AssertEqual(ageInputData.DataDescription, ageDescription);

                            FrameworkUnitTestAssertion.AssertNotNull(ageInputData.InlineMapping, "Mapping should be known");
                            FrameworkUnitTestAssertion.AssertEqual(ageInputData.InlineMapping.MappingType, "ConstantInputMapping", "Mapping should be of type Constant");

                            return true;
                        });

                        // After the designer callback has returned, the outer FlowStep must hold
                        // both descriptions and exactly two mappings, all of them constant, so
                        // there is one mapping for each added diagram.
                        FrameworkUnitTestAssertion.AssertEqual(newStep.InputData, expectedInputData);
                        FrameworkUnitTestAssertion.AssertEqual(newStep.InputMapping.Length, 2);
                        FrameworkUnitTestAssertion.Assert(newStep.InputMapping.All(mapping => mapping is ConstantInputMapping), "All mappings should be Constant");

                        // The pattern match runs the three checks below only when the wrapped step
                        // is a CreateDataStep; for any other type they are skipped without an
                        // assertion.
                        if (newStep.WrappedStep is CreateDataStep wrappedStep)
                        {
                            // Three views of the same data must agree: every diagram hides
                            // CanBeNull, and both the wrapped step's InputData and its
                            // DataDefinitions (converted through ToDataDescription) must equal the
                            // expected array.
                            FrameworkUnitTestAssertion.Assert(wrappedStep.DataSurface.Diagrams.All(dg => dg.HideCanBeNull), "All diagrams should have CanBeNull hidden");
                            FrameworkUnitTestAssertion.AssertEqual(wrappedStep.InputData, expectedInputData);
                            FrameworkUnitTestAssertion.AssertEqual(wrappedStep.DataDefinitions.Select(ph => ph.ToDataDescription()).ToArray(), expectedInputData);
                        }

                        //// check loading of the existing mapping values
                        DataDesignerAssert.EditStepDataByPath(flowSessionId, newStep.Id, dataDesignerApiPath, delegate (DataDesignSession dataDesignSession)
                        {
                            // The second session starts from the saved state, so the input
                            // surface's descriptions, its diagram descriptions and its constant
                            // mappings must all reproduce what the first session wrote.
                            DataDesignerSurface inputDataDesign = dataDesignSession.GetSurface(DataDesignerSurfaceType.Input);
                            FrameworkUnitTestAssertion.AssertEqual(inputDataDesign.GetDataDescriptions(), expectedInputData);
                            FrameworkUnitTestAssertion.AssertEqual(inputDataDesign.Diagrams.Select(dg => dg.DataDescription).ToArray(), expectedInputData);
                            FrameworkUnitTestAssertion.Assert(inputDataDesign.Diagrams.All(dg => dg.InputMapping is ConstantInputMapping), "All mappings should be Constant");
                            FrameworkUnitTestAssertion.Assert(inputDataDesign.Diagrams.All(dg => dg.HideCanBeNull), "All diagrams should have CanBeNull hidden");
                            return true;
                        });
                    });
                });
        }

        /// <summary>
        /// Checks that the stored flow validates, then runs it with age 77 and expects name "alex",
        /// the same age and flag true. The (decimal) casts match the decimal type that
        /// TestFlowWithCreateDataStepConfig expects for age.
        /// </summary>
        public void RunFlowWithCreateDataStep()
        {
            FlowAssertion.AssertFlowIsValid(FlowBeforeSwitchToDesignerSurfaceId);
            FlowAssertion.AssertFlowResult(
                FlowBeforeSwitchToDesignerSurfaceId,
                new DataPair[] { new DataPair("age", (decimal)77) },
                new DataPair[]
                {
                    new DataPair("name", "alex"),
                    new DataPair("age", (decimal)77),
                    new DataPair("flag", true)
                });
        }
        /// <summary>
        /// Loads the stored flow directly, without an edit session, and checks how its CreateData
        /// step is configured: three nullable inputs named name (string), age (decimal) and flag
        /// (bool).
        /// </summary>
        public void TestFlowWithCreateDataStepConfig()
        {
            Flow testFlow = FlowEngine.LoadFlowByID(FlowBeforeSwitchToDesignerSurfaceId);

            //assert input data
            var data = new DataDescription[]
            {
                new DataDescription(typeof(string), "name") { CanBeNull = true } ,
                new DataDescription(typeof(decimal), "age") { CanBeNull = true },
                new DataDescription(typeof(bool), "flag") { CanBeNull = true }
            };

            // If no CreateData step exists, FirstOrDefault yields null and each `?.` comparison
            // below evaluates null == 3 (or == 2, == 1) to false. Those asserts then fail with
            // their own messages instead of throwing.
            var createDataStep = testFlow.GetStepsOfType(typeof(CreateDataStep)).FirstOrDefault();
            FrameworkUnitTestAssertion.AssertNotNull(createDataStep, "Create Data step is not found in the flow");
            FrameworkUnitTestAssertion.Assert(createDataStep?.InputMapping.Length == 3, "Create Data step should have 3 mappings setup");

            // Two constant mappings plus one select-value mapping account for all three mappings
            // counted just above.
            FrameworkUnitTestAssertion.Assert(createDataStep?.InputMapping.Count(mapping => mapping is ConstantInputMapping) == 2, "Create Data step should have 2 constant mappings setup");
            FrameworkUnitTestAssertion.Assert(createDataStep?.InputMapping.Count(mapping => mapping is SelectValueInputMapping) == 1, "Create Data step should have 1 select value mapping setup");

            // The `as` cast yields null when the wrapped step is some other type, and the
            // assertion on the next line reports that case.
            var stepWrapper = createDataStep?.WrappedStep as CreateDataStep;
            FrameworkUnitTestAssertion.AssertNotNull(stepWrapper, "Create Data step is not found in the flow");

            // The wrapped step must hold three data definitions, and its InputData must equal the
            // nullable name/age/flag descriptions built above.
            FrameworkUnitTestAssertion.Assert(stepWrapper?.DataDefinitions.Length == 3, "Create Data step should have 3 data definitions");
            FrameworkUnitTestAssertion.AssertEqual(stepWrapper?.InputData, data);
        }

        /// <summary>
        /// Opens a stored flow and checks that the designer for one of its CreateData steps shows a
        /// single input diagram whose mapping is still the constant "create data value 1". The
        /// callback returns false because it only inspects.
        /// </summary>
        public void DataDesignerShowsCorrectMappings_WhenStartStepHasTheSameInputs()
        {
            FlowAssertion.OpenFlowEditSession(userContext, "0d3edff1-a667-11eb-aaf2-f8633fd1a537", delegate (string flowSessionId)
            {
                // This step ID is fixed inside the stored flow, so the test depends on that flow
                // keeping the step.
                var createDataStepId = "a1591bc3-c511-47ee-9e15-fd0dc8606686";
                string[] dataDesignerApiPath = { "Data", "DataSurface" };
                DataDesignerAssert.EditStepDataByPath(flowSessionId, createDataStepId, dataDesignerApiPath, delegate (DataDesignSession session)
                {
                    FrameworkUnitTestAssertion.AssertEqual(session.InputDiagrams.Length, 1);
                    MappingAssert.AssertConstantMappingValue(session.InputDesign.Diagrams.First().InputMapping, "create data value 1");
                    return false;
                });
            });
        }

        /// <summary>
        /// Adds three inputs all named "input" to a fresh CreateData step. While the designer
        /// session is open, each diagram must report validation issues; after it closes, the step's
        /// inputs and mappings must carry the distinct names input, input1 and input2.
        /// </summary>
        public void ValidationIssuesWhenNamesAreDuplicated()
        {
            FlowAssertion.CreateAssertAndDelete(delegate (string flowSessionId, Flow flow)
            {
                // A known GUID is assigned up front so that EditStepDataByPath can find the new
                // step by ID; X and Y only place it on the canvas.
                string createDataStepId = Guid.NewGuid().ToString();
                flow.AddStep(new FlowStep(new CreateDataStep()) { Id = createDataStepId, X = 200, Y = 200 });

                string[] dataDesignerApiPath = { "Data", "DataSurface" };
                DataDesignerAssert.EditStepDataByPath(flowSessionId, createDataStepId, dataDesignerApiPath, delegate (DataDesignSession session)
                {
                    // A fresh step has no diagrams, so the count of 3 after three adds shows that
                    // the duplicates were kept rather than merged or rejected.
                    FrameworkUnitTestAssertion.AssertEqual(session.InputDiagrams.Length, 0);
                    DataDesignerService.Instance.AddDiagram(userContext, session.SessionId, DataDesignerSurfaceType.Input, new AddDiagramDisplayData(new DataDescription(typeof(string), "input")), false);
                    DataDesignerService.Instance.AddDiagram(userContext, session.SessionId, DataDesignerSurfaceType.Input, new AddDiagramDisplayData(new DataDescription(typeof(string), "input")), false);
                    DataDesignerService.Instance.AddDiagram(userContext, session.SessionId, DataDesignerSurfaceType.Input, new AddDiagramDisplayData(new DataDescription(typeof(string), "input")), false);
                    FrameworkUnitTestAssertion.AssertEqual(session.InputDiagrams.Length, 3);
                    FrameworkUnitTestAssertion.AssertNotEmpty(session.InputDiagrams[0].ValidationIssues, "Should have validation issues");
                    FrameworkUnitTestAssertion.AssertNotEmpty(session.InputDiagrams[1].ValidationIssues, "Should have validation issues");
                    FrameworkUnitTestAssertion.AssertNotEmpty(session.InputDiagrams[2].ValidationIssues, "Should have validation issues");
                    return true;
                });

                // First returns the first CreateData step in the flow, which is the one added
                // above when the flow contains no other.
                FlowStep createDataStep = flow.GetStepsOfType(typeof(CreateDataStep)).First();

                // Worked trace: the first duplicate keeps the bare name "input", the second
                // becomes "input1" and the third "input2", and each mapping's InputDataName
                // follows the same renaming in the same order.
                FrameworkUnitTestAssertion.AssertEqual(createDataStep.InputData[0].Name, "input");
                FrameworkUnitTestAssertion.AssertEqual(createDataStep.InputData[1].Name, "input1");
                FrameworkUnitTestAssertion.AssertEqual(createDataStep.InputData[2].Name, "input2");
                FrameworkUnitTestAssertion.AssertEqual(createDataStep.InputMapping.Length, 3);
                FrameworkUnitTestAssertion.AssertEqual(createDataStep.InputMapping[0].InputDataName, "input");
                FrameworkUnitTestAssertion.AssertEqual(createDataStep.InputMapping[1].InputDataName, "input1");
                FrameworkUnitTestAssertion.AssertEqual(createDataStep.InputMapping[2].InputDataName, "input2");
            });
        }

        /// <summary>
        /// Opens a stored flow whose CreateData inputs produce exactly three validation issues,
        /// each with "cannot be null but" in its reason. It checks that the designer hides
        /// CanBeNull and reports it as false, then runs the flow and checks its outputs with
        /// AssertResult.
        /// </summary>
        public void CreateDataStepSupportedCanBeNullInThePast()
        {
            const string canBeNotSupportedFlowId = "34ea4321-a7f4-11eb-aaf4-f8633fd1a537";
            FlowAssertion.OpenFlowEditSession(userContext, canBeNotSupportedFlowId, delegate (string flowSessionId)
            {
                Flow flow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(flowSessionId, true);
                // GetValidationIssues is called twice here, once for the count of 3 and once for
                // the message check on every issue.
                FrameworkUnitTestAssertion.AssertEqual(flow.GetValidationIssues().Length, 3);
                FrameworkUnitTestAssertion.Assert(flow.GetValidationIssues().All(issue => issue.Reason.Contains("cannot be null but")), "All validations should indicate that CreateData inputs cannot be null.");

                // Both helpers reopen the designer on this step, each in its own session.
                string stepId = flow.GetStepsOfType(typeof(CreateDataStep)).First().Id;
                AssertHideCanBeNull(flowSessionId, stepId);
                AssertCanBeNull(flowSessionId, stepId, false);
            });

            // The flow runs after the edit session's callback has finished, so the engine starts
            // it with no inputs at all.
            var result = FlowEngine.StartSyncFlow(canBeNotSupportedFlowId, Array.Empty<DataPair>());
            AssertResult(result);
        }

        /// <summary>
        /// Adds int, string and Account inputs through the designer and checks the step's resulting
        /// descriptions, then maps all three to null. It runs the wrapped step directly and expects
        /// null for every output, after which it confirms that the designer hides CanBeNull and
        /// reports it as true.
        /// </summary>
        public void NewlyAddingInputsCreateDataStepsInputsAreNullable()
        {
            const string createDataStepsFolder = "6c09ce1c-acbe-11eb-aafb-f8633fd1a537";

            FlowAssertion.OpenFlowEditSession(userContext, createDataStepsFolder, delegate (string flowSessionId)
            {
                Flow flow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(flowSessionId, true);
                FlowStep step = flow.GetStepsOfType(typeof(CreateDataStep)).First();
                string[] dataDesignerApiPath = { "Data", "DataSurface" };
                DataDesignerAssert.EditStepDataByPath(flowSessionId, step.Id, dataDesignerApiPath, delegate (DataDesignSession session)
                {
                    DataDesignerService.Instance.AddDiagram(userContext, session.SessionId, DataDesignerSurfaceType.Input, new AddDiagramDisplayData(new DataDescription(typeof(int), "intInput")), false);
                    DataDesignerService.Instance.AddDiagram(userContext, session.SessionId, DataDesignerSurfaceType.Input, new AddDiagramDisplayData(new DataDescription(typeof(string), "strInput")), false);
                    DataDesignerService.Instance.AddDiagram(userContext, session.SessionId, DataDesignerSurfaceType.Input, new AddDiagramDisplayData(new DataDescription(typeof(Account), "accountInput")), false);
                    return true;
                });

                // The two trailing booleans of each expected description must match exactly what
                // the designer produced for the new inputs.
                DataDescriptionAssert.AssertEqualTo(step.InputData, new DataDescription[]
                {
                    new DataDescription(new QuameVex(typeof(int)), "intInput", false, true),
                    new DataDescription(new QuameVex(typeof(string)), "strInput", false, true),
                    new DataDescription(new QuameVex(typeof(Account)), "accountInput", false, true)
                });

                // Replaces the whole mapping array; each NullInputMapping must repeat its input's
                // name, list flag and full type name so that it binds to the diagram added above.
                step.InputMapping = new IInputMapping[]
                {
                    new NullInputMapping() { InputDataName = "intInput", InputDataIsList = false, InputDataTypeName = typeof(int).FullName },
                    new NullInputMapping() { InputDataName = "strInput", InputDataIsList = false, InputDataTypeName = typeof(string).FullName },
                    new NullInputMapping() { InputDataName = "accountInput", InputDataIsList = false, InputDataTypeName = typeof(Account).FullName }
                };
                // Run is called on the wrapped step with an empty StepStartData, bypassing the
                // flow engine. Here intInput comes back null rather than the 0 that
                // ShouldHaveCorrectDefaultValues expects.
                ResultData runResult = step.GetWrappedStep<CreateDataStep>().Run(new StepStartData());
                FlowAssertion.AssertResult(
                    runResult.ToDataPairArray(),
                    new DataPair("intInput", (object)null),
                    new DataPair("strInput", (object)null),
                    new DataPair("accountInput", (object)null));

                AssertHideCanBeNull(flowSessionId, step.Id);
                AssertCanBeNull(flowSessionId, step.Id, true);
            });
        }

        /// <summary>
        /// Opens the designer on the given step and asserts HideCanBeNull on each input diagram; a
        /// step with no diagrams passes without any assertion. The callback returns false because
        /// it only reads.
        /// </summary>
        private void AssertHideCanBeNull(string flowSessionId, string stepId)
        {
            string[] dataDesignerApiPath = new string[] { "Data", "DataSurface" };
            DataDesignerAssert.EditStepDataByPath(flowSessionId, stepId, dataDesignerApiPath, 
                delegate (DataDesignSession session)
                {
                    foreach (DataDiagram dataDiagram in session.InputDesign.Diagrams)
                    {
                        FrameworkUnitTestAssertion.Assert(dataDiagram.HideCanBeNull, "HideCanBeNull should always be true for CreateDataStep");
                    }

                    return false;
                });
        }

        /// <summary>
        /// Asserts that each input diagram's CanBeNull equals the expected flag. As in
        /// AssertHideCanBeNull, an empty diagram list passes without any assertion, and the
        /// callback returns false.
        /// </summary>
        private void AssertCanBeNull(string flowSessionId, string stepId, bool canBeNull)
        {
            string[] dataDesignerApiPath = new string[] { "Data", "DataSurface" };
            DataDesignerAssert.EditStepDataByPath(flowSessionId, stepId, dataDesignerApiPath, 
                delegate (DataDesignSession session)
                {
                    foreach (DataDiagram dataDiagram in session.InputDesign.Diagrams)
                    {
                        FrameworkUnitTestAssertion.AssertEqual(dataDiagram.CanBeNull, canBeNull);
                    }

                    return false;
                });
        }

        /// <summary>
        /// Changes an existing input diagram in the stored mapping-change flow to type int while
        /// keeping its name, then expects the returned inline mapping to be a ConstantInputMapping.
        /// </summary>
        public void InlineMappingIsConstantOnTypeChange()
        {
            AbstractUserContext user = UserContextHolder.GetCurrent();
            FlowAssertion.OpenFlowEditSession(user, TestMappingChangeFlowId, delegate (string flowSessionId)
            {
                Flow flow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(flowSessionId, true);
                FlowStep step = flow.GetStepsOfType(typeof(CreateDataStep)).First();
                string[] dataDesignerApiPath = new string[] { "Data", "DataSurface" };
                DataDesignerAssert.EditStepDataByPath(flowSessionId, step.Id, dataDesignerApiPath, delegate (DataDesignSession dataDesignSession)
                {
                    IDataDesignerService dataDesignerService = DataDesignerService.Instance;
                    // This diagram ID is fixed inside the stored flow, and the three tests that
                    // follow all update this same diagram.
                    string diagramId = "13de29e6-7a5d-4b2e-b46f-003be0d56add";
                    // QuameVex wraps the CLR type and is passed as the diagram's new Type in
                    // DiagramUpdateData.
                    DecisionsType inputDataValueType = new QuameVex(typeof(int));
                    DiagramDisplayData diagram = dataDesignerService.UpdateDiagram(user, dataDesignSession.SessionId, DataDesignerSurfaceType.Input, diagramId, new DiagramUpdateData()
                    {
                        Name = "name",
                        Type = inputDataValueType,
                        IsList = false
                    });
                    FrameworkUnitTestAssertion.AssertNotNull(diagram.InlineMapping, "Mapping should be known");
                    FrameworkUnitTestAssertion.AssertEqual(diagram.InlineMapping.MappingType, "ConstantInputMapping", "Mapping should be of type ConstantInputMapping");
                    return true;
                });
            });
        }

        /// <summary>
        /// Keeps the type as string but sets IsList to true, and expects the inline mapping to be a
        /// ConstantInputMapping afterwards.
        /// </summary>
        public void InlineMappingIsConstantOnIsListChange()
        {
            AbstractUserContext user = UserContextHolder.GetCurrent();
            FlowAssertion.OpenFlowEditSession(user, TestMappingChangeFlowId, delegate (string flowSessionId)
            {
                Flow flow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(flowSessionId, true);
                FlowStep step = flow.GetStepsOfType(typeof(CreateDataStep)).First();
                string[] dataDesignerApiPath = new string[] { "Data", "DataSurface" };
                DataDesignerAssert.EditStepDataByPath(flowSessionId, step.Id, dataDesignerApiPath, delegate (DataDesignSession dataDesignSession)
                {
                    IDataDesignerService dataDesignerService = DataDesignerService.Instance;
                    string diagramId = "13de29e6-7a5d-4b2e-b46f-003be0d56add";
                    DecisionsType inputDataValueType = new QuameVex(typeof(string));
                    DiagramDisplayData diagram = dataDesignerService.UpdateDiagram(user, dataDesignSession.SessionId, DataDesignerSurfaceType.Input, diagramId, new DiagramUpdateData()
                    {
                        Name = "name",
                        Type = inputDataValueType,
                        IsList = true
                    });
                    FrameworkUnitTestAssertion.AssertNotNull(diagram.InlineMapping, "Mapping should be known");
                    FrameworkUnitTestAssertion.AssertEqual(diagram.InlineMapping.MappingType, "ConstantInputMapping", "Mapping should be of type ConstantInputMapping");
                    return true;
                });
            });
        }

        /// <summary>
        /// Uses string with IsList false and expects the mapping to remain SelectValueInputMapping.
        /// Compared with the two tests above, the only difference is the type or the list flag.
        /// </summary>
        public void InlineMappingIsNotChangedForTheSameType()
        {
            AbstractUserContext user = UserContextHolder.GetCurrent();
            FlowAssertion.OpenFlowEditSession(user, TestMappingChangeFlowId, delegate (string flowSessionId)
            {
                Flow flow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(flowSessionId, true);
                FlowStep step = flow.GetStepsOfType(typeof(CreateDataStep)).First();
                string[] dataDesignerApiPath = new string[] { "Data", "DataSurface" };
                DataDesignerAssert.EditStepDataByPath(flowSessionId, step.Id, dataDesignerApiPath, delegate (DataDesignSession dataDesignSession)
                {
                    IDataDesignerService dataDesignerService = DataDesignerService.Instance;
                    string diagramId = "13de29e6-7a5d-4b2e-b46f-003be0d56add";
                    DecisionsType inputDataValueType = new QuameVex(typeof(string));
                    DiagramDisplayData diagram = dataDesignerService.UpdateDiagram(user, dataDesignSession.SessionId, DataDesignerSurfaceType.Input, diagramId, new DiagramUpdateData()
                    {
                        Name = "name",
                        Type = inputDataValueType,
                        IsList = false
                    });
                    FrameworkUnitTestAssertion.AssertNotNull(diagram.InlineMapping, "Mapping should be known");
                    FrameworkUnitTestAssertion.AssertEqual(diagram.InlineMapping.MappingType, "SelectValueInputMapping", "Mapping should be of type ConstantInputMapping");
                    return true;
                });
            });
        }

        /// <summary>
        /// Opens a stored flow and edits a CreateData step's input data through
        /// EditCreateDataStepInputData, expecting the input design to report no validation issues
        /// at all.
        /// </summary>
        public void CanSelectDataFromOtherSteps()
        {
            AbstractUserContext user = UserContextHolder.GetCurrent();
            FlowAssertion.OpenFlowEditSession(user, "b19abba2-b245-11eb-9862-00155d0af404", delegate (string flowSessionId)
            {
                DataDesignerAssert.EditCreateDataStepInputData(flowSessionId, "8fd06284-bf47-41ee-93fb-52e16e98826d", delegate (DataDesignSession session)
                {
                    ValidationIssuesAssert.AssertIsEmpty(session.InputDesign.GetValidationIssues());
                    return false;
                });
            });
        }

        /// <summary>
        /// Shared result check: input1 must be an empty string (a null would fail), input2 must be
        /// 0, and input3 must hold an Account. CreateDataStepSupportedCanBeNullInThePast calls it
        /// after a run with no inputs.
        /// </summary>
        internal static void AssertResult(FlowCompletedInstruction completed)
        {
            DataPair[] results = completed.ResultData;

            FrameworkUnitTestAssertion.AssertEqual(DataPair.GetValue<string>(results, "input1"), "");
            FrameworkUnitTestAssertion.AssertEqual(DataPair.GetValue<int>(results, "input2"), 0);
            FrameworkUnitTestAssertion.AssertNotNull(DataPair.GetValue<Account>(results, "input3"), "Account should not be null.");
        }
    }
}
