using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using Serilog;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Report;
using System.ComponentModel;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.Scheduling
{
    [AutoRegisterReportElement("Schedules", new string[] { "Common" })]
    public class ScheduleDataSource : ObjectCustomDataSource<CalculationResultWithFolder>
    {
        // The window bounds are stored as writable values so a report's settings persist with its
        // configuration.
        [WritableValue]
        private int startDaysBeforeNow = 60;
        [WritableValue]
        private int endDaysAfterNow = AbstractSchedule.MAX_DAYS_AFTER;

        [PropertyClassification(new[] { "Data to compute" })]
        public int StartDaysBeforeNow
        {
            get => startDaysBeforeNow;
            set => startDaysBeforeNow = value;
        }
        [PropertyClassification(new[] { "Data to compute" })]
        public int EndDaysAfterNow
        {
            get => endDaysAfterNow;
            set => endDaysAfterNow = value;
        }

        public override object[] GetObjectsForReport()
        {
            // Get data by querying the data source then return the data.
            var allSchedules = new List<AbstractSchedule>();
            // Each concrete schedule type is held in its own entity cache, so a new schedule type
            // must be added here as well or its folders will not appear in the report.
            allSchedules.AddRange(EntityCache<DaySchedule>.GetCache().AllEntities);
            allSchedules.AddRange(EntityCache<EveryXDaysSchedule>.GetCache().AllEntities);
            allSchedules.AddRange(EntityCache<EveryXMonthsSchedule>.GetCache().AllEntities);
            allSchedules.AddRange(EntityCache<FirstDayOfMonthSchedule>.GetCache().AllEntities);
            allSchedules.AddRange(EntityCache<LastDayOfMonthSchedule>.GetCache().AllEntities);
            allSchedules.AddRange(EntityCache<MonthlySchedule>.GetCache().AllEntities);
            allSchedules.AddRange(EntityCache<SingleOccuranceSchedule>.GetCache().AllEntities);
            // Only schedules filed in a folder are reported; the folder ID is the unit passed to
            // ComputeSchedule, so each folder is computed once even when several schedules share
            // it.
            var folderIds = allSchedules
                .Where(sc => string.IsNullOrEmpty(sc.EntityFolderID) == false)
                .Select(sc => sc.EntityFolderID)
                .Distinct()
                .ToArray();
            List<CalculationResultWithFolder> result = new List<CalculationResultWithFolder>();
            var folderFetcher = new ORM<Folder.Folder>();
            foreach (var folderId in folderIds)
            {
                // The window runs from StartDaysBeforeNow days before now to EndDaysAfterNow days
                // after; with the defaults of 60 and MAX_DAYS_AFTER the report spans about two
                // months back.
                var computedSchedule = SchedulingService.Instance.ComputeSchedule(
                    UserContextHolder.GetRootUserContext(),
                    folderId,
                    DateUtilities.Now().Subtract(TimeSpan.FromDays(startDaysBeforeNow)),
                    DateUtilities.Now().AddDays(EndDaysAfterNow));
                // One row is produced per time slot, each carrying the folder's ID, name and
                // containing path so the report can group slots by folder.
                var folder = folderFetcher.Fetch(folderId, false, false);
                foreach (var calc in computedSchedule)
                {
                    result.Add(new CalculationResultWithFolder()
                    {
                        EndDate = calc.EndDate,
                        StartDate = calc.StartDate,
                        FolderId = folder.FolderID,
                        FolderName = folder.EntityName,
                        FolderPath = folder.ContainingFolderFullPath
                    });
                }
            }

            return result.ToArray();
        }

        // Rows are already flat folder and slot values, so related objects are not expanded.
        public override bool FlattenRelatedObjects => false;
    }


    [AutoRegisterMethodsOnClass(true, new string[] { "Designer Entities", "Scheduling" })]
    public static class SchedulingSteps
    {
        /// <summary>
        /// Calculates the exceptions caused by a schedule (this excludes regular times and rule definitions).
        /// </summary>
        /// <param name="folderId">The schedule folder ID.</param>
        /// <param name="fromDate">The from date for the calculation.</param>
        /// <param name="toDate">The to date for the calculation.</param>
        /// <returns>The exceptions for the selected period.</returns>
        [ShapeImageAndColorProvider(null, "flow step images|compute_schedule.svg")]
        public static CalculationResult[] ComputeSchedule(string folderId,
                                                  DateTime fromDate,
                                                  DateTime toDate)
        {
            // Runs under a system user context, so the calculation is not limited by the calling
            // user's rights.
            return SchedulingService.Instance.ComputeSchedule(new SystemUserContext(), folderId, fromDate, toDate);
        }

        /// <summary>
        /// Returns the schedule intersection of the exceptions caused by these two schedules
        /// (this excludes regular times and rule definitions).
        /// </summary>
        /// <param name="firstFolderId">The first schedule folder ID.</param>
        /// <param name="secondFolderId">The second schedule folder ID.</param>
        /// <param name="fromDate">The from date for the calculation.</param>
        /// <param name="toDate">The to date for the calculation.</param>
        /// <returns>The exceptions for the selected period.</returns>
        [ShapeImageAndColorProvider(null, "flow step images|intersect_schedules.svg")]
        public static CalculationResult[] IntersectSchedules(string firstFolderId,
                                                     string secondFolderId,
                                                     DateTime fromDate,
                                                     DateTime toDate)
        {
            return SchedulingService.Instance.IntersectSchedules(new SystemUserContext(), firstFolderId, secondFolderId, fromDate, toDate);
        }

        /// <summary>
        /// Merges the schedule union of all given schedule folders  (this excludes regular times and rule definitions).
        /// </summary>
        /// <param name="folderIds">The schedule folder IDs.</param>
        /// <param name="fromDate">The from date for the calculation.</param>
        /// <param name="toDate">The to date for the calculation.</param>
        /// <returns>The exceptions for the selected period.</returns>
        [ShapeImageAndColorProvider(null, "flow step images|union_schedules.svg")]
        public static CalculationResult[] UnionSchedules(string[] folderIds,
                                                     DateTime fromDate,
                                                     DateTime toDate)
        {
            return SchedulingService.Instance.UnionSchedules(new SystemUserContext(), folderIds, fromDate, toDate);
        }

        /// <summary>
        /// Finds the next start time given a schedule
        /// </summary>
        /// <param name="userContext">the user context</param>
        /// <param name="folderId">The schedule to use to generate the start time</param>
        /// <param name="fromDate">what the lowerbound for the range that the start time can be in</param>
        /// <param name="excludeCurrentTimeSlot">determines if the current time slot should be excluded or the next time slot should be found</param>
        /// <param name="maxDays">the number of days scanned after fromDate</param>
        /// <returns>The Date time</returns>
        [ShapeImageAndColorProvider(null, "flow step images|find_next_start_time.svg")]
        public static DateTime? FindNextStartTime(AbstractUserContext userContext, string folderId, DateTime fromDate, int maxDays = 60, bool excludeCurrentTimeSlot = true)
        {
            // The userContext argument is not used; the lookup always runs under a new system user
            // context.
            SystemUserContext userCtx = new SystemUserContext();
            return SchedulingService.Instance.FindNextStartTime(userCtx, folderId, fromDate, maxDays, excludeCurrentTimeSlot);
        }
        [ShapeImageAndColorProvider(null, "flow step images|find_next_start_time_by_timespan.svg")]
        public static DateTime? FindNextStartTimeByTimespan(AbstractUserContext userContext, string folderId, DateTime fromDate, TimeSpan timeSpan, int maxDays = 60)
        {
            // As in FindNextStartTime, the given userContext is ignored in favour of a system user
            // context.
            SystemUserContext userCtx = new SystemUserContext();
            // The service takes maxDays before timeSpan, the reverse of this method's parameter
            // order.
            return SchedulingService.Instance.FindNextStartTimeByTimespan(userCtx, folderId, fromDate, maxDays, timeSpan);
        }

        [ShapeImageAndColorProvider(null, "flow step images|check_schedule.svg")]
        public static bool CheckSchedule(string folderId, DateTime dateTimeInQuestion)
        {
            SystemUserContext userCtx = new SystemUserContext();
            // This step and IsInSchedule make the same call and return the same result.
            return SchedulingService.Instance.IsInSchedule(userCtx, folderId, dateTimeInQuestion);
        }

        [ShapeImageAndColorProvider(null, "flow step images|get_next_time_by_schedule.svg")]
        public static DateTime? GetNextTimeBySchedule(string folderId, DateTime dateTimeInQuestion)
        {
            SystemUserContext userCtx = new SystemUserContext();
            return SchedulingService.Instance.ReturnNextValidSlotInSchedule(userCtx, folderId, dateTimeInQuestion);
        }

        [ShapeImageAndColorProvider(null, "flow step images|is_in_schedule.svg")]
        public static bool IsInSchedule(string folderId, DateTime date)
        {
            SystemUserContext userCtx = new SystemUserContext();
            return SchedulingService.Instance.IsInSchedule(userCtx, folderId, date);
        }

        [ShapeImageAndColorProvider(null, "flow step images|find_prior_day_in_schedule.svg")]
        public static DateTime FindPriorDayInSchedule(string folderId, DateTime date)
        {
            // The search starts the day before date, so date itself is never returned even when it
            // is in the schedule.
            var priorDay = date.Subtract(TimeSpan.FromDays(1));
            // It steps back one day at a time until IsInSchedule reports true, for at most
            // AbstractSchedule.MAX_DAYS_AFTER days, and throws when no earlier day matches. Each
            // step keeps the time of day of date, so only that time is tested on every earlier day.
            var earliestDay = date.Subtract(TimeSpan.FromDays(AbstractSchedule.MAX_DAYS_AFTER));
            while (!IsInSchedule(folderId, priorDay))
            {
                if (priorDay <= earliestDay)
                {
                    throw new LoggedException("no prior day in schedule " + folderId + " within " + AbstractSchedule.MAX_DAYS_AFTER + " days before " + date);
                }
                priorDay = priorDay.Subtract(TimeSpan.FromDays(1));
            }

            return priorDay;
        }
    }
}
