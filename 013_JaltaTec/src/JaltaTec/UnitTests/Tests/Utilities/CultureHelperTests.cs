/*
 * Unit tests for CultureHelper.ConvertToDisplayText, each passing a fixed en-US culture so the
 * expected strings do not depend on the machine's culture.
 */
using System;
using Decisions.UnitTests;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.FrameworkUnitTests;
using System.Globalization;

namespace JaltaTec.UnitTests.Tests.Utilities
{
    public class CultureHelperTests : IUnitTest
    {
        public void CorrectNullConversion()
        {
            var result = CultureHelper.ConvertToDisplayText(null, new CultureInfo("en-US"));
            FrameworkUnitTestAssertion.AssertEqual(result, "[null]");
        }
        
        public void ConvertsTimeSpan()
        {
            // The arguments are days, hours, minutes and seconds; with zero days the expected text
            // is just 11:14:04, with seconds padded to two digits.
            TimeSpan ts = new TimeSpan(0, 11, 14, 4);
            var result = CultureHelper.ConvertToDisplayText(ts, new CultureInfo("en-US"));
            FrameworkUnitTestAssertion.AssertEqual(result, "11:14:04");
        }
        
        public void ConvertsDateTime()
        {
            // en-US uses a 12-hour clock, so 13:22:20 is expected as 1:22:20 PM.
            DateTime st = new DateTime(2020, 3, 31, 13, 22, 20);
            var result = CultureHelper.ConvertToDisplayText(st, new CultureInfo("en-US"));
            FrameworkUnitTestAssertion.AssertEqual(result, "3/31/2020 1:22:20 PM");
        }
        
        /// <summary>
        /// Like null, the empty string is shown as a bracketed marker, which keeps it
        /// distinguishable from null and from blank text.
        /// </summary>
        public void CorrectEmptyStringConversion()
        {
            var result = CultureHelper.ConvertToDisplayText("", new CultureInfo("en-US"));
            FrameworkUnitTestAssertion.AssertEqual(result, "[empty string]");
        }
        
        /// <summary>
        /// Each element is converted on its own and the results are joined with a comma and a
        /// space, so the empty string inside still becomes its marker and the integer appears
        /// plainly.
        /// </summary>
        public void ConvertsArray()
        {
            object[] array = { new TimeSpan(0, 11, 14, 4), new DateTime(2020, 3, 31, 13, 22, 20), "", 2020, "COVID-19" };
            var result =  CultureHelper.ConvertToDisplayText(array, new CultureInfo("en-US"));
            FrameworkUnitTestAssertion.AssertEqual(result, "11:14:04, 3/31/2020 1:22:20 PM, [empty string], 2020, COVID-19");
        }
    }
}
