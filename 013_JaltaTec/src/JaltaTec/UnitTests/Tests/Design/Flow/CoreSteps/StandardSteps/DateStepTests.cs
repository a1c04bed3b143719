/*
 * Checks DateSteps year and month differences on fixed dates, with and without the absolute-value
 * flag. It also checks culture-dependent parsing and formatting. The two culture tests change the
 * shared portal default culture and register a root user context, then undo both in finally blocks
 * so later tests see the original settings.
 */
using System;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design.Flow.CoreSteps.StandardSteps
{
    [FrameworkUnitTestCategory("Flow Steps")]
    public class DateStepTests : IUnitTest
    {
        public void TestGetDiffInYearsSimple()
        {
            DateSteps dateSteps = new DateSteps();
            DateTime date1 = new DateTime(2004, 1, 3);
            DateTime date2 = new DateTime(2014, 1, 3);

            // With the flag true, the result is the size of the gap: 2004-01-03 to 2014-01-03 is
            // exactly 10 years.
            int result = dateSteps.GetDifferenceInYears(date1, date2, true);
            FrameworkUnitTestAssertion.Assert(result == 10, "Expected 10 years, but got: " + result);

            // Swapping the arguments still gives 10, which shows the true flag drops the sign.
            result = dateSteps.GetDifferenceInYears(date2, date1, true);
            FrameworkUnitTestAssertion.Assert(result == 10, "Expected 10 years, but got: " + result);
        }

        public void TestGetDiffInYearsNegative()
        {
            DateSteps dateSteps = new DateSteps();
            DateTime date1 = new DateTime(2004, 1, 3);
            DateTime date2 = new DateTime(2014, 1, 3);

            // With the flag false, putting the later date first gives -10, so the sign follows
            // argument order.
            int result = dateSteps.GetDifferenceInYears(date2, date1, false);
            FrameworkUnitTestAssertion.Assert(result == -10, "Expected -10 but got: " + result);
        }

        public void TestGetDifferenceBetweenMonths()
        {
            DateSteps dateSteps = new DateSteps();
            DateTime date1 = new DateTime(2004, 1, 3);
            DateTime date2 = new DateTime(2014, 6, 3);

            // The gap from 2004-01 to 2014-06 is 10 × 12 + 5 = 125 months, with the days of month
            // equal.
            int result = dateSteps.GetDifferenceInMonths(date2, date1, true);
            FrameworkUnitTestAssertion.Assert(result == 125, "Expected 125 Months, but got: " + result);

            date2 = new DateTime(2030, 9, 10);
            result = dateSteps.GetDifferenceInMonths(date1, date2, true);
            // The gap from 2004-01-03 to 2030-09-10 is 26 × 12 + 8 = 320 months; the extra 7 days
            // add no month.
            FrameworkUnitTestAssertion.Assert(result == 320, "Expected 320 months, but got: " + result);

            date2 = new DateTime(2004, 3, 15);
            result = dateSteps.GetDifferenceInMonths(date2, date1, true);
            // The gap from 2004-01-03 to 2004-03-15 counts as 2 months; the extra 12 days are
            // ignored.
            FrameworkUnitTestAssertion.Assert(result == 2, "Expected 2 months, but got: " + result);
        }

        public void TestGetDifferenceInMonthsNegative ()
        {
            DateSteps dateSteps = new DateSteps();
            DateTime date1 = new DateTime(2004, 1, 3);
            DateTime date2 = new DateTime(2014, 11, 3);

            int result = dateSteps.GetDifferenceInMonths(date2, date1, true);
            // The gap from 2004-01 to 2014-11 is 10 × 12 + 10 = 130 months.
            FrameworkUnitTestAssertion.Assert(result == 130, "Expected 130 but got: " + result);

            result = dateSteps.GetDifferenceInMonths(date2, date1, false);
            // The same order with the flag false gives -130, matching the sign rule in
            // TestGetDiffInYearsNegative.
            FrameworkUnitTestAssertion.Assert(result == -130, "Expected -130 but got: " + result);
        }

        public void TestParseDateWithCurrentUserCulture ()
        {
            // The original default culture is kept so the finally block can put it back, because
            // Store saves the change beyond this test.
            PortalSettings origPortalSettings = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            string originalDefaultCultureVal = origPortalSettings.InstanceDefaultCulture;

            DateSteps dateSteps = new DateSteps();
            PasswordCredentialsUserContext user = null;

            try
            {
                user = new PasswordCredentialsUserContext();
                user.UserID = "admin@test.example";
                user.Password = "admin";
                // A root user context must be registered so the step has a current user when it
                // resolves the culture.
                UserContextHolder.RegisterAsRoot(user);
                origPortalSettings.InstanceDefaultCulture = "en-GB";
                origPortalSettings.Store();

                // "31/1/2012" only parses as 31 January under a day-first culture such as en-GB; a
                // month-first reading has no month 31.
                DateTime parsedValue = dateSteps.ParseDateWithCurrentUserCulture("31/1/2012");
                DateTime expectedDateTime = new DateTime(2012, 1, 31);
                FrameworkUnitTestAssertion.AssertEqual(parsedValue, expectedDateTime, string.Format("DateTime value does not matched, Expected: {0} and getting: {1}", expectedDateTime, parsedValue));
            } finally
            {
                // The finally block runs even when the assertion throws, so the user registration
                // and the culture change never leak into other tests.
                UserContextHolder.UnRegisterAsRoot(user);
                origPortalSettings.InstanceDefaultCulture = originalDefaultCultureVal;
                origPortalSettings.Store();
            }
        }

        public void TestGetDateTimeStringWithCurrentUserCulture ()
        {
            PortalSettings origPortalSettings = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            string originalDefaultCultureVal = origPortalSettings.InstanceDefaultCulture;

            DateSteps dateSteps = new DateSteps();
            PasswordCredentialsUserContext user = null;

            try
            {
                user = new PasswordCredentialsUserContext();
                user.UserID = "admin@test.example";
                user.Password = "admin";
                UserContextHolder.RegisterAsRoot(user);
                origPortalSettings.InstanceDefaultCulture = "en-GB";
                origPortalSettings.Store();

                DateTime dateTimeVal = new DateTime(2012, 11, 29);
                string parsedValue = dateSteps.GetDateTimeStringWithCurrentUserCulture(dateTimeVal);
                // The expected text is a day-first date followed by the time part, as produced
                // under the en-GB default set above.
                var expectedDateTimeStr = "29/11/2012 0:00:00";
                FrameworkUnitTestAssertion.AssertEqual(parsedValue, expectedDateTimeStr, "DateTime string value does not matched, Expected: " + expectedDateTimeStr + " and getting: " + parsedValue);
            }
            finally
            {
                UserContextHolder.UnRegisterAsRoot(user);
                origPortalSettings.InstanceDefaultCulture = originalDefaultCultureVal;
                origPortalSettings.Store();
            }
        }
    }
}
