/*
 * Runs every stored auto-run test entry some time after start-up. Initialize queues a single job
 * on the thread job service. When that job fires, it walks all valid entries and passes each one
 * to the unit test controller according to its kind. A failure is logged for that entry alone, and
 * the loop goes on to the next.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using System;

namespace TorveNor.Utilities.FrameworkUnitTests
{
    public class AutoRunUnitTestExecution : IInitializable
    {
        private static Log Log = new Log(typeof(AutoRunUnitTestExecution));

        public void Initialize()
        {
            // The run is delayed by 15 seconds from now, e.g. start-up at 10:00:00 runs tests at
            // 10:00:15, and goes onto the named "TEST QUEUE" queue rather than running inline
            // during initialisation.
            ThreadJobService.AddToQueue(DateUtilities.Now().AddSeconds(15), new DefaultThreadJob(new SimpleDelegate(RunAllAutoRunTests)), "TEST QUEUE");
        }

        public static void RunAllAutoRunTests()
        {
            foreach (AutoRunUnitTest test in AutoRunUnitTestHelper.GetAllValid())
            {
                try
                {
                    // A null or empty method name runs the whole class; otherwise only the named
                    // method is run.
                    switch (test.UnitTestType)
                    {
                        case FrameworkUnitTestType.Native:
                            if (!String.IsNullOrEmpty(test.MethodName))
                            {
                                UnitTestController.RunNativeUnitTest(test.GetUnitTestType(), false, test.MethodName);
                            }
                            else
                            {
                                UnitTestController.RunNativeUnitTest(test.GetUnitTestType(), false);
                            }
                            break;
                        case FrameworkUnitTestType.NUnit:
                            if (!String.IsNullOrEmpty(test.MethodName))
                            {
                                UnitTestController.RunNUnitTest(test.GetUnitTestType(), test.MethodName);
                            }
                            else
                            {
                                UnitTestController.RunNUnitTest(test.GetUnitTestType());
                            }
                            break;
                        // Kinds other than Native and NUnit are skipped with a warning rather than
                        // failing the loop.
                        default:
                            Log.Warn($"{test.UnitTestType} is not supported to auto run");
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, $"Error Auto running the unit test {test}");
                }
            }

        }
    }
}
