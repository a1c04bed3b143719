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

                ORM<AgentInstructions> ormInstruction = new ORM<AgentInstructions>();
                // Top-level conditions are combined, so the filter reads: older than 7 days AND
                // (Complete OR Failed).
                foreach (AgentInstructions agentInstruction in ormInstruction.Fetch(new WhereCondition[] {
                                                                                new FieldWhereCondition(ORMFieldAttribute.GetFieldNameFromPropertyName("ModifiedDate"), QueryMatchType.LessThan, DateUtilities.FastNow().AddDays(-7)),
                                                                                new OrWhereSet(
                                                                                                new FieldWhereCondition(ORMFieldAttribute.GetFieldNameFromPropertyName("State"), QueryMatchType.Equals, "Complete"),
                                                                                                new FieldWhereCondition(ORMFieldAttribute.GetFieldNameFromPropertyName("State"), QueryMatchType.Equals, "Failed")
                                                                                                )
                                                                                                        }, false, false
                                                                                            )
                                                                                            )
                {
                    agentInstruction.Delete();
                }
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
