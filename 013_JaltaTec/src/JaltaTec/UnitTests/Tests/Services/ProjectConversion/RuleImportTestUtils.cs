/*
 * Shared helpers for rule-import tests: one builds a ConvertedRule with three typed inputs and two
 * statement groups, one deletes a stored rule by its RuleId, and several assert the shape of
 * imported steps and input mappings. The assertion helpers report failures through
 * FrameworkUnitTestAssertion with messages naming the input or step involved. The mapping checks
 * locate a mapping by input name first, then check its concrete type, then compare its value.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.RuleTable;
using TorveNor.ProjectConversion;
using TorveNor.ProjectConversion.RuleImport;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Tests.Services.ProjectConversion
{
    public static class RuleImportTestUtils
    {
        /// <summary>
        /// Returns a new object on each call, so tests can change it freely; wrongVerb only changes
        /// the verb of the null check on "Item 2".
        /// </summary>
        public static ConvertedRule CreateRuleWithThreeStatements(bool wrongVerb)
        {
            // Both dates are taken from DateTime.Now one after another, so BeginDate and EndDate
            // can differ by a few ticks.
            ConvertedRule ruleData = new ConvertedRule
            {
                EndDate = DateTime.Now,
                BeginDate = DateTime.Now,
                RuleName = "MyTestRule 2",
                InputData = new DataDefinition[]
                {
                    new DataDefinition
                    {
                        // The three inputs are two non-null strings and a non-null int; the
                        // statements below refer to them by these exact names.
                        CanBeNull = false,
                        FullTypeName = typeof(string).ToString(),
                        IsList = false,
                        Name = "TestValueA"
                    },
                    new DataDefinition
                    {
                        CanBeNull = false,
                        FullTypeName = typeof(string).ToString(),
                        IsList = false,
                        Name = "Item 2"
                    },
                    new DataDefinition
                    {
                        CanBeNull = false,
                        FullTypeName = typeof(int).ToString(),
                        IsList = false,
                        Name = "score"
                    }
                },
                Description = "test 2",
                StatementsGroupsType = GroupType.And,
                Statements = new ConvertedRuleStatement[]
                {
                    new ConvertedRuleStatement
                    {
                        // Groups are combined with And overall; this first group is also And, the
                        // second is Or.
                        GroupType = GroupType.And,
                        GroupStatements = new ConvertedStatementData[]
                        {
                            new ConvertedStatementData
                            {
                                // RuleVerbNot negates the verb, so this statement reads as
                                // TestValueA not equal to "Otto", paired with starts with "O".
                                RuleVerbNot = true,
                                AnchorName = "TestValueA",
                                Value = new ConvertedStatementDataValue
                                {
                                    ValueData = "Otto",
                                    ValueType = DataValueType.Constant
                                },
                                Verb = "Equals"
                            },
                            new ConvertedStatementData
                            {
                                RuleVerbNot = false,
                                AnchorName = "TestValueA",
                                Value = new ConvertedStatementDataValue
                                {
                                    ValueData = "O",
                                    ValueType = DataValueType.Constant
                                },
                                Verb = "Starts With"
                            }
                        }
                    },
                    new ConvertedRuleStatement
                    {
                        GroupType = GroupType.Or,
                        GroupStatements = new ConvertedStatementData[]
                        {
                            new ConvertedStatementData
                            {
                                // With ValueType Null and ValueData null, the comparison value is
                                // the null itself rather than a constant string.
                                RuleVerbNot = false,
                                AnchorName = "Item 2",
                                Value = new ConvertedStatementDataValue
                                {
                                    ValueData = null,
                                    ValueType = DataValueType.Null
                                },
                                Verb = wrongVerb ? "IsNull" : "is"
                            },
                            new ConvertedStatementData
                            {
                                RuleVerbNot = false,
                                AnchorName = "score",
                                Value = new ConvertedStatementDataValue
                                {
                                    ValueData = "0",
                                    ValueType = DataValueType.Constant
                                },
                                Verb = "Greater Than"
                            }
                        }
                    }
                }
            };

            return ruleData;
        }

        /// <summary>
        /// With errorIfNotFound false and the null-conditional call, a RuleId that matches nothing
        /// results in no Delete and no error, so this can sit in cleanup code.
        /// </summary>
        public static void DeleteRule(ConvertedRule ruleData)
        {
            ElementRegistrationUtils.Fetch(ruleData.RuleId, errorIfNotFound: false)?.Delete();
        }

        /// <summary>
        /// When methodName is given and the step is an InvokeMethodRuleStep, its ClassName and
        /// MethodName are compared; in every other case, including a methodName given for a step of
        /// another type, stepClassName must equal the step's runtime full type name.
        /// </summary>
        public static void AssertWrappedStep(IRuleStep step, string stepClassName, string methodName = null)
        {
            FrameworkUnitTestAssertion.AssertNotNull(step, "Step is null");
            if (!string.IsNullOrEmpty(methodName) && step is InvokeMethodRuleStep invokeMethodStep)
            {
                FrameworkUnitTestAssertion.Assert(stepClassName == invokeMethodStep.ClassName, "Step class name is wrong");
                FrameworkUnitTestAssertion.Assert(methodName == invokeMethodStep.MethodName, "Method name is wrong");
            }
            else
            {
                FrameworkUnitTestAssertion.Assert(stepClassName == step.GetType().FullName, "Step class is wrong");
            }
        }

        /// <summary>
        /// Takes the first mapping whose InputDataName equals name, so duplicate names are never
        /// checked past the first match.
        /// </summary>
        public static void AssertConstantMapping(IInputMapping[] mappings, string name, object value)
        {
            var mapping = mappings.FirstOrDefault(m => m.InputDataName == name);
            FrameworkUnitTestAssertion.AssertNotNull(mapping, $"Mapping is not found for {name}");
            FrameworkUnitTestAssertion.Assert(mapping is ConstantInputMapping, $"Expected Constant mapping for {name}");
            // If the type assertion failed without stopping the test, the as-cast yields null here
            // instead of throwing.
            var constValue = (mapping as ConstantInputMapping)?.Value;
            // Arrays are compared element by element; any other value uses object.Equals, so a
            // boxed int 5 matches 5 but a boxed long 5 does not.
            if (value is Array array)
                AssertArrayEqual(array, constValue as Array, $"Wrong constant array mapped for {name}");
            else
                FrameworkUnitTestAssertion.Assert(object.Equals(constValue, value), $"Wrong constant value mapped for {name}");
        }

        /// <summary>
        /// DataPath is compared with object.Equals, so the expected path must equal the stored one
        /// by the type's own equality, not just print the same.
        /// </summary>
        public static void AssertSelectValueMapping(IInputMapping[] mappings, string name, object dataPath)
        {
            var mapping = mappings.FirstOrDefault(m => m.InputDataName == name);
            FrameworkUnitTestAssertion.AssertNotNull(mapping, $"Mapping is not found for {name}");
            FrameworkUnitTestAssertion.Assert(mapping is SelectValueInputMapping, $"Expected SelectValueInputMapping for {name}");
            FrameworkUnitTestAssertion.Assert(object.Equals(((SelectValueInputMapping)mapping).DataPath, dataPath), $"Wrong select value mapping for {name}");
        }

        /// <summary>
        /// Wraps ArrayUtilities.AreArraysEqual so array mismatches fail with the caller's message.
        /// </summary>
        public static void AssertArrayEqual(Array a, Array b, string message)
        {
            FrameworkUnitTestAssertion.Assert(ArrayUtilities.AreArraysEqual(a, b, true), message);
        }
    }
}
