/*
 * Holds verb labels as string constants for unary comparisons: an equality test, four ordering
 * tests, a range test and a list-membership test.
 */
namespace TorveNor.ProjectConversion
{

    public class SfeelRules
    {
        // simple unary
        public const string EQUAL = "is";

        // unary test
        public const string LESS_THAN = "Less Than";
        public const string LESS_THAN_OR_EQUAL = "Less Than or Equal to";
        public const string GREATER_THAN = "Greater Than";
        public const string GREATER_THAN_OR_EQUAL = "Greater Than or Equal to";

        public const string BETWEEN = "Between";
        public const string IN_LIST = "In List";
    }
}
