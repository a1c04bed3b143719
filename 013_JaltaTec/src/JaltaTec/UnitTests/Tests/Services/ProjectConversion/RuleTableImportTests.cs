/*
 * Imports a rule table built in code and checks the stored rule it produces. The
 * ConvertedRuleTable has three inputs, one outcome with two outputs and one row holding a single
 * cell with one rule. RuleCreator.CreateElementRegistration stores it; the test loads the Rule
 * from the registration and checks its name, input count and types, behavior, outputs and first
 * step. The finally block deletes the stored element by the table's RuleId, so cleanup runs
 * whether or not an assertion fails.
 */
using JaltaTec.UnitTests.Tests.Design.Rule;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.RuleTable;
using TorveNor.ProjectConversion;
using TorveNor.ProjectConversion.RuleImport;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.FrameworkUnitTests;
using System.Linq;

namespace JaltaTec.UnitTests.Tests.Services.ProjectConversion
{
    [FrameworkUnitTestCategory("Project Conversion")]
    public class RuleTableImportTests : IUnitTest
    {
        public void ImportFromDefinition()
        {
            // The nullability set on each input is the same as the one each DataDescription in the
            // assertions below expects.
            ConvertedRuleTable ruleData = new ConvertedRuleTable
            {
                RuleName = "TestRule",
                InputData = new DataDefinition[]
                {
                    new DataDefinition
                    {
                        // Only input1 is non-nullable; input2 and input3 accept null, matching the
                        // CanBeNull values asserted later.
                        CanBeNull = false,
                        FullTypeName = typeof(string).ToString(),
                        Name = "input1"
                    },
                    new DataDefinition
                    {
                        CanBeNull = true,
                        FullTypeName = typeof(int).ToString(),
                        Name = "input2"
                    },
                    new DataDefinition
                    {
                        CanBeNull = true,
                        FullTypeName = typeof(System.DateTime).ToString(),
                        Name = "input3"
                    }
                },
                OutputData = new OutcomeDefinition[]
                {
                    new OutcomeDefinition
                    {
                        // Output types use FullName while inputs use ToString(); for these
                        // non-generic types both give the same text, such as System.DateTime.
                        OutcomeData = new DataDefinition[]
                        {
                            new DataDefinition()
                            {
                                Name = "output1",
                                FullTypeName = typeof(string).FullName
                            },
                            new DataDefinition()
                            {
                                Name = "output2",
                                FullTypeName = typeof(System.DateTime).FullName
                            },
                        }
                    }
                },
                Rows = new RuleTableRow[]
                {
                    new RuleTableRow
                    {
                        // The single cell holds one rule with verb "is" and value "abc".
                        Cells = new RuleTableCell[] 
                        {
                            new RuleTableCell
                            {
                                Rules = new RuleInCell[]
                                { 
                                    new RuleInCell
                                    {
                                        Verb="is", 
                                        Value="abc" 
                                    }
                                }
                            }
                        }
                    }
                }
            };

            // ruleData2 refers to the same object, not a copy, so RuleId read in the finally block
            // is whatever the object holds after the import call.
            ConvertedRuleTable ruleData2 = ruleData;

            try
            {
                var registration = RuleCreator.CreateElementRegistration(ruleData2);
                var rule = registration.GetObject<Rule>(true);

                FrameworkUnitTestAssertion.AssertNotNull(rule, "Rule is null");
                // Exactly three inputs are required, so any extra input added during import fails
                // here even if the three named ones match.
                FrameworkUnitTestAssertion.Assert(rule.InputDataDefinitions.Length == 3, "Rule must have 3 inputs");
                FrameworkUnitTestAssertion.Assert(rule.Name == "TestRule", "Rule name is wrong");
                RuleAssertion.AssertBehavior(rule, typeof(RuleTableBehavior));
                RuleAssertion.AssertInputData(rule, new DataDescription(typeof(string), "input1") { CanBeNull = false });
                RuleAssertion.AssertInputData(rule, new DataDescription(typeof(int), "input2") { CanBeNull = true });
                RuleAssertion.AssertInputData(rule, new DataDescription(typeof(System.DateTime), "input3") { CanBeNull = true });
                // Expected outputs are built from the same outcome definitions through
                // ToDataDescription, so this checks that import keeps them as the conversion
                // describes them.
                RuleAssertion.AssertOutputData(rule, ruleData2.OutputData[0].OutcomeData.Select(df => df.ToDataDescription()).ToArray());
                var steps = rule.Steps;
                // Indexing steps[0] requires at least one step; an empty Steps array throws here
                // instead of failing an assertion.
                RuleAssertion.AssertRuleStep(steps[0], typeof(AllGroupStep), null, false);
            }
            finally
            {
                // Runs even when an assertion throws; errorIfNotFound false and the
                // null-conditional make it a no-op when nothing was stored.
                ElementRegistrationUtils.Fetch(ruleData2.RuleId, errorIfNotFound: false)?.Delete();
            }
        }
    }
}
