/*
 * Fails a test when any validation issue is present, joining each issue's ToString with commas
 * into the failure message. The sequence is enumerated twice: once for the message and once for
 * the array.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests
{
    internal static class ValidationIssuesAssert
    {
        internal static void AssertIsEmpty(IEnumerable<ValidationIssue> validations) {
            string allValidationsString = string.Join(", ", validations.Select(item => item.ToString()));
            FrameworkUnitTestAssertion.AssertIsEmpty(validations.ToArray(), "Expected no validations, however got " + allValidationsString);
        }

    }
}
