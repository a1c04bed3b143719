/*
 * Runs stored truth tables, each found by a fixed ID string, and checks how many result rows come
 * back and what values they hold. Each test builds an array of named DataPair inputs. It passes
 * them with the user context saved by Initialize to RuleExecutionService or to
 * TruthTableService.Instance.RunRule. It then checks the returned DataPair or RuleReturnStructure
 * arrays by position. Most RunRule tests expect each matched row's RuleData to hold a Boolean at
 * index 0 and a city name string at index 1, while the last test runs a flow through
 * FlowExecutionService instead.
 */
using System;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.Service.TruthTable;
using TorveNor.ServiceLayer.Services.ContextData;
using JaltaTec.UnitTests.Tests.Design;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.ServiceLayer;

namespace JaltaTec.UnitTests.Design.Flow
{
    /// <summary>
    /// The category attribute groups these tests under the rule core area. Every test depends on
    /// rule tables that already exist under the hard-coded IDs, so the results change if those
    /// tables are edited.
    /// </summary>
    [FrameworkUnitTestCategory("Rule Core")]
    public class TruthTableTests : AuthenticatedTest
    {
        /// <summary>
        /// This is the only state the tests share. Initialize fills it, and every rule call except
        /// the flow test reads it, so a test run without the setup method would pass a null
        /// context.
        /// </summary>
        AbstractUserContext currentContext;
        public TruthTableTests() : base(true)
        {
        }
        /// <summary>
        /// The setup attribute marks this method as the one that prepares state. The field it sets
        /// is read by every rule-running test below.
        /// </summary>
        [UnitTestSetupMethod]
        public void Initialize()
        {
            // The context is read once here and reused. Any change to the current context after
            // setup is not seen by the tests that use the field.
            currentContext = UserContextHolder.GetCurrent();
        }
        /// <summary>
        /// Checks that a null decimal input and a real decimal input match different numbers of
        /// rows in the same table. A null matches three rows and a value of 0.4 matches two.
        /// </summary>
        public void TestTruthTableWithNullDecimal()
        {
            string truthTableId = "5cae7daa-2e58-401a-855a-84bb24b173a8";
            RuleExecutionService flowService = new RuleExecutionService();
            // The table receives a single input named DecInput with a null value. This checks how
            // the rule handles a missing decimal without calling a separate method for it.
            DataPair[] returnData = flowService.RunTruthTableForMultipleResultsWithData(currentContext, truthTableId, new DataPair[] {
                 new DataPair("DecInput", null)
            });
            // The result array counts every row that matched. With a null input, three rows are
            // expected.
            FrameworkUnitTestAssertion.Assert(returnData.Length == 3, "There should be three results from this truth table, but were not three.");
            // The same service instance and table are reused. Only the input value changes, so any
            // difference in the count comes from the input alone.
            returnData = flowService.RunTruthTableForMultipleResultsWithData(currentContext, truthTableId, new DataPair[] {
                 new DataPair("DecInput", 0.4)
            });
            // The literal 0.4 is a double in C#, not a decimal. Whatever conversion the rule
            // applies to it, two rows are expected to match.
            FrameworkUnitTestAssertion.Assert(returnData.Length == 2, "There should be two results from this truth table, but were not two.");
        }
        /// <summary>
        /// Checks a table whose single result holds several typed outputs. The first returned
        /// DataPair carries an object array of nested DataPairs, one for each output column.
        /// </summary>
        public void MultipleReturnTruthTable()
        {
            string truthTableId = "87f4cec9-3429-11e9-b468-000c296ee5e8";
            RuleExecutionService flowService = new RuleExecutionService();
            // This call takes no input data, so the outputs come only from what the stored table
            // returns for empty input.
            DataPair[] returnData = flowService.RunTruthTableForMultipleResults(currentContext, truthTableId);
            // The cast chain reads returnData[0].OutputValue as object[], takes the element at the
            // given index as a DataPair, and compares that DataPair's OutputValue. An element that
            // is not a DataPair throws InvalidCastException.
            FrameworkUnitTestAssertion.Assert(object.Equals(((DataPair)((object[])returnData[0].OutputValue)[0]).OutputValue, false), "There should be \"false\"");
            FrameworkUnitTestAssertion.Assert(object.Equals(((DataPair)((object[])returnData[0].OutputValue)[1]).OutputValue, "text value"), "There should be \"text value\"");
            // object.Equals on boxed values needs both the type and the value to match. The output
            // must be a boxed int 0; a long 0 or a decimal 0 would not be equal.
            FrameworkUnitTestAssertion.Assert(object.Equals(((DataPair)((object[])returnData[0].OutputValue)[2]).OutputValue, 0), "There should be \"1001\"");
            // The m suffix makes the expected value a decimal. A double 100.1 in the output would
            // therefore fail this comparison.
            FrameworkUnitTestAssertion.Assert(object.Equals(((DataPair)((object[])returnData[0].OutputValue)[3]).OutputValue, 100.1m), "There should be \"100.1\" ");
        }
        /// <summary>
        /// Checks that a table with no input falls back to its default row, whose single output is
        /// a plain string value.
        /// </summary>
        public void DefaultReturnTruthTable()
        {
            string truthTableId = "662de4d8-3384-11e9-b474-000c292a5123";
            RuleExecutionService flowService = new RuleExecutionService();
            DataPair[] returnData = flowService.RunTruthTableForMultipleResults(currentContext, truthTableId);
            // Here the first result's OutputValue is compared directly, with no nested array,
            // because this table returns a scalar.
            FrameworkUnitTestAssertion.Assert(object.Equals(returnData[0].OutputValue, "string value"), "There should be \"string value\" by default");
        }
        /// <summary>
        /// Checks a table whose output column is a list. The list comes back as a Boolean array
        /// inside the first result's OutputValue.
        /// </summary>
        public void ReturnIsAList()
        {
            string truthTableId = "c8197d72-336e-11e9-b473-000c292a5123";
            RuleExecutionService flowService = new RuleExecutionService();
            DataPair[] returnData = flowService.RunTruthTableForMultipleResults(currentContext, truthTableId);
            // The direct cast to Boolean[] throws InvalidCastException if the list arrives in any
            // other form, such as object[]. Each of the four positions is then compared in order,
            // and the expected pattern is false, true, true, false.
            FrameworkUnitTestAssertion.Assert(object.Equals(((Boolean[])returnData[0].OutputValue)[0], false), "There should be \"false\"");
            FrameworkUnitTestAssertion.Assert(object.Equals(((Boolean[])returnData[0].OutputValue)[1], true), "There should be \"true\"");
            FrameworkUnitTestAssertion.Assert(object.Equals(((Boolean[])returnData[0].OutputValue)[2], true), "There should be \"true\"");
            FrameworkUnitTestAssertion.Assert(object.Equals(((Boolean[])returnData[0].OutputValue)[3], false), "There should be \"false\"");
        }
        /// <summary>
        /// Checks that an error raised inside a rule verb comes out of RunRule as an exception. Its
        /// message names the failing rule and the null argument.
        /// </summary>
        public void TruthTableThrowingError()
        {
            string truthTableId = "73813538-c0df-11ea-aa42-408d5c973c5c";
            // Only a Name input is supplied. The expected message shows that the Starts With rule
            // receives a null value when it runs.
            DataPair[] dataPairs = new DataPair[1] { new DataPair("Name", "John") };
            try
            {
                // DataRuleExecutionType.All is passed in every RunRule call in this class. The
                // tests count every matching row, not just the first.
                RuleReturnStructure[] resultData = TruthTableService.Instance.RunRule(currentContext, truthTableId, dataPairs, DataRuleExecutionType.All);
                // This line runs only if RunRule returns without throwing. The assertion records
                // that case as a failure.
                FrameworkUnitTestAssertion.AssertAlways($"An exception should be thrown when running rule with null value");
            }
            catch (Exception ex)
            {
                // The check uses Contains rather than equality, so extra text around this fragment
                // is allowed. Changing the rule name or the null-argument wording would still
                // break it.
                var expectedMessage = "Error running rule 'Starts With': Value cannot be null.";
                // Any exception lands here, including one raised by the assertion above. Its
                // message would not contain the expected fragment, so the test still fails.
                FrameworkUnitTestAssertion.Assert(ex.Message.Contains(expectedMessage), $"Wrong error messge is dispalyed when running rule with null value expected: "+expectedMessage+ " and getting: "+ex.Message);
            }
        }
        /// <summary>
        /// Checks a table of relative-date and between conditions. It runs once with a future date
        /// and once with a past date, and expects the same two rows, in the same order, both times.
        /// </summary>
        public void TestAfterDaysAndBetween()
        {
            string truthTableId = "3bfb5af0-bb83-11ea-aa37-408d5c973c5c";
            // The date is computed from DateTime.Now, so the input is always 14 days ahead of when
            // the test runs. The result does not depend on the calendar date.
            var scheduleDate = DateTime.Now.AddDays(14);
            var dataPair = new DataPair[]
            {
                new DataPair("Date", scheduleDate),
                new DataPair("BeforeOrAfterNow", RelativeDateEnum.InFuture),
                new DataPair("Bool", true),
                new DataPair("Number", 45)
            };
            // The inputs are matched to the table by name: Date, BeforeOrAfterNow, Bool and
            // Number. A renamed input in the stored table would stop it matching.
            var result = TruthTableService.Instance.RunRule(currentContext, truthTableId, dataPair, DataRuleExecutionType.All);
            // The count check also guards against a null result. Its failure message uses
            // result?.Length, so a null result shows an empty count instead of throwing while the
            // message is built.
            var isSuccess = result != null && result.Length == 2;
            FrameworkUnitTestAssertion.Assert(isSuccess, $"Fail: Rule output row count does not matched. Expected output count: 2 and Actual {result?.Length}");
            // The rows are read by position, so the order the rule returns them in matters. Here
            // the first matched row should carry one city and the second another.
            var ruleData01 = result[0].RuleData;
            var ruleData02 = result[1].RuleData;
            // Casting OutputValue straight to Boolean unboxes it. A null or non-bool value throws
            // instead of failing the assertion.
            FrameworkUnitTestAssertion.Assert(((Boolean)ruleData01[0].OutputValue), $"Result does not matched. Expected: ISMarried is 'true' and Actual: {((Boolean)ruleData01[0].OutputValue)}");
            // ToString is called on the output before comparing, so any output type whose text
            // equals the city name passes.
            FrameworkUnitTestAssertion.Assert(ruleData01[1].OutputValue.ToString() == "Manchester", $"Result does not matched. Expected: CityName 'Manchester' and Actual: {ruleData01[1].OutputValue}");
            FrameworkUnitTestAssertion.Assert(((Boolean)ruleData02[0].OutputValue), $"Result does not matched. Expected: ISMarried is 'true' and Actual: {((Boolean)ruleData02[0].OutputValue)}");
            FrameworkUnitTestAssertion.Assert(ruleData02[1].OutputValue.ToString() == "Alwar", $"Result does not matched. Expected: CityName 'Alwar' and Actual: {ruleData02[1].OutputValue}");
            // The second pass moves the date nine days into the past and switches BeforeOrAfterNow
            // to InPast. Bool and Number stay the same.
            scheduleDate = DateTime.Now.AddDays(-9);
            dataPair = new DataPair[]
            {
                new DataPair("Date", scheduleDate),
                new DataPair("BeforeOrAfterNow", RelativeDateEnum.InPast),
                new DataPair("Bool", true),
                new DataPair("Number", 45)
            };
            // The new input array replaces the old one, so nothing from the first pass carries
            // over into this call.
            result = TruthTableService.Instance.RunRule(currentContext, truthTableId, dataPair, DataRuleExecutionType.All);
            isSuccess = result != null && result.Length == 2;
            FrameworkUnitTestAssertion.Assert(isSuccess, $"Fail: Rule output row count does not matched. Expected output count: 2 and Actual {result?.Length}");
            ruleData01 = result[0].RuleData;
            ruleData02 = result[1].RuleData;
            FrameworkUnitTestAssertion.Assert(((Boolean)ruleData01[0].OutputValue), $"Result does not matched. Expected: ISMarried is 'true' and Actual: {((Boolean)ruleData01[0].OutputValue)}");
            FrameworkUnitTestAssertion.Assert(ruleData01[1].OutputValue.ToString() == "Manchester", $"Result does not matched. Expected: CityName 'Manchester' and Actual: {ruleData01[1].OutputValue}");
            FrameworkUnitTestAssertion.Assert(((Boolean)ruleData02[0].OutputValue), $"Result does not matched. Expected: ISMarried is 'true' and Actual: {((Boolean)ruleData02[0].OutputValue)}");
            FrameworkUnitTestAssertion.Assert(ruleData02[1].OutputValue.ToString() == "Alwar", $"Result does not matched. Expected: CityName 'Alwar' and Actual: {ruleData02[1].OutputValue}");
        }
        /// <summary>
        /// Checks a before-days condition combined with a number-equals condition. A date four days
        /// ahead and one twelve days back should both yield the same two rows when Number is 40.
        /// </summary>
        public void TestBeforeDaysAndNumberEquals()
        {
            string truthTableId = "7452c5be-bb8f-11ea-aa37-408d5c973c5c";
            // A date four days ahead paired with InFuture is the first case. The expected rows
            // differ from the after-days test because this is a different table.
            var scheduleDate = DateTime.Now.AddDays(4);
            var dataPair = new DataPair[]
            {
                new DataPair("Date", scheduleDate),
                new DataPair("BeforeOrAfterNow", RelativeDateEnum.InFuture),
                new DataPair("Bool", true),
                new DataPair("Number", 40)
            };
            var result = TruthTableService.Instance.RunRule(currentContext, truthTableId, dataPair, DataRuleExecutionType.All);
            var isSuccess = result != null && result.Length == 2;
            FrameworkUnitTestAssertion.Assert(isSuccess, $"Fail: Rule output row count does not matched. Expected output count: 2 and Actual {result?.Length}");
            var ruleData01 = result[0].RuleData;
            var ruleData02 = result[1].RuleData;
            FrameworkUnitTestAssertion.Assert(((Boolean)ruleData01[0].OutputValue), $"Result does not matched. Expected: ISMarried is 'true' and Actual: {((Boolean)ruleData01[0].OutputValue)}");
            FrameworkUnitTestAssertion.Assert(ruleData01[1].OutputValue.ToString() == "Miami", $"Result does not matched. Expected: CityName 'Miami' and Actual: {ruleData01[1].OutputValue}");
            FrameworkUnitTestAssertion.Assert(((Boolean)ruleData02[0].OutputValue),$"Result does not matched. Expected: ISMarried is 'true' and Actual: {((Boolean)ruleData02[0].OutputValue)}");
            FrameworkUnitTestAssertion.Assert(ruleData02[1].OutputValue.ToString() == "Manchester", $"Result does not matched. Expected: CityName 'Manchester' and Actual: {ruleData02[1].OutputValue}");
            // The past case goes twelve days back with InPast, keeping Number at 40. The two
            // expected rows stay the same as in the future case.
            scheduleDate = DateTime.Now.AddDays(-12);
            dataPair = new DataPair[]
            {
                new DataPair("Date", scheduleDate),
                new DataPair("BeforeOrAfterNow", RelativeDateEnum.InPast),
                new DataPair("Bool", true),
                new DataPair("Number", 40)
            };
            result = TruthTableService.Instance.RunRule(currentContext, truthTableId, dataPair, DataRuleExecutionType.All);
            isSuccess = result != null && result.Length == 2;
            FrameworkUnitTestAssertion.Assert(isSuccess, $"Fail: Rule output row count does not matched. Expected output count: 2 and Actual {result?.Length}");
            ruleData01 = result[0].RuleData;
            ruleData02 = result[1].RuleData;
            FrameworkUnitTestAssertion.Assert(((Boolean)ruleData01[0].OutputValue), $"Result does not matched. Expected: ISMarried is 'true' and Actual: {((Boolean)ruleData01[0].OutputValue)}");
            FrameworkUnitTestAssertion.Assert(ruleData01[1].OutputValue.ToString() == "Miami", $"Result does not matched. Expected: CityName 'Miami' and Actual: {ruleData01[1].OutputValue}");
            FrameworkUnitTestAssertion.Assert(((Boolean)ruleData02[0].OutputValue), $"Result does not matched. Expected: ISMarried is 'true' and Actual: {((Boolean)ruleData02[0].OutputValue)}");
            FrameworkUnitTestAssertion.Assert(ruleData02[1].OutputValue.ToString() == "Manchester", $"Result does not matched. Expected: CityName 'Manchester' and Actual: {ruleData02[1].OutputValue}");
        }
        /// <summary>
        /// Checks a date-greater-than condition with a whole-number equals condition. Moving the
        /// fixed date earlier cuts the matches from three rows to one.
        /// </summary>
        public void TestDateGreaterThanAndNumberEqualsWithoutDecimal()
        {
            string truthTableId = "caa2940a-bb92-11ea-aa37-408d5c973c5c";
            // A fixed date is used here instead of one based on Now, so the outcome depends only
            // on the table's stored boundary dates.
            var date = new DateTime(2020, 08, 03);
            var dataPair = new DataPair[]
            {
                new DataPair("Date", date),
                new DataPair("Number", 56)
            };
            var result = TruthTableService.Instance.RunRule(currentContext, truthTableId, dataPair, DataRuleExecutionType.All);
            // Three rows are expected, and their order is fixed by the three indexed reads that
            // follow.
            var isSuccess = result != null && result.Length == 3;
            FrameworkUnitTestAssertion.Assert(isSuccess, $"Fail: Rule output row count does not matched. Expected output count: 3 and Actual {result?.Length}");
            var ruleData01 = result[0].RuleData;
            var ruleData02 = result[1].RuleData;
            var ruleData03 = result[2].RuleData;
            FrameworkUnitTestAssertion.Assert(((Boolean)ruleData01[0].OutputValue), $"Result does not matched. Expected: ISMarried is 'true' and Actual: {((Boolean)ruleData01[0].OutputValue)}");
            FrameworkUnitTestAssertion.Assert(ruleData01[1].OutputValue.ToString() == "Miami", $"Result does not matched. Expected: CityName 'Miami' and Actual: {ruleData01[1].OutputValue}");
            FrameworkUnitTestAssertion.Assert(((Boolean)ruleData02[0].OutputValue), $"Result does not matched. Expected: ISMarried is 'true' and Actual: {((Boolean)ruleData02[0].OutputValue)}");
            FrameworkUnitTestAssertion.Assert(ruleData02[1].OutputValue.ToString() == "Manchester", $"Result does not matched. Expected: CityName Manchester and Actual: {ruleData02[1].OutputValue}");
            FrameworkUnitTestAssertion.Assert(((Boolean)ruleData03[0].OutputValue), $"Result does not matched. Expected: ISMarried is 'true' and Actual: {((Boolean)ruleData03[0].OutputValue)}");
            FrameworkUnitTestAssertion.Assert(ruleData03[1].OutputValue.ToString() == "Alwar", $"Result does not matched. Expected: CityName 'Alwar' and Actual: {ruleData03[1].OutputValue}");
            // The date moves to an earlier month in the same year with the same Number of 56. This
            // is expected to drop the two rows whose date condition no longer holds.
            date = new DateTime(2020, 04, 03);
            dataPair = new DataPair[]
            {
                new DataPair("Date", date),
                new DataPair("Number", 56)
            };
            result = TruthTableService.Instance.RunRule(currentContext, truthTableId, dataPair, DataRuleExecutionType.All);
            // Only one row remains, and it is the one that was third in the earlier result.
            isSuccess = result != null && result.Length == 1;
            FrameworkUnitTestAssertion.Assert(isSuccess, $"Fail: Rule output row count does not matched. Expected output count: 1 and Actual {result?.Length}");
            ruleData01 = result[0].RuleData;
            FrameworkUnitTestAssertion.Assert(((Boolean)ruleData01[0].OutputValue), $"Result does not matched. Expected: ISMarried is 'true' and Actual: {((Boolean)ruleData01[0].OutputValue)}");
            FrameworkUnitTestAssertion.Assert(ruleData01[1].OutputValue.ToString() == "Alwar", $"Result does not matched. Expected: CityName 'Alwar' and Actual: {ruleData01[1].OutputValue}");
        }
        /// <summary>
        /// Checks a greater-than-or-equal date condition with a greater-than number condition,
        /// using a single input set. All three rows are expected to match in a set order.
        /// </summary>
        public void TestDateGreaterThanOrEqualsToAndNumberGreaterThan()
        {
            string truthTableId = "328dc54f-bb98-11ea-aa37-408d5c973c5c";
            var date = new DateTime(2020, 12, 01);
            var dataPair = new DataPair[]
            {
                new DataPair("Date", date),
                new DataPair("Number", 87)
            };
            var result = TruthTableService.Instance.RunRule(currentContext, truthTableId, dataPair, DataRuleExecutionType.All);
            var isSuccess = result != null && result.Length == 3;
            FrameworkUnitTestAssertion.Assert(isSuccess, $"Fail: Rule output row count does not matched. Expected output count: 3 and Actual {result?.Length}");
            var ruleData01 = result[0].RuleData;
            var ruleData02 = result[1].RuleData;
            var ruleData03 = result[2].RuleData;
            FrameworkUnitTestAssertion.Assert(((Boolean)ruleData01[0].OutputValue), $"Result does not matched. Expected: ISMarried is 'true' and Actual: {((Boolean)ruleData01[0].OutputValue)}");
            FrameworkUnitTestAssertion.Assert(ruleData01[1].OutputValue.ToString() == "Miami", $"Result does not matched. Expected: CityName 'Miami' and Actual: {ruleData01[1].OutputValue}");
            FrameworkUnitTestAssertion.Assert(((Boolean)ruleData02[0].OutputValue), $"Result does not matched. Expected: ISMarried is 'true' and Actual: {((Boolean)ruleData02[0].OutputValue)}");
            FrameworkUnitTestAssertion.Assert(ruleData02[1].OutputValue.ToString() == "Manchester", $"Result does not matched. Expected: CityName Manchester and Actual: {ruleData02[1].OutputValue}");
            FrameworkUnitTestAssertion.Assert(((Boolean)ruleData03[0].OutputValue), $"Result does not matched. Expected: ISMarried is 'true' and Actual: {((Boolean)ruleData03[0].OutputValue)}");
            FrameworkUnitTestAssertion.Assert(ruleData03[1].OutputValue.ToString() == "Alwar", $"Result does not matched. Expected: CityName 'Alwar' and Actual: {ruleData03[1].OutputValue}");
        }
        /// <summary>
        /// Checks a date time-span condition with a percent-based greater-than condition on Number.
        /// Exactly one row is expected for these inputs.
        /// </summary>
        public void TestDateInTimeSpanAndNumberGreaterThanInPercents()
        {
            string truthTableId = "8fd6e901-bb99-11ea-aa37-408d5c973c5c";
            var date = new DateTime(2020, 06, 27);
            var dataPair = new DataPair[]
            {
                new DataPair("Date", date),
                new DataPair("Number", 25)
            };
            var result = TruthTableService.Instance.RunRule(currentContext, truthTableId, dataPair, DataRuleExecutionType.All);
            // The exact count of one also proves that no other row matched. A looser table would
            // fail here before the values are checked.
            var isSuccess = result != null && result.Length == 1;
            FrameworkUnitTestAssertion.Assert(isSuccess, $"Fail: Rule output row count does not matched. Expected output count: 1 and Actual {result?.Length}");
            var ruleData01 = result[0].RuleData;
            FrameworkUnitTestAssertion.Assert(((Boolean)ruleData01[0].OutputValue), $"Result does not matched. Expected: ISMarried is 'true' and Actual: {((Boolean)ruleData01[0].OutputValue)}");
            FrameworkUnitTestAssertion.Assert(ruleData01[1].OutputValue.ToString() == "Manchester", $"Result does not matched. Expected: CityName 'Manchester' and Actual: {ruleData01[1].OutputValue}");
        }
        /// <summary>
        /// Checks a date-between condition with a greater-than-or-equal number condition. A fixed
        /// date and a Number of 25 are expected to match one row.
        /// </summary>
        public void TestDateIsBetweenAndNumberGreaterOrEqualsTo()
        {
            string truthTableId = "bc1c4d30-bb9d-11ea-aa37-408d5c973c5c";
            var date = new DateTime(2018, 06, 27);
            var dataPair = new DataPair[]
            {
                new DataPair("Date", date),
                new DataPair("Number", 25)
            };
            var result = TruthTableService.Instance.RunRule(currentContext, truthTableId, dataPair, DataRuleExecutionType.All);
            var isSuccess = result != null && result.Length == 1;
            FrameworkUnitTestAssertion.Assert(isSuccess, $"Fail: Rule output row count does not matched. Expected output count: 1 and Actual {result?.Length}");
            var ruleData01 = result[0].RuleData;
            FrameworkUnitTestAssertion.Assert(((Boolean)ruleData01[0].OutputValue), $"Result does not matched. Expected: ISMarried is 'true' and Actual: {((Boolean)ruleData01[0].OutputValue)}");
            FrameworkUnitTestAssertion.Assert(ruleData01[1].OutputValue.ToString() == "Miami", $"Result does not matched. Expected: CityName 'Miami' and Actual: {ruleData01[1].OutputValue}");
        }
        /// <summary>
        /// Checks a now-between date condition with an is-even number condition. A Number of 24 is
        /// even, so the single expected row depends on that check passing.
        /// </summary>
        public void TestDateIsNowBetweenAndNumberIsEven()
        {
            string truthTableId = "4f705b07-bba6-11ea-aa37-408d5c973c5c";
            var date = new DateTime(2018, 06, 27);
            var dataPair = new DataPair[]
            {
                new DataPair("Date", date),
                new DataPair("Number", 24)
            };
            var result = TruthTableService.Instance.RunRule(currentContext, truthTableId, dataPair, DataRuleExecutionType.All);
            var isSuccess = result != null && result.Length == 1;
            FrameworkUnitTestAssertion.Assert(isSuccess, $"Fail: Rule output row count does not matched. Expected output count: 1 and Actual {result?.Length}");
            var ruleData01 = result[0].RuleData;
            FrameworkUnitTestAssertion.Assert(((Boolean)ruleData01[0].OutputValue), $"Result does not matched. Expected: ISMarried is 'true' and Actual: {((Boolean)ruleData01[0].OutputValue)}");
            FrameworkUnitTestAssertion.Assert(ruleData01[1].OutputValue.ToString() == "Miami", $"Result does not matched. Expected: CityName 'Miami' and Actual: {ruleData01[1].OutputValue}");
        }
        /// <summary>
        /// Checks a same-day date condition with a less-than number condition. A Number of 55 and a
        /// fixed date are expected to match one row.
        /// </summary>
        public void TestDateIsSameDayAndNumberIsLessThan()
        {
            string truthTableId = "06ab3d9c-bc27-11ea-aa38-408d5c973c5c";
            var date = new DateTime(2020, 07, 02);
            var dataPair = new DataPair[]
            {
                new DataPair("Date", date),
                new DataPair("Number", 55)
            };
            var result = TruthTableService.Instance.RunRule(currentContext, truthTableId, dataPair, DataRuleExecutionType.All);
            var isSuccess = result != null && result.Length == 1;
            FrameworkUnitTestAssertion.Assert(isSuccess, $"Fail: Rule output row count does not matched. Expected output count: 1 and Actual {result?.Length}");
            var ruleData01 = result[0].RuleData;
            FrameworkUnitTestAssertion.Assert(((Boolean)ruleData01[0].OutputValue), $"Result does not matched. Expected: ISMarried is 'true' and Actual: {((Boolean)ruleData01[0].OutputValue)}");
            FrameworkUnitTestAssertion.Assert(ruleData01[1].OutputValue.ToString() == "Miami", $"Result does not matched. Expected: CityName 'Miami' and Actual: {ruleData01[1].OutputValue}");
        }
        /// <summary>
        /// Checks an is-specified date condition with a less-than-or-equal number condition. It
        /// uses the same inputs as the same-day test but a different table.
        /// </summary>
        public void TestDateIsSpecifiedAndNumberIsLessThanOrEqualsTo()
        {
            string truthTableId = "7c84182e-bc28-11ea-aa38-408d5c973c5c";
            var date = new DateTime(2020, 07, 02);
            var dataPair = new DataPair[]
            {
                new DataPair("Date", date),
                new DataPair("Number", 55)
            };
            var result = TruthTableService.Instance.RunRule(currentContext, truthTableId, dataPair, DataRuleExecutionType.All);
            var isSuccess = result != null && result.Length == 1;
            FrameworkUnitTestAssertion.Assert(isSuccess, $"Fail: Rule output row count does not matched. Expected output count: 1 and Actual {result?.Length}");
            var ruleData01 = result[0].RuleData;
            FrameworkUnitTestAssertion.Assert(((Boolean)ruleData01[0].OutputValue), $"Result does not matched. Expected: ISMarried is 'true' and Actual: {((Boolean)ruleData01[0].OutputValue)}");
            FrameworkUnitTestAssertion.Assert(ruleData01[1].OutputValue.ToString() == "Miami", $"Result does not matched. Expected: CityName 'Miami' and Actual: {ruleData01[1].OutputValue}");
        }
        public void TestDateLessThanOrEqualsToAndNumberIsLessThanInPercents()
        {
            string truthTableId = "757489b6-bc29-11ea-aa38-408d5c973c5c";
            var date = new DateTime(2018, 07, 02);
            // The literal 08 is just the int 8 in C#, since a leading zero does not make it octal.
            // The percent-based less-than condition therefore sees the value 8.
            var dataPair = new DataPair[]
            {
                new DataPair("Date", date),
                new DataPair("Number", 08)
            };
            var result = TruthTableService.Instance.RunRule(currentContext, truthTableId, dataPair, DataRuleExecutionType.All);
            var isSuccess = result != null && result.Length == 1;
            FrameworkUnitTestAssertion.Assert(isSuccess, $"Fail: Rule output row count does not matched. Expected output count: 1 and Actual {result?.Length}");
            var ruleData01 = result[0].RuleData;
            FrameworkUnitTestAssertion.Assert(((Boolean)ruleData01[0].OutputValue), $"Result does not matched. Expected: ISMarried is 'true' and Actual: {((Boolean)ruleData01[0].OutputValue)}");
            FrameworkUnitTestAssertion.Assert(ruleData01[1].OutputValue.ToString() == "Miami", $"Result does not matched. Expected: CityName 'Miami' and Actual: {ruleData01[1].OutputValue}");
        }

