/*
 * Runs the Jasmine suite in a browser through WebTestRunner and returns each spec's outcome as a
 * framework result, so JavaScript specs report alongside the .NET tests.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web
{
    [TestFixture]
    public class JSUnitTests : BaseUnitTest
    {
        [Test]
        public FrameworkUnitTestResult[] RunAll()
        {
            // Starts empty so that an empty array, not null, is returned if the callback never
            // assigns it.
            JSUnitTestResult[] results = new JSUnitTestResult[0];
            WebTestRunner.RunTest(remoteDriver =>
                {
                    var jasminePage = new JasmineReportPage(remoteDriver)
                        .WaitForDone();
                    results = jasminePage.GetResults();
                }
            );
            return results;
        }
    }
}
