using System;
using JaltaTec.UnitTests;
using JaltaTec.UnitTests.Web;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace Decisions.UnitTests.Tests.Utilities
{
    /// <summary>
    /// Test the implementation of <see cref="IntersectionEditorExtenders.ConvertToNativeType"/>.
    /// </summary>
    public class ConvertToNativeTypeTests : IUnitTest
    {
        /// <summary>
        /// Tests that converting to/from <see cref="string"/> functions as expected.
        /// </summary>
        public void ToStringTest()
        {
            // ensure an empty string is returned if string is empty
            var (val, timeContained) = IntersectionEditorExtenders.ConvertToNativeType(string.Empty, typeof(string));
            // The result must be a non-null string even for empty input, otherwise calling
            // ToString on it would throw.
            FrameworkUnitTestAssertion.Assert(val.ToString() == string.Empty, "Fail. Expected String.Empty. Received {0}.", val);
            FrameworkUnitTestAssertion.Assert(!timeContained, "Fail. Expected dateContainsTime = false.");

            // ensure value is preserved when converting to/from string
            (val, timeContained) = IntersectionEditorExtenders.ConvertToNativeType("Test String", typeof(string));
            // String input passes through unchanged, with no trimming or reformatting.
            FrameworkUnitTestAssertion.Assert(val.ToString() == "Test String", "Fail. Expected \"Test String\". Received {0}.", val);
            FrameworkUnitTestAssertion.Assert(!timeContained, "Fail. Expected dateContainsTime = false.");
        }

        /// <summary>
        /// Tests that converting to/from <see cref="bool"/> functions as expected.
        /// </summary>
        public void ToBoolean()
        {
            // convert true
            var (val, timeContained) = IntersectionEditorExtenders.ConvertToNativeType("True", typeof(bool));
            // The unboxing cast requires the result to be a boxed bool, not the string "True".
            FrameworkUnitTestAssertion.Assert((bool)val, "Fail. Expected True. Received {0}.", val);
            FrameworkUnitTestAssertion.Assert(!timeContained, "Fail. Expected dateContainsTime = false.");

            // convert false
            (val, timeContained) = IntersectionEditorExtenders.ConvertToNativeType("false", typeof(bool));
            // Lowercase "false" is accepted, so boolean parsing does not depend on case.
            FrameworkUnitTestAssertion.Assert(!(bool)val, "Fail. Expected False. Received {0}.", val);
            FrameworkUnitTestAssertion.Assert(!timeContained, "Fail. Expected dateContainsTime = false.");

            // return false if unable to convert
            (val, timeContained) = IntersectionEditorExtenders.ConvertToNativeType("qwerty", typeof(bool));
            // Unlike numbers, an unparseable boolean falls back to false instead of null, so the
            // unboxing cast cannot throw here.
            FrameworkUnitTestAssertion.Assert(!(bool)val, "Fail. Expected False. Received {0}.", val);
            FrameworkUnitTestAssertion.Assert(!timeContained, "Fail. Expected dateContainsTime = false.");
        }

        /// <summary>
        /// Tests that converting to/from <see cref="int"/> functions as expected.
        /// </summary>
        public void ToInt32()
        {
            // convert to Int32
            var (val, timeContained) = IntersectionEditorExtenders.ConvertToNativeType("123", typeof(int));
            FrameworkUnitTestAssertion.Assert((int)val == 123, "Fail. Expected Null. Received {0}.", val);
            FrameworkUnitTestAssertion.Assert(!timeContained, "Fail. Expected dateContainsTime = false.");

            // return default value {Int32} if empty
            (val, timeContained) = IntersectionEditorExtenders.ConvertToNativeType(string.Empty, typeof(int));
            // Empty input gives default(int), not null, so the cast to int is valid here.
            FrameworkUnitTestAssertion.Assert((int)val == 0, "Fail. Expected {0}. Received {1}.", 0, val);
            FrameworkUnitTestAssertion.Assert(!timeContained, "Fail. Expected dateContainsTime = false.");

            // return null if unable to convert
            (val, timeContained) = IntersectionEditorExtenders.ConvertToNativeType("123m", typeof(int));
            // A failed parse returns null, while an empty string returns 0 (see above). Callers
            // can therefore tell blank input from invalid input.
            FrameworkUnitTestAssertion.Assert(val == null, "Fail. Expected Null. Received {0}.", val);
            FrameworkUnitTestAssertion.Assert(!timeContained, "Fail. Expected dateContainsTime = false.");
        }

        /// <summary>
        /// Tests that converting to/from <see cref="decimal"/> functions as expected.
        /// </summary>
        public void ToDecimal()
        {
            // register normal credentials
            using (UserContextHolder.RegisterAsRoot(WebTestConstants.CreatePasswordCredentialsUserContext()))
            {
                // convert to decimal
                var (val, timeContained) = IntersectionEditorExtenders.ConvertToNativeType("123.01", typeof(decimal));
                // Under the default user context the dot is the decimal separator. The result
                // depends on the registered user, which is why this runs inside the using block.
                FrameworkUnitTestAssertion.Assert((decimal)val == 123.01m, "Fail. Expected 123,01. Received {0}.", val);
                FrameworkUnitTestAssertion.Assert(!timeContained, "Fail. Expected dateContainsTime = false.");

                // return default value {decimal} if empty
                (val, timeContained) = IntersectionEditorExtenders.ConvertToNativeType(string.Empty, typeof(decimal));
                FrameworkUnitTestAssertion.Assert((decimal)val == 0, "Fail. Expected {0}. Received {1}.", decimal.Zero, val);
                FrameworkUnitTestAssertion.Assert(!timeContained, "Fail. Expected dateContainsTime = false.");

                // return null if unable to convert
                (val, timeContained) = IntersectionEditorExtenders.ConvertToNativeType("123.01m", typeof(decimal));
                // The C# "m" literal suffix is not accepted as input. Unparseable text gives null,
                // unlike empty text, which gives zero.
                FrameworkUnitTestAssertion.Assert(val == null, "Fail. Expected Null. Received {0}.", val);
                FrameworkUnitTestAssertion.Assert(!timeContained, "Fail. Expected dateContainsTime = false.");
            }
        }

        /// <summary>
        /// Tests that converting to/from <see cref="decimal"/> functions as expected.
        /// </summary>
        public void ToDecimal_GermanCulture()
        {
            // register normal credentials
            using (UserContextHolder.RegisterAsRoot(UnitTestConstants.GermanAccountUserContext))
            {
                // convert to decimal
                var (val, timeContained) = IntersectionEditorExtenders.ConvertToNativeType("123,01", typeof(decimal));
                // Under the German account context the comma is the decimal separator, so "123,01"
                // must yield 123.01m rather than 12301 or null.
                FrameworkUnitTestAssertion.Assert((decimal)val == 123.01m, "Fail. Expected 123,01. Received {0}.", val);
                FrameworkUnitTestAssertion.Assert(!timeContained, "Fail. Expected dateContainsTime = false.");
            }
        }

        /// <summary>
        /// Tests that converting to/from <see cref="DateTime"/> functions as expected.
        /// </summary>
        public void ToDateTime()
        {
            // register normal credentials
            using (var user = UserContextHolder.RegisterAsRoot(WebTestConstants.CreatePasswordCredentialsUserContext()))
            {
                // convert to datetime
                var sampleDate = DateTime.Now;
                var (val, timeContained) = IntersectionEditorExtenders.ConvertToNativeType(sampleDate.ToString(), typeof(DateTime));
                // DateTime.Now carries sub-second ticks that a string round trip drops, so the
                // check compares the formatted strings rather than the DateTime values themselves.
                FrameworkUnitTestAssertion.Assert(((DateTime)val).ToString() == sampleDate.ToString(), "Fail. Expected {0}. Received {1}.", ((DateTime)val).ToString(), sampleDate.ToString());

                // return datetime now if empty
                (val, timeContained) = IntersectionEditorExtenders.ConvertToNativeType(string.Empty, typeof(DateTime));
                // An empty input yields the current time. Because sampleDate was captured before
                // this call, the result can only be equal to or later than it.
                FrameworkUnitTestAssertion.Assert(((DateTime)val) >= sampleDate, "Fail. Received {0}.", ((DateTime)val).ToString());

                // invariantculture date
                (val, timeContained) = IntersectionEditorExtenders.ConvertToNativeType("05/05/2020", typeof(DateTime));
                // Day and month are both 5, so the result is the same whether the text is read
                // month-first or day-first.
                FrameworkUnitTestAssertion.Assert(((DateTime)val).ToString() == new DateTime(2020, 5, 5).ToString(), "Fail. Expected {0}. Received {1}.", new DateTime(2020, 5, 5).ToString(), ((DateTime)val).ToString());
                // A date with no time part must leave the time flag false. The earlier DateTime
                // cases do not assert the flag.
                FrameworkUnitTestAssertion.Assert(!timeContained, "Fail. Expected dateContainsTime = false.");
            }
        }
    }
}
