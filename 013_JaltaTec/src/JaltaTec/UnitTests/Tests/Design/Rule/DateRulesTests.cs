/*
 * Checks date rules and date steps by running stored rules, picked by fixed id strings, with a
 * "DateTime" input and asserting the boolean that comes back. There are two call paths. The older
 * tests take the current user context and call RuleExecutionService.Instance.RunRuleWithData, then
 * check that the result and its OutputValue are a non-null bool before casting it. The later tests
 * call RuleEngine.RunRule with an array of DataPair inputs and cast the returned object straight
 * to bool. Two tests call DateSteps methods directly, with no rule engine. Each method builds its
 * own inputs and shares no state with the others, but the tests built on DateTime.Now depend on
 * the clock at run time.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using ServiceLayer = TorveNor.ServiceLayer;

namespace JaltaTec.UnitTests.Tests.Design.Rule
{
    [FrameworkUnitTestCategory("Rule Core")]
    public class DateRulesTests : IUnitTest
    {
        public void TestInTimespanRule()
        {
            // The same context object goes into each call below as the first argument of
            // RunRuleWithData; the RuleEngine.RunRule tests further down pass no context at all.
            AbstractUserContext context = UserContextHolder.GetCurrent();

            // The id string selects the stored rule, and the value is passed under the name
            // "DateTime", which has to match the name the rule reads; 10 Feb 2015 is expected to
            // give false.
            var result = RuleExecutionService.Instance.RunRuleWithData(context, "05a3d3f2-7ea1-47c3-861c-9912c92a9776", new ServiceLayer.Services.ContextData.DataPair("DateTime", new DateTime(2015, 2, 10)));

            FrameworkUnitTestAssertion.AssertNotNull(result, "Null result received from server.");
            // `is bool` is already false for null, so this condition fails both for a missing
            // value and for any non-bool. It is checked ahead of the unboxing cast on the next
            // line, which throws InvalidCastException for a non-bool and NullReferenceException
            // for null.
            FrameworkUnitTestAssertion.Assert(result.OutputValue != null && result.OutputValue is bool, "Non-Boolean result received: '{0}'.", result.OutputValue);
            FrameworkUnitTestAssertion.Assert((bool)result.OutputValue == false, "Execution returned wrong value.");

            // Same rule and input name; moving the date five days earlier, to 5 Feb 2015, is
            // expected to flip the result to true.
            result = RuleExecutionService.Instance.RunRuleWithData(context, "05a3d3f2-7ea1-47c3-861c-9912c92a9776", new ServiceLayer.Services.ContextData.DataPair("DateTime", new DateTime(2015, 02, 5)));

            FrameworkUnitTestAssertion.AssertNotNull(result, "Null result received from server.");
            FrameworkUnitTestAssertion.Assert(result.OutputValue != null && result.OutputValue is bool, "Non-Boolean result received: '{0}'.", result.OutputValue);
            FrameworkUnitTestAssertion.Assert((bool)result.OutputValue == true, "Execution returned wrong value.");
        }

        /// <summary>
        /// Runs a second stored rule with 3 Feb 2015, expected true, and then 1 Feb 2015, expected
        /// false. The two dates are two days apart and their expected results differ, so the rule's
        /// outcome has to change somewhere between them.
        /// </summary>
        public void TestIsBetweenRule()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();

            var result = RuleExecutionService.Instance.RunRuleWithData(context, "3821eb26-ba05-4894-945b-8398d56834f2", new ServiceLayer.Services.ContextData.DataPair("DateTime", new DateTime(2015, 2, 3)));

            FrameworkUnitTestAssertion.AssertNotNull(result, "Null result received from server.");
            FrameworkUnitTestAssertion.Assert(result.OutputValue != null && result.OutputValue is bool, "Non-Boolean result received: '{0}'.", result.OutputValue);
            FrameworkUnitTestAssertion.Assert((bool)result.OutputValue == true, "Execution returned wrong value for 2/3/2015.");


            result = RuleExecutionService.Instance.RunRuleWithData(context, "3821eb26-ba05-4894-945b-8398d56834f2", new ServiceLayer.Services.ContextData.DataPair("DateTime", new DateTime(2015, 2, 1)));

            FrameworkUnitTestAssertion.AssertNotNull(result, "Null result received from server.");
            FrameworkUnitTestAssertion.Assert(result.OutputValue != null && result.OutputValue is bool, "Non-Boolean result received: '{0}'.", result.OutputValue);
            FrameworkUnitTestAssertion.Assert((bool)result.OutputValue == false, "Execution returned wrong value for 2/1/2015.");
        }

        /// <summary>
        /// Calls DateSteps.DayBetween directly, outside the rule engine. Going by the assertion
        /// message, the first two arguments are the bounds and the third is the date tested: 1 Jan
        /// 1995 between 1 Jan 1990 and 1 Jan 2000. That point is well inside the range, so neither
        /// end is probed.
        /// </summary>
        public void DateBetweenStep()
        {
            DateSteps step = new DateSteps();

            bool result = step.DayBetween(new DateTime(1990, 1, 1), new DateTime(2000, 1, 1), new DateTime(1995, 1, 1));

            FrameworkUnitTestAssertion.Assert(result, "1/1/1995 shoud be in between 1990 and 2000.");
        }

        /// <summary>
        /// IsDateBetween takes its arguments in a different order from DayBetween: going by the
        /// message, the tested date 1 Jan 1995 comes first and the bounds 1994 and 1996 follow.
        /// Swapping the order while editing either test would change what is checked.
        /// </summary>
        public void DateBetweenRuleStep()
        {
            DateSteps step = new DateSteps();

            bool result = step.IsDateBetween(new DateTime(1995, 1, 1), new DateTime(1994, 1, 1), new DateTime(1996, 1, 1));

            FrameworkUnitTestAssertion.Assert(result, "1/1/1995 shoud be in between 1994 and 1996.");
        }

        /// <summary>
        /// Expects false for 6 Feb 2015 and true for 10 Feb 2015. TestLessThanRule below feeds its
        /// own rule the same two dates with the expected results reversed.
        /// </summary>
        public void TestGreaterThanRule()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();

            var result = RuleExecutionService.Instance.RunRuleWithData(context, "cd57ac1a-2297-43ab-8b89-43d24c5eb19d", new ServiceLayer.Services.ContextData.DataPair("DateTime", new DateTime(2015, 2, 6)));

            FrameworkUnitTestAssertion.AssertNotNull(result, "Null result received from server.");
            FrameworkUnitTestAssertion.Assert(result.OutputValue != null && result.OutputValue is bool, "Non-Boolean result received: '{0}'.", result.OutputValue);
            FrameworkUnitTestAssertion.Assert((bool)result.OutputValue == false, "Execution returned wrong value.");

            result = RuleExecutionService.Instance.RunRuleWithData(context, "cd57ac1a-2297-43ab-8b89-43d24c5eb19d", new ServiceLayer.Services.ContextData.DataPair("DateTime", new DateTime(2015, 2, 10)));

            FrameworkUnitTestAssertion.AssertNotNull(result, "Null result received from server.");
            FrameworkUnitTestAssertion.Assert(result.OutputValue != null && result.OutputValue is bool, "Non-Boolean result received: '{0}'.", result.OutputValue);
            FrameworkUnitTestAssertion.Assert((bool)result.OutputValue == true, "Execution returned wrong value.");
        }

        public void TestLessThanRule()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();

            // 10 Feb 2015 is expected false here and 6 Feb 2015 true, the opposite of what
            // TestGreaterThanRule expects for those dates.
            var result = RuleExecutionService.Instance.RunRuleWithData(context, "924c52e8-a299-4dd6-9f95-a92c58e1a5d3", new ServiceLayer.Services.ContextData.DataPair("DateTime", new DateTime(2015, 2, 10)));

            FrameworkUnitTestAssertion.AssertNotNull(result, "Null result received from server.");
            FrameworkUnitTestAssertion.Assert(result.OutputValue != null && result.OutputValue is bool, "Non-Boolean result received: '{0}'.", result.OutputValue);
            FrameworkUnitTestAssertion.Assert((bool)result.OutputValue == false, "Execution returned wrong value.");

            result = RuleExecutionService.Instance.RunRuleWithData(context, "924c52e8-a299-4dd6-9f95-a92c58e1a5d3", new ServiceLayer.Services.ContextData.DataPair("DateTime", new DateTime(2015, 2, 6)));

            FrameworkUnitTestAssertion.AssertNotNull(result, "Null result received from server.");
            FrameworkUnitTestAssertion.Assert(result.OutputValue != null && result.OutputValue is bool, "Non-Boolean result received: '{0}'.", result.OutputValue);
            FrameworkUnitTestAssertion.Assert((bool)result.OutputValue == true, "Execution returned wrong value.");
        }

        /// <summary>
        /// Expects false for a date in the year 3115 and true for 1 Feb 2015, with the input passed
        /// the same way as in the other context-based tests.
        /// </summary>
        public void TestIsNowBetweenRule()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();

            var result = RuleExecutionService.Instance.RunRuleWithData(context, "293a3915-f15c-4ad2-b3a3-76368485037f", new ServiceLayer.Services.ContextData.DataPair("DateTime", new DateTime(3115, 2, 4)));

            FrameworkUnitTestAssertion.AssertNotNull(result, "Null result received from server.");
            FrameworkUnitTestAssertion.Assert(result.OutputValue != null && result.OutputValue is bool, "Non-Boolean result received: '{0}'.", result.OutputValue);
            FrameworkUnitTestAssertion.Assert((bool)result.OutputValue == false, "Execution returned wrong value.");

            result = RuleExecutionService.Instance.RunRuleWithData(context, "293a3915-f15c-4ad2-b3a3-76368485037f", new ServiceLayer.Services.ContextData.DataPair("DateTime", new DateTime(2015, 2, 1)));

            FrameworkUnitTestAssertion.AssertNotNull(result, "Null result received from server.");
            FrameworkUnitTestAssertion.Assert(result.OutputValue != null && result.OutputValue is bool, "Non-Boolean result received: '{0}'.", result.OutputValue);
            FrameworkUnitTestAssertion.Assert((bool)result.OutputValue == true, "Execution returned wrong value.");
        }

        /// <summary>
        /// Dates are taken relative to DateTime.Now, so the inputs change on every run while their
        /// offsets stay fixed. Each case pairs the date with a BeforeOrAfterNow value: InFuture for
        /// positive offsets and InPast for negative ones. The expected results are +8 days false,
        /// +12 true, -8 true and -12 false, so the outcome changes between 8 and 12 days in each
        /// direction.
        /// </summary>
        public void TestAfterDays()
        {
            var ruleId = "a6265dbe-8eb5-11ea-aa28-408d5c973c5c";
            // AddDays keeps the current time of day, so the input carries the run's clock time
            // rather than midnight.
            var nowDate = DateTime.Now.AddDays(8);
            var input = new[] {
                new ServiceLayer.Services.ContextData.DataPair("DateTime", nowDate),
                new ServiceLayer.Services.ContextData.DataPair("BeforeOrAfterNow", RelativeDateEnum.InFuture)
            };
            var result = RuleEngine.RunRule(ruleId, input);
            // The interpolated message is built before Assert is called, so the (bool) cast runs
            // even when the assertion passes. A null or non-bool result throws here instead of
            // producing a failed assertion.
            FrameworkUnitTestAssertion.Assert((bool)result == false, $"Execution returned wrong value. Expected: False and Getting: {(bool)result}");

            nowDate = DateTime.Now.AddDays(12);
             // The array is replaced rather than edited, so each RunRule call sees only its own
             // two pairs.
             input = new[] {
                new ServiceLayer.Services.ContextData.DataPair("DateTime", nowDate),
                new ServiceLayer.Services.ContextData.DataPair("BeforeOrAfterNow", RelativeDateEnum.InFuture)
            };

             result = RuleEngine.RunRule(ruleId, input);
            FrameworkUnitTestAssertion.Assert((bool)result == true, $"Execution returned wrong value. Expected: True and Getting: {(bool)result}");

            nowDate = DateTime.Now.AddDays(-8);
             input = new[] {
                new ServiceLayer.Services.ContextData.DataPair("DateTime", nowDate),
                new ServiceLayer.Services.ContextData.DataPair("BeforeOrAfterNow", RelativeDateEnum.InPast)
            };
             result = RuleEngine.RunRule(ruleId, input);
            FrameworkUnitTestAssertion.Assert((bool)result == true, $"Execution returned wrong value. Expected: True and Getting: {(bool)result}");

            nowDate = DateTime.Now.AddDays(-12);
             input = new[] {
                new ServiceLayer.Services.ContextData.DataPair("DateTime", nowDate),
                new ServiceLayer.Services.ContextData.DataPair("BeforeOrAfterNow", RelativeDateEnum.InPast)
            };
             result = RuleEngine.RunRule(ruleId, input);
            FrameworkUnitTestAssertion.Assert((bool)result == false, $"Execution returned wrong value. Expected: False and Getting: {(bool)result}");
        }

        /// <summary>
        /// Mirrors TestAfterDays with another rule id and the same four offsets and directions: +8
        /// true, +12 false, -8 false and -12 true. Each expected result is the opposite of the
        /// matching case there.
        /// </summary>
        public void TestBeforeDays()
        {
            var ruleId = "768a51b8-8eb6-11ea-aa28-408d5c973c5c";
            var nowDate = DateTime.Now.AddDays(8);
            var input = new[] {
                new ServiceLayer.Services.ContextData.DataPair("DateTime", nowDate),
                new ServiceLayer.Services.ContextData.DataPair("BeforeOrAfterNow", RelativeDateEnum.InFuture)
            };
            var result = RuleEngine.RunRule(ruleId, input);
            FrameworkUnitTestAssertion.Assert((bool)result == true, $"Execution returned wrong value. Expected: True and Getting: {(bool)result}");

            nowDate = DateTime.Now.AddDays(12);
             input = new[] {
                new ServiceLayer.Services.ContextData.DataPair("DateTime", nowDate),
                new ServiceLayer.Services.ContextData.DataPair("BeforeOrAfterNow", RelativeDateEnum.InFuture)
            };

             result = RuleEngine.RunRule(ruleId, input);
            FrameworkUnitTestAssertion.Assert((bool)result == false, $"Execution returned wrong value. Expected: False and Getting: {(bool)result}");

            nowDate = DateTime.Now.AddDays(-8);
             input = new[] {
                new ServiceLayer.Services.ContextData.DataPair("DateTime", nowDate),
                new ServiceLayer.Services.ContextData.DataPair("BeforeOrAfterNow", RelativeDateEnum.InPast)
            };
             result = RuleEngine.RunRule(ruleId, input);
            FrameworkUnitTestAssertion.Assert((bool)result == false, $"Execution returned wrong value. Expected: False and Getting: {(bool)result}");

            nowDate = DateTime.Now.AddDays(-12);
             input = new[] {
                new ServiceLayer.Services.ContextData.DataPair("DateTime", nowDate),
                new ServiceLayer.Services.ContextData.DataPair("BeforeOrAfterNow", RelativeDateEnum.InPast)
            };
             result = RuleEngine.RunRule(ruleId, input);
            FrameworkUnitTestAssertion.Assert((bool)result == true, $"Execution returned wrong value. Expected: True and Getting: {(bool)result}");
        }

        /// <summary>
        /// Uses fixed dates, so the outcome does not depend on the clock. Only "DateTime" is
        /// supplied, and whatever it is compared with lives in the stored rule. Expected: 5 May
        /// 2020 15:26:48 true, 2023 true, 2019 false.
        /// </summary>
        public void GreaterThanOrEqualTo()
        {
            var ruleId = "b15aabbf-8eb6-11ea-aa28-408d5c973c5c";
            var nowDate = new DateTime(2020, 5, 5, 15, 26, 48);
            var input = new[] {
                new ServiceLayer.Services.ContextData.DataPair("DateTime", nowDate),
            };

            var result = RuleEngine.RunRule(ruleId, input);
            FrameworkUnitTestAssertion.Assert((bool)result == true, $"Execution returned wrong value. Expected: True and Getting: {(bool)result}");

            nowDate = new DateTime(2023, 5, 5, 15, 26, 48);
            input = new[] {
                new ServiceLayer.Services.ContextData.DataPair("DateTime", nowDate),
            };

            result = RuleEngine.RunRule(ruleId, input);
            FrameworkUnitTestAssertion.Assert((bool)result == true, $"Execution returned wrong value. Expected: True and Getting: {(bool)result}");

            // 2019 is the only case expected false, so it is the one input that falls on the
            // failing side of the rule's comparison.
            nowDate = new DateTime(2019, 5, 5, 15, 26, 48);
            input = new[] {
                new ServiceLayer.Services.ContextData.DataPair("DateTime", nowDate),
            };

            result = RuleEngine.RunRule(ruleId, input);
            FrameworkUnitTestAssertion.Assert((bool)result == false, $"Execution returned wrong value. Expected: False and Getting: {(bool)result}");
        }

        /// <summary>
        /// Here the rule receives both bounds as inputs, so each case can be traced by hand; the
        /// tested date stays 5 May 2020 03:26:48 throughout.
        /// </summary>
        public void IsDateAndTimeBetween()
        {
            var ruleId = "df97d7e3-8eb6-11ea-aa28-408d5c973c5c";
            var nowDate = new DateTime(2020, 5, 5, 3, 26, 48);
            var startDate = new DateTime(2019, 5, 5, 3, 26, 48);
            var endDate = new DateTime(2023, 5, 5, 3, 26, 48);
            var input = new[] {
                new ServiceLayer.Services.ContextData.DataPair("DateTime", nowDate),
                new ServiceLayer.Services.ContextData.DataPair("StartDate", startDate),
                new ServiceLayer.Services.ContextData.DataPair("EndDate", endDate),
            };

            // The range runs from 5 May 2019 to 5 May 2023 at the same time of day, so it contains
            // the date with a year to spare on each side and true is expected.
            var result = RuleEngine.RunRule(ruleId, input);
            FrameworkUnitTestAssertion.Assert((bool)result == true, $"Execution returned wrong value. Expected: True and Getting: {(bool)result}");

            // The start moves to 01:26:48 on the same day, two hours before the date, and the end
            // to 05:26:48 in 2023. A range starting on the tested date's own calendar day still
            // contains it, so true is expected.
            startDate = new DateTime(2020, 5, 5, 1, 26, 48);
            endDate = new DateTime(2023, 5, 5, 5, 26, 48);
            input = new[] {
                new ServiceLayer.Services.ContextData.DataPair("DateTime", nowDate),
                new ServiceLayer.Services.ContextData.DataPair("StartDate", startDate),
                new ServiceLayer.Services.ContextData.DataPair("EndDate", endDate),
            };

            result = RuleEngine.RunRule(ruleId, input);
            FrameworkUnitTestAssertion.Assert((bool)result == true, $"Execution returned wrong value. Expected: True and Getting: {(bool)result}");

            // The start moves to 2021, after the date, so the date falls before the range and
            // false is expected; the end is unchanged from the previous case.
            startDate = new DateTime(2021, 5, 5, 1, 26, 48);
            endDate = new DateTime(2023, 5, 5, 5, 26, 48);
            input = new[] {
                new ServiceLayer.Services.ContextData.DataPair("DateTime", nowDate),
                new ServiceLayer.Services.ContextData.DataPair("StartDate", startDate),
                new ServiceLayer.Services.ContextData.DataPair("EndDate", endDate),
            };

            result = RuleEngine.RunRule(ruleId, input);
            FrameworkUnitTestAssertion.Assert((bool)result == false, $"Execution returned wrong value. Expected: False and Getting: {(bool)result}");
        }

        /// <summary>
        /// new DateTime() equals DateTime.MinValue, 1 Jan 0001 00:00:00, and the rule is expected
        /// to return true for it and false for DateTime.Now. IsSpecified below expects the opposite
        /// for the same two inputs.
        /// </summary>
        public void IsNotSpecified()
        {
            var ruleId = "38844bc1-8eb7-11ea-aa28-408d5c973c5c";
            var input = new[] {
                new ServiceLayer.Services.ContextData.DataPair("DateTime", new DateTime()),
            };

            var result = RuleEngine.RunRule(ruleId, input);
            FrameworkUnitTestAssertion.Assert((bool)result == true, $"Execution returned wrong value. Expected: True and Getting: {(bool)result}");

            input = new[] {
                new ServiceLayer.Services.ContextData.DataPair("DateTime", DateTime.Now),
            };

            result = RuleEngine.RunRule(ruleId, input);
            FrameworkUnitTestAssertion.Assert((bool)result == false, $"Execution returned wrong value. Expected: False and Getting: {(bool)result}");
        }

        /// <summary>
        /// Only the month differs between 5 May 2020 (true) and 5 April 2020 (false), so a check on
        /// the day of the month alone would not pass this test. The date being compared against is
        /// held in the stored rule.
        /// </summary>
        public void IsSameDay()
        {
            var ruleId = "69c2f8d1-8eb7-11ea-aa28-408d5c973c5c";
            var nowDate = new DateTime(2020, 5, 5);
            var input = new[] {
                new ServiceLayer.Services.ContextData.DataPair("DateTime", nowDate),
            };

            var result = RuleEngine.RunRule(ruleId, input);
            FrameworkUnitTestAssertion.Assert((bool)result == true, $"Execution returned wrong value. Expected: True and Getting: {(bool)result}");

            nowDate = new DateTime(2020, 4, 5);
            input = new[] {
                new ServiceLayer.Services.ContextData.DataPair("DateTime", nowDate),
            };

            result = RuleEngine.RunRule(ruleId, input);
            FrameworkUnitTestAssertion.Assert((bool)result == false, $"Execution returned wrong value. Expected: False and Getting: {(bool)result}");
        }

        /// <summary>
        /// Uses the same two inputs as IsNotSpecified with each expected result inverted: the
        /// default DateTime gives false and DateTime.Now gives true.
        /// </summary>
        public void IsSpecified()
        {
            var ruleId = "910fdc63-8eb7-11ea-aa28-408d5c973c5c";
            var input = new[] {
                new ServiceLayer.Services.ContextData.DataPair("DateTime", new DateTime()),
            };

            var result = RuleEngine.RunRule(ruleId, input);
            FrameworkUnitTestAssertion.Assert((bool)result == false, $"Execution returned wrong value. Expected: False and Getting: {(bool)result}");

            input = new[] {
                new ServiceLayer.Services.ContextData.DataPair("DateTime", DateTime.Now),
            };

            result = RuleEngine.RunRule(ruleId, input);
            FrameworkUnitTestAssertion.Assert((bool)result == true, $"Execution returned wrong value. Expected: True and Getting: {(bool)result}");
        }

        /// <summary>
        /// Counterpart of GreaterThanOrEqualTo. Here 2019 gives true and 2023 false, the reverse of
        /// that test, while the 5 May 2020 input, at 15:33:57 here, is expected true in both.
        /// </summary>
        public void LessThanOrEqualTo()
        {
            var ruleId = "afeb7e35-8eb7-11ea-aa28-408d5c973c5c";
            var nowDate = new DateTime(2020,5,5,15, 33, 57);
            var input = new[] {
                new ServiceLayer.Services.ContextData.DataPair("DateTime", nowDate),
            };

            var result = RuleEngine.RunRule(ruleId, input);
            FrameworkUnitTestAssertion.Assert((bool)result == true, $"Execution returned wrong value. Expected: True and Getting: {(bool)result}");

            nowDate = new DateTime(2023, 5, 5, 15, 26, 48);
            input = new[] {
                new ServiceLayer.Services.ContextData.DataPair("DateTime", nowDate),
            };

            result = RuleEngine.RunRule(ruleId, input);
            FrameworkUnitTestAssertion.Assert((bool)result == false, $"Execution returned wrong value. Expected: False and Getting: {(bool)result}");


            // 2019 sits on the opposite side from 2023, so a true here and a false for 2023
            // confirm the comparison runs the other way from GreaterThanOrEqualTo.
            nowDate = new DateTime(2019, 5, 5, 15, 26, 48);
            input = new[] {
                new ServiceLayer.Services.ContextData.DataPair("DateTime", nowDate),
            };

            result = RuleEngine.RunRule(ruleId, input);
            FrameworkUnitTestAssertion.Assert((bool)result == true, $"Execution returned wrong value. Expected: True and Getting: {(bool)result}");
        }
    }
}
