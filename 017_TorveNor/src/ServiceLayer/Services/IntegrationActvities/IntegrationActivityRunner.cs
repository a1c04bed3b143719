/*
 * Reschedules pending integration retries. Initialize queues this job on the Priority Queue 60
 * seconds ahead. Run then fetches every activity whose next_retry_time is not null and queues each
 * one's RunJob at its own stored time.
 */
using System;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.IntegrationActvities
{
    public class IntegrationActivityRunner : IThreadJob, IInitializable
    {
        /// <summary>
        /// A new GUID per instance identifies this runner in the queue.
        /// </summary>
        private string id = Guid.NewGuid().ToString();
        public string Id { get { return id; } }

        private ORM<IntegrationActivity> orm = new ORM<IntegrationActivity>();

        public void Run()
        {
            // Selects rows with a retry time set. Each one is
            // queued for its own time.
            IntegrationActivity[] act = orm.Fetch(
                new WhereCondition[] 
                {
                    new FieldWhereCondition("next_retry_time", QueryMatchType.IsNotNull, true)
                }, false, false);
            for(int i = 0; i < act.Length; i++)
            {
                IntegrationActivity ia = act[i];
                // The query already filters on a non-null time; this check also guards the .Value
                // access below.
                if (ia.NextRetryTime.HasValue)
                {
                    ThreadJobService.AddToQueue(ia.NextRetryTime.Value, new DefaultThreadJob(delegate ()
                    {
                        ia.RunJob();
                    })
                    { Id = ia.GetJob()?.Id ?? ia.Id }, "IntegrationActivity");
                }
            }
        }
        public void Initialize()
        {
            ThreadJobService.AddToQueue(DateUtilities.Now().AddSeconds(60), this, "Priority Queue");
        }
    }
}