        /// <summary>
        /// Checks the is-true and is-false verbs on two Boolean inputs. It tries three input
        /// combinations, and only the one with both inputs true gives a true output.
        /// </summary>
        public void TestIsTrueAndIsFalseVerb()
        {
            string truthTableId = "bb70aafb-03ef-11eb-aa65-408d5c973c5c";
            var dataPair = new DataPair[]
            {
                new DataPair("IsAlive", true),
                new DataPair("isMarried", true)
            };
            // With both inputs true, one row matches and its first output must be true.
            var result = TruthTableService.Instance.RunRule(currentContext, truthTableId, dataPair, DataRuleExecutionType.All);
            var isSuccess = result != null && result.Length == 1;
            FrameworkUnitTestAssertion.Assert(isSuccess, $"Fail: Rule output row count does not matched. Expected output count: 1 and Actual {result?.Length}");
            var ruleData01 = result[0].RuleData;
            FrameworkUnitTestAssertion.Assert(((Boolean)ruleData01[0].OutputValue), $"Result does not matched. Expected: ISMarried is 'true' and Actual: {((Boolean)ruleData01[0].OutputValue)}");
            // Setting IsAlive to false while isMarried stays true still returns exactly one row.
            // That row's first output is now expected to be false, so a row still matches and the
            // table sets the value instead of dropping it.
            dataPair = new DataPair[]
            {
                new DataPair("IsAlive", false),
                new DataPair("isMarried", true)
            };
            result = TruthTableService.Instance.RunRule(currentContext, truthTableId, dataPair, DataRuleExecutionType.All);
            isSuccess = result != null && result.Length == 1;
            FrameworkUnitTestAssertion.Assert(isSuccess, $"Fail: Rule output row count does not matched. Expected output count: 1 and Actual {result?.Length}");
            ruleData01 = result[0].RuleData;
            // The assertion is negated, so it passes only when the unboxed output is false.
            FrameworkUnitTestAssertion.Assert(!((Boolean)ruleData01[0].OutputValue), $"Result does not matched. Expected: ISMarried is 'false' and Actual: {((Boolean)ruleData01[0].OutputValue)}");
            // The third combination flips the inputs the other way. Its single row's output is
            // also expected to be false.
            dataPair = new DataPair[]
            {
                new DataPair("IsAlive", true),
                new DataPair("isMarried", false)
            };
            result = TruthTableService.Instance.RunRule(currentContext, truthTableId, dataPair, DataRuleExecutionType.All);
            isSuccess = result != null && result.Length == 1;
            FrameworkUnitTestAssertion.Assert(isSuccess, $"Fail: Rule output row count does not matched. Expected output count: 1 and Actual {result?.Length}");
            ruleData01 = result[0].RuleData;
            FrameworkUnitTestAssertion.Assert(!((Boolean)ruleData01[0].OutputValue), $"Result does not matched. Expected: ISMarried is 'false' and Actual: {((Boolean)ruleData01[0].OutputValue)}");
        }
        /// <summary>
        /// Checks a truth table reached through a synchronous flow run instead of the rule service.
        /// It runs the flow twice with different inputs to show that the output follows the input
        /// each time.
        /// </summary>
        public void RunsTruthTableWithSingleOutput()
        {
            // This is a flow ID, not a truth table ID. It is passed to FlowExecutionService, not
            // to TruthTableService.
            var flowId = "ad88dc6a-3630-11eb-aaa6-f8633fd1a537";
            // The DataPair is built with an object initializer that sets Name and OutputValue. The
            // name input must match the flow's input name.
            DataPair[] inputDataPairs = new DataPair[1]
            {
                new DataPair()
                {
                    Name = "input",
                    OutputValue = "alex"
                }
            };
            // The context is fetched fresh here through UserContextHolder.GetCurrent() instead of
            // reading the shared field.
            FlowCompletedInstruction result = FlowExecutionService.Instance.RunSyncFlowWithData(UserContextHolder.GetCurrent(), flowId, inputDataPairs);
            // The as cast yields null if the output is not a string array. Indexing it on the next
            // line would then throw NullReferenceException instead of failing the assertion.
            string[] outputValue = result.ResultData[0].OutputValue as string[];
            // The expected text is the input string with the word result and a space in front. The
            // single-output table still returns its value wrapped in a one-element array.
            FrameworkUnitTestAssertion.AssertEqual<string>(outputValue[0], "result alex");

            // The second input array is built separately so the two runs share no objects. A
            // matching result therefore shows the flow holds no state between calls.
            DataPair[] inputDataPairs1 = new DataPair[1]
            {
                new DataPair()
                {
                    Name = "input",
                    OutputValue = "oleg"
                }
            };
            // The same flow runs with the second input, and its first output must again be the
            // input with the same prefix.
            FlowCompletedInstruction result1 = FlowExecutionService.Instance.RunSyncFlowWithData(UserContextHolder.GetCurrent(), flowId, inputDataPairs1);
            string[] outputValue1 = result1.ResultData[0].OutputValue as string[];
            FrameworkUnitTestAssertion.AssertEqual<string>(outputValue1[0], "result oleg");
        }
    }
}
