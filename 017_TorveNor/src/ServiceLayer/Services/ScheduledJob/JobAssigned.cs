using System;

using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    /// <summary>
    /// This enitity stores any Job Schedule that was assigned to the thread queue but has NOT executed yet
    /// </summary>
    [ORMEntity]
	[ORMTableIndex("JobAssignedIndex", new string[] { "job_id", "assigned_date" }, false)]
	public class JobAssigned : 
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
        /// Timestamp when Job was assigned to the thread queue
        /// </summary>
		[ORMField]
        [ORMFieldIndex]
		public DateTime AssignedDate { get; set; }

        /// <summary>
        /// Name of thread pool
        /// </summary>
        [ORMField]
        public string QueueName { get; set; }

        /// <summary>
        /// This name is not currently used, it's just added for debug purposes as we are only
        /// logging the Job Id
        /// </summary>
        [ORMField]
        public string JobName { get; set; }

        /// <summary>
        /// Machine that called the job
        /// </summary>
        [ORMField]
        public string MachineName { get; set; }

        /// <summary>
        /// IP address of the machine that called the job
        /// </summary>
        [ORMField]
        public string MachineIP { get; set; }
	}
}
