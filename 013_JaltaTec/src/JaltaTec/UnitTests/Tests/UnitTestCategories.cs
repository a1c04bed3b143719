/*
 * String constants for test category labels, from Assignment to RuleSet. Because they are const
 * fields, their values are compiled into any code that uses them.
 */
namespace JaltaTec.UnitTests.Tests
{
    public class UnitTestCategories
    {
        public const string ASSIGNMENT = "Assignment";
        public const string CONFIGURATION_STORAGE = "Configuration Storage";
        public const string PROJECT_CONVERSION = "Project Conversion";
        public const string DESIGN_PATTERN  = "Design Pattern";
        public const string UNIT_TESTS  = "Unit Tests";
        public const string SETTINGS = "Settings";
        public const string DATA_DESIGNER = "Data Designer";

        public const string RULESET = "RuleSet";
    }
}
