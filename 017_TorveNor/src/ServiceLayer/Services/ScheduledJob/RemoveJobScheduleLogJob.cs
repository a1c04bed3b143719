/*
 * A recurring job that soft-deletes and archives JobScheduleLog rows whose start time is at least
 * seven days old. It does this with one bulk update rather than by loading entities. It runs once
 * on Initialize. Each Run re-queues itself on the low-priority queue seven days ahead from a
 * finally block, so the cycle continues even when the update throws.
 */
using System;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;


namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    [Writable]
    internal class RemoveJobScheduleLogJob : IThreadJob, IInitializable
    {    
        public void Initialize()
        {
            //When we initially add this job for the first time.  Run it immediately.
            this.Run();
        }

        [WritableValue]
        public string Id
        {
            get
            {
                return "Remove Job Schedule Logs";
            }
        }

        public void Run()
        {
            
            Log l = new Log(nameof(RemoveJobScheduleLogJob));
            l.Debug("RUN REMOVE_JOB_SCHEDULE_LOG_JOB_ID");

            try
            {
                var orm = new ORM<JobScheduleLog>();

                // The table name comes from the ORM mapping, so the raw update targets the
                // JobScheduleLog table. The column names below are given as literals.
                string tableName = ORMEntityAttribute.Of(typeof(JobScheduleLog)).GetTableName(typeof(JobScheduleLog));

                UpdateStatement u = new UpdateStatement()
                {
                    TableName = tableName

                };
                u.Values.Add(new FieldSetValue("deleted", true));
                u.Values.Add(new FieldSetValue("deleted_on", DateUtilities.Now()));
                u.Values.Add(new FieldSetValue("archived", true));
                // archived_date is pushed ahead by the configured archive days. For example, with
                // 30 days, a run marks it 30 days after now.
                u.Values.Add(new FieldSetValue("archived_date", DateUtilities.Now().AddDays(ArchiveSettingsUtility.GetArchiveDays(typeof(JobScheduleLog).FullName))));

                // Without a root user context, the deleted_by and archived_by columns are not set.
                if(UserContextHolder.GetRootUserContext() != null)
                {
                    u.Values.Add(new FieldSetValue("deleted_by", UserContextHolder.GetRootUserContext().GetAccount().EmailAddress));
                    u.Values.Add(new FieldSetValue("archived_by", UserContextHolder.GetRootUserContext().GetAccount().EmailAddress));
                }

                // Matches rows started seven or more days ago whose deleted flag is false or null.
                // Rows that are already deleted keep their original deletion data.
                u.WhereConditions.Add(
                    new AndWhereSet(
                        new FieldWhereCondition("when_started", QueryMatchType.LessThanOrEqualTo, DateUtilities.Now().AddDays(-7)),
                        new OrWhereSet(
                            new FieldWhereCondition("deleted", QueryMatchType.Equals, false),
                            new FieldWhereCondition("deleted", QueryMatchType.IsNull, true))));

                    orm.RunUpdateQuery(u);

            }
            finally
            {
                // Runs even after an exception, which still propagates to the caller afterwards.
                ThreadJobService.AddToQueue(DateUtilities.Now().AddDays(7), this, "Low Priority Queue");
            }
        }
    }
}
