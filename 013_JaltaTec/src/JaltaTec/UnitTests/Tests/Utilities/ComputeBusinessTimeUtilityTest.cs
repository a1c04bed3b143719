/*
 * Checks ComputeBusinessTime against worked-out expectations. Setup builds several
 * TimeSettingsHolder schedules, each pairing a duration with per-weekday working windows. Each
 * business-time test passes a start date and a schedule to TestAndCompareToExpected, which calls
 * AddBusinessTime and asserts the exact resulting DateTime. TimeSettingsHolder turns a set of
 * skipped weekdays plus one or two daily windows into the AllowedTimes array the utility takes, so
 * SkipDays has to be set before SetStartAndEndTimes runs. The last test covers
 * GetWorkingDaysBetweenDatesForLocation instead: it creates a temporary location through
 * LocationService, walks a chain of argument checks and inclusive/exclusive range cases, and
 * deletes the location in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer.Services.Location;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;

namespace JaltaTec.UnitTests.Tests.Utilities
{
    /// <summary>
    /// The schedules are fields shared by every test method, and BuisnessTimeTestForLongSpans
    /// changes crazyWeekendHours' duration before putting back the 10-hour value Setup gives it.
    /// </summary>
    public class ComputeBuisnessTimeUtilityTest: IUnitTest
    {
        /// <summary>
        /// Setup re-creates four of these, but normalOfficeHours, noWeekendsHours and splitWorkDay
        /// are only reconfigured in place, so those three keep the instances made here.
        /// </summary>
        TimeSettingsHolder normalBizHours = new TimeSettingsHolder();
        TimeSettingsHolder crazyWeekendHours = new TimeSettingsHolder();
        TimeSettingsHolder normalOfficeHours = new TimeSettingsHolder();
        TimeSettingsHolder weekLateHours = new TimeSettingsHolder();
        TimeSettingsHolder weekLateHours2 = new TimeSettingsHolder();
        TimeSettingsHolder noWeekendsHours = new TimeSettingsHolder();
        TimeSettingsHolder splitWorkDay = new TimeSettingsHolder();
      
        /// <summary>
        /// Each schedule assigns SkipDays before calling SetStartAndEndTimes, because the window
        /// array is built from SkipDays at that moment. TimeSpan can be set in either order, since
        /// Days, Hours and Minutes read it on each access.
        /// </summary>
        [UnitTestSetupMethod]
        public void Setup()
        {
            normalBizHours = new TimeSettingsHolder();
            // Monday to Friday, 9:00–17:00, which gives 8 counted hours per working day.
            normalBizHours.SkipDays = new DayOfWeek[] { DayOfWeek.Saturday, DayOfWeek.Sunday };
            normalBizHours.SetStartAndEndTimes(new TimeOfDay() { Hour = 9, Minutes = 0 }, new TimeOfDay() { Hour = 17, Minutes = 0 });
            normalBizHours.TimeSpan = new TimeSpan(0, 10, 0, 0);

            crazyWeekendHours = new TimeSettingsHolder();
            // Six days are skipped, leaving Friday as the only working day, so AllowedTimes gets
            // one entry and each week contributes just 8 hours.
            crazyWeekendHours.SkipDays = new DayOfWeek[] { DayOfWeek.Saturday, DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Sunday };
            crazyWeekendHours.SetStartAndEndTimes(new TimeOfDay() { Hour = 9, Minutes = 0 }, new TimeOfDay() { Hour = 17, Minutes = 0 });
            crazyWeekendHours.TimeSpan = new TimeSpan(0, 10, 0, 0);


            normalOfficeHours.SkipDays = new DayOfWeek[] { DayOfWeek.Saturday, DayOfWeek.Sunday };
            normalOfficeHours.TimeSpan = new TimeSpan(0, 4, 0, 0);
            normalOfficeHours.SetStartAndEndTimes(new TimeOfDay() { Hour = 8, Minutes = 0 }, new TimeOfDay() { Hour = 17, Minutes = 0 });

            // SkipDays is never set for this schedule, so SetStartAndEndTimes replaces the null
            // with an empty array and builds an 8:00–17:00 window (9 hours) for all seven days.
            noWeekendsHours.TimeSpan = new TimeSpan(0, 16, 0, 0);
            noWeekendsHours.SetStartAndEndTimes(new TimeOfDay() { Hour = 8, Minutes = 0 }, new TimeOfDay() { Hour = 17, Minutes = 0 });

            weekLateHours2 = new TimeSettingsHolder();
            weekLateHours2.SkipDays = new DayOfWeek[] { DayOfWeek.Saturday, DayOfWeek.Sunday };
            weekLateHours2.SetStartAndEndTimes(new TimeOfDay() { Hour = 8, Minutes = 30 }, new TimeOfDay() { Hour = 18, Minutes = 0 });
            // TimeSpan(7, 1, 19, 0) reaches the utility as Days 7, Hours 1 and Minutes 19, with
            // the day count interpreted by AddBusinessTime.
            weekLateHours2.TimeSpan = new TimeSpan(7, 1, 19, 0);

            weekLateHours = new TimeSettingsHolder();
            weekLateHours.SkipDays = new DayOfWeek[] { DayOfWeek.Saturday, DayOfWeek.Sunday };
            weekLateHours.SetStartAndEndTimes(new TimeOfDay() { Hour = 8, Minutes = 30 }, new TimeOfDay() { Hour = 18, Minutes = 0 });
            weekLateHours.TimeSpan = new TimeSpan(11, 5, 0, 0);

            splitWorkDay.SkipDays = new DayOfWeek[] { DayOfWeek.Sunday };
            // The four-argument overload gives each day from Monday to Saturday two windows,
            // 8:00–12:00 and 13:30–18:00, 12 entries in all.
            splitWorkDay.SetStartAndEndTimes(new TimeOfDay(8, 0), new TimeOfDay(12, 0), new TimeOfDay(13, 30), new TimeOfDay(18, 0));
            // The three-argument TimeSpan constructor takes hours, minutes and seconds, so this
            // duration is 6 hours.
            splitWorkDay.TimeSpan = new TimeSpan(6, 0, 0);
        }

        /// <summary>
        /// Only the Days, Hours and Minutes components of the schedule's TimeSpan are passed, so
        /// any seconds in a duration are dropped. SkipDays is not passed; it reaches the utility
        /// only through AllowedTimes. SkipDates is never assigned in this file, so it is passed as
        /// null.
        /// </summary>
        private void TestAndCompareToExpected(TimeSettingsHolder timeSettingsHolder, DateTime startDate, DateTime expectedResult)
        {
            DateTime result = ComputeBusinessTime.AddBusinessTime(startDate, (timeSettingsHolder.Days), (timeSettingsHolder.Hours), (timeSettingsHolder.Minutes), timeSettingsHolder.SkipDates, timeSettingsHolder.AllowedTimes); 

            // object.Equals on DateTime compares ticks, so the expected value must match to the
            // second. On a mismatch the message shows both values.
            FrameworkUnitTestAssertion.Assert(object.Equals(expectedResult, result), string.Format("Fail : Expected date is {0} but received {1}", expectedResult, result));          
        }

        /// <summary>
        /// Friday 2010-03-12 at 17:00 is already at closing time, so all 10 hours fall in the next
        /// week: 8 on Monday the 15th and 2 on Tuesday, ending at 11:00.
        /// </summary>
        public void BuisnessTimeTestForStartingAtCloseTime()
        {
           DateTime startDate = new DateTime(2010, 3, 12, 17, 00, 00);
            //station duration: 10 Hours
            //normal bizhours: 9:00-17:00
            TestAndCompareToExpected(normalBizHours, startDate, new DateTime(2010, 3, 16, 11, 00, 00));
        }
        
        /// <summary>
        /// One hour is used on Friday from 16:00 to 17:00, 8 on Monday and the last 1 on Tuesday,
        /// giving 10:00 on the 16th.
        /// </summary>
        public void BuisnessTimeTestForStartingBeforeCloseTime()
        {
            DateTime startDate = new DateTime(2010, 3, 12, 16, 00, 00);
            //station duration: 10 Hours
            //normal bizhours: 9:00-17:00
            TestAndCompareToExpected(normalBizHours, startDate, new DateTime(2010, 3, 16, 10, 00, 00));
        }

        public void BuisnessTimeTestForCrazyWeekends()
        {
            // With only Fridays open, 10 hours need parts of two Fridays: nothing is left on the
            // 12th after 17:00, so 8 hours go to the 19th and 2 to the 26th, ending at 11:00.
            DateTime startDate = new DateTime(2010, 3, 12, 17, 00, 00);
            
            //station duration: 10 Hours
            //work week bizhours: 9:00-17:00 
            TestAndCompareToExpected(crazyWeekendHours, startDate, new DateTime(2010, 3, 26, 11, 00, 00));
            
            // Two hours remain on the 12th and exactly 8 on the 19th, so the test expects the end
            // to be the closing time 17:00 on the 19th rather than the next Friday's opening.
            startDate = new DateTime(2010, 3, 12, 15, 00, 00);
            //10 Hours
            //work weeknd Bizhours 9:00-17:00 
            TestAndCompareToExpected(crazyWeekendHours, startDate, new DateTime(2010, 3, 19, 17, 00, 00));
            
            startDate = new DateTime(2010, 3, 12, 16, 00, 00);
            //10 Hours
            //work weeknd Bizhours 9:00-17:00 
            TestAndCompareToExpected(crazyWeekendHours, startDate, new DateTime(2010, 3, 26, 10, 00, 00));

            startDate = new DateTime(2010, 3, 12, 17, 00, 00);
            //10 Hours 
            //work weeknd Bizhours 9:00-17:00 
            TestAndCompareToExpected(crazyWeekendHours, startDate, new DateTime(2010, 3, 26, 11, 00, 00));

            // Starting on the 19th at 16:00 gives the same pattern two weeks later: 1 hour that
            // day, 8 on the 26th and 1 on 2 April, crossing the month boundary.
            startDate = new DateTime(2010, 3, 19, 16, 00, 00);
            //station duration is: 10 Hours 
            //work weeknd Bizhours 9:00-17:00 
            TestAndCompareToExpected(crazyWeekendHours, startDate, new DateTime(2010, 4, 02, 10, 00, 00));

            startDate = new DateTime(2010, 3, 26, 15, 00, 00);
            //10 Hours 
            //work week Bizhours 9:00-17:00 
            TestAndCompareToExpected(crazyWeekendHours, startDate, new DateTime(2010, 4, 02, 17, 00, 00));

            startDate = new DateTime(2010, 3, 26, 16, 00, 00);
            //10 Hours 
            //work week Bizhours 9:00-17:00 
            TestAndCompareToExpected(crazyWeekendHours, startDate, new DateTime(2010, 4, 09, 10, 00, 00)); 
        }

        /// <summary>
        /// TimeSpan(5, 0, 0, 0) is passed as Days 5 with zero hours and minutes. From 16:59 on
        /// Friday 12 March, the test expects 16:59 on Friday 16 April, five Fridays later, at the
        /// same time of day.
        /// </summary>
        public void BuisnessTimeTestForLongSpans()
        {
            crazyWeekendHours.TimeSpan = new TimeSpan(5, 0, 0, 0);
            DateTime startDate = new DateTime(2010, 3, 12, 16, 59, 00);
            TestAndCompareToExpected(crazyWeekendHours, startDate, new DateTime(2010, 4, 16, 16, 59, 00));

            crazyWeekendHours.TimeSpan = new TimeSpan(0, 10, 0, 0);
        }

        /// <summary>
        /// Both schedules use 8:30–18:00 on weekdays and differ only in duration (7 days 1:19
        /// versus 11 days 5:00), starting from Tuesday 9 March.
        /// </summary>
        public void BuisnessTimeTestForMarchNineDates()
        {
            DateTime startDate = new DateTime(2010, 03, 09, 16, 21, 47);
            TestAndCompareToExpected(weekLateHours2, startDate, new DateTime(2010, 3, 18, 17, 40, 47));
            TestAndCompareToExpected(weekLateHours, startDate, new DateTime(2010, 03, 25, 11, 51, 00));
        }

        /// <summary>
        /// From Wednesday at 11:37, normalBizHours uses 5h23 that day and 4h37 on Thursday, ending
        /// at 13:37, and normalOfficeHours' 4 hours fit into the same afternoon. noWeekendsHours
        /// uses 5h23 on Wednesday and 9h on Thursday, then the last 1h37 on Friday, ending at 9:37.
        /// </summary>
        public void BuisnessTimeTestForMarchTenDates()
        {
            DateTime startDate = new DateTime(2010, 3, 10, 11, 37, 00);
            TestAndCompareToExpected(normalBizHours, startDate, new DateTime(2010, 3, 11, 13, 37, 00));
            TestAndCompareToExpected(crazyWeekendHours, startDate, new DateTime(2010, 3, 19, 11, 00, 00));
            TestAndCompareToExpected(normalOfficeHours, startDate, new DateTime(2010, 3, 10, 15, 37, 00));
            TestAndCompareToExpected(noWeekendsHours, startDate, new DateTime(2010, 3, 12, 09, 37, 00));
            TestAndCompareToExpected(weekLateHours2, startDate, new DateTime(2010, 3, 19, 12, 56, 00));
        }

        /// <summary>
        /// The start is Saturday at 18:00, so the Monday-to-Friday schedules count nothing until
        /// Monday, and normalOfficeHours' 4 hours end at Monday 12:00. noWeekendsHours works Sunday
        /// from 8:00 to 17:00 for 9 hours and finishes the remaining 7 on Monday at 15:00.
        /// </summary>
        public void BuisnessTimeTestForMarchThirteenDates()
        {
            DateTime startDate = new DateTime(2010, 3, 13, 18, 00, 00);
            TestAndCompareToExpected(normalBizHours, startDate, new DateTime(2010, 3, 16, 11, 00, 00));
            TestAndCompareToExpected(crazyWeekendHours, startDate, new DateTime(2010, 3, 26, 11, 00, 00));
            TestAndCompareToExpected(normalOfficeHours, startDate, new DateTime(2010, 3, 15, 12, 00, 00));
            TestAndCompareToExpected(noWeekendsHours, startDate, new DateTime(2010, 3, 15, 15, 00, 00));
            TestAndCompareToExpected(weekLateHours2, startDate, new DateTime(2010, 3, 24, 9, 49, 00));
        }

        /// <summary>
        /// Monday 2010-08-16 at 02:00 is before opening, so the 6 hours are 4 in the morning window
        /// and 2 after the 13:30 restart, ending at 15:30 without counting the 12:00–13:30 gap.
        /// </summary>
        public void BuisnessTimeTestForSplitWorkdayOne()
        {
            DateTime startDate = new DateTime(2010, 8, 16, 02, 00, 00);
            TestAndCompareToExpected(splitWorkDay, startDate, new DateTime(2010, 8, 16, 15, 30, 00));
      }

        /// <summary>
        /// Same input and expectation as the normalBizHours case in
        /// BuisnessTimeTestForMarchThirteenDates.
        /// </summary>
        public void BuisnessTimeTestForStartAtLatePM()
        {
            DateTime startDate = new DateTime(2010, 3, 13, 18, 00, 00);
            TestAndCompareToExpected(normalBizHours, startDate, new DateTime(2010, 3, 16, 11, 00, 00));
        }

        /// <summary>
        /// A Monday 02:00 start counts nothing until 9:00, then uses 8 hours that day and 2 on
        /// Tuesday, ending at 11:00 on the 17th.
        /// </summary>
        public void BuisnessTimeTestForStartAtEalyAM()
        {
            DateTime startDate = new DateTime(2010, 8, 16, 02, 00, 00);
            TestAndCompareToExpected(normalBizHours, startDate, new DateTime(2010, 8, 17, 11, 00, 00));
        }

        /// <summary>
        /// Each expected exception is checked by nesting, so the next stage runs only inside the
        /// catch for the previous call. If a call returns normally, control leaves its try and
        /// reaches the AssertAlways after that catch, which names the missing exception. The full
        /// success path ends with the return inside the innermost catch, which skips all three
        /// AssertAlways calls.
        /// </summary>
        public void GetWorkingDaysBetweenDatesForLocationTest()
        {
            // null location name check
            try { ComputeBusinessTime.GetWorkingDaysBetweenDatesForLocation(null, DateTime.Now, DateTime.Now, false, false); }
            catch (ArgumentNullException)
            {
                // location check
                try { ComputeBusinessTime.GetWorkingDaysBetweenDatesForLocation("nonexistent location name for decisions unit tests", DateTime.Now, DateTime.Now, false, false); }
                catch (Exception)
                {

                    // create a fake location
                    string locationName = "new location name for decisions unit tests only";
                    // Monday to Friday are flagged as working days and the weekend flags are not
                    // assigned, which the 14-day and weekend-zero cases below rely on. The time
                    // zone is taken from the machine running the test.
                    Location location = new Location()
                    {
                        LocationName = locationName,
                        Timezone = TimeZone.CurrentTimeZone.StandardName,
                        CommonEndTime = new DateTime(2000, 1, 1, 17, 0, 0),
                        CommonStartTime = new DateTime(2000, 1, 1, 9, 0, 0),
                        IsBusinessTimeCommon = true,
                        IsDefault = false,
                        IsWorkingMonday = true,
                        IsWorkingTuesday = true,
                        IsWorkingWednesday = true,
                        IsWorkingThursday = true,
                        IsWorkingFriday = true
                    };
                    // The location is created before the try, so the finally deletes it by the
                    // returned id however the assertions end. If Create itself throws, the finally
                    // is never entered.
                    string createdId = ((IExtensibleFolderService<Location>)LocationService.Instance).Create(UserContextHolder.GetCurrent(), location.LocationName, "", "LOCATIONS_SYSTEM_FOLDER", location);
                    
                    try
                    {
                        // test invalid start & end times
                        try { ComputeBusinessTime.GetWorkingDaysBetweenDatesForLocation(locationName, DateTime.Now.AddDays(5), DateTime.Now, false, false); }
                        catch (ArgumentException)
                        {
                            // valid tests:
                            DateTime startDate = new DateTime(2000, 1, 1, 13, 0, 0); // saturday
                            // From Saturday 1 January at 13:00 to Saturday 15 January at 13:00
                            // with the end included, the working days are 3–7 and 10–14 January,
                            // ten in all.
                            int numDays = ComputeBusinessTime.GetWorkingDaysBetweenDatesForLocation(locationName, startDate, startDate.AddDays(14), false, true); // remember skip sat & sun
                            FrameworkUnitTestAssertion.Assert(numDays == 10, string.Format("Expected 10 days for test across 2 weeks, got {0} instead", numDays));

                            // Saturday from 8:00 to 18:00 touches no working day, so the count is
                            // 0 even with both ends included.
                            numDays = ComputeBusinessTime.GetWorkingDaysBetweenDatesForLocation(locationName, startDate.AddHours(-5), startDate.AddHours(5), true, true); // test weekend time (including start & end)
                            FrameworkUnitTestAssertion.Assert(numDays == 0, string.Format("Expected 0 days for weekend test, got {0} instead", numDays));

                            startDate = new DateTime(2000, 1, 3, 13, 0, 0); // monday
                            // When start equals end on a working Monday, the day counts only if
                            // both ends are included; dropping either flag gives 0.
                            numDays = ComputeBusinessTime.GetWorkingDaysBetweenDatesForLocation(locationName, startDate, startDate, true, true); // test same date (including start & end)
                            FrameworkUnitTestAssertion.Assert(numDays == 1, string.Format("Expected 1 day for same day, including start & end, got {0} instead", numDays));
                            numDays = ComputeBusinessTime.GetWorkingDaysBetweenDatesForLocation(locationName, startDate, startDate, false, true); // test same date (NOT including start)
                            FrameworkUnitTestAssertion.Assert(numDays == 0, string.Format("Expected 0 days for same day, excluding start, got {0} instead", numDays));
                            numDays = ComputeBusinessTime.GetWorkingDaysBetweenDatesForLocation(locationName, startDate, startDate, true, false); // test same date (NOT including end)
                            FrameworkUnitTestAssertion.Assert(numDays == 0, string.Format("Expected 0 days for same day, excluding end, got {0} instead", numDays));

                            // Monday from 8:00 to 18:00 spans the whole 9:00–17:00 day, and the
                            // test expects it to count as 1 even with both ends excluded.
                            numDays = ComputeBusinessTime.GetWorkingDaysBetweenDatesForLocation(locationName, startDate.AddHours(-5), startDate.AddHours(5), false, false); // test same date (NOT including end) where work day falls between the range
                            FrameworkUnitTestAssertion.Assert(numDays == 1, string.Format("Expected 1 day for same day where workday falls within range, got {0} instead", numDays));

                            // A range with one end at 13:00 inside the working day counts that day
                            // when the flag for that end is set.
                            numDays = ComputeBusinessTime.GetWorkingDaysBetweenDatesForLocation(locationName, startDate, startDate.AddHours(5), true, false); // test same date (including start)
                            FrameworkUnitTestAssertion.Assert(numDays == 1, string.Format("Expected 1 day for same day, including start, got {0} instead", numDays));

                            numDays = ComputeBusinessTime.GetWorkingDaysBetweenDatesForLocation(locationName, startDate.AddHours(-5), startDate, false, true); // test same date (including end)
                            FrameworkUnitTestAssertion.Assert(numDays == 1, string.Format("Expected 1 day for same day, including end, got {0} instead", numDays));

                            DateTime endDate = new DateTime(2000, 1, 5, 13, 0, 0); // wednesday
                            // From Monday 8:00 to Wednesday 13:00 with the end included, Monday is
                            // fully covered, Tuesday is interior and Wednesday is the included
                            // end, giving 3.
                            numDays = ComputeBusinessTime.GetWorkingDaysBetweenDatesForLocation(locationName, startDate.AddHours(-5), endDate, false, true); // test including end (Mon - Wed)
                            FrameworkUnitTestAssertion.Assert(numDays == 3, string.Format("Expected 3 days for test including end, got {0} instead", numDays));

                            // From Monday 13:00 to Wednesday 13:00, Tuesday always counts, and
                            // includeStart adds Monday while includeEnd adds Wednesday, giving 2,
                            // 3 and 1 across these three cases.
                            numDays = ComputeBusinessTime.GetWorkingDaysBetweenDatesForLocation(locationName, startDate, endDate, true, false); // test including start (Tues - Wed)
                            FrameworkUnitTestAssertion.Assert(numDays == 2, string.Format("Expected 2 days for test including start, got {0} instead", numDays));

                            numDays = ComputeBusinessTime.GetWorkingDaysBetweenDatesForLocation(locationName, startDate, endDate, true, true); // test including start & end (Tues - Wed)
                            FrameworkUnitTestAssertion.Assert(numDays == 3, string.Format("Expected 3 days for test including start & end, got {0} instead", numDays));

                            numDays = ComputeBusinessTime.GetWorkingDaysBetweenDatesForLocation(locationName, startDate, endDate, false, false); // test including neither (Tues - Wed)
                            FrameworkUnitTestAssertion.Assert(numDays == 1, string.Format("Expected 1 day for test including neither, got {0} instead", numDays));
                            // Returning here skips the AssertAlways calls below, while the finally
                            // still runs and deletes the location.
                            return;
                        }
                    }
                    finally
                    {
                        // delete location
                        ((IBaseEntityService<Folder>)LocationService.Instance).Delete(UserContextHolder.GetCurrent(), createdId);
                    }
                    // Reached only when the reversed range did not throw, after the finally has
                    // already deleted the location.
                    FrameworkUnitTestAssertion.AssertAlways("Expected ArgumentException for start time exceeding end time");
                }
                FrameworkUnitTestAssertion.AssertAlways("Expected exception for nonexistent location name");
            }
            FrameworkUnitTestAssertion.AssertAlways("Expected null arg exception for null location name");
        }
    }

    /// <summary>
    /// Holds a duration and a weekly schedule in the shapes AddBusinessTime takes.
    /// </summary>
    class TimeSettingsHolder
    {
        public TimeSpan TimeSpan { get; set; }

        /// <summary>
        /// These are TimeSpan components, not totals, so a 34-hour span reads as Days 1 and Hours
        /// 10, and seconds are never exposed.
        /// </summary>
        public int Days { get { return TimeSpan.Days; } }
        public int Hours { get { return TimeSpan.Hours; } }
        public int Minutes { get { return TimeSpan.Minutes; } }

        /// <summary>
        /// SkipDates is passed straight to AddBusinessTime, while SkipDays is read only by
        /// SetStartAndEndTimes.
        /// </summary>
        public DateTime[] SkipDates { get; set; }
        public DayOfWeek[] SkipDays { get; set; }

        public System.Collections.Generic.KeyValuePair<DayOfWeek, DayTimeSpan>[] AllowedTimes { get; set; }

        /// <summary>
        /// Builds one entry per non-skipped weekday in DayOfWeek enum order from Sunday, all
        /// sharing the same window, and replaces any earlier AllowedTimes. Because the length is 7
        /// minus SkipDays.Length, SkipDays must hold distinct DayOfWeek values for the array to fit
        /// every working day.
        /// </summary>
        public void SetStartAndEndTimes(TimeOfDay startTime, TimeOfDay endHour)
        {
            if (SkipDays == null)
            {
                SkipDays = new DayOfWeek[] {};
            }
            // For example, normalBizHours skips 2 days, which gives 5 entries, Monday through
            // Friday.
            AllowedTimes = new System.Collections.Generic.KeyValuePair<DayOfWeek, DayTimeSpan>[(7 - SkipDays.Length)];
            int i = 0;
            foreach (DayOfWeek dayOfWeek in Enum.GetValues(typeof(DayOfWeek)))
            {
                if (!SkipDays.Contains(dayOfWeek))
                {
                    AllowedTimes[i] = new System.Collections.Generic.KeyValuePair<DayOfWeek,DayTimeSpan>(dayOfWeek, new DayTimeSpan() { FromTime= startTime, ToTime = endHour });
                    i++;
                }
            }
        }
        /// <summary>
        /// Same as the two-argument overload but with two windows per working day, stored as
        /// adjacent entries with the first window first. The array is twice the working-day count,
        /// so splitWorkDay's six days give 12 entries.
        /// </summary>
        public void SetStartAndEndTimes(TimeOfDay startTime1, TimeOfDay endTime1, TimeOfDay startTime2, TimeOfDay endTime2)
        {
            if (SkipDays == null)
            {
                SkipDays = new DayOfWeek[] { };
            }
            AllowedTimes = new System.Collections.Generic.KeyValuePair<DayOfWeek, DayTimeSpan>[(7 - SkipDays.Length)*2];
            int i = 0;
            foreach (DayOfWeek dayOfWeek in Enum.GetValues(typeof(DayOfWeek)))
            {
                if (!SkipDays.Contains(dayOfWeek))
                {
                    AllowedTimes[i] = new System.Collections.Generic.KeyValuePair<DayOfWeek,DayTimeSpan>(dayOfWeek, new DayTimeSpan() { FromTime = startTime1, ToTime = endTime1 });
                    i++;
                    AllowedTimes[i] = new System.Collections.Generic.KeyValuePair<DayOfWeek, DayTimeSpan>(dayOfWeek, new DayTimeSpan() { FromTime = startTime2, ToTime = endTime2 });
                    i++;
                }
            }
        }
    }
}
