using Decisions.UnitTests.Tests.Design.MatrixRule;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Tests.Design.MatrixRule
{
    [FrameworkUnitTestClass]
    public class MatrixRuleTests : AuthenticatedTest
    {
        public MatrixRuleTests() : base(true)
        {
        }

        [FrameworkUnitTestMethod]
        public void OpenningAllExisting()
        {
            AbstractUserContext userContext = UserContextHolder.GetRootUserContext();
            // Hidden registrations are left out, so only matrices that are not hidden are opened.
            var matrixRuleRegs = ConfigurationStorageService.Instance
                                                            .FindConfigurations(userContext, new[] { ElementType.MatrixRule })
                                                            .Where(el => !el.Hidden)
                                                            .ToArray();

            if (matrixRuleRegs.IsNotEmpty())
            {
                System.Diagnostics.Debug.WriteLine("Testing {0} entities of type {1}", matrixRuleRegs.Length, ElementType.MatrixRule);
            }

            foreach (ElementRegistration cfg in matrixRuleRegs)
            {
                // The exception is caught for each matrix, so one failure is reported and the loop
                // still tries every other matrix.
                try
                {
                    // The cast assumes the edit service always returns a MatrixRuleEditSession for
                    // a matrix registration; anything else throws and is reported through the
                    // catch below.
                    var session = (MatrixRuleEditSession)MatrixRuleEditService.Instance.StartEditSession(userContext, cfg.ComponentRegistrationId);
                    var sessionId = session.SessionId;

                    // The return values are discarded. These calls only need to finish without
                    // throwing for the matrix to count as openable.
                    MatrixRuleEditService.Instance.GetAllEntities(userContext, sessionId);
                    MatrixRuleEditService.Instance.GetValidationIssues(userContext, sessionId);
                }
                catch (Exception e)
                {
                    FrameworkUnitTestAssertion.AssertAlways("Cannot testing matrix rule {0} in folder {1}. Exception {2}", cfg.EntityName, cfg.FolderFullPath, e);
                }
            }
        }

        [FrameworkUnitTestMethod]
        public void RunInFlow()
        {
            FlowCompletedInstruction result = FlowExecutionService.Instance.RunSyncFlow(UserContextHolder.GetCurrent(), "fee77a40-a0a5-11e8-934d-f8633fd1a537");

            // Only the first result entry is read and cast, so the flow must return a bool as its
            // first output or the cast throws.
            bool isTop = (bool)result.ResultData.First().OutputValue;
            FrameworkUnitTestAssertion.Assert(isTop, "Matrix rule should return true");
        }

        /// <summary>
        /// Tests that changing sub-data on a long path will correctly modify a nested
        /// account object, complete with an array of objects
        /// </summary>
        [FrameworkUnitTestMethod]
        public void ChangeLongPathSubData()
        {
            // "top" and "left" are passed as null so the outcome depends only on the nested
            // "accounts" data.
            DataPair[] matrixRuleInput = new[]
            {
                new DataPair("top", null),
                new DataPair("left", null),
                new DataPair("accounts", new[]
                {
                    new Account()
                    {
                        EmailAddress = "test@company.example",
                        EntityName = "TestAccount",
                        PermittedIPAddresses = new[] { "192.168.1.1" },
                        AllowedImpersonations = new[] 
                        { 
                            new AllowedAccountImpersonations() 
                            { 
                                CustomLongDescription = "InitialDescription"
                            } 
                        }
                    }
                })
            };

            DataPair result = MatrixRuleExecutionService.Instance.RunMatrixRuleWithData(UserContextHolder.GetCurrent(), "64dbdcbd-a540-11e8-934e-f8633fd1a537", matrixRuleInput);
            // The matrix output is compared with "ChangedDescription", the value expected after
            // the matrix replaces "InitialDescription" on the nested impersonation entry.
            FrameworkUnitTestAssertion.Assert((string)result.OutputValue == "ChangedDescription", "Matrix rule should return changed PermittedIPAddresses field");
        }

        [FrameworkUnitTestMethod]
        public void RunRunFlowActions()
        {
            const string FLOW_ENCAPSULATION_MATRIX_ID = "c8c1b9a7-a53b-11e8-934e-f8633fd1a537";

            DataPair[] input_NullNull = new[] {
                new DataPair("top", null),
                new DataPair("left", null),
            };
            // The four runs cover every null/not-null combination of "top" and "left". Each is
            // checked through the "Flow" token that the triggered flow sets, because the matrix
            // output itself is not read.
            MatrixRuleExecutionService.Instance.RunMatrixRuleWithData(UserContextHolder.GetCurrent(), FLOW_ENCAPSULATION_MATRIX_ID, input_NullNull);
            // Each assertion reads the token right after its own run, so the runs must stay in
            // this order and each must overwrite the token.
            FrameworkUnitTestAssertion.Assert(UnitTestController.GetTokenValue("Flow") == "True_True_Flow", "Flow must be executed");

            DataPair[] input_NotNullNull = new[] {
                new DataPair("top", "not null value"),
                new DataPair("left", null),
            };
            MatrixRuleExecutionService.Instance.RunMatrixRuleWithData(UserContextHolder.GetCurrent(), FLOW_ENCAPSULATION_MATRIX_ID, input_NotNullNull);
            FrameworkUnitTestAssertion.Assert(UnitTestController.GetTokenValue("Flow") == "True_False_Flow", "Flow must be executed");

            DataPair[] input_NullNotNull = new[] {
                new DataPair("top", null),
                new DataPair("left", "not null value"),
            };
            MatrixRuleExecutionService.Instance.RunMatrixRuleWithData(UserContextHolder.GetCurrent(), FLOW_ENCAPSULATION_MATRIX_ID, input_NullNotNull);
            FrameworkUnitTestAssertion.Assert(UnitTestController.GetTokenValue("Flow") == "False_True_Flow", "Flow must be executed");

            DataPair[] input_NotNullNotNull = new[] {
                new DataPair("top", "not null value"),
                new DataPair("left", "not null value"),
            };
            MatrixRuleExecutionService.Instance.RunMatrixRuleWithData(UserContextHolder.GetCurrent(), FLOW_ENCAPSULATION_MATRIX_ID, input_NotNullNotNull);
            FrameworkUnitTestAssertion.Assert(UnitTestController.GetTokenValue("Flow") == "False_False_Flow", "Flow must be executed");
        }

        [FrameworkUnitTestMethod]
        public void ExportWithDependencies()
        {
            const string FLOW_ENCAPSULATION_MATRIX_ID = "c8c1b9a7-a53b-11e8-934e-f8633fd1a537";

            var matrixReg = new ORM<ElementRegistration>().Fetch(FLOW_ENCAPSULATION_MATRIX_ID);
            TorveNor.Design.Flow.MatrixRule matrix = matrixReg.CreateObject<TorveNor.Design.Flow.MatrixRule>();

            // The empty array is passed as the set of entities already collected, so the result
            // holds only what this matrix brings in.
            IORMEntity[] exportEntities = matrix.GetExportEntities(new IORMEntity[0]);

            // Both axis flows are matched by primary key against the ids held on the matrix, so
            // they count whatever their names are.
            var hasLeftFlow = exportEntities.Any(e => e.GetPrimaryKeyValue() == matrix.LeftFlowId);
            FrameworkUnitTestAssertion.Assert(hasLeftFlow, "LeftFlow must be exported");

            var hasTopFlow = exportEntities.Any(e => e.GetPrimaryKeyValue() == matrix.TopFlowId);
            FrameworkUnitTestAssertion.Assert(hasTopFlow, "TopFlow must be exported");

            // The action flows are matched by name. An extra flow with one of these names would
            // push the count past 4 and fail the check.
            var flowsOfActions = exportEntities.Where(e => e is ElementRegistration)
                                               .Select(e => e as ElementRegistration)
                                               .Where(e => e.IsFlow && (e.EntityName == "True_True_Flow" || e.EntityName == "True_False_Flow" || e.EntityName == "False_True_Flow" || e.EntityName == "False_False_Flow"))
                                               .ToList();
            FrameworkUnitTestAssertion.Assert(flowsOfActions.Count() == 4, "Flows of actions must be exported");
        }

        [FrameworkUnitTestMethod]
        public void CheckTreeRuleResult()
        {
            string matrixId = "a4b37d68-a5de-11e8-934f-f8633fd1a537";

            // The four inputs expect true, false, true, false in that order.
            var result = MatrixRuleExecutionService.Instance.RunMatrixRuleWithData(UserContextHolder.GetCurrent(), matrixId,
                new[] { new DataPair("sample", "one") });
            FrameworkUnitTestAssertion.Assert((bool)result.OutputValue == true, "Tree rule must return true");

            result = MatrixRuleExecutionService.Instance.RunMatrixRuleWithData(UserContextHolder.GetCurrent(), matrixId,
                new[] { new DataPair("sample", "two") });
            FrameworkUnitTestAssertion.Assert((bool)result.OutputValue == false, "Tree rule must return false");

            result = MatrixRuleExecutionService.Instance.RunMatrixRuleWithData(UserContextHolder.GetCurrent(), matrixId,
                new[] { new DataPair("sample", "three") });
            FrameworkUnitTestAssertion.Assert((bool)result.OutputValue == true, "Tree rule must return true");

            result = MatrixRuleExecutionService.Instance.RunMatrixRuleWithData(UserContextHolder.GetCurrent(), matrixId,
                new[] { new DataPair("sample", "four") });
            FrameworkUnitTestAssertion.Assert((bool)result.OutputValue == false, "Tree rule must return false");
        }

        [FrameworkUnitTestMethod]
        public void ShouldReturnSeveralOutput()
        {
            string matrixId = "3e32a107-a622-11e8-9350-f8633fd1a537";

            var res = MatrixRuleExecutionService.Instance.RunMatrixRule(UserContextHolder.GetCurrent(), matrixId);
            // The null-conditional operator makes an output that is not a DataPair array fail the
            // length check instead of throwing.
            FrameworkUnitTestAssertion.Assert((res.OutputValue as DataPair[])?.Length == 2, "Matrix should return 2 outputs");
        }

        [FrameworkUnitTestMethod]
        public void IntersectionChanges()
        {
            string matrixId = "1343d2a2-2adb-11e9-9e7e-08606edaf372";

            ElementRegistration reg = new ORM<ElementRegistration>().Fetch(matrixId);
            // The cells are changed on this object, which is then serialized into the registration
            // and stored below.
            var matrix = reg.GetObject<TorveNor.Design.Flow.MatrixRule>(true);
            var intersections = matrix.GetIntersections();
            foreach (var row in intersections)
            {
                foreach (var intersection in row.Value)
                {
                    var intVal = intersection.Value;
                    intVal.SetValueAsString(matrix, "False");
                }
            }

            // Changed cells live only on the deserialized object until it is serialized back into
            // the registration and stored; without this, the re-fetch below would read the old
            // values.
            reg.SetData(ObjectGraphSerializer.Serialize(matrix));
            reg.Store();

            // Fetching the registration again, instead of reusing the object in memory, is what
            // proves the "False" values came back from storage.
            reg = new ORM<ElementRegistration>().Fetch(matrixId);
            matrix = reg.GetObject<TorveNor.Design.Flow.MatrixRule>(true);
            intersections = matrix.GetIntersections();
            foreach (var row in intersections)
            {
                foreach (var intersection in row.Value)
                {
                    var intVal = intersection.Value;
                    // The cast assumes every intersection keeps a constant mapping after reload; a
                    // cell mapped any other way throws instead of failing the assertion.
                    bool check = (bool)(((ConstantInputMapping)intersection.Value.Mapping).Value);

                    FrameworkUnitTestAssertion.Assert(!check, "Intersection value not changed");
                    // Each cell is set back to "True" once it has been checked, so the stored
                    // matrix ends in the same state as a run that started with all cells true.
                    intVal.SetValueAsString(matrix, "True");
                }
            }

            // Storing again is what puts "True" back; if an assertion fails earlier, the method
            // stops before here and every cell stays "False" in storage.
            reg.SetData(ObjectGraphSerializer.Serialize(matrix));
            reg.Store();
        }

        [FrameworkUnitTestMethod]
        public void HasChangesWhenFlowStepIsRemoved()
        {
            const string matrixId = "1c82baee-9142-11eb-aadf-f8633fd1a537";
            // The step removal and the change check both run inside the callback, while the matrix
            // edit session opened by the helper is in use.
            Decisions.UnitTests.Tests.Design.MatrixRule.MatrixRuleAssertion.OpenEditSession(userContext, matrixId, delegate (MatrixRuleEditSession session, TorveNor.Design.Flow.MatrixRule _)
            {
                // Removing an entity from the top flow's own session, not the matrix session,
                // checks that a change made in a child flow session is reported as a change to the
                // matrix.
                FlowEditService.Instance.RemoveFlowEntitiesWithEvents(userContext, session.TopFlowSessionId, new [] {"71dd9064-8e84-4b22-b46c-5b05be22ad0e" }, new string[0]);

                bool hasChanges = MatrixRuleEditService.Instance.MatrixRuleHasChanges(userContext, session.SessionId);
                FrameworkUnitTestAssertion.Assert(hasChanges, "Matrix Rule should have changes when flow step has been removed");
            });
        }
    }
}
