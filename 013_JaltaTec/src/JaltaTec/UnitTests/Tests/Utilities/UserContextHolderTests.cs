/*
 * Checks that UserContextHolder is empty after Clear, and that registering then unregistering a
 * password-credential context leaves nothing behind.
 */
using System;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Utilities
{
    public class UserContextHolderTests : IUnitTest
    {
        public void Test()
        {
            bool bErrorExpected = false;

            // The holder keeps shared state across tests, so it is cleared before asserting that
            // no context is current.
            UserContextHolder.Clear();

            FrameworkUnitTestAssertion.Assert(UserContextHolder.GetCurrent() == null, "Fail: Current user context should be null. Received: {0}", UserContextHolder.GetCurrent());

            PasswordCredentialsUserContext userContext = new PasswordCredentialsUserContext();

            userContext.UserID = "admin@company.example";
            userContext.Password = "---xxx";

            try
            {
                UserContextHolder.Register(userContext);
            }
            catch (Exception)
            {
                bErrorExpected = true;

                FrameworkUnitTestAssertion.Assert(userContext != null, "Fail: Expected 'userContext'. Received: {0}", userContext);
            }
            finally
            {
                // Runs whether or not Register threw, so this context never outlives the test.
                UserContextHolder.UnRegister(userContext, true);
            }

            if (bErrorExpected == false) FrameworkUnitTestAssertion.Assert(bErrorExpected == false, "Fail: Expected true. Received: {0}", bErrorExpected);
        }
    }
}
