/*
 * Exposes scheduling calculations as static methods that the AutoRegisterMethodsOnClass attribute
 * lists under the Integration and Scheduling categories. Each method forwards its arguments to the
 * shared SchedulingService instance under a new SystemUserContext, so the calls run as the system
 * user regardless of the caller.
 */
using System;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data;

namespace TorveNor.ServiceLayer.Services.Scheduling
{
    [AutoRegisterMethodsOnClass(true, "Integration", "Scheduling")]
    public static class ScheduleSteps
    {
        public static CalculationResult[] ComputeSchedule(String folderId, DateTime fromDate, DateTime toDate)
        {
            return SchedulingService.Instance.ComputeSchedule(new SystemUserContext(), folderId, fromDate, toDate);
        }

        public static CalculationResult[] IntersectSchedules(String firstFolderId, String secondFolderId, DateTime fromDate, DateTime toDate)
        {
            return SchedulingService.Instance.IntersectSchedules(new SystemUserContext(), firstFolderId, secondFolderId, fromDate, toDate);
        }
        public static CalculationResult[] UnionSchedules(String[] folderIds, DateTime fromDate, DateTime toDate)
        {
            return SchedulingService.Instance.UnionSchedules(new SystemUserContext(), folderIds, fromDate, toDate);
        }
        /// <summary>
        /// maxDays defaults to 60 and excludeCurrentTimeSlot defaults to true; a null result from
        /// the service is passed through unchanged.
        /// </summary>
        public static DateTime? FindNextStartTime(AbstractUserContext userContext, String folderId, DateTime fromDate, int maxDays = 60, bool excludeCurrentTimeSlot = true)
        {
            return SchedulingService.Instance.FindNextStartTime(new SystemUserContext(), folderId, fromDate, maxDays, excludeCurrentTimeSlot);
        }

        /// <summary>
        /// Arguments go to the service with maxDays placed ahead of timeSpan.
        /// </summary>
        public static DateTime? FindNextStartTimeByTimespan(AbstractUserContext userContext, String folderId, DateTime fromDate, TimeSpan timeSpan, int maxDays = 60)
        {
            return SchedulingService.Instance.FindNextStartTimeByTimespan(new SystemUserContext(), folderId, fromDate, maxDays, timeSpan);
        }
    }
}
