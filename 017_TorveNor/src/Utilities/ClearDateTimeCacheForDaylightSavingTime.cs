using System;
using System.Collections.Generic;
using System.Globalization;
using TorveNor.ServiceLayer;

namespace TorveNor.Utilities
{
    /// <summary>
    /// Self-rescheduling job. Initialize queues it for the next daylight-saving transition, and
    /// each Run clears culture date caches and queues it for the following one.
    /// </summary>
    public class ClearDateTimeCacheForDaylightSavingTime : IThreadJob, IInitializable
    {
        public string Id
        {
            get
            {
                return "ClearDateTimeCacheForDaylightSavingTime";
            }
        }

        #region IThreadJob Members
        public void Run()
        {
            DateTime nextTransactionTime = DaylightSavingTransitionInfo.GetNextTransitionTime();

            //Clear the cache. This also means that the next transition time is recaluated
            CultureInfo.CurrentCulture.ClearCachedData();
            
            // DateTime.MinValue means the local zone gives no transition, so the chain stops here
            // and restarts only when Initialize runs again.
            if (nextTransactionTime != DateTime.MinValue)  //Do not add the job if we do not find the next transition time.
            {
                ThreadJobService.AddToQueue(nextTransactionTime, this);
            }
        }
        #endregion

        #region IInitializable Members

        public void Initialize()
        {
            DateTime nextTransactionTime = DaylightSavingTransitionInfo.GetNextTransitionTime();

            //Queue the job for next transaction time.
            if (nextTransactionTime != DateTime.MinValue) //Do not add the job if we do not find the next transition time.
            {
                ThreadJobService.AddToQueue(nextTransactionTime, this);
            }            
        }

        #endregion
    }



    #region TransitionData
    /// <summary>
    /// Transaction info for the given year.
    /// NOTE: This uses the current time zone for calculating the info.
    /// </summary>
    public class DaylightSavingTransitionInfo
    {
        public bool ObservesDaylightsTime
        {
            get;
            set;
        }

        public bool IsCurrentlyInDaylightSavingTime
        {
            get;
            set;
        }

        /// <summary>
        /// First transition that takes place between Standard and Daylight time
        /// </summary>
        public DateTime TransitionStartTime
        {
            get;
            set;
        }

        /// <summary>
        /// Second Transition that takes place bewteen Daylight and Standard Time
        /// </summary>
        public DateTime TransitionEndTime
        {
            get;
            set;
        }

        /// <summary>
        /// If this year's candidate has already passed, next year's is used. In a zone without
        /// daylight saving both are DateTime.MinValue, which is then returned.
        /// </summary>
        public static DateTime GetNextTransitionTime()
        {
            DateTime nextTransitionTime = GetNextTransitionTimeForYear(DateTime.Now.Year);
            if(nextTransitionTime < DateTime.Now)
            {
                nextTransitionTime = GetNextTransitionTimeForYear(DateTime.Now.Year + 1);
            }

            return nextTransitionTime;
        }

        /// <summary>
        /// Chooses by the current moment, not by the year: the end time while now is daylight time,
        /// else the start time.
        /// </summary>
        private static DateTime GetNextTransitionTimeForYear(int year)
        {
            DateTime nextTransitionTime = DateTime.MinValue;
            DaylightSavingTransitionInfo currentTransitionInfo = GetTransitionTimes(TimeZoneInfo.Local, year);

            if (currentTransitionInfo.ObservesDaylightsTime)
            {
                if (currentTransitionInfo.IsCurrentlyInDaylightSavingTime)
                {
                    nextTransitionTime = currentTransitionInfo.TransitionEndTime;
                }
                else
                {
                    nextTransitionTime = currentTransitionInfo.TransitionStartTime;
                }
            }
            return nextTransitionTime;            
        }
        
