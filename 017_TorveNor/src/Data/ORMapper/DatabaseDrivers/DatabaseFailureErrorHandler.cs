/*
 * Turns failed column migrations into high-priority to-do assignments for the administrators
 * group, holding them back while the database starts up. Errors reported during startup are queued
 * in a static list. CreateDatabaseStartupFailureErrorAssignments creates assignments for all
 * queued errors, clears the list and ends the startup phase. From then on, each reported error
 * creates its assignment at once.
 */
using System.Collections.Generic;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    public class DatabaseFailureErrorHandler : IDatabaseFailureErrorHandler
    {
        /// <summary>
        /// The single shared instance, created on the first call to GetInstance.
        /// </summary>
        private static DatabaseFailureErrorHandler _handler;
        /// <summary>
        /// Starts true so that errors raised before the flush are queued; only the flush sets it to
        /// false, and nothing sets it back.
        /// </summary>
        private static bool _onStartup = true;
        private static readonly List<CheckTypeColumnErrorInfo> StartupErrors
            = new List<CheckTypeColumnErrorInfo>();

        private DatabaseFailureErrorHandler()
        {
        }

        public static DatabaseFailureErrorHandler GetInstance()
        {
            return _handler ?? (_handler = new DatabaseFailureErrorHandler());
        }

        /// <summary>
        /// The save must come before the group assignment, which uses the AssignmentId read from
        /// the assignment after saving; both calls run as SystemUserContext.
        /// </summary>
        private void CreateAssignment(CheckTypeColumnErrorInfo errorInfo)
        {
            var log = new Log(GetType().Name);

            log.Debug("Creating check type failure error assignment");

            // The description is HTML naming the column, its table and the backup table that holds
            // the earlier data.
            var assignment = new Assignment()
            {
                EntityName = "Table '" + errorInfo.TableName +
                             "' Structure updated with Errors",
                EntityDescription = "<p><span>We were unable to migrate the data in column '" +
                                    errorInfo.ColumnName + "' in '" + errorInfo.TableName +
                                    "' to the new structure. We have made the necessary changes to your " +
                                    "structure and the backup of your earlier data is stored in '" +
                                    errorInfo.BackupTableName + "'</span></p>",
                StartDate = DateUtilities.Now(),
                Priority = "High",
                Handler = new ToDoAssignmentHandler()
            };

            // Save the assignment
            AssignmentService.Instance.Save(new SystemUserContext(), assignment);

            // Group Assign the assignment to administrators
            AssignmentService.Instance.AddAssignmentForGroup(new SystemUserContext(),
                                                      assignment.AssignmentId,
                                                      "ADMINISTRATORS GROUP",
                                                      GroupIdentifierType.GroupID);
        }

        public void CreateCheckTypeFailureErrorAssignment(CheckTypeColumnErrorInfo errorInfo)
        {
            if (!_onStartup)
            {
                CreateAssignment(errorInfo);
                return;
            }

            StartupErrors.Add(errorInfo);
        }

        public void CreateDatabaseStartupFailureErrorAssignments()
        {
            // A flush with nothing queued only ends the startup phase; a later call finds the list
            // empty.
            foreach (var errorInfo in StartupErrors)
            {
                CreateAssignment(errorInfo);
            }

            StartupErrors.Clear();

            // Set only after the queued errors have been turned into assignments and the list
            // cleared.
            _onStartup = false;
        }
    }
}
