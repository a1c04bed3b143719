/*
 * Tests that importing a converted rule turns a typed input plus an alias phrase into the expected
 * rule step. Setup registers a rule with seven named inputs under RULE_ID. Each test builds a
 * DataDescription that names one of those inputs, passes it with an alias to
 * RuleStepCreator.Create, and checks the class of the wrapped step. For grouped step classes, it
 * also checks the method name. TearDown deletes what is stored under RULE_ID, so the next Setup
 * registers the rule again.
 */
using System;
using NUnit.Framework;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.CoreRuleSteps.Containers;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ProjectConversion;
using TorveNor.ProjectConversion.RuleImport;

namespace JaltaTec.UnitTests.Tests.Services.ProjectConversion
{
    [FrameworkUnitTestCategory("Project Conversion")]
    public class RuleImportStepTests : IUnitTest
    {
        /// <summary>
        /// Static, so it is generated once and shared by every test in the class; each test's Setup
        /// and TearDown register and delete under this same ID.
        /// </summary>
        private static string RULE_ID = Guid.NewGuid().ToString();


        [UnitTestSetupMethod]
        public void Setup()
        {
            // The FolderId literal is the same one CreateAndAssertStep and TestExistsStep pass to
            // RuleStepCreator.Create, so the three must be kept in step.
            ConvertedRule ruleToTest = new ConvertedRule()
            {
                RuleName = "RuleToTestSteps",
                RuleId = RULE_ID,
                FolderId = "e210621f-52d4-11e4-ac01-80393ac54958"
            };

            // The Name values are the input names the tests' DataDescriptions refer to, so
            // renaming one here means renaming it in the matching test. Types are given either as
            // CLR full names or as short keywords such as "date", and list inputs set IsList.
            ruleToTest.InputData = new DataDefinition[]
            {
                new DataDefinition() { Name = "str", FullTypeName = typeof(string).FullName},
                new DataDefinition() { Name = "stringList", FullTypeName = typeof(string).FullName, IsList = true},
                new DataDefinition() { Name = "int", FullTypeName = typeof(int).FullName},
                new DataDefinition() { Name = "datetime", FullTypeName = "date"},
                new DataDefinition() { Name = "bool", FullTypeName = "bool"},
                new DataDefinition() { Name = "double", FullTypeName = "double"},
                new DataDefinition() { Name = "doubleList", FullTypeName = "double", IsList = true}

            };

            RuleCreator.CreateElementRegistration(ruleToTest);
        }

        [UnitTestTeardownMethod]
        public void TearDown()
        {
            // Uses a system user context to remove the stored registration keyed by RULE_ID.
            ConfigurationStorageService.Instance.Delete(new SystemUserContext(), RULE_ID);
        }

        /// <summary>
        /// methodName stays empty for step classes that stand alone, and names the method for
        /// grouped classes such as StringSteps or NumberSteps.
        /// </summary>
        private void CreateAndAssertStep(DataDescription anchor, string alias, Type stepClass, string methodName = "")
        {
            IRuleStep step = RuleStepCreator.Create(RULE_ID, anchor, "e210621f-52d4-11e4-ac01-80393ac54958", alias,
                true);

            RuleImportTestUtils.AssertWrappedStep(step, stepClass.FullName, methodName);
        }

        public void TestStringSteps()
        {
            DataDescription dataDesc = new DataDescription(typeof(string), "str");

            // The same alias maps by data type. Here "equals" on a string gives
            // StringEqualsRuleStep, while on int or double it gives NumberSteps with method
            // NumbersEqual.
            CreateAndAssertStep(dataDesc, "equals", typeof(StringEqualsRuleStep));
            // The alias is matched with differing capitals, such as "is Empty" and "Starts with",
            // alongside the lowercase forms.
            CreateAndAssertStep(dataDesc, "is Empty", typeof(StringSteps), "StringIsNullOrEmpty");
            CreateAndAssertStep(dataDesc, "Starts with", typeof(StringStartsWithRuleStep));
            CreateAndAssertStep(dataDesc, "Ends with", typeof(StringEndsWithRuleStep));
            CreateAndAssertStep(dataDesc, "Contains", typeof(ContainsStringRuleStep));
            CreateAndAssertStep(dataDesc, "in list", typeof(StringIsInListRuleStep));
            // Unlike "in list" just above, which maps to StringIsInListRuleStep, this longer alias
            // selects the case-sensitive method on StringSteps.
            CreateAndAssertStep(dataDesc, "string is in list", typeof(StringSteps), "StringIsInListCaseSensitive");
            CreateAndAssertStep(dataDesc, "starts with any", typeof(StringStartsWithAnyInListRuleStep));
            CreateAndAssertStep(dataDesc, "ends with any", typeof(StringEndsWithAnyInListRuleStep));
            CreateAndAssertStep(dataDesc, "string Starts with any in list", typeof(StringSteps), "StringStartsWithAnyInListCaseSensitive");
            CreateAndAssertStep(dataDesc, "string ends with any in list", typeof(StringSteps), "StringEndsWithAnyInListCaseSensitive");
            // An alias with no mapping for a string input is expected to throw rather than return
            // a step.
            FrameworkUnitTestAssertion.AssertException(() =>
            {
                RuleStepCreator.Create(RULE_ID, dataDesc, "e210621f-52d4-11e4-ac01-80393ac54958", "whatever", true);

            });
        }

