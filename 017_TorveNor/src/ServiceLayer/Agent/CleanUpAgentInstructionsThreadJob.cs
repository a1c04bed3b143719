using System;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Agent
{
    /// <summary>
    /// Daily job that deletes instructions in a Complete or Failed state whose modified date is
    /// over 7 days old, then schedules itself again.
    /// </summary>
    internal class CleanUpAgentInstructionsThreadJob : IThreadJob, IInitializable
    {
        #region IThreadJob Members

        public string Id
        {
            get
            {
                return "Clean Agent Instructions Job";
            }
        }

        public void Run()
        {
            try
            {
                // When offline nothing is deleted, but the finally block still reschedules the
                // job.
                if (Settings.GetSettings().Offline)
                    return;

                // Instructions live in the agent service until they are cleaned up here: those that
                // are Complete or Failed and were last changed over 7 days ago go.
                TorveNor.ServiceLayer.Services.Agent.AgentService.Instance.DeleteFinishedInstructions(DateUtilities.FastNow().AddDays(-7));
            }
            finally
            {
                // Rescheduling sits in finally so an exception in the cleanup does not stop future
                // runs; the exception itself still propagates.
                ThreadJobService.AddToQueue(DateUtilities.Now().AddDays(1), this, "Low Priority Queue");
            }
        }

        #endregion

        #region IInitializable Members

        public void Initialize()
        {
            DateTime scheduledTime = DateUtilities.FastNow();
            scheduledTime = scheduledTime.AddDays(1);
            // Using .Date makes the first run fall at midnight tomorrow; later runs come 24 hours
            // after each run.
            ThreadJobService.AddToQueue(scheduledTime.Date, this, "Low Priority Queue");
        }

        #endregion
    }
}
