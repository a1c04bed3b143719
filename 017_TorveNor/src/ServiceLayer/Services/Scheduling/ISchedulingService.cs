/*
 * Declares the scheduling service contract and the enums that describe schedules: direction,
 * inclusion or exclusion, how a schedule ends, and recurrence kinds. Each operation takes a user
 * context, then one or more folder ids, then a date, a date range or a day limit. Each returns
 * calculated results, a single optional date or a flag.
 */
using System;
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace  TorveNor.ServiceLayer.Services.Scheduling
{
	/// <summary>
	/// Exposed as a service contract that inherits the base entity activation contract, so an
	/// implementation must also provide the inherited members.
	/// </summary>
	[ServiceContract]
	public interface ISchedulingService : IBaseEntityActivationService {

		[OperationContract]
		CalculationResult[] ComputeSchedule(AbstractUserContext userContext, string folderId, DateTime fromDate, DateTime toDate);

		[OperationContract]
			CalculationResult[] IntersectSchedules(AbstractUserContext userContext,
			string firstFolderId, string secondFolderId, DateTime fromDate, DateTime toDate);

		/// <summary>
		/// Intersection takes exactly two folder ids, while union takes an array of any length.
		/// </summary>
		[OperationContract]
		CalculationResult[] UnionSchedules(AbstractUserContext userContext, string[] folderIds, DateTime fromDate, DateTime toDate);


		/// <summary>
		/// The nullable return lets this operation, like the other Find and ReturnNext operations,
		/// give back no date at all.
		/// </summary>
		[OperationContract]
		DateTime? FindNextStartTime(AbstractUserContext userContext,
			string folderId, DateTime fromDate, int maxDays, bool excludeCurrentTimeSlot);

		[OperationContract]
		DateTime? FindNextStartTimeByTimespan(AbstractUserContext userContext,
            string folderId, DateTime fromDate, int maxDays, TimeSpan targetTimespan);

		[OperationContract]
		DateTime? FindNextDayInSchedule(AbstractUserContext userContext, string folderId, DateTime fromDate, int maxDays, bool excludeCurrentTimeSlot);

		[OperationContract]
		CalculationResult[] FindAllDaysInSchedule(AbstractUserContext userContext, string folderId, DateTime fromDate, int maxDays);

		[OperationContract]
		bool IsInSchedule(AbstractUserContext userContext, string folderId, DateTime date);

		[OperationContract]
		DateTime? ReturnNextValidSlotInSchedule(AbstractUserContext userContext, string folderId, DateTime proposedDate);
	}
    public enum PriorOrNext
    {
		NextAvailableDay,
		PreviousAvailableDay
    }
	public enum ScheduleType
	{
		Included,
		Excluded
	}
	public enum ScheduleEndType
	{
		NoEnd,
		ByDate,
		ByOccurances
	}
	public enum ScheduleAddType
	{
		DailySchedule,
		EveryXDaysSchedule,
		EveryXMonthsSchedule,
		FirstDayOfMonthSchedule,
		LastDayOfMonthSchedule,
		MonthlySchedule,
		SingleOccuranceSchedule
	}
}
