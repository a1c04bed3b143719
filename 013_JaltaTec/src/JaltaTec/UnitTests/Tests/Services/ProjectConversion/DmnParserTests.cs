/*
 * Checks that DmnParser turns DMN decision files from the unit-test resources folder into a
 * DmnModel whose first decision table has the expected inputs, outputs and rules. Each public test
 * parses one file with version OMGVersion_1_1 passed explicitly, then walks
 * Decisions[0].DecisionTable and compares counts and texts through FrameworkUnitTestAssertion.
 * TypeTest hands each input expression to a shared helper that checks both its text and its type
 * reference. The path fields name resource files for several DMN versions and execution scenarios,
 * but only DISH_XML_PATH and DISH_TYPE_XML_PATH are parsed in this class.
 */
using System.Collections.Generic;
using System.IO;
using TorveNor.ProjectConversion.DMN;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Services.ProjectConversion
{
    [FrameworkUnitTestCategory("Project Conversion")]
    public class DmnParserTests : IUnitTest
    {
        /// <summary>
        /// Every path is combined with UnitTestConstants.RESOURCES_FOLDER_PATH, so the named files
        /// must exist in that folder; DISH_XML_PATH and DMN_V1_1 resolve to the same file.
        /// </summary>
        public static readonly string DISH_XML_PATH = Path.Combine(UnitTestConstants.RESOURCES_FOLDER_PATH, "dish-decision.dmn");
        public static readonly string DMN_V1_0 = Path.Combine(UnitTestConstants.RESOURCES_FOLDER_PATH, "dish-decisionV1.0.dmn");
        public static readonly string DMN_V1_1 = Path.Combine(UnitTestConstants.RESOURCES_FOLDER_PATH, "dish-decision.dmn");
        public static readonly string DMN_V1_1_OLD = Path.Combine(UnitTestConstants.RESOURCES_FOLDER_PATH, "DogLicensesPrice.dmn");
        public static readonly string DMN_V1_2 = Path.Combine(UnitTestConstants.RESOURCES_FOLDER_PATH, "order food.dmn");
        public static readonly string DMN_V1_3 = Path.Combine(UnitTestConstants.RESOURCES_FOLDER_PATH, "dish-decisionV1.3.dmn");
        public static readonly string DMN_UNSUPPORTED = Path.Combine(UnitTestConstants.RESOURCES_FOLDER_PATH, "dish-decisionUnsupportedVer.dmn");
        public static readonly string DISH_TYPE_XML_PATH = Path.Combine(UnitTestConstants.RESOURCES_FOLDER_PATH, "dmn-type-test.dmn");
        public static readonly string DMN_SFEEL_XML_PATH = Path.Combine(UnitTestConstants.RESOURCES_FOLDER_PATH, "dmn-sfeel-test.dmn");
        public static readonly string DMN_INT_EXECUTION_XML_PATH = Path.Combine(UnitTestConstants.RESOURCES_FOLDER_PATH, "dmn-int-execution-test.dmn");
        public static readonly string DMN_LONG_EXECUTION_XML_PATH = Path.Combine(UnitTestConstants.RESOURCES_FOLDER_PATH, "dmn-long-execution-test.dmn");
        public static readonly string DMN_DOUBLE_EXECUTION_XML_PATH = Path.Combine(UnitTestConstants.RESOURCES_FOLDER_PATH, "dmn-double-execution-test.dmn");
        public static readonly string DMN_BOOL_EXECUTION_XML_PATH = Path.Combine(UnitTestConstants.RESOURCES_FOLDER_PATH, "dmn-bool-execution-test.dmn");
        public static readonly string DMN_STRING_EXECUTION_XML_PATH = Path.Combine(UnitTestConstants.RESOURCES_FOLDER_PATH, "dmn-string-execution-test.dmn");
        public static readonly string DMN_DATETIME_EXECUTION_XML_PATH = Path.Combine(UnitTestConstants.RESOURCES_FOLDER_PATH, "dmn-datetime-execution-test.dmn");
        public static readonly string DMN_SERIALIZATION_BUG_XML_PATH = Path.Combine(UnitTestConstants.RESOURCES_FOLDER_PATH, "dmn-serialization-bug-test.dmn");
        public static readonly string DMN_IMPORT_INVOKE_EXPRESSION_XML_PATH = Path.Combine(UnitTestConstants.RESOURCES_FOLDER_PATH, "dmn-import-invoke-expression-test.dmn");
        public static readonly string DMN_IMPORT_MULTI_RULE_TABLE_XML_PATH = Path.Combine(UnitTestConstants.RESOURCES_FOLDER_PATH, "dmn-multiple-tables.dmn");
        public static readonly string DMN_WITH_IS_TRUE_EXPRESSION = Path.Combine(UnitTestConstants.RESOURCES_FOLDER_PATH, "beverages.dmn");

        public void GeneralTest()
        {
            // The version argument is given as OMGVersion_1_1 for this file; every assertion below
            // reads only the first decision in the model.
            DmnModel dmnModel = DmnParser.Parse(DISH_XML_PATH, DmnParser.DmnVersionEnum.OMGVersion_1_1);

            // test Definitions
            List<DecisionTableInput> decisionTableInputs = dmnModel.Decisions[0].DecisionTable.Inputs;
            // Inputs are checked by position: index 0 must be the season column and index 1
            // guestCount, so reordering the columns in the resource file breaks these checks even
            // if the names are unchanged.
            FrameworkUnitTestAssertion.AssertEqual(decisionTableInputs.Count, 2);
            FrameworkUnitTestAssertion.AssertEqual(decisionTableInputs[0].InputExpression.Text, "season");
            FrameworkUnitTestAssertion.AssertEqual(decisionTableInputs[1].InputExpression.Text, "guestCount");

            List<DecisionTableOutput> decisionTableOutputs = dmnModel.Decisions[0].DecisionTable.Outputs;
            FrameworkUnitTestAssertion.AssertEqual(decisionTableOutputs.Count, 1);
            FrameworkUnitTestAssertion.AssertEqual(decisionTableOutputs[0].Name, "desiredDish");
            // The output's TypeRef is compared as the plain string "string", the type reference as
            // written, not a CLR type.
            FrameworkUnitTestAssertion.AssertEqual(decisionTableOutputs[0].TypeRef, "string");


            // test Rules
            List<DecisionRule> dishRules = dmnModel.Decisions[0].DecisionTable.Rules;
            // The file must hold exactly six rules, and the loop requires every rule to carry one
            // input entry per input column (2) and one output entry per output column (1).
            FrameworkUnitTestAssertion.AssertEqual(dishRules.Count, 6);
            foreach (DecisionRule dishRule in dishRules)
            {
                FrameworkUnitTestAssertion.AssertEqual(dishRule.InputEntries.Count, 2);
                FrameworkUnitTestAssertion.AssertEqual(dishRule.OutputEntries.Count, 1);
            }

            // Entry texts keep their FEEL form: a string literal keeps its surrounding quotes, so
            // the expected value is "\"Fall\"", and the comparison "<= 8" stays raw text rather
            // than being evaluated.
            FrameworkUnitTestAssertion.AssertEqual(dishRules[0].InputEntries[0].Text, "\"Fall\"");
            FrameworkUnitTestAssertion.AssertEqual(dishRules[0].InputEntries[1].Text, "<= 8");
            FrameworkUnitTestAssertion.AssertEqual(dishRules[0].OutputEntries[0].Text, "\"Spareribs\"");
        }

        /// <summary>
        /// Parses a file whose six inputs are each named after their type, covering the string,
        /// integer, boolean, long, double and date type references in that column order.
        /// </summary>
        public void TypeTest()
        {
            DmnModel dmnModel = DmnParser.Parse(DISH_TYPE_XML_PATH, DmnParser.DmnVersionEnum.OMGVersion_1_1);

            // test Definitions
            List<DecisionTableInput> decisionTableInputs = dmnModel.Decisions[0].DecisionTable.Inputs;
            FrameworkUnitTestAssertion.AssertEqual(decisionTableInputs.Count, 6);
            // Each tuple pairs the expected expression text with the expected TypeRef for the
            // input at that index.
            AssertInputExpression(decisionTableInputs[0].InputExpression, ("stringValue", "string"));
            AssertInputExpression(decisionTableInputs[1].InputExpression, ("integerValue", "integer"));
            AssertInputExpression(decisionTableInputs[2].InputExpression, ("boolValue", "boolean"));
            AssertInputExpression(decisionTableInputs[3].InputExpression, ("longValue", "long"));
            AssertInputExpression(decisionTableInputs[4].InputExpression, ("doubleValue", "double"));
            AssertInputExpression(decisionTableInputs[5].InputExpression, ("dateValue", "date"));
        }

        /// <summary>
        /// Compares the expression's Text with the tuple's name and its TypeRef with the tuple's
        /// type, so one call checks both properties for one column.
        /// </summary>
        private static void AssertInputExpression(Expression input, (string name, string type) nameAndType)
        {
            FrameworkUnitTestAssertion.AssertEqual(input.Text, nameAndType.name);
            FrameworkUnitTestAssertion.AssertEqual(input.TypeRef, nameAndType.type);
        }
    }
}
