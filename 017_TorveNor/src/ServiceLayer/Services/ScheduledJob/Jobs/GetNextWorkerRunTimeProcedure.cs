/*
 * Describes the GetNextWorkerRunTime stored procedure to the ORM layer by its static Name, its SQL
 * script file and the two types in ORMBacisTypes, JobSchedule and JobScheduleLog.
 */
using System;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    public class GetNextWorkerRunTimeProcedure : ORMDatabaseObject
    {
        public static string Name
        {
            get
            {
                return "GetNextWorkerRunTime";
            }
        }

        public override string SqlScriptName
        {
            get
            {
                return "sp_GetNextWorkerRunTime.sql";
            }
        }

        public override Type[] ORMBacisTypes
        {
            get
            {
                // Each read builds a new array.
                return new Type[] { typeof(JobSchedule), typeof(JobScheduleLog) };
            }
        }
    }
}
