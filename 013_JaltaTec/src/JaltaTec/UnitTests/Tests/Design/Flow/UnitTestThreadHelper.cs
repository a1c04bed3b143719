using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace JaltaTec.UnitTests.Tests.Design.Flow
{
    /// <summary>
    /// Runs a part of a test on a thread of its own, as another request of the same user would run,
    /// so that the test sees what that thread changed outside its own thread's state.
    /// </summary>
    internal static class UnitTestThreadHelper
    {
        /// <summary>
        /// Runs the action on a new thread with the user's context and the running test's context,
        /// waits for it, and throws again here what the action threw.
        /// </summary>
        internal static void RunInThread(AbstractUserContext userContext, Action action)
        {
            UnitTestController.TestContext testContext = UnitTestController.GetTestContext();
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                UnitTestController.SetTestContext(testContext);
                try
                {
                    using (UserContextHolder.Register(userContext))
                    {
                        action();
                    }
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                finally
                {
                    UnitTestController.SetTestContext(null);
                }
            });
            thread.Start();
            thread.Join();
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }
    }
}
