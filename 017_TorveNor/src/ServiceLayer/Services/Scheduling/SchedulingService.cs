using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace  TorveNor.ServiceLayer.Services.Scheduling
{
	/// <summary>
	/// Works out the time slots of a schedules folder: the slots of its included schedules,
	/// merged where they overlap, less the slots of its excluded schedules. Results are cached per
	/// folder and window until a schedule is saved (ClearLastResultCalc).
	/// </summary>
	[AutoRegisterService("SchedulingService", typeof(ISchedulingService))]
	public class SchedulingService : ISchedulingService
	{
		private static ConcurrentDictionary<string, CalculationResult[]> lastResults = new ConcurrentDictionary<string, CalculationResult[]>();

		public static ISchedulingService Instance
		{
			get { return ServicesHolder.GetService<ISchedulingService>(delegate { return new SchedulingService(); }); }
		}

		/// <summary>
		/// Forgets every cached result; called when a schedule is saved.
		/// </summary>
		public static void ClearLastResultCalc()
		{
			lastResults.Clear();
		}

		public BaseActionType[] GetCreateMethods(Folder.Folder folder, AbstractUserContext userContext)
		{
			return new BaseActionType[0];
		}

		public CalculationResult[] ComputeSchedule(AbstractUserContext userContext, string folderId, DateTime fromDate, DateTime toDate)
		{
			if (string.IsNullOrEmpty(folderId))
				throw new ArgumentNullException("folderId");

			string key = folderId + "|" + fromDate.Ticks + "|" + toDate.Ticks;
			CalculationResult[] cached;
			if (lastResults.TryGetValue(key, out cached))
				return cached;

			// Each concrete schedule type is stored in its own table, so the folder is read once a
			// type (the types SchedulingSteps' report reads).
			AbstractSchedule[] schedules = new[] { typeof(DaySchedule), typeof(EveryXDaysSchedule), typeof(EveryXMonthsSchedule), typeof(FirstDayOfMonthSchedule), typeof(LastDayOfMonthSchedule), typeof(MonthlySchedule), typeof(SingleOccuranceSchedule) }
				.SelectMany(t => Folder.Folder.GetEntitiesInFolderOfType(folderId, t) ?? new AbstractFolderEntity[0]).OfType<AbstractSchedule>().ToArray();

			List<CalculationResult> included = new List<CalculationResult>();
			foreach (AbstractSchedule schedule in schedules.Where(s => s.TypeOfSchedule == ScheduleType.Included))
			{
				foreach (CalculationResult result in schedule.CalculateSchedule(fromDate, toDate) ?? AbstractSchedule.EMPTY)
				{
					included.Add(new CalculationResult(result.StartDate, result.EndDate, schedule.EntityName));
				}
			}

			List<CalculationResult> results = Merge(included);
			foreach (AbstractSchedule schedule in schedules.Where(s => s.TypeOfSchedule == ScheduleType.Excluded))
			{
				foreach (CalculationResult excluded in schedule.CalculateSchedule(fromDate, toDate) ?? AbstractSchedule.EMPTY)
				{
					results = results
						.SelectMany(r => r.Intersects(excluded) ? r.Remove(excluded) : new CalculationResult[] { r })
						.Where(r => r.EndDate > r.StartDate)
						.ToList();
				}
			}

			results.Sort();
			CalculationResult[] computed = results.ToArray();
			lastResults[key] = computed;
			return computed;
		}

		/// <summary>
		/// Sorted, with every group of overlapping slots joined into one.
		/// </summary>
		private static List<CalculationResult> Merge(IEnumerable<CalculationResult> results)
		{
			List<CalculationResult> merged = new List<CalculationResult>();
			foreach (CalculationResult result in results.OrderBy(r => r.StartDate))
			{
				if (merged.Count > 0 && merged[merged.Count - 1].Intersects(result))
				{
					merged[merged.Count - 1] = merged[merged.Count - 1].Union(result);
				}
				else
				{
					merged.Add(result);
				}
			}
			return merged;
		}

		/// <summary>
		/// The times that are in the slots of both folders.
		/// </summary>
		public CalculationResult[] IntersectSchedules(AbstractUserContext userContext, string firstFolderId, string secondFolderId, DateTime fromDate, DateTime toDate)
		{
			CalculationResult[] first = ComputeSchedule(userContext, firstFolderId, fromDate, toDate);
			CalculationResult[] second = ComputeSchedule(userContext, secondFolderId, fromDate, toDate);
			List<CalculationResult> results = new List<CalculationResult>();
			foreach (CalculationResult a in first)
			{
				foreach (CalculationResult b in second.Where(b => a.Intersects(b)))
				{
					CalculationResult intersection = a.Intersect(b);
					if (intersection.EndDate > intersection.StartDate)
						results.Add(intersection);
				}
			}
			results.Sort();
			return results.ToArray();
		}

		/// <summary>
		/// The times that are in the slots of any of the folders.
		/// </summary>
		public CalculationResult[] UnionSchedules(AbstractUserContext userContext, string[] folderIds, DateTime fromDate, DateTime toDate)
		{
			return Merge((folderIds ?? new string[0]).SelectMany(id => ComputeSchedule(userContext, id, fromDate, toDate))).ToArray();
		}

		/// <summary>
		/// The first time at or after fromDate within maxDays that is in a slot: fromDate itself
		/// when it falls in a slot (unless excludeCurrentTimeSlot), else the start of the next slot.
		/// </summary>
		public DateTime? FindNextStartTime(AbstractUserContext userContext, string folderId, DateTime fromDate, int maxDays, bool excludeCurrentTimeSlot)
		{
			foreach (CalculationResult result in ComputeSchedule(userContext, folderId, fromDate.AddDays(-1), fromDate.AddDays(maxDays)))
			{
				if (result.StartDate >= fromDate)
					return result.StartDate;
				if (!excludeCurrentTimeSlot && CalculationResult.FallsInRange(result.StartDate, result.EndDate, fromDate) && fromDate < result.EndDate)
					return fromDate;
			}
			return null;
		}

		/// <summary>
		/// The first time at or after fromDate within maxDays from which a slot lasts at least the
		/// target time span.
		/// </summary>
		public DateTime? FindNextStartTimeByTimespan(AbstractUserContext userContext, string folderId, DateTime fromDate, int maxDays, TimeSpan targetTimespan)
		{
			foreach (CalculationResult result in ComputeSchedule(userContext, folderId, fromDate.AddDays(-1), fromDate.AddDays(maxDays)))
			{
				DateTime start = result.StartDate > fromDate ? result.StartDate : fromDate;
				if (result.EndDate - start >= targetTimespan)
					return start;
			}
			return null;
		}

		/// <summary>
		/// The day of the next time found by FindNextStartTime.
		/// </summary>
		public DateTime? FindNextDayInSchedule(AbstractUserContext userContext, string folderId, DateTime fromDate, int maxDays, bool excludeCurrentTimeSlot)
		{
			DateTime? next = FindNextStartTime(userContext, folderId, fromDate, maxDays, excludeCurrentTimeSlot);
			return next.HasValue ? next.Value.Date : (DateTime?)null;
		}

		/// <summary>
		/// One whole-day result for each day within maxDays that has a slot.
		/// </summary>
		public CalculationResult[] FindAllDaysInSchedule(AbstractUserContext userContext, string folderId, DateTime fromDate, int maxDays)
		{
			return ComputeSchedule(userContext, folderId, fromDate, fromDate.AddDays(maxDays))
				.Select(r => r.StartDate.Date)
				.Distinct()
				.OrderBy(d => d)
				.Select(d => new CalculationResult(d, d.AddDays(1).AddTicks(-1)))
				.ToArray();
		}

		public bool IsInSchedule(AbstractUserContext userContext, string folderId, DateTime date)
		{
			return ComputeSchedule(userContext, folderId, date.AddDays(-1), date.AddDays(1))
				.Any(r => CalculationResult.FallsInRange(r.StartDate, r.EndDate, date));
		}

		/// <summary>
		/// The proposed time when it is in the schedule, else the next start within
		/// AbstractSchedule.MAX_DAYS_AFTER days.
		/// </summary>
		public DateTime? ReturnNextValidSlotInSchedule(AbstractUserContext userContext, string folderId, DateTime proposedDate)
		{
			if (IsInSchedule(userContext, folderId, proposedDate))
				return proposedDate;
			return FindNextStartTime(userContext, folderId, proposedDate, AbstractSchedule.MAX_DAYS_AFTER, false);
		}
	}
}
