/*
 * Checks one stored rule against arrays of five element types, passing each array under its own
 * input name and asserting the rule's logical result. The tests come in pairs per type. The Right
 * case expects true and the Wrong case expects false, so each pair shows one input the rule
 * accepts and one it rejects. Each test passes a single DataPair and no other input.
 */
using System;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design.Rule
{
    [FrameworkUnitTestCategory("Rule Core")]
    public class EqualsRuleStepTests : IUnitTest
    {
        /// <summary>
        /// Every test passes this same id, so changing it changes what all ten tests check.
        /// </summary>
        private const string ARRAY_COMPARISON_RULE_ID = "74c87dba-f753-11ea-a713-f8a9636c1d42";

        public void CompareRightStringArray()
        {
            // The ordered values 1, 2, 3 as strings are expected to give true. The Int and Decimal
            // Right cases use the same three values in their own element types.
            RuleAssertion.AssertRuleLogicalResult(
                ARRAY_COMPARISON_RULE_ID,
                new[]
                {
                    new DataPair("inputStr", new[] {"1", "2", "3"}),
                },
                true);
        }

        public void CompareWrongStringArray()
        {
            // Three identical elements, none equal to the accepted sequence, must give false.
            RuleAssertion.AssertRuleLogicalResult(
                ARRAY_COMPARISON_RULE_ID,
                new[]
                {
                    new DataPair("inputStr", new[] {"x", "x", "x"}),
                },
                false);
        }

        public void CompareRightDecimalArray()
        {
            RuleAssertion.AssertRuleLogicalResult(
                ARRAY_COMPARISON_RULE_ID,
                new[]
                {
                    new DataPair("inputDecimal", new decimal[] {1, 2, 3}),
                },
                true);
        }

        public void CompareWrongDecimalArray()
        {
            // Repeating 1 three times matches the accepted 1, 2, 3 only in its first element, and
            // is expected to give false.
            RuleAssertion.AssertRuleLogicalResult(
                ARRAY_COMPARISON_RULE_ID,
                new[]
                {
                    new DataPair("inputDecimal", new decimal[] {1, 1, 1}),
                },
                false);
        }

        public void CompareRightBoolArray()
        {
            // {true, false} is expected to give true. The Wrong case changes only the second
            // element, to true.
            RuleAssertion.AssertRuleLogicalResult(
                ARRAY_COMPARISON_RULE_ID,
                new[]
                {
                    new DataPair("inputBool", new[] {true, false}),
                },
                true);
        }

        public void CompareWrongBoolArray()
        {
            RuleAssertion.AssertRuleLogicalResult(
                ARRAY_COMPARISON_RULE_ID,
                new[]
                {
                    new DataPair("inputBool", new[] {true, true}),
                },
                false);
        }

        public void CompareRightDateTimeArray()
        {
            // DateTime.Parse reads these strings with the current culture's rules. Here both
            // elements are the same timestamp, and the rule must return true.
            RuleAssertion.AssertRuleLogicalResult(
                ARRAY_COMPARISON_RULE_ID,
                new[]
                {
                    new DataPair("inputDatetime", new[]
                    {
                        DateTime.Parse("2020.09.15 17:00:00"),
                        DateTime.Parse("2020.09.15 17:00:00"),
                    }),
                },
                true);
        }

        public void CompareWrongDateTimeArray()
        {
            // These timestamps differ from the Right case, one by a second and one by an hour, and
            // also differ from each other. The rule must return false.
            RuleAssertion.AssertRuleLogicalResult(
                ARRAY_COMPARISON_RULE_ID,
                new[]
                {
                    new DataPair("inputDatetime", new[]
                    {
                        DateTime.Parse("2020.09.15 17:00:01"),
                        DateTime.Parse("2020.09.15 18:00:00"),
                    }),
                },
                false);
        }

        public void CompareRightIntArray()
        {
            RuleAssertion.AssertRuleLogicalResult(
                ARRAY_COMPARISON_RULE_ID,
                new[]
                {
                    new DataPair("inputInt", new[] {1, 2, 3}),
                },
                true);
        }

        public void CompareWrongIntArray()
        {
            // The values match the Wrong decimal case, typed as int, and are expected to give
            // false.
            RuleAssertion.AssertRuleLogicalResult(
                ARRAY_COMPARISON_RULE_ID,
                new[]
                {
                    new DataPair("inputInt", new[] {1, 1, 1}),
                },
                false);
        }
    }
}
