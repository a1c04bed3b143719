/*
 * Describes the GetNextScheduledJob stored procedure to the ORM layer: its static Name, the SQL
 * script file that creates it, and, through ORMBacisTypes, JobScheduleLog as the single type it is
 * tied to.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ScheduledJob.Jobs;
using System;

namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    public class GetNextScheduledJobProcedure : ORMDatabaseObject
    {
        public static string Name
        {
            get
            {
                return "GetNextScheduledJob";
            }
        }

        public override string SqlScriptName
        {
            get
            {
                return "sp_GetNextScheduleJob.sql";
            }
        }

        public override Type[] ORMBacisTypes
        {
            get
            {
                return new Type[] { typeof(JobScheduleLog) };
            }
        }
    }
}
