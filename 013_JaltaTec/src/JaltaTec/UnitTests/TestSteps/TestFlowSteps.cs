/*
 * Exposes the unit test controller's token and context operations as flow steps, so a flow under
 * test can record, read, clear and wait for tokens. The id returned by GetCurrentTestContextId can
 * be passed to another thread, where AttachContextToThread or AddTokenForContext uses it.
 * RunUnitTestByClassName runs another test class from inside a flow.
 */
using System;
using System.Threading;
using TorveNor.Design.Flow;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.TestSteps
{
    [AutoRegisterMethodsOnClass(true, "Unit Testing")]
    public class TestFlowSteps
    {
        /// <summary>
        /// Outside a test context this returns null, unless the flag asks for an exception instead.
        /// </summary>
        public string GetCurrentTestContextId(bool throwExceptionIfNotInContext = false)
        {
            if (UnitTestController.Context == null)
            {
                if (throwExceptionIfNotInContext) 
                    throw new Exception("Not Testing");
                return null;
            }
            return UnitTestController.Context.Id;
        }
        public void AddTokenForContext(string unitTestContext, string token, string value)
        {
            // A null or empty id, such as GetCurrentTestContextId returns outside a test, makes
            // this call do nothing.
            if (!string.IsNullOrEmpty(unitTestContext))
                UnitTestController.AddToken(unitTestContext, token, value);
        }

        public void AttachContextToThread(string unitTestContext)
        {
            UnitTestController.TestContext ctx = UnitTestController.GetContextById(unitTestContext);
            // An unknown id throws instead of leaving the thread without a context.
            if (ctx == null)
                throw new Exception("Test context does not exist");
            UnitTestController.SetTestContext(ctx);
        }

        public void AddToken(string token, string value)
        {
            UnitTestController.AddToken(token, value);
        }

        public void AddTokenToContext(string contextId, string token, string value)
        {
            UnitTestController.AddToken(contextId, token, value);
        }

        public void ClearTokens()
        {
            UnitTestController.ClearTokens();
        }

        public bool HasToken(string token)
        {
            return UnitTestController.HasToken(token);
        }

        public string GetTokenValue(string token)
        {
            return UnitTestController.GetTokenValue(token);
        }

        public void PauseWhileWaitingForToken(string token, int maxWaitTimeSeconds = 10)
        {
            // Polls every 10 ms until the token appears or the deadline passes; with the default
            // of 10 seconds that is about 1000 polls. A timeout returns silently, so the caller
            // must call HasToken afterwards to tell which case happened.
            DateTime endTime = DateTime.Now.AddSeconds(maxWaitTimeSeconds);
            while (!UnitTestController.HasToken(token))
            {
                Thread.Sleep(10);
                if (DateTime.Now > endTime)
                    return;
            }
        }

        public FrameworkUnitTestResult[] RunUnitTestByClassName(string className)
        {
            Type type = TypeUtilities.FindTypeByFullName(className, true);
            if (type == null)
                throw new Exception("Could not find type "+className);
            // Types that implement IUnitTest go to the native runner; every other type found is
            // run as an NUnit test.
            if (typeof(IUnitTest).IsAssignableFrom(type))
            {
                return UnitTestController.RunNativeUnitTestReportingStatus(type, false, null, null, 100, null);
            }

            return UnitTestController.RunNUnitTest(type, null, null, 0, null);
        }
    }
}
