/*
 * Exercises DateUtilities on free-text date parsing against a fixed reference time, finding
 * DateTime members inside types, moving object graphs between UTC and a user time zone, and
 * quarter and date-range arithmetic. Each public test method builds inputs and expected values,
 * then hands them to a private helper. That helper calls one DateUtilities method and reports any
 * mismatch through FrameworkUnitTestAssertion. Tests that depend on the clock read DateTime.Now
 * once and allow a two-minute tolerance where results carry the current time of day. The time-zone
 * tests turn on the shared UseTimeZoneTranslation setting and turn it off again in a finally
 * block.
 */
using System;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.Flow.CoreSteps.Metro;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using Settings = TorveNor.ServiceLayer.Settings;

namespace JaltaTec.UnitTests.Tests.Utilities
{
    /// <summary>
    /// Test cases are the public parameterless void methods. The private Assert* helpers each wrap
    /// a single DateUtilities call and compare its result with a value the caller works out by
    /// hand.
    /// </summary>
    public class DateUtilitiesTests: IUnitTest
    {
        /// <summary>
        /// This method Parses the string and verifies the return value:
        /// If the parsing is valid and what kind of partial matches it's consisted of
        /// as well as the parsing result matches the one requested.
        /// </summary>
        public void ParseTextDateTestA()
        {
            // currentDate is read once and passed to the parser as its reference time, so every
            // expected value below is measured from the same instant. yesterday and tommorrow come
            // from separate DateTime.Now reads, but only their Year, Month and Day are used, so
            // the few ticks between the reads do not matter unless the test crosses midnight.
            DateTime currentDate = DateTime.Now;
            DateTime yesterday = DateTime.Now.AddDays(-1);
            DateTime tommorrow = DateTime.Now.AddDays(1);
            // AddMonths clamps the day to the target month's length. For example, Jan 31 becomes
            // Feb 28 or 29, which is the day the nextmonth case expects.
            DateTime nextMonth = DateTime.Today.AddMonths(1);

            // Verify parsing of syntax required by SQL server.
            // NOTE: SQL Server only truncates the string if invalid data like "25/12/15" is supplied by omitting "25" and 
            // parsing the resulting string. It doesn't provide any errors in such cases. Due to this design issue 
            // we may return incorrect values in such cases. We may rewrite the parameter to support error in such cases or 
            // may leave this functionlity "as is". We are testing only the "valid" functionality for now.

            // Verify parsing of month abbreviation and date without delimeters as well as with delimeters.
            ParseDateAndAssert(currentDate, "1 jan 2015 5:6 AM", true, true, new DateTime(2015, 1, 1, 5, 6, 0));
            // The two-digit year 15 is expected to become 2015, and PM moves the hour from 5 to
            // 17.
            ParseDateAndAssert(currentDate, "1/1/15 5:06 PM", true, true, new DateTime(2015, 1, 1, 17, 6, 0));

            // Verify parsing of full month name and military time.
            ParseDateAndAssert(currentDate, "january 12 1972 5:05:23 AM", true, true, new DateTime(1972, 1, 12, 05, 05, 23));
            // With no AM/PM marker, the hour is taken as written, so 5:05:4 is expected to be
            // 05:05:04. A single-digit second is accepted.
            ParseDateAndAssert(currentDate, "5/15/13 5:05:4", true, true, new DateTime(2013, 5, 15, 5, 5, 4));
            // In month-name form the third number is the year, so "jan 2 12" is expected to be 2
            // January 2012, not 12 January.
            ParseDateAndAssert(currentDate, "jan 2 12 6:5:4", true, true, new DateTime(2012, 1, 2, 6, 5, 4));
            // A bare hour with a meridiem and no minutes is expected to give 07:00:00.
            ParseDateAndAssert(currentDate, "12/12/15 7 AM", true, true, new DateTime(2015, 12, 12, 7, 0, 0));

            // Verify "valid" partial match of missing year. Parsing result stays the same.
            ParseDateAndAssert(currentDate, "1/1 5 pm", true, false);

            // Verify parsing of less common date formats like date#time, time#date, day of week, midnight, noon, yesterday, tomorrow 
            ParseDateAndAssert(currentDate, "01012015", true, false, new DateTime(2015, 1, 1, 0, 0, 0));
            // With no year digits, the year falls back to the reference date's year, and the time
            // is midnight.
            ParseDateAndAssert(currentDate, "0101", true, false, new DateTime(currentDate.Year, 1, 1, 0, 0, 0));
            ParseDateAndAssert(currentDate, "010115", true, false, new DateTime(2015, 1, 1, 0, 0, 0));
            // midnight and noon keep the reference date's day and set the hour to 0 or 12, with
            // minutes and seconds at zero.
            ParseDateAndAssert(currentDate, "midnight", true, false, new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, 0, 0, 0));
            ParseDateAndAssert(currentDate, "noon", true, false, new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, 12, 0, 0));
            // A time word directly followed by a relative-day word combines the two. 12am means
            // hour 0 and 12pm means hour 12, applied to the day before or after the reference
            // date.
            ParseDateAndAssert(currentDate, "12amyesterday", true, false, new DateTime(yesterday.Year, yesterday.Month, yesterday.Day, 0, 0, 0));
            ParseDateAndAssert(currentDate, "12pmyesterday", true, false, new DateTime(yesterday.Year, yesterday.Month, yesterday.Day, 12, 0, 0));
            ParseDateAndAssert(currentDate, "12pmtomorrow", true, false, new DateTime(tommorrow.Year, tommorrow.Month, tommorrow.Day, 12, 0, 0));
            ParseDateAndAssert(currentDate, "12amtomorrow", true, false, new DateTime(tommorrow.Year, tommorrow.Month, tommorrow.Day, 0, 0, 0));
            ParseDateAndAssert(currentDate, "12am", true, false, new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, 0, 0, 0));
            ParseDateAndAssert(currentDate, "12pm", true, false, new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, 12, 0, 0));
            // From here on the last argument is true. The parser keeps the reference time of day,
            // while the expected value is rebuilt from Hour, Minute and Second only and has no
            // milliseconds. An exact tick comparison would fail, so a difference of up to two
            // minutes is accepted instead.
            ParseDateAndAssert(currentDate, "yesterday", true, false, new DateTime(yesterday.Year, yesterday.Month, yesterday.Day, currentDate.Hour, currentDate.Minute, currentDate.Second), true);
            ParseDateAndAssert(currentDate, "today", true, false, new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, currentDate.Hour, currentDate.Minute, currentDate.Second), true);
            ParseDateAndAssert(currentDate, "tomorrow", true, false, new DateTime(tommorrow.Year, tommorrow.Month, tommorrow.Day, currentDate.Hour, currentDate.Minute, currentDate.Second), true);
            ParseDateAndAssert(currentDate, "now", true, false, new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, currentDate.Hour, currentDate.Minute, currentDate.Second), true);
            // lastweek is expected to be midnight today minus 7 days, plus the reference time of
            // day.
            ParseDateAndAssert(currentDate, "lastweek", true, false, DateTime.Today.Subtract(new TimeSpan(7, 0, 0, 0)).Add(new TimeSpan(0, currentDate.Hour, currentDate.Minute, currentDate.Second)), true);
            ParseDateAndAssert(currentDate, "nextweek", true, false, DateTime.Today.Add(new TimeSpan(7, currentDate.Hour, currentDate.Minute, currentDate.Second)), true);
            // firstofnextmonth forces day 1 of next month but keeps the reference time of day.
            ParseDateAndAssert(currentDate, "firstofnextmonth", true, false, new DateTime(nextMonth.Year, nextMonth.Month, 1, currentDate.Hour, currentDate.Minute, currentDate.Second), true);
            ParseDateAndAssert(currentDate, "nextmonth", true, false, new DateTime(nextMonth.Year, nextMonth.Month, nextMonth.Day, currentDate.Hour, currentDate.Minute, currentDate.Second), true);
            // Relative offsets are applied to the full reference time. For example, at 10:30:15
            // "2hoursago" is expected to be 08:30:15 on the same day.
            ParseDateAndAssert(currentDate, "2hoursago", true, false, currentDate.Subtract(new TimeSpan(0, 2, 0, 0)), true);
            ParseDateAndAssert(currentDate, "2hourslater", true, false, currentDate.Add(new TimeSpan(0, 2, 0, 0)), true);
            ParseDateAndAssert(currentDate, "2daysago", true, false, currentDate.Subtract(new TimeSpan(2, 0, 0, 0)), true);
            ParseDateAndAssert(currentDate, "2dayslater", true, false, currentDate.Add(new TimeSpan(2, 0, 0, 0)), true);
            // The reference date is turned into text through DateTime.ToString under the current
            // culture, which normally drops milliseconds, and then an offset suffix is added. The
            // time gap covers that lost precision. For example, +2hrs on 10:30:15 is expected to
            // be 12:30:15.
            ParseDateAndAssert(currentDate, currentDate + "+2hrs", true, false, currentDate.Add(new TimeSpan(0, 2, 0, 0)), true);
            ParseDateAndAssert(currentDate, currentDate + "-2hrs", true, false, currentDate.Subtract(new TimeSpan(0, 2, 0, 0)), true);
            ParseDateAndAssert(currentDate, currentDate + "+2days", true, false, currentDate.AddDays(2), true);
            ParseDateAndAssert(currentDate, currentDate + "-2days", true, false, currentDate.AddDays(-2), true);
            ParseDateAndAssert(currentDate, currentDate + "+2weeks", true, false, currentDate.AddDays(14), true);
            ParseDateAndAssert(currentDate, currentDate + "-2weeks", true, false, currentDate.AddDays(-14), true);
            // Month offsets are expected to follow AddMonths, so the day is clamped at short
            // months rather than counted as 60 days.
            ParseDateAndAssert(currentDate, currentDate + "+2months", true, false, currentDate.AddMonths(2), true);
            ParseDateAndAssert(currentDate, currentDate + "-2months", true, false, currentDate.AddMonths(-2), true);

            // Verify minor and major mistakes. The parsing fails and the return value is half not parsed but still valid.
            ParseDateAndAssert(currentDate, "01012015sdf", false, false, currentDate);
            ParseDateAndAssert(currentDate, "0101sdf", false, false, currentDate);
            ParseDateAndAssert(currentDate, "010115sd", false, false, currentDate);
            ParseDateAndAssert(currentDate, "nowff", false, false, currentDate);
            ParseDateAndAssert(currentDate, "midnightdfsgf", false, false, currentDate);
            ParseDateAndAssert(currentDate, "noondfg", false, false, currentDate);
            ParseDateAndAssert(currentDate, "12amyesterdayddd", false, false, currentDate);
            ParseDateAndAssert(currentDate, "12pmyesterdaydfg", false, false, currentDate);
            ParseDateAndAssert(currentDate, "12pmtomorrowsdfsd", false, false, currentDate);
            ParseDateAndAssert(currentDate, "12amtomorrowsaff", false, false, currentDate);
            ParseDateAndAssert(currentDate, "12amdfg", false, false, currentDate);
            ParseDateAndAssert(currentDate, "12pmsdff", false, false, currentDate);
            ParseDateAndAssert(currentDate, "yesterdaydffds", false, false, currentDate);
            ParseDateAndAssert(currentDate, "todaysadf", false, false, currentDate);
            ParseDateAndAssert(currentDate, "tomorrowsafdf", false, false, currentDate);
            // The remaining failure cases compare with the two-minute gap instead of exact
            // equality. These include an unrelated word such as "jorin", which has no recognised
            // token at all.
            ParseDateAndAssert(currentDate, "lastweeksdf", false, false, currentDate, true);
            ParseDateAndAssert(currentDate, "nextweek654546", false, false, currentDate, true);
            ParseDateAndAssert(currentDate, "firstofnextmonthsdf", false, false, currentDate, true);
            ParseDateAndAssert(currentDate, "nextmonth465564", false, false, currentDate, true);
            ParseDateAndAssert(currentDate, "2hoursagoaa", false, false, currentDate, true);
            ParseDateAndAssert(currentDate, "2hourslater45", false, false, currentDate, true);
            ParseDateAndAssert(currentDate, "2daysago@#", false, false, currentDate, true);
            ParseDateAndAssert(currentDate, "2dayslatersdf", false, false, currentDate, true);
            ParseDateAndAssert(currentDate, "jorin", false, false, currentDate, true);
        }

        /// <summary>
        /// Wraps the method at <see cref="DateUtilities.ParseTextDate"/> and asserts the
        /// return value validity. Also, the result returned is compared to the expected result
        /// if specified.
        /// </summary>
        /// <param name="current">current time the test is being run</param>
        /// <param name="text">text passed to the method</param>
        /// <param name="expectedValid">Expected return: valid string or not</param>
        /// <param name="expectedExact">Expected return: matches all required parts or not</param>
        /// <param name="expected">Expected parsing result</param>
        /// <param name="expectedWithTimeGap">If this value is true, the result is expected to be within 2 minutes of the passed value. We may use this value to verify results with "now" shortened months and years,
        /// The calculation may hit the time slightly post/prior to the execution of the test
        /// </param>
        private void ParseDateAndAssert(DateTime current, string text, bool expectedValid, bool expectedExact, DateTime? expected = null, bool expectedWithTimeGap = false)
        {
            // res receives the validity flag and isExact receives the full-match flag, both set by
            // ParseTextDate through out parameters.
            bool res;
            bool isExact;
            // Parsing uses the machine's CurrentCulture. The expectations above read numeric dates
            // month first (5/15/13 is May 15), so they match month-first cultures.
            DateTime? dt = DateUtilities.ParseTextDate(current, text, out res, out isExact, System.Globalization.CultureInfo.CurrentCulture);

            // Validity is checked before exactness, so a failure message names the first flag that
            // differs. Only the validity message includes the input text.
            FrameworkUnitTestAssertion.Assert(expectedValid == res, String.Format("Wrong date string validation return for text '{0}'.", text));
            FrameworkUnitTestAssertion.Assert(expectedExact == isExact, "Wrong date string parts match return.");
            // When no expected value is given, the call checks the two flags only and does not
            // look at dt.
            if (expected.HasValue)
            {
                // dt is confirmed to have a value before dt.Value is read below, so a missing
                // result is reported with the input text.
                FrameworkUnitTestAssertion.Assert(dt.HasValue, String.Format("No parsed DateTime returned for text '{0}'.", text));

                // DateTime.Equals compares ticks only and ignores Kind, so a Local or Unspecified
                // result can equal an expected value of another kind.
                bool success = DateTime.Equals(expected.Value, dt.Value);
                if (expectedWithTimeGap)
                    success = success || Math.Abs(dt.Value.Subtract(expected.Value).TotalMinutes) <= 2;

                // we do not check milliseconds
                FrameworkUnitTestAssertion.Assert(success, String.Format("Parsed DateTime was not the expected one for text '{0}' Expected: '{1}' Actual: '{2}'.", 
                                                                         text, expected.Value, dt.Value));
            }

        }




        //================================================================================
        // Has Date Tests
        //================================================================================
        

        public void HasDatesTest()
        {
            // The second argument is false in every call here. The first two checks pass DateTime
            // and Nullable<DateTime> directly, so HasDate must recognise a date type at the top
            // level, not just inside a containing class.
            FrameworkUnitTestAssertion.Assert(DateUtilities.HasDate(typeof(DateTime), false), "date is a date");
            FrameworkUnitTestAssertion.Assert(DateUtilities.HasDate(typeof(DateTime?), false), "nullible date is a date");

            // This is the only negative case: a class with no date member must report false.
            FrameworkUnitTestAssertion.Assert(!DateUtilities.HasDate(typeof(ClassWithNoDate), false), "no date");
            FrameworkUnitTestAssertion.Assert(DateUtilities.HasDate(typeof(ClassWithDate), false), "date");
            FrameworkUnitTestAssertion.Assert(DateUtilities.HasDate(typeof(ClassWithNullibleDate), false), "nullible date");
            // Array members, arrays of nullable dates and arrays of objects that hold dates must
            // all count. So HasDate is expected to look into array element types and into nested
            // members.
            FrameworkUnitTestAssertion.Assert(DateUtilities.HasDate(typeof(ClassWithDateArray), false), "date array");
            FrameworkUnitTestAssertion.Assert(DateUtilities.HasDate(typeof(ClassWithNullibleDateArray), false), "nullible date aray");
            FrameworkUnitTestAssertion.Assert(DateUtilities.HasDate(typeof(ClassWithArrayOfDateContainingObjects), false), "data containing objects");
            FrameworkUnitTestAssertion.Assert(DateUtilities.HasDate(typeof(ClassWithArrayOfNullibleDateContainingObjects), false), "data containing nullible objects");
            FrameworkUnitTestAssertion.Assert(DateUtilities.HasDate(typeof(DataPair), false), "data pair");
            FrameworkUnitTestAssertion.Assert(DateUtilities.HasDate(typeof(TorveNor.Design.Flow.Service.Execution.FlowExecutionStateInstruction), false), "form instructions");
        }

        /// <summary>
        /// There is no assertion here. The test passes as long as HasDate returns for
        /// RecursiveClassCheck without throwing; its result is discarded.
        /// </summary>
        public void RecuriveHasDatesTypeTest()
        {
            DateUtilities.HasDate(typeof(RecursiveClassCheck), false);
        }

        //================================================================================
        // Time Zone Response Translation
        //================================================================================

        public void TranslateDatesInObject()
        {
            // The setting read through Settings.GetSettings() is changed in place and outlives
            // this method. The finally block sets it back to false even if the body throws.
            Settings.GetSettings().UseTimeZoneTranslation = true;

            try
            {
                // Create our Date that we will throw into each of these classes
                DateTime date = new DateTime(2016, 1, 1, 0, 0, 0, DateTimeKind.Utc);

                // Time at this Date in EST
                TimeZoneInfo EST = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");
                // ConvertTimeFromUtc needs a UTC or Unspecified input, which is why date is
                // created with DateTimeKind.Utc. On 1 January the zone is at UTC-5, so
                // expectedInEST is 2015-12-31 19:00.
                DateTime expectedInEST = TimeZoneInfo.ConvertTimeFromUtc(date, EST);

                // Create our objects and stuff in our Date
                ClassWithDate classWithDate = new ClassWithDate()
                {
                    DateValue = date
                };

                // Same value as classWithDate, but held in a class of a different shape. Its
                // translation calls below pass an extra true argument.
                ClassWithDateDataMember classWithDateDataMember = new ClassWithDateDataMember()
                {
                    DateValue = date
                };

                // 1) First run through the Translate to User Time
                // EST

                ClassWithDate classWithDateReturnValue = DateUtilities.TranslateAllDatesToUserTime(classWithDate, EST) as ClassWithDate;
                // The cast uses "as", which gives null when the returned object is not a
                // ClassWithDate. AssertNotNull therefore catches both a null return and a return
                // of the wrong type.
                FrameworkUnitTestAssertion.AssertNotNull(classWithDateReturnValue, " classWithDateReturnValue Expected Return Value, received Null");
                // DateTime == compares ticks and ignores Kind. The translated value must hold the
                // wall-clock time 19:00 on the previous day, whatever its Kind.
                FrameworkUnitTestAssertion.Assert(classWithDateReturnValue.DateValue == expectedInEST, "EST - Non DataMember - Expected Time: {0} Actual Time : {1}",
                    expectedInEST, classWithDateReturnValue.DateValue);

                // UTC
                ClassWithDate classWithDateUTCReturnValue = DateUtilities.TranslateAllDatesToUTC(classWithDateReturnValue, EST) as ClassWithDate;
                // Translating the user-time object back with the same zone must restore the
                // original ticks exactly, so the two translations must be exact inverses for this
                // date.
                FrameworkUnitTestAssertion.AssertNotNull(classWithDateUTCReturnValue, "classWithDateUTCReturnValue Expected Return Value, received Null");
                FrameworkUnitTestAssertion.Assert(classWithDateUTCReturnValue.DateValue == date, "UTC - Non DataMember - Expected Time: {0} Actual Time : {1}", date, classWithDateUTCReturnValue.DateValue);

                // Date Member
                // EST
                ClassWithDateDataMember classWithDateDataMemberReturnValue = DateUtilities.TranslateAllDatesToUserTime(classWithDateDataMember, EST, true) as ClassWithDateDataMember;
                FrameworkUnitTestAssertion.AssertNotNull(classWithDateDataMemberReturnValue, "classWithDateDataMemberReturnValue Expected Return Value, received Null");
                FrameworkUnitTestAssertion.Assert(classWithDateDataMemberReturnValue.DateValue == expectedInEST, "EST - DataMember - Expected Time: {0} Actual Time : {1}",
                    expectedInEST, classWithDateDataMemberReturnValue.DateValue);

                // UTC
                ClassWithDateDataMember classWithDateDataMemberUTCReturnValue = DateUtilities.TranslateAllDatesToUTC(classWithDateDataMemberReturnValue, EST, true) as ClassWithDateDataMember;
                FrameworkUnitTestAssertion.AssertNotNull(classWithDateDataMemberUTCReturnValue, "classWithDateDataMemberUTCReturnValue Expected Return Value, received Null");
                FrameworkUnitTestAssertion.Assert(classWithDateDataMemberUTCReturnValue.DateValue == date, "UTC - DataMember - Expected Time: {0} Actual Time : {1}", date, classWithDateDataMemberUTCReturnValue.DateValue);

                // Nullible Components

                ClassWithNullibleDate classWithNullibleDate = new ClassWithNullibleDate()
                {
                    DateValue = date
                };

                // EST
                ClassWithNullibleDate classWithNullibleDateReturnValue = DateUtilities.TranslateAllDatesToUserTime(classWithNullibleDate, EST) as ClassWithNullibleDate;
                FrameworkUnitTestAssertion.AssertNotNull(classWithNullibleDateReturnValue, "classWithNullibleDateReturnValue Expected Return Value, received Null");
                // DateValue is nullable here, so == is lifted. A null result compares unequal to
                // expectedInEST and fails the assertion.
                FrameworkUnitTestAssertion.Assert(classWithNullibleDateReturnValue.DateValue == expectedInEST, "EST - Nullible - Expected Time: {0} Actual Time : {1}",
                    expectedInEST, classWithNullibleDateReturnValue.DateValue);

                // UTC
                ClassWithNullibleDate classWithNullibleDateUTCReturnValue = DateUtilities.TranslateAllDatesToUTC(classWithNullibleDateReturnValue, EST) as ClassWithNullibleDate;
                FrameworkUnitTestAssertion.AssertNotNull(classWithNullibleDateUTCReturnValue, "classWithNullibleDateUTCReturnValue Expected Return Value, received Null");
                FrameworkUnitTestAssertion.Assert(classWithNullibleDateUTCReturnValue.DateValue == date, "UTC - Nullible - Expected Time: {0} Actual Time : {1}", date, classWithNullibleDateUTCReturnValue.DateValue);
            }
            finally
            {
                Settings.GetSettings().UseTimeZoneTranslation = false;
            }
        }

        public void TranslateDatesInObjectWithArrays()
        {
            // The same global setting is turned on for the array cases and turned off again in the
            // finally block below.
            Settings.GetSettings().UseTimeZoneTranslation = true;

            try
            {
                // Create our Date that we will throw into each of these classes
                DateTime date = new DateTime(2016, 1, 1, 0, 0, 0, DateTimeKind.Utc);

                // Time at this Date in EST
                TimeZoneInfo EST = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");
                DateTime expectedInEST = TimeZoneInfo.ConvertTimeFromUtc(date, EST);

                // Array of Dates

                ClassWithDateArray classWithDateArray = new ClassWithDateArray()
                {
                    DateValue = new DateTime[] {date, date}
                };

                // Both array elements start at the same UTC instant, so every element must come
                // back as expectedInEST. This shows that translation reaches each element, not
                // just the first.
                ClassWithDateArray classWithDateArrayReturnValue = DateUtilities.TranslateAllDatesToUserTime(classWithDateArray, EST) as ClassWithDateArray;
                FrameworkUnitTestAssertion.AssertNotNull(classWithDateArrayReturnValue, "classWithDateArrayReturnValue Expected Return Value, received Null");
                foreach (var dateVal in classWithDateArrayReturnValue.DateValue)
                {
                    FrameworkUnitTestAssertion.Assert(dateVal == expectedInEST, "Date Array, Expected Time:{0} Actual Time:{1}", expectedInEST, dateVal);
                }

                ClassWithDateArray classWithDateArrayUTCReturnValue = DateUtilities.TranslateAllDatesToUTC(classWithDateArrayReturnValue, EST) as ClassWithDateArray;
                FrameworkUnitTestAssertion.AssertNotNull(classWithDateArrayUTCReturnValue, "classWithDateArrayUTCReturnValue Expected Return Value, received Null");
                // The round trip back to UTC must restore every element of the array to the
                // original instant.
                foreach (var dateVal in classWithDateArrayUTCReturnValue.DateValue)
                {
                    FrameworkUnitTestAssertion.Assert(dateVal == date, "UTC Date Array, Expected Time:{0} Actual Time:{1}", date, dateVal);
                }

                // Nullible Array of Dates
                DateTime? date2 = new DateTime(2016, 1, 1, 0, 0, 0, DateTimeKind.Utc);

                ClassWithNullibleDateArray classWithNullibleDateArray = new ClassWithNullibleDateArray()
                {
                    DateValue = new DateTime?[] {date2, date2}
                };

                ClassWithNullibleDateArray classWithNullibleDateArrayReturnValue = DateUtilities.TranslateAllDatesToUserTime(classWithNullibleDateArray, EST) as ClassWithNullibleDateArray;
                FrameworkUnitTestAssertion.AssertNotNull(classWithDateArrayReturnValue, "classWithNullibleDateArrayReturnValue Expected Return Value, received Null");
                foreach (var dateVal in classWithNullibleDateArray.DateValue)
                {
                    // The explicit cast from DateTime? throws InvalidOperationException for a null
                    // element, so every element in this loop must hold a value.
                    DateTime date2val = (DateTime) dateVal;
                    FrameworkUnitTestAssertion.Assert(date2val == expectedInEST, "Date Array Nullable, Expected Time:{0} Actual Time:{1}", expectedInEST, date2val);
                }

                ClassWithNullibleDateArray classWithNullibleDateArrayUTCReturnValue = DateUtilities.TranslateAllDatesToUTC(classWithNullibleDateArray, EST) as ClassWithNullibleDateArray;
                FrameworkUnitTestAssertion.AssertNotNull(classWithNullibleDateArrayUTCReturnValue, "classWithNullibleDateArrayUTCReturnValue Expected Return Value, received Null");
                foreach (var dateVal in classWithNullibleDateArray.DateValue)
                {
                    DateTime date2Val = (DateTime)dateVal;
                    // date2 is nullable, so this comparison is lifted and is true only when date2
                    // has a value with equal ticks.
                    FrameworkUnitTestAssertion.Assert(date2Val == date2, "UTC Date Array Nullable, Expected Time:{0} Actual Time:{1}", date2, date2Val);
                }

                // Array of Objects containing Dates

                ClassWithArrayOfDateContainingObjects classWithArrayOfDateContainingObjects = new ClassWithArrayOfDateContainingObjects()
                {
                    ArrayOfDateBasedObjects = new ClassWithDate[]
                    {
                        new ClassWithDate()
                        {
                            DateValue = date
                        },
                        new ClassWithDate()
                        {
                            DateValue = date
                        }
                    }
                };

                // Here the dates sit one level down, inside ClassWithDate objects stored in an
                // array. Translation must walk into each element's members.
                ClassWithArrayOfDateContainingObjects classWithArrayOfDateContainingObjectsReturnValue = DateUtilities.TranslateAllDatesToUserTime(classWithArrayOfDateContainingObjects, EST) as ClassWithArrayOfDateContainingObjects;
                FrameworkUnitTestAssertion.AssertNotNull(classWithArrayOfDateContainingObjectsReturnValue, "classWithArrayOfDateContainingObjectsReturnValue Expected Return Value, received Null");
                foreach (ClassWithDate classWithDate in classWithArrayOfDateContainingObjectsReturnValue.ArrayOfDateBasedObjects)
                {
                    FrameworkUnitTestAssertion.Assert(classWithDate.DateValue == expectedInEST, "Class With Array Of Date Containing Objects, Expected Time:{0} Actual Time:{1}", 
                        expectedInEST, classWithDate.DateValue);
                }

                // UTC

                ClassWithArrayOfDateContainingObjects classWithArrayOfDateContainingObjectsUTCReturnValue = DateUtilities.TranslateAllDatesToUTC(classWithArrayOfDateContainingObjectsReturnValue, EST) as ClassWithArrayOfDateContainingObjects;
                FrameworkUnitTestAssertion.AssertNotNull(classWithArrayOfDateContainingObjectsUTCReturnValue, "classWithArrayOfDateContainingObjectsUTCReturnValue Expected Return Value, received Null");
                foreach (ClassWithDate classWithDate in classWithArrayOfDateContainingObjectsUTCReturnValue.ArrayOfDateBasedObjects)
                {
                    FrameworkUnitTestAssertion.Assert(classWithDate.DateValue == date, "UTC Class With Array Of Date Containing Objects, Expected Time:{0} Actual Time:{1}",
                        date, classWithDate.DateValue);
                }

                // Nullible Objects

                ClassWithArrayOfNullibleDateContainingObjects classWithArrayOfNullibleDateContainingObjects = new ClassWithArrayOfNullibleDateContainingObjects()
                {
                    ArrayOfDateBasedObjects = new ClassWithNullibleDate[]
                    {
                        new ClassWithNullibleDate()
                        {
                            DateValue = date2
                        },

                        new ClassWithNullibleDate()
                        {
                            DateValue = date2
                        },
                    }
                };

                ClassWithArrayOfNullibleDateContainingObjects classWithArrayOfNullibleDateContainingObjectsReturnValue = DateUtilities.TranslateAllDatesToUserTime(classWithArrayOfNullibleDateContainingObjects, EST) as ClassWithArrayOfNullibleDateContainingObjects;
                FrameworkUnitTestAssertion.AssertNotNull(classWithArrayOfNullibleDateContainingObjectsReturnValue, "classWithArrayOfNullibleDateContainingObjects Expected Return Value, received Null");
                foreach (ClassWithNullibleDate classWithNullibleDate in classWithArrayOfNullibleDateContainingObjectsReturnValue.ArrayOfDateBasedObjects)
                {
                    // The value is copied into a nullable local, and the comparison with
                    // expectedInEST is lifted. An element left null would fail.
                    DateTime? classDateVal = classWithNullibleDate.DateValue;
                    FrameworkUnitTestAssertion.Assert(classDateVal == expectedInEST, "Class With Array Of Nullable Date Containing Objects, Expected Time:{0} Actual Time:{1}", expectedInEST, classWithNullibleDate.DateValue);
                }

                // UTC

                ClassWithArrayOfNullibleDateContainingObjects classWithArrayOfNulliableDateContainingObjectsUTCReturnValue = DateUtilities.TranslateAllDatesToUTC(classWithArrayOfNullibleDateContainingObjectsReturnValue, EST) as ClassWithArrayOfNullibleDateContainingObjects;
                FrameworkUnitTestAssertion.AssertNotNull(classWithArrayOfNulliableDateContainingObjectsUTCReturnValue, "classWithArrayOfNulliableDateContainingObjectsUTCReturnValue Expected Return Value, received Null");
                foreach(ClassWithNullibleDate classWithNullibleDate in classWithArrayOfNulliableDateContainingObjectsUTCReturnValue.ArrayOfDateBasedObjects)
                {
                    DateTime? classDateVal = classWithNullibleDate.DateValue;
                    FrameworkUnitTestAssertion.Assert(classDateVal == date, "UTC Class With Array Of Nullable Date Containing Objects, Expected Time:{0} Actual Time:{1}", date, classWithNullibleDate.DateValue);
                }
            }
            finally
            {
                // Sets the shared setting back to false whether or not an assertion above threw.
                Settings.GetSettings().UseTimeZoneTranslation = false;
            }
        }

        // -------------
        // Date Range
        // -------------

        public void QuarterStartAndEndDate()
        {
            // 11 December is in the fourth quarter, so its start is 1 October. The 1 July case
            // checks that a date already on a quarter's first day maps to itself.
            DateTime date = new DateTime(2020,12,11);
            AssertQuarterStartDate(date, new DateTime(2020,10,1));

            date = new DateTime(2019,7,1);
            AssertQuarterStartDate(date , new DateTime(2019,7,1));

            date = new DateTime(2021,5,5);
            AssertQuarterStartDate(date, new DateTime(2021,4,1));

            date = new DateTime(2020,3,31);
            // 31 March is the last day of the first quarter and must still map to 1 January, not 1
            // April.
            AssertQuarterStartDate(date, new DateTime(2020,1,1));

            date = new DateTime(2020, 10, 2);
            // Quarter ends are whole calendar days: 2 October maps to 31 December at midnight, and
            // 15 September maps to 30 September.
            AssertQuarterEndDate(date, new DateTime(2020, 12, 31));

            date = new DateTime(2019, 9, 15);
            AssertQuarterEndDate(date, new DateTime(2019, 9, 30));

            date = new DateTime(2020, 4, 30);
            AssertQuarterEndDate(date, new DateTime(2020, 6, 30));

            date = new DateTime(2021, 1, 30);
            AssertQuarterEndDate(date, new DateTime(2021, 3, 31));

        }

        public void AddAndSubtractQuartersFromDate()
        {
            // AddQuarters is expected to return the first day of the quarter that lies N quarters
            // after the date's quarter, not the same day shifted. For example, 30 March (Q1) plus
            // 1 gives 1 April.
            DateTime date = new DateTime(2020, 3, 30);
            DateTime expectedDate = new DateTime(2020, 4, 1);
            AssertAddQuarterToDate(date, expectedDate, 1);

            date = new DateTime(2020, 4, 1);
            expectedDate = new DateTime(2020, 7, 1);
            AssertAddQuarterToDate(date, expectedDate, 1);

            date = new DateTime(2020, 11, 5);
            expectedDate = new DateTime(2021, 4, 1);
            // Adding crosses year boundaries: 5 November 2020 is in Q4, and two quarters later is
            // Q2 2021, starting 1 April 2021.
            AssertAddQuarterToDate(date, expectedDate, 2);

            date = new DateTime(2020, 2, 28);
            expectedDate = new DateTime(2020, 10, 1);
            AssertAddQuarterToDate(date, expectedDate, 3);

            date = new DateTime(2020, 8, 5);
            expectedDate = new DateTime(2021, 7, 1);
            // 5 August 2020 is in Q3; four quarters later is Q3 2021, so the result is 1 July
            // 2021.
            AssertAddQuarterToDate(date, expectedDate, 4);

            date = new DateTime(2020, 5, 5);
            expectedDate = new DateTime(2020, 1, 1);
            // Subtracting also returns a quarter's first day. 5 May 2020 is in Q2, so one quarter
            // back gives 1 January 2020.
            AssertSubtractQuarterFromDate(date, expectedDate, 1);

            date = new DateTime(2020, 7, 1);
            expectedDate = new DateTime(2020, 4, 1);
            AssertSubtractQuarterFromDate(date, expectedDate, 1);

            date = new DateTime(2020, 12, 31);
            expectedDate = new DateTime(2020, 4, 1);
            // 31 December 2020 is in Q4; two quarters back is Q2, starting 1 April 2020.
            AssertSubtractQuarterFromDate(date, expectedDate, 2);

            date = new DateTime(2021, 2, 28);
            expectedDate = new DateTime(2020, 4, 1);
            // 28 February 2021 is in Q1; three quarters back crosses into Q2 2020, starting 1
            // April 2020.
            AssertSubtractQuarterFromDate(date, expectedDate, 3);

            date = new DateTime(2021, 11, 13);
            expectedDate = new DateTime(2020, 10, 1);
            // 13 November 2021 is in Q4; four quarters back is Q4 2020, starting 1 October 2020.
            AssertSubtractQuarterFromDate(date, expectedDate, 4);
        }

        public void DateRangeTest()
        {
            // The date passed to the helper is used only for its Year and Month, which set the
            // expected day count. The day values chosen below do not affect the result.
            DateTime currentTime = DateTime.Now;
            // For LastYear, any date in the previous year is enough, because only its year is used
            // for the leap-year test.
            DateTime billableYear = new DateTime(currentTime.Year - 1, 1, 1);
            AssertNumberOfDaysForDateRange(DateRangeTypes.LastYear, billableYear);

            DateTime quarterDate = new DateTime(currentTime.Year, 5, 7);
            AssertNumberOfDaysForDateRange(DateRangeTypes.ThisYear, quarterDate);

            // For NextYear, the date only needs to fall in next year; 31 December is used, but any
            // day would give the same result.
            DateTime thisYear = new DateTime(currentTime.Year + 1, 12, 31);
            AssertNumberOfDaysForDateRange(DateRangeTypes.NextYear, thisYear);

            AssertNumberOfDaysForDateRange(DateRangeTypes.ThisMonth, currentTime);

            // In December the next month is January of the following year. Building it from Month
            // + 1 would give month 13, and the DateTime constructor would throw.
            if (currentTime.Month == 12)
                AssertNumberOfDaysForDateRange(DateRangeTypes.NextMonth, new DateTime(currentTime.Year + 1, 1, 25));
            else
                AssertNumberOfDaysForDateRange(DateRangeTypes.NextMonth, new DateTime(currentTime.Year, currentTime.Month + 1, 1));

            // In January the previous month is December of the prior year. Month - 1 would be 0,
            // which the DateTime constructor rejects.
            if (currentTime.Month == 1)
                AssertNumberOfDaysForDateRange(DateRangeTypes.LastMonth, new DateTime(currentTime.Year - 1, 12, 25));
            else
                AssertNumberOfDaysForDateRange(DateRangeTypes.LastMonth, new DateTime(currentTime.Year, currentTime.Month - 1, 1));
        }

        private void AssertQuarterStartDate(DateTime date, DateTime expectedStartDate)
        {
            DateTime calculatedStartDate = DateUtilities.GetQuarterStartDate(date);
            FrameworkUnitTestAssertion.Assert(expectedStartDate == calculatedStartDate, string.Format("Quarter start date does not match. Expected Date: {0} and getting: {1}", expectedStartDate, calculatedStartDate));
        }

        private void AssertQuarterEndDate(DateTime date, DateTime expectedEndDate)
        {
            DateTime calculatedEndDate = DateUtilities.GetQuarterEndDate(date);
            FrameworkUnitTestAssertion.Assert(expectedEndDate == calculatedEndDate, string.Format("Quarter end date does not match. Expected Date: {0} and getting: {1}", expectedEndDate, calculatedEndDate));
        }

        private void AssertAddQuarterToDate(DateTime date, DateTime expectedDate, int addNumberOfQuarters)
        {
            DateTime calculatedStartDate = DateUtilities.AddQuarters(date, addNumberOfQuarters);
            FrameworkUnitTestAssertion.Assert(expectedDate == calculatedStartDate, string.Format("Quarter start date does not match after adding {0} to the date: {1}. Expected Date: {2} and getting: {3}", addNumberOfQuarters, date, expectedDate, calculatedStartDate));
        }

        private void AssertSubtractQuarterFromDate(DateTime date, DateTime expectedDate, int subtractNumberOfQuarters)
        {
            DateTime calculatedStartDate = DateUtilities.SubstractQuarters(date, subtractNumberOfQuarters);
            FrameworkUnitTestAssertion.Assert(calculatedStartDate == expectedDate, string.Format("Quarter start date does not match after subtracting {0} from the date: {1}. Expected Date: {2} and getting: {3}", subtractNumberOfQuarters, date, expectedDate, calculatedStartDate));
        }

        /// <summary>
        /// Checks a year-long range in two ways: NumberOfDays must be 366 or 365, depending on
        /// whether expectedFromDate's year is a leap year, and FromDate must equal expectedFromDate
        /// exactly.
        /// </summary>
        private void AssertDateRangeYear(DateRangeTypes dateRangeType, DateTime expectedFromDate)
        {
            DateUtilities.DateRange dateRange = DateUtilities.GetDateRange(dateRangeType);
            if (DateTime.IsLeapYear(expectedFromDate.Year))
            {
                FrameworkUnitTestAssertion.Assert(dateRange.NumberOfDays == 366, string.Format("NumberOfDays does not match if the year is LeapYear. Expected days: 366 and getting: {0}", dateRange.NumberOfDays));
            }
            else
            {
                FrameworkUnitTestAssertion.Assert(dateRange.NumberOfDays == 365, string.Format("NumberOfDays does not match if the year is LeapYear. Expected days: 365 and getting: {0}", dateRange.NumberOfDays));
            }

            FrameworkUnitTestAssertion.Assert(dateRange.FromDate == expectedFromDate, string.Format("DateRange FromDate does not match with expected date. Expected: {0} and getting: {1}", expectedFromDate, dateRange.FromDate));

        }

        /// <summary>
        /// The expected day count comes only from type and from the year and month of date. It is
        /// compared with NumberOfDays from GetDateRange, and any type without a case below keeps
        /// the expected value 0.
        /// </summary>
        private void AssertNumberOfDaysForDateRange(DateRangeTypes type, DateTime date)
        {
            bool isYearLeap = DateTime.IsLeapYear(date.Year);
            int expectedNumberOfDays = 0;
            DateUtilities.DateRange dateRange = new DateUtilities.DateRange();
            dateRange = DateUtilities.GetDateRange(type);

            switch (type)
            {
                case DateRangeTypes.ThisMonth:
                case DateRangeTypes.LastMonth:
                case DateRangeTypes.NextMonth:
                    // Month lengths follow the Gregorian calendar. February has 29 days in a leap
                    // year and 28 otherwise, April, June, September and November have 30, and the
                    // rest have 31.
                    if (date.Month == 2)
                    {
                        if (isYearLeap)
                        {
                            expectedNumberOfDays = 29;
                        }
                        else
                        {
                            expectedNumberOfDays = 28;
                        }
                    }
                    else if (date.Month == 4 || date.Month == 6 || date.Month == 9 || date.Month == 11)
                    {
                        expectedNumberOfDays = 30;
                    }
                    else
                    {
                        expectedNumberOfDays = 31;
                    }
                    break;
                case DateRangeTypes.LastYear:
                case DateRangeTypes.NextYear:
                case DateRangeTypes.ThisYear:
                    if (isYearLeap)
                    {
                        expectedNumberOfDays = 366;
                    }
                    else
                    {
                        expectedNumberOfDays = 365;
                    }

                    break;
                case DateRangeTypes.LastQuarter:
                    // (Month + 2) / 3, truncated, gives the date's quarter number from 1 to 4. For
                    // example, May gives 7/3 = 2.33, which becomes 2, and December gives 14/3 =
                    // 4.67, which becomes 4.
                    decimal month = Math.Truncate((decimal)(date.Month + 2) / 3);
                    // Quarter 2 maps to 91 days, quarters 3 and 4 map to 92, and quarter 1 maps to
                    // 91 in a leap year and 90 otherwise.
                    if (month == 2)
                    {
                        expectedNumberOfDays = 91;
                    }
                    else if (month == 3 || month == 4)
                    {
                        expectedNumberOfDays = 92;
                    }
                    else
                    {
                        if (isYearLeap)
                        {
                            expectedNumberOfDays = 91;
                        }
                        else
                        {
                            expectedNumberOfDays = 90;
                        }
                    }

                    break;
                // Week ranges are expected to span exactly 7 days, and single-day ranges to span
                // 1.
                case DateRangeTypes.LastWeek:
                case DateRangeTypes.NextWeek:
                    expectedNumberOfDays = 7;
                    break;
                case DateRangeTypes.Today:
                case DateRangeTypes.Yesterday:
                    expectedNumberOfDays = 1;
                    break;

            }
            // A mismatch reports both the expected and the returned day counts. The range type
            // itself is not part of the message.
            FrameworkUnitTestAssertion.Assert(dateRange.NumberOfDays == expectedNumberOfDays, string.Format("NumberOfDays does not match. Expected days: {0} and getting: {1}", expectedNumberOfDays, dateRange.NumberOfDays));
        }
        
    }
}
