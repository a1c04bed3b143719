/*
 * Passes fixed lists of words to ParseBool and checks that each one gives true or false as listed.
 * Each test builds its own BoolSteps, so no state carries between them.
 */
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design.Flow.CoreSteps.StandardSteps
{
    [FrameworkUnitTestCategory("Flow Steps")]
    public class BoolStepTests : IUnitTest
    {
        public void ShouldReturnTrue()
        {
            BoolSteps boolSteps = new BoolSteps();

            string[] stringValues = { "1", "T", "Y", "True", "Yes", "Ok" };
            foreach (string stringValue in stringValues)
            {
                // If ParseBool returns something other than a bool, this cast throws and fails the
                // test before the assertion runs.
                bool result = (bool) boolSteps.ParseBool(stringValue);
                FrameworkUnitTestAssertion.Assert(result, "Expected true for '" + stringValue + "'");
            }
        }

        public void ShouldReturnFalse()
        {
            BoolSteps boolSteps = new BoolSteps();

            // "Ok" appears only in the true list, so this list has five words against six.
            string[] stringValues = { "0", "F", "N", "False", "No" };
            foreach (string stringValue in stringValues)
            {
                bool result = (bool) boolSteps.ParseBool(stringValue);
                FrameworkUnitTestAssertion.Assert(!result, "Expected false for $'" + stringValue + "'");
            }
        }
    }
}
