/*
 * Finds the assignments that are marked completed and whose completion time is earlier than now
 * minus OlderThan days. It then either deletes each one or moves it to Folder, as ToBeDoneAfter
 * selects. The three settings are WritableValue fields that are persisted with the job and read on
 * every run; nothing else is kept between runs.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    /// <summary>
    /// Deletes, or moves to a folder, the assignments completed more than the given number of days
    /// ago.
    /// </summary>
    [Writable]
    public class CleanUpAssignmentsJob : IScheduledItem
    {
        private Log log = new Log("Scheduled Job");

        [WritableValue]
        private int olderThan;

        [WritableValue]
        private MethodToCleanAssignment toBeDoneAfter;

        [WritableValue]
        private string folder;

        public CleanUpAssignmentsJob(int olderThan, MethodToCleanAssignment toBeDoneAfter, string folder)
        {
            this.olderThan = olderThan;
            this.toBeDoneAfter = toBeDoneAfter;
            this.folder = folder;
        }

        public CleanUpAssignmentsJob()
        {}

        [PropertyClassification(new string[] { "Clean Up Assignments" }, "Completed More Than (Days) Ago", 0)]
        public int OlderThan
        {
            get { return olderThan; }
            set { olderThan = value; }
        }

        [PropertyClassification(new string[] { "Clean Up Assignments" }, "Then", 1)]
        public MethodToCleanAssignment ToBeDoneAfter
        {
            get { return toBeDoneAfter; }
            set { toBeDoneAfter = value; }
        }

        [PropertyClassification(new string[] { "Clean Up Assignments" }, "Move To Folder", 2)]
        public string Folder
        {
            get { return folder; }
            set { folder = value; }
        }

        public void RunScheduledItem()
        {
            ORM<Assignment> orm = new ORM<Assignment>();
            // Both conditions are passed to Fetch together. With OlderThan 30 and a run at noon on
            // the 31st, only assignments completed before noon on the 1st qualify. A null result
            // becomes an empty array, so Length and the loop handle no matches.
            Assignment[] assignments = orm.Fetch(
                new FieldWhereCondition("completed", QueryMatchType.Equals, true),
                new FieldWhereCondition("completed_date_time", QueryMatchType.LessThan, DateUtilities.Now().AddDays(-olderThan))) ?? new Assignment[0];
            log.Debug("Clean up assignments: {0} assignments completed more than {1} days ago", assignments.Length, olderThan);
            foreach (Assignment assignment in assignments)
            {
                // Any value other than Delete means a move. An assignment already in Folder is
                // skipped, so it is not stored again.
                if (toBeDoneAfter == MethodToCleanAssignment.Delete)
                {
                    orm.Delete(assignment.AssignmentId);
                }
                else if (assignment.EntityFolderID != folder)
                {
                    assignment.EntityFolderID = folder;
                    orm.Store(assignment);
                }
            }
        }

        public override string ToString()
        {
            return string.Format("CleanUpAssignmentsJob: {0} after {1} days", toBeDoneAfter, olderThan);
        }

        public string ShortTypeName { get { return "Clean Up Assignments Job"; } }
        public bool IsHidden { get { return false; } }
    }
}