        /// <summary>
        /// Gets the transition info for the given time zone and year.
        /// NOTE: This will not always work for historical dates, use only closest to current year.
        /// </summary>
        /// <param name="timeZone"></param>
        /// <param name="year"></param>
        /// <returns></returns>
        public static DaylightSavingTransitionInfo GetTransitionTimes(TimeZoneInfo timeZone, int year)
        {
            DaylightSavingTransitionInfo transitionTimes = new DaylightSavingTransitionInfo();
            // Always evaluated for now, whatever year is asked for.
            transitionTimes.IsCurrentlyInDaylightSavingTime = timeZone.IsDaylightSavingTime(DateTime.Now);
            int realYear = year;

            TimeZoneInfo.AdjustmentRule[] adjustments = timeZone.GetAdjustmentRules();

            // No adjustment rules means no daylight saving. If rules exist but none covers the
            // year, both times stay default(DateTime), which equals DateTime.MinValue.
            if (adjustments.Length == 0)
            {
                transitionTimes.ObservesDaylightsTime = false;
            }
            else
            {
                transitionTimes.ObservesDaylightsTime = true;

                TimeZoneInfo.AdjustmentRule ruleForYear = GetApplicableAdjustment(adjustments, year);
                if (ruleForYear != null)
                {
                    TimeZoneInfo.TransitionTime transition = ruleForYear.DaylightTransitionStart;
                    if (transition.IsFixedDateRule)
                    {
                        transitionTimes.TransitionStartTime = GetTransitionInfoDateForFixedDateRule(transition, year);
                    }else
                    {
                        transitionTimes.TransitionStartTime = GetTransitionInfoDateForNonFixedDateRule(transition, year);
                    }

                    transition = ruleForYear.DaylightTransitionEnd;
                    //if the end transition is in the month before the start transition and we are in standart time
                    //then the month* (morning after) is based on the next rule
                    //	* not always morning, just the current local dates turn of the month
                    if (transition.Month < transitionTimes.TransitionStartTime.Month && !transitionTimes.IsCurrentlyInDaylightSavingTime)
                    {
                        transition = (GetApplicableAdjustment(adjustments, year + 1) ?? ruleForYear).DaylightTransitionEnd;
                        realYear++;
                    }
                    if (transition.IsFixedDateRule)
                    {
                        transitionTimes.TransitionEndTime = GetTransitionInfoDateForFixedDateRule(transition, realYear);
                    }
                    else
                    {
                        transitionTimes.TransitionEndTime = GetTransitionInfoDateForNonFixedDateRule(transition, realYear);
                    }
                }
            }

            return transitionTimes;
        }

        /// <summary>
        /// Returns the first rule, in array order, whose start and end years include the year, both
        /// inclusive; null when none does.
        /// </summary>
        private static TimeZoneInfo.AdjustmentRule GetApplicableAdjustment(TimeZoneInfo.AdjustmentRule[] adjustments, int year)
        {
            foreach (TimeZoneInfo.AdjustmentRule adjustment in adjustments)
            {
                if (adjustment.DateStart.Year <= year && adjustment.DateEnd.Year >= year)
                {
                    return adjustment;
                }
            }
            return null;
        }

        private static DateTime GetTransitionInfoDateForFixedDateRule(TimeZoneInfo.TransitionTime transition, int year)
        {
            // Only hour, minute and second of TimeOfDay are kept.
            return new DateTime(year, transition.Month, transition.Day, transition.TimeOfDay.Hour, transition.TimeOfDay.Minute, transition.TimeOfDay.Second);
        }

        private static DateTime GetTransitionInfoDateForNonFixedDateRule(TimeZoneInfo.TransitionTime transition, int year)
        {
            //This is the existing algorithm used by the TransitionInfo class
            // move to the correct occurance, first set the date to the first of the month
            // then months will usually have the transition on the second week
            // transition.Week = 1 => This is the first <DayOfWeek> of the month => 1 - 7
            // transition.Week = 2 => This is the second <DayOfWeek> of the month => 8-14
            // fopr tranition week n is n*7 - 6 -> n*7
            // transition.Week=5 is the last <DayOfWeek> of the month which can start anywhere

            System.Globalization.Calendar calendar = System.Globalization.CultureInfo.CurrentCulture.Calendar;
            // Week n begins on day 7n - 6: week 1 at day 1, week 2 at day 8, week 5 at day 29.
            int targetWeek = transition.Week * 7 - 6;

            int firstDayOfWeek = (int)calendar.GetDayOfWeek( new DateTime(year, transition.Month, 1));
            int targetDayOfWeek = (int)transition.DayOfWeek;
            int day ;
            // Adds the days from the month's first weekday forward to the target weekday. Example:
            // March 2021 starts Monday (1); Sunday (0) in week 2 gives 8 + (7 - 1 + 0) = 14.
            if(firstDayOfWeek <= targetDayOfWeek)
            {
                day = targetWeek + (targetDayOfWeek-firstDayOfWeek);
            }else
            {
                day = targetWeek + (7-firstDayOfWeek+targetDayOfWeek);
            }

            // Week 5 means the last occurrence. October 2020 starts Thursday (4); Sunday in week 5
            // gives 29 + 3 = 32, over 31 days, so 25.
            if(day > calendar.GetDaysInMonth(year, transition.Month))
            {
                day = day - 7;
            }

            return new DateTime(year, transition.Month, day, transition.TimeOfDay.Hour, transition.TimeOfDay.Minute, transition.TimeOfDay.Second);            
        }
        
    }
    #endregion TransitionData
    
}
