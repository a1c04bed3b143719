using System;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class DateTranslationTests
	{
		private readonly ServerFixture server;

		public DateTranslationTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// With time zone translation on, a UTC date put into the user's time zone comes back marked
		/// as user time, so translating it again leaves it as it is.
		/// </summary>
		[Fact]
		public void AUserTimeIsNotTranslatedASecondTime()
		{
			Assert.Null(server.Failure);
			Settings settings = Settings.GetSettings();
			bool translate = settings.UseTimeZoneTranslation;
			settings.UseTimeZoneTranslation = true;
			try
			{
				using (UserContextHolder.Register(new SystemUserContext()))
				{
					TimeZoneInfo zone = TimeZoneInfo.CreateCustomTimeZone("UTC-05", TimeSpan.FromHours(-5), "UTC-05", "UTC-05");
					DateTime userTime = new DateTime(2016, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToUserTime(zone);

					Assert.Equal(new DateTime(2015, 12, 31, 19, 0, 0), userTime);
					Assert.Equal(userTime, userTime.ToUserTime(zone));
				}
			}
			finally
			{
				settings.UseTimeZoneTranslation = translate;
			}
		}
	}
}
