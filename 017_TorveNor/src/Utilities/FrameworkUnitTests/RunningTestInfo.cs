/*
 * Data-contract shapes for the service's running-status reply: an overall running flag plus
 * per-class entries with test counts and start and end times.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor.Utilities.FrameworkUnitTests
{
	[DataContract]
	public class RunningTestsInfo
	{
		[DataMember]
		public bool UnitTestsAreStillRunning { get; set; }

		[DataMember]
		public RunningTestInfo[] RecentlyRunTests { get; set; }
	}


	[DataContract]
	public class RunningTestInfo
	{
		public RunningTestInfo(string testClassName, int methodCount)
		{
			ClassName = testClassName;
			TestCount = methodCount;
			// The start time is taken in UTC at construction. TestEnd stays null until it is set.
			TestStart = DateTime.UtcNow;
		}

		[DataMember]
		public string ClassName { get; set; }
		
		[DataMember]
		public int TestCount { get; set; }
		
		[DataMember]
		public DateTime TestStart { get; set; }

		[DataMember]
		public DateTime? TestEnd { get; set; }
	}
}
