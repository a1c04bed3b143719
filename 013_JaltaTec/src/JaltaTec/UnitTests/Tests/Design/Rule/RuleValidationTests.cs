/*
 * Tests that stored rule tables report the expected validation issues on their steps. Each test
 * opens a rule by its fixture id and takes the RuleStepDisplayData[] held by the entity named
 * "steps". It then finds single steps by exact id and checks how many issues each has and which
 * ValidationCode it carries. TruthTableValidation also reads the edit session id from the entity
 * named "session", disables one step through that session, and asks the session for fresh display
 * data to check that the step's issue is gone.
 */
using System.Linq;
using TorveNor;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design.Rule
{
    [FrameworkUnitTestCategory("Rule Core")]
    internal class RuleValidationTests : AuthenticatedTest
    {
        /// <summary>
        /// Ids of stored rule definitions used as fixtures; each test opens one of them, so their
        /// steps and expected issues must match these tests.
        /// </summary>
        private readonly string TRUTH_TABLE_VALIDATION_ID = "0ec3288f-c84a-11ea-b13c-9078415702be";
        private readonly string DMN_TABLE_VALIDATION_ID = "5fae9362-c2a3-11ea-aa37-f8633fd1a537";
        private readonly string EXTERNAL_TRUTH_TABLE_VALIDATION_ID = "e3bf9618-cb6f-11ea-b13c-9078415702be";

        /// <summary>
        /// The constructor passes true to the AuthenticatedTest base.
        /// </summary>
        public RuleValidationTests() : base(true)
        {
        }

        public void DmnValidation()
        {
            // First throws if no entity is named "steps", and if its OutputValue is not a
            // RuleStepDisplayData[] the as cast yields null, so the lookups below fail.
            var dataPair = RuleTableService.Instance.OpenAndGetAllEntities(userContext, DMN_TABLE_VALIDATION_ID)
                .First(item => item.Name == "steps").OutputValue as RuleStepDisplayData[];
            // The first-row steps are matched by an id made of two GUID-like parts joined by a
            // dot, while the second-row step below uses a single GUID. The match is exact string
            // equality.
            var row1Step1 = dataPair.First(item =>
                item.Id == "fc1341bf-346a-41cb-bad3-9495a2679f1c.84367ded-4bb6-45aa-91b0-1050a83db167");
            FrameworkUnitTestAssertion.AssertIsEmpty(row1Step1.ValidationIssues,
                $"Step in first row should not contain validation issues, but got {row1Step1.ValidationIssues.Length}");

            var row1Step2 = dataPair.First(item =>
                item.Id == "fc1341bf-346a-41cb-bad3-9495a2679f1c.a7863171-384d-4c49-bde3-8c8a19e297ae");
            // The count is asserted as exactly one before the issue at index 0 is read, so the
            // code check below covers the step's only issue.
            FrameworkUnitTestAssertion.AssertEqual(row1Step2.ValidationIssues.Length, 1);
            var row1Step2Issue = row1Step2.ValidationIssues[0];
            FrameworkUnitTestAssertion.AssertEqual(row1Step2Issue.ValidationCode, (ushort)2);
            
            var row1Step3 = dataPair.First(item =>
                item.Id == "fc1341bf-346a-41cb-bad3-9495a2679f1c.bbf9d488-4789-4eba-ae47-4ee6ab5bdc78");
            FrameworkUnitTestAssertion.AssertEqual(row1Step3.ValidationIssues.Length, 1);
            var row1Step3Issue = row1Step3.ValidationIssues[0];
            FrameworkUnitTestAssertion.AssertEqual(row1Step3Issue.ValidationCode, (ushort)3);

            var row2Step1 = dataPair.First(item => item.Id == "72d98286-5c90-4b0c-b313-b1a42684e025");
            FrameworkUnitTestAssertion.AssertEqual(row2Step1.ValidationIssues.Length, 1);
            FrameworkUnitTestAssertion.AssertEqual(row2Step1.ValidationIssues[0].ValidationCode, (ushort)4);
        }

        public void TruthTableValidation()
        {
            var resultPairs = RuleEditService.Instance.OpenAndGetAllRuleEntities(userContext, TRUTH_TABLE_VALIDATION_ID);
            // The ! only quiets the nullable warning; if the "session" entity holds something
            // other than a RuleEditSession, reading RuleSessionId throws.
            var sessionId = (resultPairs.First(item => item.Name == "session").OutputValue as RuleEditSession)!
                .RuleSessionId;
            var dataPair = resultPairs.First(item => item.Name == "steps")
                .OutputValue as RuleStepDisplayData[];
            var columnStep1 =
                dataPair.First(item => item.Id == "d0dbad4f-1cbf-47d2-a356-93730d895936");
            FrameworkUnitTestAssertion.AssertIsEmpty(columnStep1.ValidationIssues,
                $"Step in first column should not contain validation issues, but got {columnStep1.ValidationIssues.Length}");
            
            // Kept in a variable because the same step is disabled and looked up again after the
            // first checks.
            var step2Id = "c0e11da1-b70c-41eb-8e98-d57da4284f47";
            var columnStep2 =
                dataPair.First(item => item.Id == step2Id);
            FrameworkUnitTestAssertion.AssertEqual(columnStep2.ValidationIssues.Length, 1);
            var columnStep2Issue = columnStep2.ValidationIssues[0];
            FrameworkUnitTestAssertion.AssertEqual(columnStep2Issue.ValidationCode, (ushort)3);
            
            var rowStep1 = dataPair.First(item =>
                item.Id == "6aa06910-5a56-44a4-9eea-cbca22093c8e");
            FrameworkUnitTestAssertion.AssertEqual(rowStep1.ValidationIssues.Length, 1);
            var row1Step2Issue = rowStep1.ValidationIssues[0];
            FrameworkUnitTestAssertion.AssertEqual(row1Step2Issue.ValidationCode, (ushort)2);
            
            var rowStep2 = dataPair.First(item => item.Id == "903fe0e0-bf40-47ea-af6b-8674a7066b93");
            FrameworkUnitTestAssertion.AssertEqual(rowStep2.ValidationIssues.Length, 1);
            FrameworkUnitTestAssertion.AssertEqual(rowStep2.ValidationIssues[0].ValidationCode, (ushort)4);
            
            // Ignore column in truth table
            RuleEditService.Instance.SetTruthTableStepDisabled(userContext,
                sessionId, step2Id, true);
            // The steps are read again from the session, because dataPair is the array taken when
            // the rule was opened and is not expected to show the disable.
            var stepsAfterIgnoringColumn = RuleEditService.Instance.GetStepDisplayData(userContext,
                sessionId, false);
            var columnStep2AfterIgnored =
                stepsAfterIgnoringColumn.First(step => step.Id == step2Id);
            FrameworkUnitTestAssertion.AssertIsEmpty(columnStep2AfterIgnored.ValidationIssues,
                $"Step in second column should not contain validation issues after ignoring value, but got {columnStep2.ValidationIssues.Length}");
        }
        
        public void ExternalDataTruthTableValidation()
        {
            var dataPair = RuleEditService.Instance.OpenAndGetAllRuleEntities(userContext, EXTERNAL_TRUTH_TABLE_VALIDATION_ID)
                .First(item => item.Name == "steps").OutputValue as RuleStepDisplayData[];

            // SelectMany flattens the issues of all steps into one lazy sequence, which Count and
            // both Any calls each enumerate again over the same array.
            var issues = dataPair.SelectMany(s => s.ValidationIssues);
            // Exactly two issues are expected across all steps: one must reference
            // ExternalDataSourceId, and none may carry code 3.
            FrameworkUnitTestAssertion.AssertEqual(issues.Count(), 2);
            FrameworkUnitTestAssertion.Assert(issues.Any(i => i.ReferenceProperty == "ExternalDataSourceId"),
                "no validation around missing external data source");
            FrameworkUnitTestAssertion.Assert(!issues.Any(i => i.ValidationCode == 3),
                "expected no validation issues around Value");
        }
    }
}
