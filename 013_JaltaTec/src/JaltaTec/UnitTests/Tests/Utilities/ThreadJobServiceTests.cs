/*
 * Checks how a ThreadJobBase queue moves scheduled jobs between its waiting, queued and running
 * counts over real wall-clock time. Each test adds SimpleJob instances due a few seconds after
 * DateUtilities.Now(), sleeps the thread, and reads the three counts at moments chosen to fall
 * inside a job's run window or between runs. SimpleJob.Run only blocks for DelayInSeconds, so a
 * job's running span equals that delay. Both tests end with ShutDown and expect all three counts
 * back at zero.
 */
using System;
using System.Threading;
using TorveNor;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Utilities
{
    public class ThreadJobServiceTests : IUnitTest
    {
        /// <summary>
        /// A single job due at 5 s with a 3 s run should be waiting until 5 s, running from 5 s to
        /// about 8 s, and then gone.
        /// </summary>
        public void ThreadJobBaseTestsJobQueue()
        {
            var jobQueue = new ThreadJobBase("test");
            var now = DateUtilities.Now();
            jobQueue.Add(new SimpleJob()
            {
                Id = "1",
                DelayInSeconds = 3
            }, now.AddSeconds(5), true);

            // Right after Add the job counts as waiting rather than queued, because its due time
            // is still in the future.
            FrameworkUnitTestAssertion.Assert(jobQueue.WaitingJobsCount == 1, "Fail. Expected jobQueue.WaitingJobsCount to be 1. Received {0}.", jobQueue.WaitingJobsCount);
            FrameworkUnitTestAssertion.Assert(jobQueue.QueuedJobsCount == 0, "Fail. Expected jobQueue.QueuedJobsCount to be 0. Received {0}.", jobQueue.QueuedJobsCount);
            // 5.5 s places the check half a second after the due time and well before the job's 3
            // s sleep ends at about 8 s.
            Thread.Sleep(5500);
            FrameworkUnitTestAssertion.Assert(jobQueue.WaitingJobsCount == 0, "Fail. Expected jobQueue.WaitingJobsCount to be 0. Received {0}.", jobQueue.WaitingJobsCount);
            FrameworkUnitTestAssertion.Assert(jobQueue.QueuedJobsCount == 0, "Fail. Expected jobQueue.QueuedJobsCount to be 0. Received {0}.", jobQueue.QueuedJobsCount);
            FrameworkUnitTestAssertion.Assert(jobQueue.RunningJobsCount == 1, "Fail. Expected jobQueue.RunningJobsCount to be 1. Received {0}.", jobQueue.RunningJobsCount);
            FrameworkUnitTestAssertion.Assert(jobQueue != null, "Fail. Expected jobQueue to contain 1. Received {0}.", jobQueue);
            // Total elapsed time is now about 8.5 s, past the 5 s start plus the 3 s run, so the
            // job should have finished.
            Thread.Sleep(3000);
            FrameworkUnitTestAssertion.Assert(jobQueue.RunningJobsCount == 0, "Fail. Expected jobQueue.RunningJobsCount to be 0. Received {0}.", jobQueue.RunningJobsCount);

            // The counts are read again after ShutDown, which should leave nothing waiting, queued
            // or running.
            jobQueue.ShutDown();
            
            FrameworkUnitTestAssertion.Assert(jobQueue.WaitingJobsCount == 0, "Fail. Expected jobQueue.WaitingJobsCount to be 0. Received {0}.", jobQueue.WaitingJobsCount);
            FrameworkUnitTestAssertion.Assert(jobQueue.QueuedJobsCount == 0, "Fail. Expected jobQueue.QueuedJobsCount to be 0. Received {0}.", jobQueue.QueuedJobsCount);
            FrameworkUnitTestAssertion.Assert(jobQueue.RunningJobsCount == 0, "Fail. Expected jobQueue.RunningJobsCount to be 0. Received {0}.", jobQueue.RunningJobsCount);
        }

        /// <summary>
        /// Five jobs of 3 s each are due at 5, 10, 15, 20 and 20 s, and the queue state is polled
        /// once a second for 30 s.
        /// </summary>
        public void RunThreadedJobQueueTests()
        {
            var jobQueue = new ThreadJobBase("test");

            var now = DateUtilities.Now();
            jobQueue.Add(new SimpleJob
            {
                Id = "1",
                DelayInSeconds = 3
            }, now.AddSeconds(5), true);
            jobQueue.Add(new SimpleJob
            {
                Id = "2",
                DelayInSeconds = 3
            }, now.AddSeconds(10), true);

            jobQueue.Add(new SimpleJob
            {
                Id = "3",
                DelayInSeconds = 3
            }, now.AddSeconds(15), true);

            jobQueue.Add(new SimpleJob
            {
                Id = "4",
                DelayInSeconds = 3
            }, now.AddSeconds(20), true);

            // This job has the same due time as job 4. The expectations in CheckConditions assume
            // only one of them runs at that moment, while the other sits in the queued count until
            // the first finishes around 23 s.
            jobQueue.Add(new SimpleJob
            {
                Id = "5",
                DelayInSeconds = 3
            }, now.AddSeconds(20), true);

            // An elapsed time of 0 takes the first branch, which expects all five jobs to be
            // waiting.
            CheckConditions(jobQueue, 0);

            for (int i = 0; i < 30; i++)
            {
                Thread.Sleep(1000);

                // The int cast truncates elapsed seconds, so 7.9 s is checked as 7. The loop
                // covers roughly 1 to 30 s, drifting slightly later as assertion time adds up.
                CheckConditions(jobQueue, (int)(DateUtilities.Now() - now).TotalSeconds);
            }

            jobQueue.ShutDown();

            FrameworkUnitTestAssertion.Assert(jobQueue.WaitingJobsCount == 0, "Fail. Expected jobQueue.WaitingJobsCount to be 0. Received {0}.", jobQueue.WaitingJobsCount);
            FrameworkUnitTestAssertion.Assert(jobQueue.QueuedJobsCount == 0, "Fail. Expected jobQueue.QueuedJobsCount to be 0. Received {0}.", jobQueue.QueuedJobsCount);
            FrameworkUnitTestAssertion.Assert(jobQueue.RunningJobsCount == 0, "Fail. Expected jobQueue.RunningJobsCount to be 0. Received {0}.", jobQueue.RunningJobsCount);
        }

        /// <summary>
        /// Maps elapsed whole seconds to the expected counts and returns after the first matching
        /// range. Both ends of each range are open, so boundary values such as 5, 8, 10 or 20 match
        /// no branch and assert nothing, which leaves slack around each start and finish. Example:
        /// at 12 s, job 1 is done, job 2 (due at 10) runs until 13, and jobs 3 to 5 wait, giving
        /// waiting 3, queued 0, running 1.
        /// </summary>
        private void CheckConditions(ThreadJobBase jobQueue, int howManySecondsElapsed)
        {
            if (howManySecondsElapsed < 5)
            {
                FrameworkUnitTestAssertion.Assert(jobQueue.WaitingJobsCount == 5, "Fail. Expected jobQueue.WaitingJobsCount to be 5. Received {0}.", jobQueue.WaitingJobsCount);
                FrameworkUnitTestAssertion.Assert(jobQueue.QueuedJobsCount == 0, "Fail. Expected jobQueue.QueuedJobsCount to be 0. Received {0}.", jobQueue.QueuedJobsCount);
                FrameworkUnitTestAssertion.Assert(jobQueue.RunningJobsCount == 0, "Fail. Expected jobQueue.RunningJobsCount to be 0. Received {0}.", jobQueue.RunningJobsCount);
                return;
            }

            if (howManySecondsElapsed > 5 && howManySecondsElapsed < 8)
            {
                FrameworkUnitTestAssertion.Assert(jobQueue.WaitingJobsCount == 4, "Fail. Expected jobQueue.WaitingJobsCount to be 4. Received {0}.", jobQueue.WaitingJobsCount);
                FrameworkUnitTestAssertion.Assert(jobQueue.QueuedJobsCount == 0, "Fail. Expected jobQueue.QueuedJobsCount to be 0. Received {0}.", jobQueue.QueuedJobsCount);
                FrameworkUnitTestAssertion.Assert(jobQueue.RunningJobsCount == 1, "Fail. Expected jobQueue.RunningJobsCount to be 1. Received {0}.", jobQueue.RunningJobsCount);
                return;
            }

            // Job 1 finished at about 8 s and job 2 is not due until 10 s, so four jobs wait and
            // none run.
            if (howManySecondsElapsed > 8 && howManySecondsElapsed < 10)
            {
                FrameworkUnitTestAssertion.Assert(jobQueue.WaitingJobsCount == 4, "Fail. Expected jobQueue.WaitingJobsCount to be 4. Received {0}.", jobQueue.WaitingJobsCount);
                FrameworkUnitTestAssertion.Assert(jobQueue.QueuedJobsCount == 0, "Fail. Expected jobQueue.QueuedJobsCount to be 0. Received {0}.", jobQueue.QueuedJobsCount);
                FrameworkUnitTestAssertion.Assert(jobQueue.RunningJobsCount == 0, "Fail. Expected jobQueue.RunningJobsCount to be 0. Received {0}.", jobQueue.RunningJobsCount);
                return;
            }

            if (howManySecondsElapsed > 11 && howManySecondsElapsed < 13)
            {
                FrameworkUnitTestAssertion.Assert(jobQueue.WaitingJobsCount == 3, "Fail. Expected jobQueue.WaitingJobsCount to be 3. Received {0}.", jobQueue.WaitingJobsCount);
                FrameworkUnitTestAssertion.Assert(jobQueue.QueuedJobsCount == 0, "Fail. Expected jobQueue.QueuedJobsCount to be 0. Received {0}.", jobQueue.QueuedJobsCount);
                FrameworkUnitTestAssertion.Assert(jobQueue.RunningJobsCount == 1, "Fail. Expected jobQueue.RunningJobsCount to be 1. Received {0}.", jobQueue.RunningJobsCount);
                return;
            }

            if (howManySecondsElapsed > 13 && howManySecondsElapsed < 15)
            {
                FrameworkUnitTestAssertion.Assert(jobQueue.WaitingJobsCount == 3, "Fail. Expected jobQueue.WaitingJobsCount to be 3. Received {0}.", jobQueue.WaitingJobsCount);
                FrameworkUnitTestAssertion.Assert(jobQueue.QueuedJobsCount == 0, "Fail. Expected jobQueue.QueuedJobsCount to be 0. Received {0}.", jobQueue.QueuedJobsCount);
                FrameworkUnitTestAssertion.Assert(jobQueue.RunningJobsCount == 0, "Fail. Expected jobQueue.RunningJobsCount to be 0. Received {0}.", jobQueue.RunningJobsCount);
                return;
            }

            // Job 3, due at 15 s, runs until about 18 s while jobs 4 and 5 are still waiting.
            if (howManySecondsElapsed > 15 && howManySecondsElapsed < 18)
            {
                FrameworkUnitTestAssertion.Assert(jobQueue.WaitingJobsCount == 2, "Fail. Expected jobQueue.WaitingJobsCount to be 2. Received {0}.", jobQueue.WaitingJobsCount);
                FrameworkUnitTestAssertion.Assert(jobQueue.QueuedJobsCount == 0, "Fail. Expected jobQueue.QueuedJobsCount to be 0. Received {0}.", jobQueue.QueuedJobsCount);
                FrameworkUnitTestAssertion.Assert(jobQueue.RunningJobsCount == 1, "Fail. Expected jobQueue.RunningJobsCount to be 1. Received {0}.", jobQueue.RunningJobsCount);
                return;
            }

            if (howManySecondsElapsed > 19 && howManySecondsElapsed < 20)
            {
                FrameworkUnitTestAssertion.Assert(jobQueue.WaitingJobsCount == 2, "Fail. Expected jobQueue.WaitingJobsCount to be 2. Received {0}.", jobQueue.WaitingJobsCount);
                FrameworkUnitTestAssertion.Assert(jobQueue.QueuedJobsCount == 0, "Fail. Expected jobQueue.QueuedJobsCount to be 0. Received {0}.", jobQueue.QueuedJobsCount);
                FrameworkUnitTestAssertion.Assert(jobQueue.RunningJobsCount == 0, "Fail. Expected jobQueue.RunningJobsCount to be 0. Received {0}.", jobQueue.RunningJobsCount);
                return;
            }

            // Jobs 4 and 5 both became due at 20 s; with one running and the other queued, nothing
            // is left waiting.
            if (howManySecondsElapsed > 20 && howManySecondsElapsed < 23)
            {
                FrameworkUnitTestAssertion.Assert(jobQueue.WaitingJobsCount == 0, "Fail. Expected jobQueue.WaitingJobsCount to be 0. Received {0}.", jobQueue.WaitingJobsCount);
                FrameworkUnitTestAssertion.Assert(jobQueue.QueuedJobsCount == 1, "Fail. Expected jobQueue.QueuedJobsCount to be 1. Received {0}.", jobQueue.QueuedJobsCount);
                FrameworkUnitTestAssertion.Assert(jobQueue.RunningJobsCount == 1, "Fail. Expected jobQueue.RunningJobsCount to be 1. Received {0}.", jobQueue.RunningJobsCount);
                return;
            }

            // The first of the two 20 s jobs ended near 23 s, and the second now runs until about
            // 26 s.
            if (howManySecondsElapsed > 23 && howManySecondsElapsed < 26)
            {
                FrameworkUnitTestAssertion.Assert(jobQueue.WaitingJobsCount == 0, "Fail. Expected jobQueue.WaitingJobsCount to be 0. Received {0}.", jobQueue.WaitingJobsCount);
                FrameworkUnitTestAssertion.Assert(jobQueue.QueuedJobsCount == 0, "Fail. Expected jobQueue.QueuedJobsCount to be 0. Received {0}.", jobQueue.QueuedJobsCount);
                FrameworkUnitTestAssertion.Assert(jobQueue.RunningJobsCount == 1, "Fail. Expected jobQueue.RunningJobsCount to be 1. Received {0}.", jobQueue.RunningJobsCount);
                return;
            }

            // After about 26 s every job has run, so all counts should be zero for the remaining
            // polls.
            if (howManySecondsElapsed > 26)
            {
                FrameworkUnitTestAssertion.Assert(jobQueue.WaitingJobsCount == 0, "Fail. Expected jobQueue.WaitingJobsCount to be 0. Received {0}.", jobQueue.WaitingJobsCount);
                FrameworkUnitTestAssertion.Assert(jobQueue.QueuedJobsCount == 0, "Fail. Expected jobQueue.QueuedJobsCount to be 0. Received {0}.", jobQueue.QueuedJobsCount);
                FrameworkUnitTestAssertion.Assert(jobQueue.RunningJobsCount == 0, "Fail. Expected jobQueue.RunningJobsCount to be 0. Received {0}.", jobQueue.RunningJobsCount);
                return;
            }
        }
    }
    
    /// <summary>
    /// Test job whose Run blocks the calling thread for DelayInSeconds, so that property directly
    /// sets its running time; Id only labels the instance.
    /// </summary>
    internal class SimpleJob : IThreadJob
    {
        public int DelayInSeconds { get; set; }

        public string Id { get; set; }
        
        public void Run()
        {
            // Seconds are converted to milliseconds for Thread.Sleep; for example, 3 becomes 3000.
            Thread.Sleep((int) TimeSpan.FromSeconds(DelayInSeconds).TotalMilliseconds);
        }
    }
}
