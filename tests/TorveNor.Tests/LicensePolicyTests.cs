/*
 * With no licence present, the registry returns the default policy, which allows no LicenseActions
 * value and reports DateTime.MinValue as its expiration.
 */
using System;
using TorveNor.LicensingCore;
using Xunit;

namespace TorveNor.Tests
{
	public class LicensePolicyTests
	{
		[Fact]
		public void WithoutALicenceNoLicensedActionIsAllowed()
		{
			ILicensePolicy policy = LicensePolicyRegistry.GetLicensePolicy();

			Assert.IsType<DefaultLicensePolicy>(policy);
			foreach (LicenseActions action in Enum.GetValues(typeof(LicenseActions)))
				Assert.False(policy.IsAllowed(action));
			Assert.Equal(DateTime.MinValue, policy.GetExpirationDate());
		}
	}
}