        public void TestIntSteps()
        {
            DataDescription dataDesc = new DataDescription(typeof(int), "int");

            CreateAndAssertStep(dataDesc, "greater than", typeof(NumberSteps), "GreaterThan");
            CreateAndAssertStep(dataDesc, "less than", typeof(NumberSteps), "LessThan");
            CreateAndAssertStep(dataDesc, "equals", typeof(NumberSteps), "NumbersEqual");
            // "between" maps to a standalone class, NumberBetweenRule2, with no method name,
            // unlike the other int aliases.
            CreateAndAssertStep(dataDesc, "between", typeof(NumberBetweenRule2));
            CreateAndAssertStep(dataDesc, "is even", typeof(NumberSteps), "IsEven");
        }

        public void TestDateTimeSteps()
        {
            DataDescription dataDesc = new DataDescription(typeof(DateTime), "datetime");

            CreateAndAssertStep(dataDesc, "greater than", typeof(DateSteps), "IsGreaterThan");
            CreateAndAssertStep(dataDesc, "less than", typeof(DateSteps), "IsLessThan");
            // "is" on a date gives the generic EqualsRuleStep, as TestIsStep expects for bool too.
            CreateAndAssertStep(dataDesc, "is", typeof(EqualsRuleStep));
            CreateAndAssertStep(dataDesc, "is between", typeof(DateSteps), "IsDateBetween");
            CreateAndAssertStep(dataDesc, "before days", typeof(BeforeDaysRule));
            CreateAndAssertStep(dataDesc, "after days", typeof(AfterDaysRule));
            // The longer alias is checked as its own mapping and is not folded into "greater
            // than"; that one gives IsGreaterThan.
            CreateAndAssertStep(dataDesc, "greater than or equal to", typeof(DateSteps), "IsGreaterThanOrEqualTo");
            CreateAndAssertStep(dataDesc, "less than or equal to", typeof(DateSteps), "IsLessThanOrEqualTo");
            CreateAndAssertStep(dataDesc, "is same day", typeof(DateSteps), "IsSameDay");
            CreateAndAssertStep(dataDesc, "is specified", typeof(IsDateTimeSpecifiedRuleStep));
        }

        public void TestBoolSteps()
        {
            DataDescription dataDesc = new DataDescription(typeof(bool), "bool");

            // Bool steps come from the grouped BooleanRuleSteps class, so the method name tells
            // true from false.
            CreateAndAssertStep(dataDesc, "is true", typeof(BooleanRuleSteps), "IsTrue");
            CreateAndAssertStep(dataDesc, "is false", typeof(BooleanRuleSteps), "IsFalse");
        }

        public void TestIsStep()
        {
            DataDescription dataDesc = new DataDescription(typeof(bool), "bool");

            CreateAndAssertStep(dataDesc, "is", typeof(EqualsRuleStep));
        }

        public void TestDoubleSteps()
        {
            Type expectedType = typeof(double);
            Type expectedStepType = typeof(NumberSteps);
            DataDescription dataDesc = new DataDescription(typeof(double), "double");

            CreateAndAssertStep(dataDesc, "equals", expectedStepType, "NumbersEqual");
            CreateAndAssertStep(dataDesc, "greater than", expectedStepType, "GreaterThan");
            CreateAndAssertStep(dataDesc, "less than", expectedStepType, "LessThan");
            CreateAndAssertStep(dataDesc, "less than or equal to", typeof(NumberSteps), "LessThanOrEqualTo");
            CreateAndAssertStep(dataDesc, "greater than or equal to", typeof(NumberSteps), "GreaterThanOrEqualTo");
        }

        public void TestListSteps()
        {
            // isList marks each description as a list. The string list and the double list map to
            // different list step classes.
            CreateAndAssertStep(new DataDescription(typeof(string), "stringList", isList:true), "List Contains", typeof(StringListContainsRuleStep));
            CreateAndAssertStep(new DataDescription(typeof(double), "doubleList", isList: true), "Contains All", typeof(AllListRuleStep));
        }

        public void TestExistsStep()
        {
            // Exists is asserted by a literal full type name, not typeof. It passes null as the
            // method name, where CreateAndAssertStep would pass an empty string.
            RuleImportTestUtils.AssertWrappedStep(RuleStepCreator.Create(
                RULE_ID,
                new DataDescription(typeof(string), "str", isList:true),
                "e210621f-52d4-11e4-ac01-80393ac54958",
                "Exists",
                true),
                "TorveNor.Design.Flow.CoreRuleSteps.ExistsRuleStep",
                null);
        }
    }
}
