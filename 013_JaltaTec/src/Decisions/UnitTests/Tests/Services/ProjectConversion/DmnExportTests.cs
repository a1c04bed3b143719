/*
 * Round-trips DMN decision tables through the project conversion service and checks which stored
 * rules may be exported. Each round-trip test imports a DMN file under a fixed id and checks the
 * resulting rule's name, table behavior and non-nullable typed inputs. It then exports the rule to
 * DMN and imports that export as a second rule. Last, it compares the two rules' inputs, step
 * counts and one step's named input mapping. Both registrations are deleted in finally.
 * CanBeExportedTest loads stored rules by id and expects export to be allowed for one of them and
 * refused for the rest.
 */
using System.IO;
using System.Linq;
using JaltaTec.UnitTests.Tests.Design.Rule;
using JaltaTec.UnitTests.Tests.Services.ProjectConversion;
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.RuleTable;
using TorveNor.ProjectConversion;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace Decisions.UnitTests.Tests.Services.ProjectConversion
{
    class DmnExportTests : IUnitTest
    {
        public void ImportExportTest()
        {
            // Declared outside the try so finally can delete whatever was created before a
            // failure; null means that import or fetch never completed.
            ElementRegistration registration = null;
            ElementRegistration remoteRegistration = null;
            try
            {
                string dmnDish = File.ReadAllText(DmnParserTests.DISH_XML_PATH);
                // Taking [0] requires the import to return at least one id; an empty result throws
                // before any assertion runs.
                string ruleDishStringGuid = ProjectConversionService.Instance.ImportRuleTablesFromDmn(UserContextHolder.GetCurrent(),
                    "e210621f-52d4-11e4-ac01-80393ac54958", dmnDish)[0];

                registration = ElementRegistrationUtils.Fetch(ruleDishStringGuid);
                FrameworkUnitTestAssertion.AssertNotNull(registration, "ElementRegistration not found");
                var rule = registration.GetObject<Rule>(true);
                FrameworkUnitTestAssertion.AssertNotNull(rule, "Rule is null");
                FrameworkUnitTestAssertion.Assert(rule.Name == "Dish", "Rule name is wrong");
                
                RuleAssertion.AssertBehavior(rule, typeof(RuleTableBehavior));
                // Input count is checked first, so an extra input fails here even when both
                // expected inputs are present.
                FrameworkUnitTestAssertion.Assert(rule.InputData.Length == 2, "Rule must have 2 inputs");
                // Each expected input is a non-nullable description: season as string, guestCount
                // as int.
                RuleAssertion.AssertInputData(rule, new DataDescription(typeof(string), "season") {CanBeNull = false});
                RuleAssertion.AssertInputData(rule, new DataDescription(typeof(int), "guestCount") {CanBeNull = false});

                
                // The exported string goes straight back into the same import call, so the second
                // rule is built only from this export's DMN output.
                string exportedRuleDish = ProjectConversionService.Instance.ExportDmnRule(UserContextHolder.GetCurrent(), rule.Id);
                FrameworkUnitTestAssertion.AssertStringNotEmpty(exportedRuleDish, "Export error");

                string ruleDishRemoteGuid = ProjectConversionService.Instance.ImportRuleTablesFromDmn(UserContextHolder.GetCurrent(),
                        "e210621f-52d4-11e4-ac01-80393ac54958", exportedRuleDish)[0];
                remoteRegistration = ElementRegistrationUtils.Fetch(ruleDishRemoteGuid);
                FrameworkUnitTestAssertion.AssertNotNull(remoteRegistration, "ElementRegistration not found");

                var remoteRule = remoteRegistration.GetObject<Rule>(true);
                FrameworkUnitTestAssertion.AssertNotNull(remoteRule, "Rule is null");

                RuleAssertion.AssertBehavior(remoteRule, typeof(RuleTableBehavior));
                // The copy must match the original's input count and then carry the same two
                // descriptions.
                FrameworkUnitTestAssertion.Assert(rule.InputData.Length == remoteRule.InputData.Length, "Rules have a different number of inputs");
                RuleAssertion.AssertInputData(remoteRule, new DataDescription(typeof(string), "season") { CanBeNull = false });
                RuleAssertion.AssertInputData(remoteRule, new DataDescription(typeof(int), "guestCount") { CanBeNull = false });


                // Step counts are compared first; indexing step 15 below needs at least 16 steps
                // in each rule.
                var startSteps = rule.Steps;
                var startRemoteSteps = remoteRule.Steps;
                FrameworkUnitTestAssertion.Assert(startSteps.Length == startRemoteSteps.Length, "Rules have a different number of steps");

                // Step 15 is a fixed position in both rules, so the check relies on import keeping
                // the same step order; the null-conditional covers a step without input mapping,
                // and null entries inside the mapping are skipped.
                var originalValueMapping = startSteps[15].InputMapping?.FirstOrDefault(m => m != null && m.InputDataName == "value"); 
                var exportedValueMapping = startRemoteSteps[15].InputMapping?.FirstOrDefault(m => m != null && m.InputDataName == "value");
                // Both lookups filter on the same input name, so this passes whenever both steps
                // carry a mapping named "value"; a missing mapping surfaces as an exception
                // instead of this message.
                FrameworkUnitTestAssertion.Assert(originalValueMapping.InputDataName == exportedValueMapping.InputDataName, "Rules are not equal");
            }
            finally
            {
                // Runs even when an assertion fails; either registration may still be null if its
                // import or fetch did not complete.
                registration?.Delete();
                remoteRegistration?.Delete();
            }

        }

        public void CanBeExportedTest()
        {
            // Only this first rule is expected to be exportable; going by the assertion messages,
            // each later rule carries one feature that makes export refused.
            var rule = RuleEngine.LoadRuleByID("7a4aa5f4-e207-11ea-9429-f8633fdc1c65", false, true);
            FrameworkUnitTestAssertion.Assert(DmnConversion.CanBeExported(rule), "Error");

            // The rule variable is reused for each load, so the assertion message is what tells
            // which case failed.
            rule = RuleEngine.LoadRuleByID("4e0614be-ccee-11ea-941f-f8633fdc1c65", false, true);
            FrameworkUnitTestAssertion.Assert(!DmnConversion.CanBeExported(rule), "Export not allowed");

            rule = RuleEngine.LoadRuleByID("09c7b8e6-e206-11ea-9429-f8633fdc1c65", false, true);
            FrameworkUnitTestAssertion.Assert(!DmnConversion.CanBeExported(rule), "Export not allowed for rule tables with RunConverterFlow");

            rule = RuleEngine.LoadRuleByID("6465e867-e207-11ea-9429-f8633fdc1c65", false, true);
            FrameworkUnitTestAssertion.Assert(!DmnConversion.CanBeExported(rule), "Export is not allowed for rule tables with more than one rule per cell");

            rule = RuleEngine.LoadRuleByID("1e6d2379-e698-11ea-9429-f8633fdc1c65", false, true);
            FrameworkUnitTestAssertion.Assert(!DmnConversion.CanBeExported(rule), "Export is not allowed for rule tables " +
                "with RuleSteps not mapped to ConstantInputMapping");

            rule = RuleEngine.LoadRuleByID("d170e4f1-e21d-11ea-9429-f8633fdc1c65", false, true);
            FrameworkUnitTestAssertion.Assert(!DmnConversion.CanBeExported(rule), "Export is not allowed for rule tables with HasNoMatchOutcome=true");
        }

        /// <summary>
        /// Same round trip as ImportExportTest, run on a DMN file with an is-true expression; here
        /// the inputs are a string and a bool, and the compared step is at index 2 with input name
        /// "Specified Beverages".
        /// </summary>
        public void ImportExportForIsTrueStep()
        {
            ElementRegistration registration = null;
            ElementRegistration remoteRegistration = null;
            try
            {
                string dmnBeverage = File.ReadAllText(DmnParserTests.DMN_WITH_IS_TRUE_EXPRESSION);
                string ruleBeverageStringGuid = ProjectConversionService.Instance.ImportRuleTablesFromDmn(UserContextHolder.GetCurrent(),
                    "e210621f-52d4-11e4-ac01-80393ac54958", dmnBeverage)[0];

                registration = ElementRegistrationUtils.Fetch(ruleBeverageStringGuid);
                FrameworkUnitTestAssertion.AssertNotNull(registration, "ElementRegistration not found");
                var rule = registration.GetObject<Rule>(true);
                FrameworkUnitTestAssertion.AssertNotNull(rule, "Rule is null");
                FrameworkUnitTestAssertion.Assert(rule.Name == "Beverages", "Rule name is wrong");

                RuleAssertion.AssertBehavior(rule, typeof(RuleTableBehavior));
                FrameworkUnitTestAssertion.Assert(rule.InputData.Length == 2, "Rule must have 2 inputs");
                RuleAssertion.AssertInputData(rule, new DataDescription(typeof(string), "desiredDish") { CanBeNull = false });
                // guestsWithChildren is expected as a non-nullable bool, which sets this table's
                // inputs apart from the string and int of the Dish table.
                RuleAssertion.AssertInputData(rule, new DataDescription(typeof(bool), "guestsWithChildren") { CanBeNull = false });

                string exportedRuleBeverage = ProjectConversionService.Instance.ExportDmnRule(UserContextHolder.GetCurrent(), rule.Id);
                FrameworkUnitTestAssertion.AssertStringNotEmpty(exportedRuleBeverage, "Export error");

                string ruleBeverageRemoteGuid = ProjectConversionService.Instance.ImportRuleTablesFromDmn(UserContextHolder.GetCurrent(),
                        "e210621f-52d4-11e4-ac01-80393ac54958", exportedRuleBeverage)[0];
                remoteRegistration = ElementRegistrationUtils.Fetch(ruleBeverageRemoteGuid);
                FrameworkUnitTestAssertion.AssertNotNull(remoteRegistration, "ElementRegistration not found");

                var remoteRule = remoteRegistration.GetObject<Rule>(true);
                FrameworkUnitTestAssertion.AssertNotNull(remoteRule, "Rule is null");

                RuleAssertion.AssertBehavior(remoteRule, typeof(RuleTableBehavior));
                FrameworkUnitTestAssertion.Assert(rule.InputData.Length == remoteRule.InputData.Length, "Rules have a different number of inputs");
                RuleAssertion.AssertInputData(remoteRule, new DataDescription(typeof(string), "desiredDish") { CanBeNull = false });
                RuleAssertion.AssertInputData(remoteRule, new DataDescription(typeof(bool), "guestsWithChildren") { CanBeNull = false });

                var startSteps = rule.Steps;
                var startRemoteSteps = remoteRule.Steps;
                // Equal step counts mean that index 2, if present in the original, also exists in
                // the copy.
                FrameworkUnitTestAssertion.Assert(startSteps.Length == startRemoteSteps.Length, "Rules have a different number of steps");

                // As in ImportExportTest, the same name filter on both sides makes this check
                // confirm that each step carries a mapping named "Specified Beverages".
                var originalValueMapping = startSteps[2].InputMapping?.FirstOrDefault(m => m != null && m.InputDataName == "Specified Beverages");
                var exportedValueMapping = startRemoteSteps[2].InputMapping?.FirstOrDefault(m => m != null && m.InputDataName == "Specified Beverages");
                FrameworkUnitTestAssertion.Assert(originalValueMapping.InputDataName == exportedValueMapping.InputDataName, "Rules are not equal");
            }
            finally
            {
                // Cleans up both imported rules so repeated runs do not pile up copies under the
                // fixed id.
                registration?.Delete();
                remoteRegistration?.Delete();
            }

        }
    }
}
