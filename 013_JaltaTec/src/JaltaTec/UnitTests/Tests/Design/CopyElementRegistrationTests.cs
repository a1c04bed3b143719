/*
 * Exercises copying of stored design elements through the shared ElementRegistrationAssertion
 * helpers. Most tests pass a fixed element identifier to CopyAndAssert. Some tests also pass a
 * callback that receives the copy, loads its Flow or Rule object and checks one step.
 * CopyAllBasicElementTypes instead calls CleanUpFolder on its folder, then builds an element for
 * each basic type and copies it inside CreateAssertAndDelete.
 */
using System;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests.Services.ConfigurationStorage;

namespace JaltaTec.UnitTests.Tests.Design {

    [FrameworkUnitTestCategory("Configuration Storage", "Unit Tests")]
    public class CopyElementRegistrationTests : AuthenticatedTest {

        public CopyElementRegistrationTests() : base(true) {
        }

        public void CopyAllBasicElementTypes() {
            var folderId = "f1081ad7-07ec-11eb-941a-2cf05d3ce712";
            ElementRegistrationAssertion.CleanUpFolder(folderId);

            // Enum.GetValues covers every ElementType, and the IsBasicElementType filter skips the
            // others, so a type newly marked basic is picked up here without editing the test.
            foreach (ElementType type in Enum.GetValues(typeof(ElementType))) {
                if (!type.IsBasicElementType())
                    continue;

                // Each type gets its own info naming that single type, with the type's name as the
                // element name and the shared folder.
                ElementRegistrationAssertInfo info = new ElementRegistrationAssertInfo {
                    Name = type.ToString(),
                    ElementTypes = new ElementType[] { type },
                    FolderId = folderId
                };
                // The copy runs inside the callback handed to CreateAssertAndDelete, so it works
                // on the element that call passes in as original.
                ElementRegistrationAssertion.CreateAssertAndDelete(info, (original) => {
                    ElementRegistrationAssertion.CopyAndAssert(original);
                });
            }
        }

        
        public void CopyFlow() {
            ElementRegistrationAssertion.CopyAndAssert("77cb1a21-6e61-11ea-b11a-9078415702be", (copy) => {
                TorveNor.Design.Flow.Flow flow = copy.GetObject<TorveNor.Design.Flow.Flow>(true);
                // SingleOrDefault gives null when the flow has no CreateDataStep, which the next
                // assertion reports; more than one such step makes it throw instead.
                FlowStep createData = flow.GetStepsOfType(typeof(CreateDataStep)).SingleOrDefault();

                FrameworkUnitTestAssertion.AssertNotNull(createData, "Has no expected step");
                FrameworkUnitTestAssertion.Assert(createData.Name == "Create Data Should Be Copied", "CreateData step has a wrong name");

                // The copied step must keep three nullable string inputs named a, b and c;
                // AreArraysEqual compares them against its InputData.
                DataDescription[] expected = new DataDescription[] 
                {
                    new DataDescription(typeof(string), "a") { CanBeNull = true },
                    new DataDescription(typeof(string), "b") { CanBeNull = true },
                    new DataDescription(typeof(string), "c") { CanBeNull = true }
                };
                FrameworkUnitTestAssertion.Assert(ArrayUtilities.AreArraysEqual(createData.InputData, expected, true), "CreateData step has wrong input data");
            });
        }

        
        public void CopyRule() {
            ElementRegistrationAssertion.CopyAndAssert("acc78611-71ec-11ea-b11a-9078415702be", (copy) => {
                TorveNor.Design.Flow.Rule rule = copy.GetObject<TorveNor.Design.Flow.Rule>(true);
                // As in CopyFlow, a missing EqualsRuleStep yields null for the assertion below,
                // and several such steps make SingleOrDefault throw.
                RuleStep equals = rule.GetStepsOfType(typeof(EqualsRuleStep)).SingleOrDefault();

                FrameworkUnitTestAssertion.AssertNotNull(equals, "Copy has no expected equals step");
                // The anchor object is asserted separately from its text, so a missing anchor gets
                // its own message rather than a name mismatch.
                FrameworkUnitTestAssertion.AssertNotNull(equals.AnchorData, "Equals step has no anchor set");
                FrameworkUnitTestAssertion.Assert(equals.AnchorDataText == "Flow Data.BaseUrlToPortal", "Equals step has a wrong anchor name: " + equals.AnchorDataText);
            });
        }

        
        /// <summary>
        /// From here to the end, each test passes only an identifier and adds no checks beyond
        /// those CopyAndAssert makes itself.
        /// </summary>
        public void CopiesMatrixRuleWithUnitTest() => ElementRegistrationAssertion.CopyAndAssert("01fdc17e-8302-11ea-81b2-9cb6d0e0433e");

        
        public void CopiesWithCollectionSteps() => ElementRegistrationAssertion.CopyAndAssert("db978a51-96b0-11ea-b12c-9078415702bb");

        
        public void CopiesRunFlowForList() => ElementRegistrationAssertion.CopyAndAssert("a0391772-96b0-11ea-b12c-9078415702bb");

        
        public void CopiesRuleChainSteps() => ElementRegistrationAssertion.CopyAndAssert("e1ee088b-6dc5-11ea-b11a-9078415702be");

        
        public void CopiesFlowWithEnabledRule() => ElementRegistrationAssertion.CopyAndAssert("441a3532-b09e-11ea-b138-9078415702be");

        
        public void CopiesRuleChainWithUnitTest() => ElementRegistrationAssertion.CopyAndAssert("495ad70a-cc0f-11ea-aa48-408d5c973c5c");

        
        public void CopyExternalTruthTable() => ElementRegistrationAssertion.CopyAndAssert("a2d6fc48-2089-11e9-9374-f8633fdc1c65");

        
        public void CopyTruthTable() => ElementRegistrationAssertion.CopyAndAssert("caa2940a-bb92-11ea-aa37-408d5c973c5c");

        
        public void CopyRuleTable() => ElementRegistrationAssertion.CopyAndAssert("e7d01183-361b-11eb-aaa6-f8633fd1a537");
    }
}
