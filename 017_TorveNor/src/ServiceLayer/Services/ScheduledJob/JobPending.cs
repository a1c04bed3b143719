using System;

using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Utilities;


namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
	/// <summary>
	/// This enitity stores any Job Schedule log that was pending, e.g. highest priority job schedule in the thread pool
	/// </summary>
	[ORMEntity]
	[ORMTableIndex("JobPendingIndex", new string[] { "scheduled_start", "queue_name" }, false)]
	public class JobPending : 
        BaseORMEntity
    {
        /// <summary>
        /// The unique id for this schedule
        /// </summary>
        [ORMPrimaryKeyField] 
		public string Id { get; set; }

        /// <summary>
        /// The job Id of the job to log information on.  Each job has mutiple logs.
        /// </summary>
        [ORMField(typeof(KeyFieldConverter))]
        [ORMFieldIndex]
        public string JobId { get; set; }

        /// <summary>
        /// If the execution ended in error this will be true
        /// </summary>
        [ORMField]
        public bool Failure { get; set; }

        /// <summary>
        /// Job scheduled on the thread queue.  Time stamp for when we want the job to run
        /// </summary>
        [ORMField]
        [ORMFieldIndex]
        public DateTime ScheduledStart { get; set; }

        /// <summary>
        /// Name of thread pool
        /// </summary>
        [ORMField]
        public string QueueName { get; set; }
	}
}
