/*
 * Checks a 08:30–10:15 window: it is 105 minutes long and holds its end time by default but not
 * when the second argument is false. It excludes 08:29 and refuses a start moved onto its end.
 */
using System;
using TorveNor.Utilities;
using Xunit;

namespace TorveNor.Tests
{
	public class DayTimeSpanTests
	{
		[Fact]
		public void WindowKeepsItsOrderAndItsEnds()
		{
			DayTimeSpan span = new DayTimeSpan { FromTime = new TimeOfDay(8, 30), ToTime = new TimeOfDay(10, 15) };

			Assert.Equal(105, span.TotalMinutes);
			Assert.True(span.IsTimeInRange(new DateTime(2026, 1, 1, 10, 15, 0)));
			Assert.False(span.IsTimeInRange(new DateTime(2026, 1, 1, 10, 15, 0), false));
			Assert.False(span.IsTimeInRange(new DateTime(2026, 1, 1, 8, 29, 0)));
			Assert.Throws<ArgumentException>(() => span.FromTime = new TimeOfDay(10, 15));
		}
	}
}
