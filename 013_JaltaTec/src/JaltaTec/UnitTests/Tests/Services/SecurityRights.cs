/*
 * Groups four test methods, for user login, session expiration, named sessions and the user
 * context stack, each of which only passes null to AssertTestMissing.
 */
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Services
{
	public class SecurityRights : IUnitTest
	{
		
		public void UserLogin()
		{
			FrameworkUnitTestAssertion.AssertTestMissing(null);
		}

		public void SessionExpiration()
		{
			FrameworkUnitTestAssertion.AssertTestMissing(null);
		}

		public void NamedSession()
		{
			FrameworkUnitTestAssertion.AssertTestMissing(null);
		}

		public void UserContextStack()
		{
			FrameworkUnitTestAssertion.AssertTestMissing(null);
		}
	}
}
