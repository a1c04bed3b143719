/*
 * Extension assertions that compare data descriptions using DataDescription.FullEqual and report
 * through FrameworkUnitTestAssertion.Assert. One overload checks a single description; the other
 * checks two sequences with AreEqual, using the same comparer for each pair.
 */
namespace Decisions.UnitTests.Tests.Design
{
    using System.Collections.Generic;
    using TorveNor.Design.Flow.Mapping;
    using TorveNor.Utilities;
    using TorveNor.Utilities.FrameworkUnitTests;

    public static class DataDescriptionAssert
    {
        #region Methods

        public static void AssertEqualTo(this DataDescription value, DataDescription expected, string failMessage = null)
        {
            // The default message is built only when failMessage is null, and it reads value.Name.
            // An empty string passed as failMessage is kept as it is.
            FrameworkUnitTestAssertion.Assert(DataDescription.FullEqual(value, expected), failMessage ?? $"Data description {value.Name} is different than expected");
        }

        public static void AssertEqualTo(this IEnumerable<DataDescription> value, IEnumerable<DataDescription> expected, string failMessage = null)
        {
            // Unlike the single-item overload, an empty string is treated like null here, so both
            // cases get the generated message listing the actual and expected sequences.
            if (string.IsNullOrEmpty(failMessage))
            {
                failMessage = $"Data descriptions are different than expected. Actual value: {value.ToDisplayText()}, but expected: {expected.ToDisplayText()}";
            }

            FrameworkUnitTestAssertion.Assert(value.AreEqual(expected, DataDescription.FullEqual), failMessage);
        }

        #endregion
    }
}
