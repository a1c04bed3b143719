using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.CoreSteps.Metro
{
	/// <summary>
	/// A period of days that reports, metrics and filters are limited to. A named period (today,
	/// this month, last year ...) gives its first day and length from the current date; a Custom
	/// period keeps the first day and length it was given, and a Rolling period covers the given
	/// number of days up to today.
	/// </summary>
	[DataContract]
	[Writable]
	public class ReportDateRange
	{
		[WritableValue]
		private DateRangeTypes dateRange;

		[WritableValue]
		private DateTime fromDate;

		[WritableValue]
		private int numberOfDays;

		[WritableValue]
		private int numberOfRollingDays;

		[DataMember]
		public DateRangeTypes DateRange
		{
			get { return dateRange; }
			set { dateRange = value; }
		}

		/// <summary>
		/// The first day of the period.
		/// </summary>
		[DataMember]
		public DateTime FromDate
		{
			get
			{
				if (IsNamedPeriod)
					return DateUtilities.GetDateRange(dateRange).FromDate;
				if (dateRange == DateRangeTypes.Rolling)
					return DateTime.Now.Date.AddDays(-numberOfRollingDays);
				return fromDate;
			}
			set { fromDate = value; }
		}

		/// <summary>
		/// How many days the period has, counting the first day.
		/// </summary>
		[DataMember]
		public int NumberOfDays
		{
			get
			{
				if (IsNamedPeriod)
					return DateUtilities.GetDateRange(dateRange).NumberOfDays;
				if (dateRange == DateRangeTypes.Rolling)
					return numberOfRollingDays + 1;
				return numberOfDays;
			}
			set { numberOfDays = value; }
		}

		/// <summary>
		/// For a Rolling period, how many days before today it starts.
		/// </summary>
		[DataMember]
		public int NumberOfRollingDays
		{
			get { return numberOfRollingDays; }
			set { numberOfRollingDays = value; }
		}

		/// <summary>
		/// Whether the period is one of the named periods worked out from the current date.
		/// </summary>
		private bool IsNamedPeriod
		{
			get
			{
				return dateRange != DateRangeTypes.None && dateRange != DateRangeTypes.Custom
					&& dateRange != DateRangeTypes.Rolling && dateRange != DateRangeTypes.Other;
			}
		}
	}
}
