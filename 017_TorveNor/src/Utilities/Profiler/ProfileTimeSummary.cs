/*
 * Serializable aggregate of timings for one profiled item: the details, created-type counts,
 * per-user times, total milliseconds including children, the call count and the minimum and
 * maximum times.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor.Utilities.Profiler
{
	[DataContract]
	public class ProfileTimeSummary
	{
		public ProfileTimeSummary()
		{
			// A new summary reports MinTime as int.MaxValue rather than 0 until a smaller value is
			// set.
			MinTime = 2147483647;
		}

		/// <summary>
		/// Not serialized; after loading, it is derived again through the Count setter.
		/// </summary>
		internal bool hasData = false;

		#region Details
		ProfilerDetail[] details;
		[DataMember]
		public ProfilerDetail[] Details
		{
			get { return details; }
			set { details = value; }
		}
		#endregion

        #region CreatedTypes
        ProfileTypeData[] createdTypes;
        [DataMember]
        public ProfileTypeData[] CreatedTypes
        {
            get { return createdTypes; }
            set { createdTypes = value; }
        }
        #endregion

        #region UserTimes
        ProfileUserData[] userTimes;
        [DataMember]
        public ProfileUserData[] UserTimes
        {
            get { return userTimes; }
            set { userTimes = value; }
        }
        #endregion

		#region MillisecondsWithChildren
		long _millisecondsWithChildren;
        [DataMember]
		public long MillisecondsWithChildren
		{
			get { return _millisecondsWithChildren; }
			set { _millisecondsWithChildren = value; }
		}
		#endregion

		#region Count
		int count;
		[DataMember]
		public int Count
		{
			get { return count; }
			set { 
				count = value;
				if (!hasData)
				{
					// The flag is latched: once any Count above zero is set it stays true, so
					// setting Count to 3 and then to 0 leaves hasData true.
					hasData = value > 0;
				}
			}
		}
		#endregion

		#region MinTime
		double minTime;
		[DataMember]
		public double MinTime
		{
			get { return minTime; }
			set { minTime = value; }
		}
		#endregion

		#region MaxTime
		double maxTime;
		[DataMember]
		public double MaxTime
		{
			get { return maxTime; }
			set { maxTime = value; }
		}
		#endregion

		#region overrides
		public override string  ToString()
		{
            // The total is shown as a TimeSpan, so Count 4 with 1500 ms prints "Count: 4 Total
            // Time: 00:00:01.5000000".
            return String.Format("Count: {0} Total Time: {1}", count, TimeSpan.FromMilliseconds(this.MillisecondsWithChildren));
		}
		#endregion
	}
}
