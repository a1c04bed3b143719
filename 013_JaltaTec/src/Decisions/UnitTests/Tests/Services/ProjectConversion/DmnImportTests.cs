/*
 * Tests DMN decision-table import by reading DMN XML files whose paths are held on DmnParserTests
 * and turning them into stored rule tables through ProjectConversionService. Every test goes
 * through ImportRuleTablesFromDmn, which loads each imported table as a Rule and passes the array
 * to the test's delegate. Once the delegate returns or throws, it deletes every registration it
 * fetched. Structural tests check the name, the input and output data, the row count and the kind
 * of rule step built for each cell. Execution tests feed DataPair inputs to
 * TruthTableEngine.RunTruthTable and compare the returned output strings by index. Each test
 * imports its own copy of the file and removes it afterwards, so no rule state is carried from one
 * test to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JaltaTec.UnitTests.Tests.Design.Rule;
using JaltaTec.UnitTests.Tests.Services.ProjectConversion;
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.RuleTable;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Flow.Service.TruthTable;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace Decisions.UnitTests.Tests.Services.ProjectConversion
{
    /// <summary>
    /// Test class picked up by the framework runner under the given category; each public
    /// parameterless method is a test case built on the two import helpers below.
    /// </summary>
    [FrameworkUnitTestCategory("Project Conversion")]
    public class DmnImportTests : IUnitTest
    {
        /// <summary>
        /// Reads the DMN file as text, imports it, loads every resulting table as a Rule in the
        /// order the import service returned them, and runs the test delegate on that array.
        /// Cleanup lives in the finally block, so a failing assertion inside the delegate still
        /// removes the stored tables.
        /// </summary>
        private void ImportRuleTablesFromDmn(string filePath, Action<Rule[]> testDelegate)
        {
            // Filled one registration at a time inside the loop, so if loading a later table
            // throws, the registrations already fetched are still deleted in the finally block.
            var savedRules = new List<ElementRegistration>();
            try
            {
                // The whole file is read into memory at once because the import service takes the
                // XML as a string rather than as a path or stream.
                var clearText = File.ReadAllText(filePath);

                // Every test in this class uses the same literal identifier as the second
                // argument, and the current user context is taken from the ambient holder. The
                // call returns stubs for the stored tables, not the rules themselves.
                var importedRuleTables = ProjectConversionService.Instance.ImportRuleTablesFromDmn(UserContextHolder.GetCurrent(), "e210621f-52d4-11e4-ac01-80393ac54958", clearText);

                var importedRules = new List<Rule>();

                // Each stub is resolved to its registration first, because the registration is
                // what gets deleted later and also what yields the Rule object.
                foreach (var ruleTableStub in importedRuleTables)
                {
                    var ruleRegistration = ElementRegistrationUtils.Fetch(ruleTableStub, false, false);
                    savedRules.Add(ruleRegistration);
                    // The loaded Rule is what the tests assert on; its position in the list
                    // follows the order of the stubs returned by the import.
                    var rule = ruleRegistration.GetObject<Rule>(true);
                    importedRules.Add(rule);
                }

                // The delegate runs inside the try, so any exception from an assertion propagates
                // to the caller only after the finally block has deleted the imported tables.
                testDelegate.Invoke(importedRules.ToArray());
            }
            finally
            {
                // The null-conditional call skips any registration that Fetch returned as null
                // instead of throwing while cleaning up.
                foreach (var rule in savedRules)
                    rule?.Delete();
            }
        }

        /// <summary>
        /// Convenience wrapper for files holding a single decision table: it passes only element 0
        /// of the imported array to the delegate and ignores any further tables. An import that
        /// yields no tables makes the index access throw inside the delegate.
        /// </summary>
        private void ImportRuleTableFromDmn(string filePath, Action<Rule> testDelegate)
        {
            ImportRuleTablesFromDmn(filePath, (importedTable) =>
            {
                testDelegate.Invoke(importedTable[0]);
            });
        }

        /// <summary>
        /// Imports the dish decision table and checks its shape cell by cell: two inputs, one
        /// string output, six rows, and the rule-step type and argument values built for each
        /// condition cell.
        /// </summary>
        public void ImportFromDishDmn()
        {
            ImportRuleTableFromDmn(DmnParserTests.DISH_XML_PATH, (rule) =>
            {
                // The null check comes first because every later assertion dereferences the rule.
                FrameworkUnitTestAssertion.AssertNotNull(rule, "Rule is null");

                FrameworkUnitTestAssertion.Assert(rule.Name == "Dish", "Rule name is wrong");
                // Two inputs are expected, so each of the first five rows must produce one step
                // per input column.
                FrameworkUnitTestAssertion.Assert(rule.InputData.Length == 2, "Rule must have 2 inputs");
                RuleAssertion.AssertBehavior(rule, typeof(RuleTableBehavior));

                // Six rows, which matches the six output constants and the six row arrays read
                // below.
                FrameworkUnitTestAssertion.Assert(TruthTableHelper.GetRowCount(rule) == 6, "Row count must be 6");

                // The season column is expected as a non-nullable string and the guest count as a
                // non-nullable int, so the import must map the DMN column types onto these CLR
                // types.
                var expectedInputDataArray = new DataDescription[]
                {
                    new DataDescription(typeof(string), "season", false) { CanBeNull = false },
                    new DataDescription(typeof(int), "guestCount", false) { CanBeNull = false }
                };

                // The expected descriptions are given in column order, the same order in which the
                // per-row step arrays are indexed below.
                RuleAssertion.AssertInputData(rule, expectedInputDataArray);
                RuleAssertion.AssertOutputData(rule, new DataDescription[]
                {
                    new DataDescription(typeof(string), "desiredDish", false) { CanBeNull = false }
                });

                RuleTableHeaderDisplayData[] headerDataArray = RuleTableService.Instance.GetHeaders(UserContextHolder.GetCurrent(), rule.Id);

                // The output value of each row is looked up by row index and by the output name
                // passed here; the six strings are checked in row order.
                var dishRow1 = TruthTableHelper.GetOutputConstantValue(rule, 0, "Dish");
                FrameworkUnitTestAssertion.AssertEqual(dishRow1, "Spareribs", null);

                var dishRow2 = TruthTableHelper.GetOutputConstantValue(rule, 1, "Dish");
                FrameworkUnitTestAssertion.AssertEqual(dishRow2, "Roastbeef", null);

                var dishRow3 = TruthTableHelper.GetOutputConstantValue(rule, 2, "Dish");
                FrameworkUnitTestAssertion.AssertEqual(dishRow3, "Dry Aged Gourmet Steak", null);

                var dishRow4 = TruthTableHelper.GetOutputConstantValue(rule, 3, "Dish");
                FrameworkUnitTestAssertion.AssertEqual(dishRow4, "Steak", null);

                var dishRow5 = TruthTableHelper.GetOutputConstantValue(rule, 4, "Dish");
                FrameworkUnitTestAssertion.AssertEqual(dishRow5, "Stew", null);

                var dishRow6 = TruthTableHelper.GetOutputConstantValue(rule, 5, "Dish");
                FrameworkUnitTestAssertion.AssertEqual(dishRow6, "Light Salad and a nice Steak", null);

                // Each GetRulesAtRow array holds one step per non-empty condition cell in that
                // row, which is why row 5 is later checked to contain a single step.
                var rowFirstRule = TruthTableHelper.GetRowByIndex(rule, 0, true);
                RuleStep[] firstRow = TruthTableHelper.GetRulesAtRow(rule, 0);
                RuleStep[] secondRow = TruthTableHelper.GetRulesAtRow(rule, 1);
                RuleStep[] thirdRow = TruthTableHelper.GetRulesAtRow(rule, 2);
                RuleStep[] forthRow = TruthTableHelper.GetRulesAtRow(rule, 3);
                RuleStep[] fifthRow = TruthTableHelper.GetRulesAtRow(rule, 4);
                RuleStep[] sexRow = TruthTableHelper.GetRulesAtRow(rule, 5);

                //Row 0
                RuleAssertion.AssertRuleStepWithInputValues(firstRow[0], typeof(EqualsRuleStep), "season", new object[] { "Fall" });
                // The guest-count comparison in this row is built as a method-invocation step
                // whose only argument is the decimal 8, not an int, so the asserted values use the
                // m suffix.
                RuleAssertion.AssertRuleStepWithInputValues(firstRow[1], typeof(InvokeMethodRuleStep), "guestCount", new object[] { 8m } );
                //Row 1
                RuleAssertion.AssertRuleStepWithInputValues(secondRow[0], typeof(EqualsRuleStep), "season", new object[] { "Winter" });
                RuleAssertion.AssertRuleStepWithInputValues(secondRow[1], typeof(InvokeMethodRuleStep), "guestCount", new object[] { 8m });
                //Row 2
                RuleAssertion.AssertRuleStepWithInputValues(thirdRow[0], typeof(EqualsRuleStep), "season", new object[] { "Spring" });
                RuleAssertion.AssertRuleStepWithInputValues(thirdRow[1], typeof(InvokeMethodRuleStep), "guestCount", new object[] { 4m });
                //Row 3
                RuleAssertion.AssertRuleStepWithInputValues(forthRow[0], typeof(EqualsRuleStep), "season", new object[] { "Spring" });
                // A range cell becomes a NumberBetweenRule2 step whose asserted arguments are 8
                // then 5 as decimals, with both ends of the range included.
                RuleAssertion.AssertRuleStepWithInputValues(forthRow[1], typeof(NumberBetweenRule2), "guestCount", new object[] { 8m, 5m, BoundaryIncluding.Both });
                //Row 4
                RuleAssertion.AssertRuleStepWithInputValues(fifthRow[0], typeof(StringIsInListRuleStep), "season", new object[] { new string[] { "Fall", "Winter", "Spring" } });
                // The season cell in this row lists three values and is expected to become one
                // StringIsInListRuleStep carrying the whole array rather than three separate
                // steps.
                RuleAssertion.AssertRuleStepWithInputValues(fifthRow[1], typeof(InvokeMethodRuleStep), "guestCount", new object[] { 8m });
                //Row 5
                FrameworkUnitTestAssertion.AssertEqual(sexRow.Length, 1, null);
                // Only the season condition is present in this row, which is why the length check
                // before it expects one step.
                RuleAssertion.AssertRuleStepWithInputValues(sexRow[0], typeof(EqualsRuleStep), "season", new object[] { "Summer" });

                // The rule's first top-level step is expected to be an AllGroupStep; the second
                // argument of AssertRuleStep is null here.
                RuleStep[] steps = rule.Steps;
                RuleAssertion.AssertRuleStep(steps[0], typeof(AllGroupStep), null);
            });
        }

        /// <summary>
        /// Only checks that a DMN 1.0 file imports into a non-null rule; an exception from the
        /// import also fails the test.
        /// </summary>
        public void ImportDmnV1_0()
        {
            ImportRuleTableFromDmn(DmnParserTests.DMN_V1_0, (rule) =>
            {
                FrameworkUnitTestAssertion.AssertNotNull(rule, "Rule is null");
            });
        }

        /// <summary>
        /// Import smoke test for a DMN 1.1 file; it only requires a non-null first rule.
        /// </summary>
        public void ImportDmnV1_1()
        {
            ImportRuleTableFromDmn(DmnParserTests.DMN_V1_1, (rule) =>
            {
                FrameworkUnitTestAssertion.AssertNotNull(rule, "Rule is null");
            });
        }

        /// <summary>
        /// Import smoke test for the second DMN 1.1 sample file, checked the same way as the first.
        /// </summary>
        public void ImportDmnV1_1_old()
        {
            ImportRuleTableFromDmn(DmnParserTests.DMN_V1_1_OLD, (rule) =>
            {
                FrameworkUnitTestAssertion.AssertNotNull(rule, "Rule is null");
            });
        }

        /// <summary>
        /// Imports a DMN 1.2 table with three inputs and seventeen rows and checks the first two
        /// rows and the last one in detail.
        /// </summary>
        public void ImportDmnV1_2()
        {
            ImportRuleTableFromDmn(DmnParserTests.DMN_V1_2, (rule) =>
            {
                FrameworkUnitTestAssertion.AssertNotNull(rule, "Rule is null");

                FrameworkUnitTestAssertion.Assert(rule.Name == "order food", "Rule name is wrong");
                FrameworkUnitTestAssertion.Assert(rule.InputData.Length == 3, "Rule must have 3 inputs");
                RuleAssertion.AssertBehavior(rule, typeof(RuleTableBehavior));

                // Seventeen rows, so row index 16 used below is the last one.
                FrameworkUnitTestAssertion.Assert(TruthTableHelper.GetRowCount(rule) == 17, "Row count must be 17");

                // All three inputs are expected as non-nullable, two of them as strings and the
                // third as double; the names must match the file's input labels exactly.
                var expectedInputDataArray = new DataDescription[]
                {
                    new DataDescription(typeof(string), "taste", false) { CanBeNull = false },
                    new DataDescription(typeof(string), "price", false) { CanBeNull = false },
                    new DataDescription(typeof(double), "spciness", false) { CanBeNull = false }
                };

                RuleAssertion.AssertInputData(rule, expectedInputDataArray);
                RuleAssertion.AssertOutputData(rule, new DataDescription[]
                {
                    new DataDescription(typeof(string), "Restaurant", false) { CanBeNull = false }
                });

                RuleTableHeaderDisplayData[] headerDataArray = RuleTableService.Instance.GetHeaders(UserContextHolder.GetCurrent(), rule.Id);

                // Output lookups are made by row index and by the output name "Restaurant"; only
                // rows 0, 1 and 16 are sampled.
                var dishRow1 = TruthTableHelper.GetOutputConstantValue(rule, 0, "Restaurant");
                FrameworkUnitTestAssertion.AssertEqual(dishRow1, "Mario's Pizza", null);

                var dishRow2 = TruthTableHelper.GetOutputConstantValue(rule, 1, "Restaurant");
                FrameworkUnitTestAssertion.AssertEqual(dishRow2, "Donnie's Spaghetteria", null);

                var dishRow17 = TruthTableHelper.GetOutputConstantValue(rule, 16, "Restaurant");
                FrameworkUnitTestAssertion.AssertEqual(dishRow17, "The Fast Hermes", null);

                var rowFirstRule = TruthTableHelper.GetRowByIndex(rule, 0, true);
                // Steps are indexed by input column, so index 0, 1 and 2 follow the order of the
                // expected input data above.
                RuleStep[] firstRow = TruthTableHelper.GetRulesAtRow(rule, 0);
                RuleStep[] secondRow = TruthTableHelper.GetRulesAtRow(rule, 1);
                RuleStep[] lastRow = TruthTableHelper.GetRulesAtRow(rule, 16);

                //Row 0
                RuleAssertion.AssertRuleStepWithInputValues(firstRow[0], typeof(InvokeExpressionRuleStep), "taste", new object[] {});
                // Every condition cell sampled in this table is expected as an
                // InvokeExpressionRuleStep with an empty asserted argument list, unlike the typed
                // comparison steps of the dish table.
                RuleAssertion.AssertRuleStepWithInputValues(firstRow[1], typeof(InvokeExpressionRuleStep), "price", new object[] { });
                RuleAssertion.AssertRuleStepWithInputValues(firstRow[2], typeof(InvokeExpressionRuleStep), "spciness", new object[] { });
                //Row 1
                RuleAssertion.AssertRuleStepWithInputValues(secondRow[0], typeof(InvokeExpressionRuleStep), "taste", new object[] { });
                RuleAssertion.AssertRuleStepWithInputValues(secondRow[1], typeof(InvokeExpressionRuleStep), "price", new object[] { });
                RuleAssertion.AssertRuleStepWithInputValues(secondRow[2], typeof(InvokeExpressionRuleStep), "spciness", new object[] { });
                //Row 16
                RuleAssertion.AssertRuleStepWithInputValues(lastRow[0], typeof(InvokeExpressionRuleStep), "taste", new object[] { });
                RuleAssertion.AssertRuleStepWithInputValues(lastRow[1], typeof(InvokeExpressionRuleStep), "price", new object[] { });
                RuleAssertion.AssertRuleStepWithInputValues(lastRow[2], typeof(InvokeExpressionRuleStep), "spciness", new object[] { });

                // As with the other tables, the root step must be an AllGroupStep.
                RuleStep[] steps = rule.Steps;
                RuleAssertion.AssertRuleStep(steps[0], typeof(AllGroupStep), null);
            });
        }

        /// <summary>
        /// Import smoke test for a DMN 1.3 file; it only requires a non-null first rule.
        /// </summary>
        public void ImportDmnV1_3()
        {
            ImportRuleTableFromDmn(DmnParserTests.DMN_V1_3, (rule) =>
            {
                FrameworkUnitTestAssertion.AssertNotNull(rule, "Rule is null");
            });
        }

        /// <summary>
        /// Expects the import of a file in an unsupported DMN version to be rejected with a
        /// BusinessRuleException. If the import succeeds instead, the delegate runs and its
        /// AssertAlways reports the missing exception.
        /// </summary>
        public void ImportDmnUnsupportedVersion()
        {
            // Declared outside the try so the lambda can capture it and assign the rule if the
            // import ever gets that far.
            Rule parsedRule = null;
            // A BusinessRuleException thrown by the import is swallowed by the empty catch below,
            // which counts as the passing outcome; any other exception type still escapes.
            try
            {
                ImportRuleTableFromDmn(DmnParserTests.DMN_UNSUPPORTED, (rule) =>
                {
                    parsedRule = rule;
                    // The delegate runs only after a successful import, so reaching this line
                    // means the expected failure did not occur.
                    FrameworkUnitTestAssertion.AssertAlways("The exception that the DMN file is invalid expected here");
                });

            }
            catch (BusinessRuleException)
            {
            }
        }

        /// <summary>
        /// Checks how DMN column types map onto CLR types: one input each of string, int, bool,
        /// long, double and DateTime.
        /// </summary>
        public void ImportTypeDmnTest()
        {
            ImportRuleTableFromDmn(DmnParserTests.DISH_TYPE_XML_PATH, (rule) =>
            {
                FrameworkUnitTestAssertion.AssertNotNull(rule, "Rule is null");

                FrameworkUnitTestAssertion.Assert(rule.Name == "Dish", "Rule name is wrong");
                FrameworkUnitTestAssertion.Assert(rule.InputData.Length == 6, "Rule must have 6 inputs");
                RuleAssertion.AssertBehavior(rule, typeof(RuleTableBehavior));

                // The expected types are listed in column order, so a change in the type mapping
                // or in column order fails this comparison.
                var expectedInputDataArray = new DataDescription[]
                {
                    new DataDescription(typeof(string), "stringValue", false) { CanBeNull = false },
                    new DataDescription(typeof(int), "integerValue", false) { CanBeNull = false },
                    new DataDescription(typeof(bool), "boolValue", false) { CanBeNull = false },
                    new DataDescription(typeof(long), "longValue", false) { CanBeNull = false },
                    new DataDescription(typeof(double), "doubleValue", false) { CanBeNull = false },
                    new DataDescription(typeof(DateTime), "dateValue", false) { CanBeNull = false }
                };

                RuleAssertion.AssertInputData(rule, expectedInputDataArray);
                RuleAssertion.AssertOutputData(rule, new DataDescription[]
                {
                    new DataDescription(typeof(string), "desiredDish", false) { CanBeNull = false }
                });

                // The table's root step must again be an AllGroupStep.
                RuleStep[] steps = rule.Steps;
                RuleAssertion.AssertRuleStep(steps[0], typeof(AllGroupStep), null);
            });
        }

        /// <summary>
        /// Checks how S-FEEL expressions in input cells are turned into rule steps, with exactly
        /// one step per row across twelve rows.
        /// </summary>
        public void ImportSfeelDmnTest()
        {
            ImportRuleTableFromDmn(DmnParserTests.DMN_SFEEL_XML_PATH, (rule) =>
            {
                FrameworkUnitTestAssertion.AssertNotNull(rule, "Rule is null");

                FrameworkUnitTestAssertion.Assert(rule.Name == "Beverages", "Rule name is wrong");
                FrameworkUnitTestAssertion.Assert(rule.InputData.Length == 2, "Rule must have 2 inputs");
                RuleAssertion.AssertBehavior(rule, typeof(RuleTableBehavior));

                var expectedInputDataArray = new DataDescription[]
                {
                    new DataDescription(typeof(string), "dish", false) { CanBeNull = false },
                    new DataDescription(typeof(int), "testIntValue", false) { CanBeNull = false }
                };

                RuleAssertion.AssertInputData(rule, expectedInputDataArray);
                RuleAssertion.AssertOutputData(rule, new DataDescription[]
                {
                    new DataDescription(typeof(string), "beverages", false) { CanBeNull = false }
                });

                RuleStep[] steps = rule.Steps;
                RuleAssertion.AssertRuleStep(steps[0], typeof(AllGroupStep), null);

                // Each row array is expected to hold exactly one step, since every row in this
                // file fills only one of the two input columns.
                RuleStep[] firstRow = TruthTableHelper.GetRulesAtRow(rule, 0);
                RuleStep[] secondRow = TruthTableHelper.GetRulesAtRow(rule, 1);
                RuleStep[] thirdRow = TruthTableHelper.GetRulesAtRow(rule, 2);
                RuleStep[] forthRow = TruthTableHelper.GetRulesAtRow(rule, 3);
                RuleStep[] fifthRow = TruthTableHelper.GetRulesAtRow(rule, 4);
                RuleStep[] sexRow = TruthTableHelper.GetRulesAtRow(rule, 5);
                RuleStep[] sevenRow = TruthTableHelper.GetRulesAtRow(rule, 6);
                RuleStep[] eightRow = TruthTableHelper.GetRulesAtRow(rule, 7);
                RuleStep[] nineRow = TruthTableHelper.GetRulesAtRow(rule, 8);
                RuleStep[] tenRow = TruthTableHelper.GetRulesAtRow(rule, 9);
                RuleStep[] elevenRow = TruthTableHelper.GetRulesAtRow(rule, 10);
                RuleStep[] twelveRow = TruthTableHelper.GetRulesAtRow(rule, 11);

                //Row 0
                FrameworkUnitTestAssertion.AssertEqual(firstRow.Length, 1, null);
                // A plain quoted string cell becomes an EqualsRuleStep whose single argument is
                // that string.
                RuleAssertion.AssertRuleStepWithInputValues(firstRow[0], typeof(EqualsRuleStep), "dish", new object[] { "Spareribs" });
                //Row 1
                FrameworkUnitTestAssertion.AssertEqual(secondRow.Length, 1, null);
                RuleAssertion.AssertRuleStepWithInputValues(secondRow[0], typeof(EqualsRuleStep), "dish", new object[] { "Stew" });
                //Row 2
                FrameworkUnitTestAssertion.AssertEqual(thirdRow.Length, 1, null);
                RuleAssertion.AssertRuleStepWithInputValues(thirdRow[0], typeof(EqualsRuleStep), "dish", new object[] { "Roastbeef" });
                //Row 3
                FrameworkUnitTestAssertion.AssertEqual(forthRow.Length, 1, null);
                // A comma-separated list of strings becomes one StringIsInListRuleStep whose
                // argument is the full string array, in the order the values appear.
                RuleAssertion.AssertRuleStepWithInputValues(forthRow[0], typeof(StringIsInListRuleStep), "dish", new object[] { new string[] { "Steak", "Dry Aged Gourmet Steak", "Light Salad and a nice Steak" } });
                //Row 4
                FrameworkUnitTestAssertion.AssertEqual(fifthRow.Length, 1, null);
                // A closed numeric range becomes NumberBetweenRule2 with the asserted arguments 4
                // then 1 as decimals and both bounds included.
                RuleAssertion.AssertRuleStepWithInputValues(fifthRow[0], typeof(NumberBetweenRule2), "testIntValue", new object[] { 4m, 1m, BoundaryIncluding.Both });
                //Row 5
                FrameworkUnitTestAssertion.AssertEqual(sexRow.Length, 1, null);
                // The same bounds as the previous row but with neither end included, so only the
                // boundary flag tells the open range apart from the closed one.
                RuleAssertion.AssertRuleStepWithInputValues(sexRow[0], typeof(NumberBetweenRule2), "testIntValue", new object[] { 4m, 1m, BoundaryIncluding.None });
                //Row 6
                FrameworkUnitTestAssertion.AssertEqual(sevenRow.Length, 1, null);
                // Single-sided numeric comparisons, such as the ones in the following rows, become
                // InvokeMethodRuleStep steps carrying the bound as a decimal: 1 here, then 100, 4
                // and 11.
                RuleAssertion.AssertRuleStepWithInputValues(sevenRow[0], typeof(InvokeMethodRuleStep), "testIntValue", new object[] { 1m });
                //Row 7
                FrameworkUnitTestAssertion.AssertEqual(eightRow.Length, 1, null);
                RuleAssertion.AssertRuleStepWithInputValues(eightRow[0], typeof(InvokeMethodRuleStep), "testIntValue", new object[] { 100m });
                //Row 8
                FrameworkUnitTestAssertion.AssertEqual(nineRow.Length, 1, null);
                RuleAssertion.AssertRuleStepWithInputValues(nineRow[0], typeof(InvokeMethodRuleStep), "testIntValue", new object[] { 4m });
                //Row 9
                FrameworkUnitTestAssertion.AssertEqual(tenRow.Length, 1, null);
                // This cell is expected to become an InvokeExpressionRuleStep with no asserted
                // arguments, unlike the typed comparison steps around it.
                RuleAssertion.AssertRuleStepWithInputValues(tenRow[0], typeof(InvokeExpressionRuleStep), "testIntValue", new object[] { });
                //Row 10
                FrameworkUnitTestAssertion.AssertEqual(elevenRow.Length, 1, null);
                // This equality is asserted with the int 10 rather than the decimal 10m used by
                // the comparison steps, so the expected argument type differs from the surrounding
                // rows.
                RuleAssertion.AssertRuleStepWithInputValues(elevenRow[0], typeof(EqualsRuleStep), "testIntValue", new object[] { 10 });
                //Row 11
                FrameworkUnitTestAssertion.AssertEqual(twelveRow.Length, 1, null);
                // The last checked row again becomes a method-invocation step with a decimal
                // bound, here 11.
                RuleAssertion.AssertRuleStepWithInputValues(twelveRow[0], typeof(InvokeMethodRuleStep), "testIntValue", new object[] { 11m });
            });
        }

        /// <summary>
        /// Runs the int decision table with the dish "Spareribs" and the value 1 and expects the
        /// outputs of each matching row, read by result index.
        /// </summary>
        public void RunIntRange()
        {
            ImportRuleTableFromDmn(DmnParserTests.DMN_INT_EXECUTION_XML_PATH, (rule) =>
            {
                FrameworkUnitTestAssertion.AssertNotNull(rule, "Rule is null");

                FrameworkUnitTestAssertion.Assert(rule.Name == "Beverages", "Rule name is wrong");
                FrameworkUnitTestAssertion.Assert(rule.InputData.Length == 2, "Rule must have 2 inputs");
                RuleAssertion.AssertBehavior(rule, typeof(RuleTableBehavior));

                var expectedInputDataArray = new DataDescription[]
                {
                    new DataDescription(typeof(string), "dish", false) { CanBeNull = false },
                    new DataDescription(typeof(int), "testIntValue", false) { CanBeNull = false }
                };

                RuleAssertion.AssertInputData(rule, expectedInputDataArray);
                RuleAssertion.AssertOutputData(rule, new DataDescription[]
                {
                    new DataDescription(typeof(string), "beverages", false) { CanBeNull = false }
                });

                // Inputs are passed by name, and the names must match the table's input data names
                // exactly.
                DataPair[] pairs =
                {
                    new DataPair("dish", "Spareribs"),
                    new DataPair("testIntValue", 1)
                };
                // The engine evaluates the rule with the given inputs and returns one result per
                // matching row; the assertions rely on that order.
                TruthTableResult[] result = TruthTableEngine.RunTruthTable(rule, pairs);

                // The first result comes from the row keyed on the dish value.
                FrameworkUnitTestAssertion.AssertEqual(result[0].Value.ToString(), "Aecht Schlenkerla Rauchbier");
                // The value 1 falls inside the closed range 1 to 4 and also satisfies the
                // at-most-11 condition, giving two more results whose output strings describe
                // their conditions.
                FrameworkUnitTestAssertion.AssertEqual(result[1].Value.ToString(), "1 <= int <= 4");
                FrameworkUnitTestAssertion.AssertEqual(result[2].Value.ToString(), "int <= 11");
            });
        }

        /// <summary>
        /// Runs the int table with 10 and an empty dish: 10 is at least 4, equal to 10 and at most
        /// 11, so three results are expected, and no dish row contributes because the empty string
        /// matches none of them.
        /// </summary>
        public void RunIntComparison()
        {
            ImportRuleTableFromDmn(DmnParserTests.DMN_INT_EXECUTION_XML_PATH, (rule) =>
            {
                DataPair[] pairs =
                {
                    new DataPair("dish", ""),
                    new DataPair("testIntValue", 10)
                };
                // The order of the three asserted results is the order the engine returns, so a
                // change to row order in the file changes these expectations.
                TruthTableResult[] result = TruthTableEngine.RunTruthTable(rule, pairs);

                FrameworkUnitTestAssertion.AssertEqual(result[0].Value.ToString(), "int >= 4");
                FrameworkUnitTestAssertion.AssertEqual(result[1].Value.ToString(), "int = 10");
                FrameworkUnitTestAssertion.AssertEqual(result[2].Value.ToString(), "int <= 11");
            });
        }

        /// <summary>
        /// With 110, only the rows for greater than 100 and at least 4 match; at most 11 no longer
        /// holds, so two results are checked.
        /// </summary>
        public void RunIntGreater()
        {
            ImportRuleTableFromDmn(DmnParserTests.DMN_INT_EXECUTION_XML_PATH, (rule) =>
            {
                DataPair[] pairs =
                {
                    new DataPair("dish", ""),
                    new DataPair("testIntValue", 110)
                };
                TruthTableResult[] result = TruthTableEngine.RunTruthTable(rule, pairs);

                // The first result is the stricter comparison, which comes before the at-least-4
                // row in the returned order.
                FrameworkUnitTestAssertion.AssertEqual(result[0].Value.ToString(), "int > 100");
                FrameworkUnitTestAssertion.AssertEqual(result[1].Value.ToString(), "int >= 4");
            });
        }

        /// <summary>
        /// With 0, the value is below 1 and at most 11, but the 1-to-4 range and the at-least-4 row
        /// do not match, so two results are checked.
        /// </summary>
        public void RunIntLess()
        {
            ImportRuleTableFromDmn(DmnParserTests.DMN_INT_EXECUTION_XML_PATH, (rule) =>
            {
                DataPair[] pairs =
                {
                    new DataPair("dish", ""),
                    new DataPair("testIntValue", 0)
                };
                TruthTableResult[] result = TruthTableEngine.RunTruthTable(rule, pairs);

                // These expectations confirm that the range row's lower bound of 1 is not met by
                // 0.
                FrameworkUnitTestAssertion.AssertEqual(result[0].Value.ToString(), "int < 1");
                FrameworkUnitTestAssertion.AssertEqual(result[1].Value.ToString(), "int <= 11");
            });
        }

        /// <summary>
        /// Same scenario as RunIntRange but against a table whose numeric input is typed long; the
        /// expected outputs use "long" in their text.
        /// </summary>
        public void RunLongRange()
        {
            ImportRuleTableFromDmn(DmnParserTests.DMN_LONG_EXECUTION_XML_PATH, (rule) =>
            {
                FrameworkUnitTestAssertion.AssertNotNull(rule, "Rule is null");

                FrameworkUnitTestAssertion.Assert(rule.Name == "Beverages", "Rule name is wrong");
                FrameworkUnitTestAssertion.Assert(rule.InputData.Length == 2, "Rule must have 2 inputs");
                RuleAssertion.AssertBehavior(rule, typeof(RuleTableBehavior));

                var expectedInputDataArray = new DataDescription[]
                {
                    new DataDescription(typeof(string), "dish", false) { CanBeNull = false },
                    new DataDescription(typeof(long), "testLongValue", false) { CanBeNull = false }
                };

                RuleAssertion.AssertInputData(rule, expectedInputDataArray);
                RuleAssertion.AssertOutputData(rule, new DataDescription[]
                {
                    new DataDescription(typeof(string), "beverages", false) { CanBeNull = false }
                });

                DataPair[] pairs =
                {
                    new DataPair("dish", "Spareribs"),
                    new DataPair("testLongValue", 1)
                };
                // The input value 1 is an int literal while the column is declared long, so the
                // engine is expected to compare across these numeric types.
                TruthTableResult[] result = TruthTableEngine.RunTruthTable(rule, pairs);

                FrameworkUnitTestAssertion.AssertEqual(result[0].Value.ToString(), "Aecht Schlenkerla Rauchbier");
                FrameworkUnitTestAssertion.AssertEqual(result[1].Value.ToString(), "1 <= long <= 4");
                FrameworkUnitTestAssertion.AssertEqual(result[2].Value.ToString(), "long <= 11");
            });
        }

        /// <summary>
        /// Long counterpart of RunIntComparison: 10 matches the at-least-4, equal-to-10 and
        /// at-most-11 rows in that order.
        /// </summary>
        public void RunLongComparison()
        {
            ImportRuleTableFromDmn(DmnParserTests.DMN_LONG_EXECUTION_XML_PATH, (rule) =>
            {
                DataPair[] pairs =
                {
                    new DataPair("dish", ""),
                    new DataPair("testLongValue", 10)
                };
                TruthTableResult[] result = TruthTableEngine.RunTruthTable(rule, pairs);

                FrameworkUnitTestAssertion.AssertEqual(result[0].Value.ToString(), "long >= 4");
                FrameworkUnitTestAssertion.AssertEqual(result[1].Value.ToString(), "long = 10");
                FrameworkUnitTestAssertion.AssertEqual(result[2].Value.ToString(), "long <= 11");
            });
        }

        /// <summary>
        /// Long counterpart of RunIntGreater: 110 matches only the greater-than-100 and at-least-4
        /// rows.
        /// </summary>
        public void RunLongGreaterThan()
        {
            ImportRuleTableFromDmn(DmnParserTests.DMN_LONG_EXECUTION_XML_PATH, (rule) =>
            {
                DataPair[] pairs =
                {
                    new DataPair("dish", ""),
                    new DataPair("testLongValue", 110)
                };
                TruthTableResult[] result = TruthTableEngine.RunTruthTable(rule, pairs);

                FrameworkUnitTestAssertion.AssertEqual(result[0].Value.ToString(), "long > 100");
                FrameworkUnitTestAssertion.AssertEqual(result[1].Value.ToString(), "long >= 4");
            });
        }

        /// <summary>
        /// Long counterpart of RunIntLess: 0 matches only the less-than-1 and at-most-11 rows.
        /// </summary>
        public void RunLongLessThan()
        {
            ImportRuleTableFromDmn(DmnParserTests.DMN_LONG_EXECUTION_XML_PATH, (rule) =>
            {
                DataPair[] pairs =
                {
                    new DataPair("dish", ""),
                    new DataPair("testLongValue", 0)
                };
                TruthTableResult[] result = TruthTableEngine.RunTruthTable(rule, pairs);

                FrameworkUnitTestAssertion.AssertEqual(result[0].Value.ToString(), "long < 1");
                FrameworkUnitTestAssertion.AssertEqual(result[1].Value.ToString(), "long <= 11");
            });
        }

        /// <summary>
        /// Same range scenario run against a table whose numeric input is typed double, fed the int
        /// literal 1 as the value.
        /// </summary>
        public void RunDoubleRange()
        {
            ImportRuleTableFromDmn(DmnParserTests.DMN_DOUBLE_EXECUTION_XML_PATH, (rule) =>
            {
                FrameworkUnitTestAssertion.AssertNotNull(rule, "Rule is null");

                FrameworkUnitTestAssertion.Assert(rule.Name == "Beverages", "Rule name is wrong");
                FrameworkUnitTestAssertion.Assert(rule.InputData.Length == 2, "Rule must have 2 inputs");
                RuleAssertion.AssertBehavior(rule, typeof(RuleTableBehavior));

                var expectedInputDataArray = new DataDescription[]
                {
                    new DataDescription(typeof(string), "dish", false) { CanBeNull = false },
                    new DataDescription(typeof(double), "testDoubleValue", false) { CanBeNull = false }
                };

                RuleAssertion.AssertInputData(rule, expectedInputDataArray);
                RuleAssertion.AssertOutputData(rule, new DataDescription[]
                {
                    new DataDescription(typeof(string), "beverages", false) { CanBeNull = false }
                });

                DataPair[] pairs =
                {
                    new DataPair("dish", "Spareribs"),
                    new DataPair("testDoubleValue", 1)
                };
                TruthTableResult[] result = TruthTableEngine.RunTruthTable(rule, pairs);

                FrameworkUnitTestAssertion.AssertEqual(result[0].Value.ToString(), "Aecht Schlenkerla Rauchbier");
                FrameworkUnitTestAssertion.AssertEqual(result[1].Value.ToString(), "1 <= double <= 4");
                FrameworkUnitTestAssertion.AssertEqual(result[2].Value.ToString(), "double <= 11");
            });
        }

        /// <summary>
        /// Double counterpart of the comparison case: 10 yields the at-least-4, equal-to-10 and
        /// at-most-11 outputs.
        /// </summary>
        public void RunDoubleComparison()
        {
            ImportRuleTableFromDmn(DmnParserTests.DMN_DOUBLE_EXECUTION_XML_PATH, (rule) =>
            {
                DataPair[] pairs =
                {
                    new DataPair("dish", ""),
                    new DataPair("testDoubleValue", 10)
                };
                TruthTableResult[] result = TruthTableEngine.RunTruthTable(rule, pairs);

                FrameworkUnitTestAssertion.AssertEqual(result[0].Value.ToString(), "double >= 4");
                FrameworkUnitTestAssertion.AssertEqual(result[1].Value.ToString(), "double = 10");
                FrameworkUnitTestAssertion.AssertEqual(result[2].Value.ToString(), "double <= 11");
            });
        }

        /// <summary>
        /// Double counterpart of the greater-than case: 110 yields only the greater-than-100 and
        /// at-least-4 outputs.
        /// </summary>
        public void RunDoubleGreaterThan()
        {
            ImportRuleTableFromDmn(DmnParserTests.DMN_DOUBLE_EXECUTION_XML_PATH, (rule) =>
            {
                DataPair[] pairs =
                {
                    new DataPair("dish", ""),
                    new DataPair("testDoubleValue", 110)
                };
                TruthTableResult[] result = TruthTableEngine.RunTruthTable(rule, pairs);

                FrameworkUnitTestAssertion.AssertEqual(result[0].Value.ToString(), "double > 100");
                FrameworkUnitTestAssertion.AssertEqual(result[1].Value.ToString(), "double >= 4");
            });
        }

        /// <summary>
        /// Double counterpart of the less-than case: 0 yields only the less-than-1 and at-most-11
        /// outputs.
        /// </summary>
        public void RunDoubleLessThan()
        {
            ImportRuleTableFromDmn(DmnParserTests.DMN_DOUBLE_EXECUTION_XML_PATH, (rule) =>
            {
                DataPair[] pairs =
                {
                    new DataPair("dish", ""),
                    new DataPair("testDoubleValue", 0)
                };
                TruthTableResult[] result = TruthTableEngine.RunTruthTable(rule, pairs);

                FrameworkUnitTestAssertion.AssertEqual(result[0].Value.ToString(), "double < 1");
                FrameworkUnitTestAssertion.AssertEqual(result[1].Value.ToString(), "double <= 11");
            });
        }

        /// <summary>
        /// Checks the DateTime decision table's shape and then runs it with a date one second after
        /// midnight on the boundary day used in its rows.
        /// </summary>
        public void RunDateTimeRange()
        {
            ImportRuleTableFromDmn(DmnParserTests.DMN_DATETIME_EXECUTION_XML_PATH, (rule) =>
            {
                FrameworkUnitTestAssertion.AssertNotNull(rule, "Rule is null");

                FrameworkUnitTestAssertion.Assert(rule.Name == "Beverages", "Rule name is wrong");
                FrameworkUnitTestAssertion.Assert(rule.InputData.Length == 1, "Rule must have 1 inputs");
                RuleAssertion.AssertBehavior(rule, typeof(RuleTableBehavior));

                var expectedInputDataArray = new DataDescription[]
                {
                    new DataDescription(typeof(DateTime), "testDateValue", false) { CanBeNull = false }
                };

                // This table has a single input, so the DataPair array below holds only that one
                // value.
                RuleAssertion.AssertInputData(rule, expectedInputDataArray);
                RuleAssertion.AssertOutputData(rule, new DataDescription[]
                {
                    new DataDescription(typeof(string), "beverages", false) { CanBeNull = false }
                });

                //Pass the template variable - testDateValue
                DataPair[] pairs =
                {
                    new DataPair("testDateValue", DateTime.Parse("2020-8-24 00:00:01")),
                };
                // Because the input is one second past the boundary, it satisfies the strict
                // greater-than row, the inclusive greater-or-equal row and the two-day range row,
                // giving three results.
                TruthTableResult[] result = TruthTableEngine.RunTruthTable(rule, pairs);

                // The expected strings are the rows' output texts, which spell out each date
                // condition.
                FrameworkUnitTestAssertion.AssertEqual(result[0].Value.ToString(), "> 2020-08-24T00:00:00");
                FrameworkUnitTestAssertion.AssertEqual(result[1].Value.ToString(), ">= 2020-08-24T00:00:00");
                FrameworkUnitTestAssertion.AssertEqual(result[2].Value.ToString(), "2020-08-24T00:00:00..2020-08-26T00:00:00");
            });
        }

        /// <summary>
        /// Feeds exactly the boundary instant, which should hit the equality row and both inclusive
        /// comparisons but not the strict greater-than row.
        /// </summary>
        public void RunDateTimeEqual()
        {
            ImportRuleTableFromDmn(DmnParserTests.DMN_DATETIME_EXECUTION_XML_PATH, (rule) =>
            {
                //Pass the template variable - testDateValue
                DataPair[] pairs =
                {
                    new DataPair("testDateValue", DateTime.Parse("2020-08-24T00:00:00")),
                };
                TruthTableResult[] result = TruthTableEngine.RunTruthTable(rule, pairs);

                // Equality on the exact instant comes first in the returned results, followed by
                // the two inclusive comparisons.
                FrameworkUnitTestAssertion.AssertEqual(result[0].Value.ToString(), "=2020-08-24T00:00:00");
                FrameworkUnitTestAssertion.AssertEqual(result[1].Value.ToString(), "<= 2020-08-24T00:00:00");
                FrameworkUnitTestAssertion.AssertEqual(result[2].Value.ToString(), ">= 2020-08-24T00:00:00");
            });
        }

        /// <summary>
        /// Feeds a date three days after the boundary, which is past the end of the two-day range
        /// row, so only the two greater-than rows match.
        /// </summary>
        public void RunDateTimeGreateThen()
        {
            ImportRuleTableFromDmn(DmnParserTests.DMN_DATETIME_EXECUTION_XML_PATH, (rule) =>
            {
                //Pass the template variable - testDateValue
                DataPair[] pairs =
                {
                    new DataPair("testDateValue", DateTime.Parse("2020-08-27T00:00:00")),
                };
                TruthTableResult[] result = TruthTableEngine.RunTruthTable(rule, pairs);

                // The strict comparison comes before the inclusive one in the returned results.
                FrameworkUnitTestAssertion.AssertEqual(result[0].Value.ToString(), "> 2020-08-24T00:00:00");
                FrameworkUnitTestAssertion.AssertEqual(result[1].Value.ToString(), ">= 2020-08-24T00:00:00");
            });
        }

        /// <summary>
        /// Feeds a date three days before the boundary, so only the two less-than rows match.
        /// </summary>
        public void RunDateTimeLessThen()
        {
            ImportRuleTableFromDmn(DmnParserTests.DMN_DATETIME_EXECUTION_XML_PATH, (rule) =>
            {
                //Pass the template variable - testDateValue
                DataPair[] pairs =
                {
                    new DataPair("testDateValue", DateTime.Parse("2020-08-21T00:00:00")),
                };
                TruthTableResult[] result = TruthTableEngine.RunTruthTable(rule, pairs);

                // Both the strict and the inclusive less-than rows are expected, in that order.
                FrameworkUnitTestAssertion.AssertEqual(result[0].Value.ToString(), "< 2020-08-24T00:00:00");
                FrameworkUnitTestAssertion.AssertEqual(result[1].Value.ToString(), "<= 2020-08-24T00:00:00");
            });
        }

        /// <summary>
        /// Checks the bool decision table's shape and then runs it with the dish "Spareribs" and
        /// false, expecting the dish row's output first and then the row for false.
        /// </summary>
        public void RunBoolTrue()
        {
            ImportRuleTableFromDmn(DmnParserTests.DMN_BOOL_EXECUTION_XML_PATH, (rule) =>
            {
                FrameworkUnitTestAssertion.AssertNotNull(rule, "Rule is null");

                FrameworkUnitTestAssertion.Assert(rule.Name == "Beverages", "Rule name is wrong");
                FrameworkUnitTestAssertion.Assert(rule.InputData.Length == 2, "Rule must have 2 inputs");
                RuleAssertion.AssertBehavior(rule, typeof(RuleTableBehavior));

                var expectedInputDataArray = new DataDescription[]
                {
                    new DataDescription(typeof(string), "dish", false) { CanBeNull = false },
                    new DataDescription(typeof(bool), "testBoolValue", false) { CanBeNull = false }
                };

                RuleAssertion.AssertInputData(rule, expectedInputDataArray);
                RuleAssertion.AssertOutputData(rule, new DataDescription[]
                {
                    new DataDescription(typeof(string), "beverages", false) { CanBeNull = false }
                });

                // Both inputs are supplied because the table has one string and one bool column.
                DataPair[] pairs =
                {
                    new DataPair("dish", "Spareribs"),
                    new DataPair("testBoolValue", false)
                };
                TruthTableResult[] result = TruthTableEngine.RunTruthTable(rule, pairs);

                FrameworkUnitTestAssertion.AssertEqual(result[0].Value.ToString(), "Aecht Schlenkerla Rauchbier");
                // The bool row's output is the literal text "false", not a formatted bool value.
                FrameworkUnitTestAssertion.AssertEqual(result[1].Value.ToString(), "false");
            });
        }

        /// <summary>
        /// Runs the bool table with true and an empty dish, so only the true row matches and a
        /// single result is read.
        /// </summary>
        public void RunBoolFalse()
        {
            ImportRuleTableFromDmn(DmnParserTests.DMN_BOOL_EXECUTION_XML_PATH, (rule) =>
            {
                DataPair[] pairs =
                {
                    new DataPair("dish", ""),
                    new DataPair("testBoolValue", true)
                };
                TruthTableResult[] result = TruthTableEngine.RunTruthTable(rule, pairs);

                // Only index 0 is read; the empty dish matches none of the dish rows.
                FrameworkUnitTestAssertion.AssertEqual(result[0].Value.ToString(), "true");
            });
        }

        /// <summary>
        /// Checks the string decision table's shape and runs it with a dish value that an equality
        /// row matches.
        /// </summary>
        public void RunStringEquals()
        {
            ImportRuleTableFromDmn(DmnParserTests.DMN_STRING_EXECUTION_XML_PATH, (rule) =>
            {
                FrameworkUnitTestAssertion.AssertNotNull(rule, "Rule is null");

                FrameworkUnitTestAssertion.Assert(rule.Name == "Beverages", "Rule name is wrong");
                FrameworkUnitTestAssertion.Assert(rule.InputData.Length == 2, "Rule must have 2 inputs");
                RuleAssertion.AssertBehavior(rule, typeof(RuleTableBehavior));

                var expectedInputDataArray = new DataDescription[]
                {
                    new DataDescription(typeof(string), "dish", false) { CanBeNull = false }
                };

                RuleAssertion.AssertInputData(rule, expectedInputDataArray);
                RuleAssertion.AssertOutputData(rule, new DataDescription[]
                {
                    new DataDescription(typeof(string), "beverages", false) { CanBeNull = false }
                });

                // Only the string input is supplied, which matches the single expected input
                // description above.
                DataPair[] pairs =
                {
                    new DataPair("dish", "Spareribs")
                };
                TruthTableResult[] result = TruthTableEngine.RunTruthTable(rule, pairs);

                FrameworkUnitTestAssertion.AssertEqual(result[0].Value.ToString(), "Aecht Schlenkerla Rauchbier");
            });
        }

        /// <summary>
        /// Runs the string table with a value that appears inside a list cell rather than an
        /// equality cell, so the match depends on the in-list step.
        /// </summary>
        public void RunStringInList()
        {
            ImportRuleTableFromDmn(DmnParserTests.DMN_STRING_EXECUTION_XML_PATH, (rule) =>
            {
                DataPair[] pairs =
                {
                    new DataPair("dish", "Light Salad and a nice Steak"),
                };
                // The value must match one element of the list exactly; the first result is that
                // row's output.
                TruthTableResult[] result = TruthTableEngine.RunTruthTable(rule, pairs);

                FrameworkUnitTestAssertion.AssertEqual(result[0].Value.ToString(), "Pinot Noir");
            });
        }

        /// <summary>
        /// Checks which cells of this file import as typed equality steps and which fall back to
        /// InvokeExpressionRuleStep: rows 0 and 1 are expected as EqualsRuleStep with the int
        /// arguments 1 and 2, rows 2 and 3 as expression steps with no arguments.
        /// </summary>
        public void ImportToInvokeExpression()
        {
            ImportRuleTableFromDmn(DmnParserTests.DMN_IMPORT_INVOKE_EXPRESSION_XML_PATH, (rule) =>
            {
                // Only the first step of each row is inspected, since the test reads nothing past
                // index 0.
                RuleStep[] firstRow = TruthTableHelper.GetRulesAtRow(rule, 0);
                RuleStep[] secondRow = TruthTableHelper.GetRulesAtRow(rule, 1);
                RuleStep[] thirdRow = TruthTableHelper.GetRulesAtRow(rule, 2);
                RuleStep[] forthRow = TruthTableHelper.GetRulesAtRow(rule, 3);

                //Row 0
                RuleAssertion.AssertRuleStepWithInputValues(firstRow[0], typeof(EqualsRuleStep), "testIntValue", new object[] { 1 });
                //Row 1
                RuleAssertion.AssertRuleStepWithInputValues(secondRow[0], typeof(EqualsRuleStep), "testIntValue", new object[] { 2 });
                //Row 2
                RuleAssertion.AssertRuleStepWithInputValues(thirdRow[0], typeof(InvokeExpressionRuleStep), "testIntValue", new object[] { });
                //Row 3
                RuleAssertion.AssertRuleStepWithInputValues(forthRow[0], typeof(InvokeExpressionRuleStep), "testIntValue", new object[] { });
            });
        }

        /// <summary>
        /// Imports a file holding two decision tables and checks that both come back with their own
        /// names, inputs and outputs.
        /// </summary>
        public void ImportMultiRuleTables()
        {
            ImportRuleTablesFromDmn(DmnParserTests.DMN_IMPORT_MULTI_RULE_TABLE_XML_PATH, tables =>
            {
                // Exactly two tables are required; the indexes below assume this count.
                FrameworkUnitTestAssertion.AssertEqual(tables.Length, 2, "Expected 2 tables");

                // The first table is expected to be "Beverages"; its order in the array follows
                // the order of the stubs returned by the import.
                var firstTable = tables[0];
                FrameworkUnitTestAssertion.AssertEqual(firstTable.Name, "Beverages", null);

                var expectedInputDataOfFirstTable = new DataDescription[]
                {
                    new DataDescription(typeof(string), "desiredDish", false) {CanBeNull = false},
                    new DataDescription(typeof(bool), "guestsWithChildren", false) {CanBeNull = false}
                };

                RuleAssertion.AssertInputData(firstTable, expectedInputDataOfFirstTable);
                RuleAssertion.AssertOutputData(firstTable, new DataDescription[]
                {
                    new DataDescription(typeof(string), "beverages", false) { CanBeNull = false }
                });

                // The second table is "Dish", whose output desiredDish has the same name as one of
                // the first table's inputs.
                var secondTable = tables[1];
                FrameworkUnitTestAssertion.AssertEqual(secondTable.Name, "Dish", null);

                var expectedInputDataOfSecondTable = new DataDescription[]
                {
                    new DataDescription(typeof(string), "season", false) { CanBeNull = false },
                    new DataDescription(typeof(int), "guestCount", false) { CanBeNull = false }
                };

                RuleAssertion.AssertInputData(secondTable, expectedInputDataOfSecondTable);
                RuleAssertion.AssertOutputData(secondTable, new DataDescription[]
                {
                    new DataDescription(typeof(string), "desiredDish", false) { CanBeNull = false }
                });
            });
        }

        /// <summary>
        /// Runs only the "Dish" table from the two-table file with an empty season and one guest,
        /// expecting its first result to be "Instant Soup".
        /// </summary>
        public void RunMultiRuleTablesDish()
        {
            ImportRuleTablesFromDmn(DmnParserTests.DMN_IMPORT_MULTI_RULE_TABLE_XML_PATH, (tables) =>
            {
                // The names here match the Dish table's inputs; the Beverages table is imported
                // too but not evaluated in this test.
                DataPair[] pairs =
                {
                    new DataPair("season", ""),
                    new DataPair("guestCount", 1)
                };

                // Index 1 is the Dish table, as the import order checked in ImportMultiRuleTables
                // shows.
                var ruleTableDish = tables[1];
                TruthTableResult[] resultDish = TruthTableEngine.RunTruthTable(ruleTableDish, pairs);
                FrameworkUnitTestAssertion.AssertEqual(resultDish[0].Value.ToString(), "Instant Soup");
            });
        }

        /// <summary>
        /// Runs only the "Beverages" table from the two-table file with the dish "Spareribs" and a
        /// party that includes children.
        /// </summary>
        public void RunMultiRuleTablesBeverages()
        {
            ImportRuleTablesFromDmn(DmnParserTests.DMN_IMPORT_MULTI_RULE_TABLE_XML_PATH, (tables) =>
            {
                DataPair[] pairs =
                {
                    new DataPair("desiredDish", "Spareribs"),
                    new DataPair("guestsWithChildren", true),
                };

                // Index 0 is the Beverages table; the first result is compared against the output
                // of the row that matches these inputs.
                var ruleTableBeverages = tables[0];
                TruthTableResult[] resultBeverages = TruthTableEngine.RunTruthTable(ruleTableBeverages, pairs);
                FrameworkUnitTestAssertion.AssertEqual(resultBeverages[0].Value.ToString(), "Aecht Schlenkerla Rauchbier");
            });
        }
    }
}
