/*
 * Attributes mark the class and three of its methods for registration under the Test Dates label,
 * so flows can pass nullable and non-nullable date arrays. GetNullableDateData returns four items
 * and only the third holds a date. Each Process method records the length of the array it receives
 * as a token for tests to read.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design.Flow
{
	[AutoRegisterMethodsOnClass(false, "Test Dates")]
	[Writable]
	public class WithNullableDates
	{
		[WritableValue] private DateTime? nullDate;

		[AutoRegisterMethod("Get Nullable Date Data", false)]
		public WithNullableDates[] GetNullableDateData()
		{
			return new WithNullableDates[]
			{
				new WithNullableDates(),
				new WithNullableDates(),
				new WithNullableDates() {nullDate = DateTime.Now},
				new WithNullableDates()
			};
		}
		public DateTime? NullDate
		{
			get { return this.nullDate; }
			set { this.nullDate = value; }
		}

		public DateTime NonNullDate
		{
			// A null date reads as the current time, so of the four sample items only the third
			// has a stored value.
			get { return this.nullDate ?? DateTime.Now; }
			set { this.nullDate = value; }
		}

		[AutoRegisterMethod("Process Nullable Date Array", false)]
		public void ProcessNullableArray(DateTime?[] dates)
		{
			UnitTestController.AddToken("Dates", dates.Length.ToString());
		}

		[AutoRegisterMethod("Process Non Nullable Date Array", false)]
		public void ProcessNonNullableArray(DateTime[] dates)
		{
			UnitTestController.AddToken("Dates Not Null", dates.Length.ToString());
		}
	}
}
