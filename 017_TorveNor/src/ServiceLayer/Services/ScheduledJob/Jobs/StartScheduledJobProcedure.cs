/*
 * Describes the StartScheduledJob stored procedure to the ORM layer: its static Name, the SQL
 * script file sp_Start_Schedule_Job.sql, and JobSchedule and JobScheduleLog as the types listed in
 * ORMBacisTypes.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ScheduledJob.Jobs;
using System;

namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    public class StartScheduledJobProcedure : ORMDatabaseObject
    {
        /// <summary>
        /// Static, so callers can read it without an instance.
        /// </summary>
        public static string Name
        {
            get
            {
                return "StartScheduledJob";
            }
        }

        public override string SqlScriptName
        {
            get
            {
                return "sp_Start_Schedule_Job.sql";
            }
        }

        public override Type[] ORMBacisTypes
        {
            get
            {
                return new Type[] { typeof(JobSchedule), typeof(JobScheduleLog) };
            }
        }
    }
}
