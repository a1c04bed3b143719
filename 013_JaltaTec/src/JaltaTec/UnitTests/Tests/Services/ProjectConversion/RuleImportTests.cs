/*
 * Tests that convert imported rule descriptions into rules and check the result. Each description
 * is either built by hand or parsed from JSON by RuleImportUtils.DeserializeRule.
 * RuleCreator.CreateElementRegistration then turns it into a registration, and GetObject<Rule>
 * pulls out the rule. The tests then check its input definitions, its step list or the input
 * mappings of one step. Every test that creates a rule deletes it again in a finally block by
 * passing the same description to RuleImportTestUtils.DeleteRule. Two tests call the string
 * conversion helpers directly and create nothing, so they need no cleanup.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Tests.Design.Rule;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ProjectConversion;
using TorveNor.ProjectConversion.RuleImport;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using GroupType = TorveNor.ProjectConversion.RuleImport.GroupType;

namespace JaltaTec.UnitTests.Tests.Services.ProjectConversion
{

	/// <summary>
	/// The category groups these tests under project conversion. Every test is a public
	/// parameterless method that passes unless an assertion throws.
	/// </summary>
	[FrameworkUnitTestCategory("Project Conversion")]
	public class RuleImportTests : IUnitTest
	{
		/// <summary>
		/// Builds the import description by hand with three typed inputs and one group of two
		/// statements, then checks the inputs and the step sequence.
		/// </summary>
		public void TestRuleWithThreeInputs()
		{
			// ConvertedRule is the plain import model that RuleCreator consumes. Only its name,
			// inputs and statements are set here.
			ConvertedRule ruleData = new ConvertedRule();
			ruleData.RuleName = "TestRule";
			// No statement refers to input3, yet the rule is still expected to have all three
			// inputs. Declared inputs are therefore carried over whether or not a statement uses
			// them.
			ruleData.InputData = new DataDefinition[]
			{
				new DataDefinition() { Name = "input1", FullTypeName = typeof(String).ToString(), CanBeNull = false },
				new DataDefinition() { Name = "input2", FullTypeName = typeof(Int32).ToString(), CanBeNull = true },
				new DataDefinition() { Name = "input3", FullTypeName = typeof(DateTime).ToString(), CanBeNull = true }
			};

			// One group with two statements. The steps asserted below show that it becomes one
			// group step followed by one step per statement, in declaration order.
			ruleData.Statements = new ConvertedRuleStatement[]
			{
				new ConvertedRuleStatement()
				{
					// An And group is expected to appear as an AllGroupStep at index 0 of the
					// rule's steps.
					GroupType = GroupType.And,
					GroupStatements = new ConvertedStatementData[]
					{
						new ConvertedStatementData()
						{
							// With ValueType InputData, ValueData names an input of the rule
							// rather than holding a literal. Here it names input1 itself.
							AnchorName = "input1",
							Value = new ConvertedStatementDataValue()
							{
								ValueData = "input1",
								ValueType = DataValueType.InputData
							},
							Verb = "Equals",
							RuleVerbNot = false

						},
						new ConvertedStatementData()
						{
							AnchorName = "input2",
							Value = new ConvertedStatementDataValue()
							{
								ValueData = "100",
								ValueType = DataValueType.Constant
							},
							Verb = "Equals",
							RuleVerbNot = true
						}
					}
				},
			};

			// The finally block calls DeleteRule whether the conversion or an assertion throws, so
			// a failing test still removes what it created.
			try
			{
				// The rule is not returned directly. It is taken from the element registration
				// that the conversion produces.
				ElementRegistration reg = RuleCreator.CreateElementRegistration(ruleData);
				var rule = reg.GetObject<Rule>();
				FrameworkUnitTestAssertion.AssertNotNull(rule, "Rule is null");
				// The count is 3 because of input3, which no statement uses.
				FrameworkUnitTestAssertion.Assert(rule.InputDataDefinitions.Length == 3, "Rule must have 3 inputs");
				FrameworkUnitTestAssertion.Assert(rule.Name == "TestRule", "Rule name is wrong");
				RuleAssertion.AssertInputData(rule, new DataDescription(typeof(String), "input1") { CanBeNull = false });
				RuleAssertion.AssertInputData(rule, new DataDescription(typeof(Int32), "input2") { CanBeNull = true });
				RuleAssertion.AssertInputData(rule, new DataDescription(typeof(DateTime), "input3") { CanBeNull = true });
				RuleStep[] steps = rule.Steps;
				// Steps are checked by position: index 0 is the And group's step, indexes 1 and 2
				// follow the statement order. The last argument passed for a statement step
				// mirrors its RuleVerbNot flag.
				RuleAssertion.AssertRuleStep(steps[0], typeof(AllGroupStep), null);
				RuleAssertion.AssertRuleStep(steps[1], typeof(StringEqualsRuleStep), "input1", false);
				// An Equals on an Int32 anchor is expected to become an InvokeMethodRuleStep, not
				// a string step. The step type therefore depends on the anchor's declared type as
				// well as on the verb.
				RuleAssertion.AssertRuleStep(steps[2], typeof(InvokeMethodRuleStep), "input2", true);				
			} 
			finally
			{
				RuleImportTestUtils.DeleteRule(ruleData);
			}
		}

		/// <summary>
		/// Uses a single string input as the anchor of both statements, to check that each verb
		/// picks its own string step type.
		/// </summary>
		public void TestRuleWithOneInput()
		{
			// IsList is set explicitly to false here. The three-input test leaves it at its
			// default.
			ConvertedRule ruleData = new ConvertedRule();
			ruleData.RuleName = "MyTestRule";
			ruleData.InputData = new DataDefinition[]
			{
				new DataDefinition() { Name = "TestValueA", FullTypeName = typeof(String).ToString(), IsList = false, CanBeNull = false },
			};

			ruleData.Statements = new ConvertedRuleStatement[]
			{
				new ConvertedRuleStatement()
				{
					GroupType = GroupType.And,
					GroupStatements = new ConvertedStatementData[]
					{
						new ConvertedStatementData()
						{
							// Both statements anchor on the same input. Each still yields a
							// separate step with its own negation flag.
							AnchorName = "TestValueA",
							Value = new ConvertedStatementDataValue() 
							{
								ValueData = "Olivia",
								ValueType = DataValueType.Constant
							},
							Verb = "Equals",
							RuleVerbNot = true

						},
						new ConvertedStatementData()
						{
							AnchorName = "TestValueA",
							Value = new ConvertedStatementDataValue()
							{
								ValueData = "O",
								ValueType = DataValueType.Constant
							},
							Verb = "Starts With",
							RuleVerbNot = false
						}
					}
				},
			};

			// The same cleanup pattern applies: the finally block deletes the rule even if an
			// assertion fails.
			try
			{
				ElementRegistration reg = RuleCreator.CreateElementRegistration(ruleData);
				var rule = reg.GetObject<Rule>();
				RuleAssertion.AssertInputData(rule, new DataDescription(typeof(String), "TestValueA") { CanBeNull = false });
				RuleStep[] steps = rule.Steps;
				// Index 0 is again the group step. Indexes 1 and 2 show "Equals" mapped to
				// StringEqualsRuleStep with negation on, and "Starts With" mapped to
				// StringStartsWithRuleStep without it.
				RuleAssertion.AssertRuleStep(steps[0], typeof(AllGroupStep), null);
				RuleAssertion.AssertRuleStep(steps[1], typeof(StringEqualsRuleStep), "TestValueA", true);
				RuleAssertion.AssertRuleStep(steps[2], typeof(StringStartsWithRuleStep), "TestValueA", false);
			}
			finally
			{
				RuleImportTestUtils.DeleteRule(ruleData);
			}
		}

		/// <summary>
		/// Same expectations as the one-input test, but the description comes from a shared helper
		/// called with false.
		/// </summary>
		public void TestRuleWithThreeStatements()
		{
			// Only steps 0 to 2 are asserted below, so any steps after index 2 in the helper's
			// rule go unchecked.
			var ruleData = RuleImportTestUtils.CreateRuleWithThreeStatements(false);

			try
			{
				ElementRegistration reg = RuleCreator.CreateElementRegistration(ruleData);
				var rule = reg.GetObject<Rule>();
				RuleStep[] steps = rule.Steps;
				RuleAssertion.AssertRuleStep(steps[0], typeof(AllGroupStep), null);
				RuleAssertion.AssertRuleStep(steps[1], typeof(StringEqualsRuleStep), "TestValueA", true);
				RuleAssertion.AssertRuleStep(steps[2], typeof(StringStartsWithRuleStep), "TestValueA", false);
			}
			finally
			{
				RuleImportTestUtils.DeleteRule(ruleData);
			}
		}

		/// <summary>
		/// Calls the shared helper with true instead of false and expects conversion to fail. This
		/// is the only difference from the previous test.
		/// </summary>
		public void CatchStepNotFound()
		{
			// DeleteRule still runs in the finally block, even though the expected exception means
			// no rule object is returned.
			var ruleData = RuleImportTestUtils.CreateRuleWithThreeStatements(true);

			try
			{
				// Creation and GetObject sit inside one lambda, so the assertion passes if either
				// call throws.
				FrameworkUnitTestAssertion.AssertException(() => RuleCreator.CreateElementRegistration(ruleData).GetObject<Rule>(), "Must be exception");
			}
			finally
			{
				RuleImportTestUtils.DeleteRule(ruleData);
			}
		}


		/// <summary>
		/// Checks that a fully qualified type name in FullTypeName resolves to the Account type of
		/// the service layer.
		/// </summary>
		public void CreatesFromJsonWithAccountAsInput()
		{
			// The JSON uses single-quoted names and strings, which the deserializer must accept.
			// Only the input definition is asserted; the statement on the account is never
			// checked.
			string data = @"{
                'RuleName': 'Test Rule001',
                'InputData': [
                        {
                            'Name': 'account',
                            'FullTypeName': 'TorveNor.ServiceLayer.Services.Accounts.Account',
                            'CanBeNull': false,
                            'IsList': false
                        }
                    ],
                'Statements': [
                        {
                        'GroupType': 0,
                        'GroupStatements': [
                                {
                                    'AnchorName': 'Account.EmailAddress',
                                    'Verb': 'equals',
                                    'RuleVerbNot': false,
                                    'Value': {
                                        'ValueType': 2,
                                        'ValueData': 'ACTIVE'
                                    }
                                }
                            ]
                        }
                    ]
            }";

			// The JSON becomes the same ConvertedRule model that the hand-built tests use, so
			// DeleteRule takes it in the same way.
			var ruleData = RuleImportUtils.DeserializeRule(data);

			try
			{
				Rule rule = RuleCreator.CreateElementRegistration(ruleData).GetObject<Rule>();
				// The lowercase input name "account" from the JSON must be kept unchanged on the
				// rule's input definition.
				RuleAssertion.AssertInputData(rule, new DataDescription(typeof(Account),"account") { CanBeNull = false });
			}
			finally
			{
				RuleImportTestUtils.DeleteRule(ruleData);
			}
		}

		/// <summary>
		/// Checks that the short type name "date" resolves to DateTime, not only the framework's
		/// full type name.
		/// </summary>
		public void CreatesFromJsonWithDateAsInput()
		{
			// The statement uses the verb "is" with the constant '1/1/2020'. Only the input type
			// is asserted, so how that statement converts goes untested.
			string data = @"{
                'RuleName': 'Test Rule001',
                'InputData': [
                        {
                            'Name': 'myDate',
                            'FullTypeName': 'date',
                            'CanBeNull': false,
                            'IsList': false
                        }
                    ],
                'Statements': [
                        {
                        'GroupType': 0,
                        'GroupStatements': [
                                {
                                    'AnchorName': 'myDate',
                                    'Verb': 'is',
                                    'RuleVerbNot': false,
                                    'Value': {
                                        'ValueType': 2,
                                        'ValueData': '1/1/2020'
                                    }
                                }
                            ]
                        }
                    ]
            }";

			// Parsing happens before the try block, so a parse failure throws before any rule
			// exists and skips DeleteRule.
			var ruleData = RuleImportUtils.DeserializeRule(data);

			try
			{
				Rule rule = RuleCreator.CreateElementRegistration(ruleData).GetObject<Rule>();
				// A non-nullable DateTime input with name "myDate" is expected, matching CanBeNull
				// false in the JSON.
				RuleAssertion.AssertInputData(rule, new DataDescription(typeof(DateTime), "myDate") { CanBeNull = false });
			}
			finally
			{
				RuleImportTestUtils.DeleteRule(ruleData);
			}
		}

		/// <summary>
		/// Checks three type aliases at once: "string" becomes String, "int" becomes Int32 and
		/// "DateTime" becomes DateTime. CanBeNull values alternate so that each flag is seen to
		/// carry over.
		/// </summary>
		public void CreatesSimpleFromJson()
		{
			// The statements use the verbs equals and greater than with constants, but only the
			// inputs are asserted below.
			string data = @"{
                'RuleName': 'Test Rule001',
                'InputData': [
                        {
                            'Name': 'input1',
                            'FullTypeName': 'string',
                            'CanBeNull': true,
                            'IsList': false
                        },
                        {
                            'Name': 'input2',
                            'FullTypeName': 'int',
                            'CanBeNull': false,
                            'IsList': false
                        },
                        {
                            'Name': 'input3',
                            'FullTypeName': 'DateTime',
                            'CanBeNull': true,
                            'IsList': false
                        }
                    ],
                'Statements': [
                        {
                        'GroupType': 0,
                        'GroupStatements': [
                                {
                                    'AnchorName': 'input1',
                                    'Verb': 'equals',
                                    'RuleVerbNot': false,
                                    'Value': {
                                        'ValueType': 2,
                                        'ValueData': 'ACTIVE'
                                    }
                                },
                                {
                                    'AnchorName': 'input2',
                                    'Verb': 'equals',
                                    'RuleVerbNot': false,
                                    'Value': {
                                        'ValueType': 2,
                                        'ValueData': '100'
                                    }
                                },
                                {
                                    'AnchorName': 'input3',
                                    'Verb': 'greater than',
                                    'RuleVerbNot': false,
                                    'Value': {
                                        'ValueType': 2,
                                        'ValueData': '1/1/2020'
                                    }
                                }
                            ]
                        }
                    ]
            }";
		
			// Same parse-then-try order as the other JSON tests.
			var ruleData = RuleImportUtils.DeserializeRule(data);

			try
			{
				Rule rule = RuleCreator.CreateElementRegistration(ruleData).GetObject<Rule>();
				// input1 is nullable and input2 is not. This checks that each flag is copied per
				// input rather than taken from the first one.
				RuleAssertion.AssertInputData(rule, new DataDescription(typeof(String), "input1") { CanBeNull = true });
				RuleAssertion.AssertInputData(rule, new DataDescription(typeof(Int32), "input2") { CanBeNull = false });
				RuleAssertion.AssertInputData(rule, new DataDescription(typeof(DateTime), "input3") { CanBeNull = true });
			}
			finally
			{
				RuleImportTestUtils.DeleteRule(ruleData);
			}
		}

		/// <summary>
		/// Uses a 'Values' array instead of a single 'Value'. Each entry's ValueName names one
		/// input of the target step, here the two inputs of the After Days rule.
		/// </summary>
		public void CreatesStepWithMultipleInputValues()
		{
			// The ValueData entries here are JSON numbers, not strings. The import still has to
			// turn them into typed constants for the step.
			string data = @"{
                'RuleName': 'Test Rule001',
                'InputData': [
                        {
                            'Name': 'myDate',
                            'FullTypeName': 'date',
                            'CanBeNull': false,
                            'IsList': false
                        }
                    ],
                'Statements': [
                        {
                        'GroupType': 0,
                        'GroupStatements': [
                                {
                                    'AnchorName': 'myDate',
                                    'Verb': 'After Days',
                                    'RuleVerbNot': false,
                                    'Values': [
                                        {
                                            'ValueName': 'Before Or After Today',
                                            'ValueType': 2,
                                            'ValueData': 1
                                        }, 
                                        {
                                            'ValueName': 'Days',
                                            'ValueType': 2,
                                            'ValueData': 10
                                        }
                                    ]
                                }
                            ]
                        }
                    ]
            }";

			// The multi-value statement goes through the same DeserializeRule and RuleCreator path
			// as the single-value tests.
			var ruleData = RuleImportUtils.DeserializeRule(data);

			try
			{
				Rule rule = RuleCreator.CreateElementRegistration(ruleData).GetObject<Rule>();
				RuleAssertion.AssertInputData(rule, new DataDescription(typeof(DateTime), "myDate") { CanBeNull = false });

				// SingleOrDefault returns null when no AfterDaysRule step exists, which the next
				// assertion reports. It throws if more than one exists.
				RuleStep afterDaysStep = rule.GetStepsOfType(typeof(AfterDaysRule)).SingleOrDefault();
				FrameworkUnitTestAssertion.AssertNotNull(afterDaysStep, "Expected AfterDays Step is not added");
				// The constant 1 must be converted to the enum input type, so it maps to
				// RelativeDateEnum.InFuture rather than staying an integer.
				RuleImportTestUtils.AssertConstantMapping(afterDaysStep.InputMapping, "Before Or After Today", RelativeDateEnum.InFuture);
				// "Days" stays a plain number: the constant 10 maps to the integer 10, unlike the
				// enum-typed input above.
				RuleImportTestUtils.AssertConstantMapping(afterDaysStep.InputMapping, "Days", 10);
			}
			finally
			{
				RuleImportTestUtils.DeleteRule(ruleData);
			}
		}

		/// <summary>
		/// Checks that a statement value can point at another input instead of a constant.
		/// ValueType 1 with ValueData 'input3' is expected to become a select-value mapping.
		/// </summary>
		public void MapsToAnotherInput()
		{
			// Both inputs are int. As in the hand-built test, an "equals" on an int anchor is
			// expected to produce an InvokeMethodRuleStep.
			string data= @"{
                'RuleName': 'Test Rule001',
                'InputData': [
                        {
                            'Name': 'input2',
                            'FullTypeName': 'int',
                            'CanBeNull': false,
                            'IsList': false
                        },
                        {
                            'Name': 'input3',
                            'FullTypeName': 'int',
                            'CanBeNull': true,
                            'IsList': false
                        }
                    ],
                'Statements': [
                        {
                        'GroupType': 0,
                        'GroupStatements': [
                                {
                                    'AnchorName': 'input2',
                                    'Verb': 'equals',
                                    'RuleVerbNot': false,
                                    'Value': {
                                        'ValueType': 1,
                                        'ValueData': 'input3'
                                    }
                                }
                            ]
                        }
                    ]
            }";

			var ruleData = RuleImportUtils.DeserializeRule(data);

			try
			{
				Rule rule = RuleCreator.CreateElementRegistration(ruleData).GetObject<Rule>();
				RuleAssertion.AssertInputData(rule, new DataDescription(typeof(Int32), "input2") { CanBeNull = false });
				RuleAssertion.AssertInputData(rule, new DataDescription(typeof(Int32), "input3") { CanBeNull = true });

				// The step is found by type rather than position, so this test does not depend on
				// where the group step sits.
				RuleStep theStep = rule.GetStepsOfType(typeof(InvokeMethodRuleStep)).SingleOrDefault();
				FrameworkUnitTestAssertion.AssertNotNull(theStep, "InvokeMethodRuleStep was not added");
				// The step input named "value2" is expected to select "input3". The
				// null-conditional passes null to the helper if the step was not found.
				RuleImportTestUtils.AssertSelectValueMapping(theStep?.InputMapping, "value2", "input3");
			}
			finally
			{
				RuleImportTestUtils.DeleteRule(ruleData);
			}
		}

		/// <summary>
		/// Checks that a dotted path into an input is kept as a whole select path. ValueData
		/// 'myDate.Ticks' must map to "myDate.Ticks", not only to "myDate".
		/// </summary>
		public void MapsToAnotherInputSubData()
		{
			// Here the verb "is" on an int anchor is expected to yield an EqualsRuleStep. The
			// capitalised type name "Date" must also resolve to DateTime, like "date" earlier.
			string data= @"{
                'RuleName': 'Test Rule001',
                'InputData': [
                        {
                            'Name': 'myInt',
                            'FullTypeName': 'int',
                            'CanBeNull': false,
                            'IsList': false
                        },
                        {
                            'Name': 'myDate',
                            'FullTypeName': 'Date',
                            'CanBeNull': true,
                            'IsList': false
                        }
                    ],
                'Statements': [
                        {
                        'GroupType': 0,
                        'GroupStatements': [
                                {
                                    'AnchorName': 'myInt',
                                    'Verb': 'is',
                                    'RuleVerbNot': false,
                                    'Value': {
                                        'ValueType': 1,
                                        'ValueData': 'myDate.Ticks'
                                    }
                                }
                            ]
                        }
                    ]
            }";

			var ruleData = RuleImportUtils.DeserializeRule(data);

			try
			{
				Rule rule = RuleCreator.CreateElementRegistration(ruleData).GetObject<Rule>();
				RuleAssertion.AssertInputData(rule, new DataDescription(typeof(Int32), "myInt") { CanBeNull = false });
				RuleAssertion.AssertInputData(rule, new DataDescription(typeof(DateTime), "myDate") { CanBeNull = true });

				// The mapped input here is named "Value", while the InvokeMethodRuleStep in the
				// previous test used "value2". So the target input name depends on which step type
				// the verb produced.
				RuleStep theStep = rule.GetStepsOfType(typeof(EqualsRuleStep)).SingleOrDefault();
				FrameworkUnitTestAssertion.AssertNotNull(theStep, "InvokeMethodRuleStep was not added");
				RuleImportTestUtils.AssertSelectValueMapping(theStep?.InputMapping, "Value", "myDate.Ticks");
			}
			finally
			{
				RuleImportTestUtils.DeleteRule(ruleData);
			}
		}


		/// <summary>
		/// Calls ConvertFromString directly with the target type as the generic argument. It
		/// creates no rule, so there is no try/finally cleanup.
		/// </summary>
		public void ConvertsStringToValue()
		{
			FrameworkUnitTestAssertion.Assert(RuleImportUtils.ConvertFromString<string>("text") == "text", "Wrong string conversion");
			FrameworkUnitTestAssertion.Assert(RuleImportUtils.ConvertFromString<bool>("true") == true, "Wrong bool conversion");
			FrameworkUnitTestAssertion.Assert(RuleImportUtils.ConvertFromString<bool>("false") == false, "Wrong bool conversion");
			// "1/1/2020" is expected to equal 1 January 2020. Since day and month are both 1, this
			// does not show which order the parser uses.
			FrameworkUnitTestAssertion.Assert(RuleImportUtils.ConvertFromString<DateTime>("1/1/2020") == new DateTime(2020, 1, 1), "Wrong DateTime conversion");
			FrameworkUnitTestAssertion.Assert(RuleImportUtils.ConvertFromString<int>("101") == 101, "Wrong int conversion");
			// Enum targets accept the numeric string: "0" gives InPast and "1" gives InFuture.
			// This is the conversion that lets the After Days import turn 1 into InFuture.
			FrameworkUnitTestAssertion.Assert(RuleImportUtils.ConvertFromString<RelativeDateEnum>("0") == RelativeDateEnum.InPast, "Wrong RelativeDateEnum conversion");
			FrameworkUnitTestAssertion.Assert(RuleImportUtils.ConvertFromString<RelativeDateEnum>("1") == RelativeDateEnum.InFuture, "Wrong RelativeDateEnum conversion");
		}

		/// <summary>
		/// The generic argument of ConvertFromStringList is the array type, and each string is
		/// converted to the element type. The outputs are compared element by element with
		/// AssertArrayEqual.
		/// </summary>
		public void ConvertsStringToArray()
		{
			RuleImportTestUtils.AssertArrayEqual(RuleImportUtils.ConvertFromStringList<String[]>(new String[] { "a", "b", "c" }), new String[] { "a", "b", "c" }, "Wrong string list conversion");
			// A one-element input must stay a one-element array. "abc" is not split into
			// characters.
			RuleImportTestUtils.AssertArrayEqual(RuleImportUtils.ConvertFromStringList<String[]>(new String[] { "abc" }), new String[] { "abc" }, "Wrong single string to list conversion");
			RuleImportTestUtils.AssertArrayEqual(RuleImportUtils.ConvertFromStringList<int[]>(new String[] { "1", "2", "3" }), new int[] { 1, 2, 3 }, "Wrong int list conversion");
			// Both dates have equal day and month, "10/10/2020" and "5/5/2020", so this passes
			// whichever order the parser reads them in. The output must keep the input order.
			RuleImportTestUtils.AssertArrayEqual(RuleImportUtils.ConvertFromStringList<DateTime[]>(new String[] { "10/10/2020", "5/5/2020" }), new DateTime[] { new DateTime(2020, 10, 10), new DateTime(2020, 5, 5) }, "Wrong date times to list conversion");
			RuleImportTestUtils.AssertArrayEqual(RuleImportUtils.ConvertFromStringList<bool[]>(new String[] { "true", "false", "true" }), new bool[] { true, false, true }, "Wrong bool list conversion");
		}


		/// <summary>
		/// Checks that 'ListValueData' supplies an array constant for the "In List" verb on a
		/// string input.
		/// </summary>
		public void ReadsArrayForInListStep()
		{
			// This JSON leaves out 'GroupType' and 'RuleVerbNot', so the conversion must work with
			// whatever defaults the deserializer leaves in those fields.
			string data = @"{
                'RuleName': 'Test Rule001',
                'InputData': [
                    {
                        'Name': 'myString',
                        'FullTypeName': 'string',
                        'CanBeNull': false,
                        'IsList': false
                    } 
                 ],
                'Statements': [
                        {
                        'GroupStatements': [
                                {
                                    'AnchorName': 'myString',
                                    'Verb': 'In List',
                                    'Value': {
                                        'ValueType': 2,
                                        'ListValueData': [ 'PUBLISHED', 'ACCEPTED' ]
                                    }
                                }
                            ]
                        }
                    ]
            }";

			var ruleData = RuleImportUtils.DeserializeRule(data);

			try
			{
				// Creation must succeed even though the statement carries 'ListValueData' and no
				// 'ValueData'.
				Rule rule = RuleCreator.CreateElementRegistration(ruleData).GetObject<Rule>();
				RuleAssertion.AssertInputData(rule, new DataDescription(typeof(String), "myString") { CanBeNull = false });

				var stepType = typeof(StringIsInListRuleStep);
				// The step type is kept in a variable so that the failure message below can name
				// it.
				RuleStep theStep = rule.GetStepsOfType(stepType).SingleOrDefault();
				FrameworkUnitTestAssertion.AssertNotNull(theStep, $"{stepType.Name} was not added");
				// The step input named "value" must hold both strings as one array constant, in
				// the order given in the JSON.
				RuleImportTestUtils.AssertConstantMapping(theStep?.InputMapping, "value", new string[] { "PUBLISHED", "ACCEPTED" });

			}
			finally
			{
				RuleImportTestUtils.DeleteRule(ruleData);
			}
		}
	}
}
