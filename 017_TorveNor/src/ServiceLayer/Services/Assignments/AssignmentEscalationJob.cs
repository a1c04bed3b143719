/*
 * Runs as a queued thread job that wakes once a minute and, unless the portal is offline or in
 * maintenance, fetches every assignment whose next check time has passed. It hands each one to
 * RunChecks. RunChecks gathers the due checks from all of the assignment's escalation handlers,
 * moves the assignment's State to match each check in time order and tells the handler. It then
 * stores a fresh copy. Initialize puts the job on the low-priority queue at once, and every run
 * queues the next.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    /// <summary>
    /// Background job that runs the escalation checks of the assignments whose next check time
    /// has passed: the assignment takes the state of each check due (Current, Warn, Late,
    /// Escalated, Expired) and the handler that gave the check is told. Requeues itself every
    /// minute.
    /// </summary>
    public class AssignmentEscalationJob : IThreadJob, IInitializable
    {
        private static Log log = new Log("Assignments");

        public string Id
        {
            get { return "Assignment Escalation"; }
        }

        public void Run()
        {
            try
            {
                // Returning here still reaches the finally block, so the job keeps polling every
                // minute while offline or in maintenance.
                if (Settings.GetSettings().Offline || Settings.GetSettings().MaintenanceMode)
                {
                    return;
                }

                foreach (Assignment assignment in new ORM<Assignment>().Fetch(
                    new FieldWhereCondition("next_check_time", QueryMatchType.IsNotNull, null),
                    new FieldWhereCondition("next_check_time", QueryMatchType.LessThanOrEqualTo, DateUtilities.Now())))
                {
                    // Each assignment has its own try, so one failing handler is logged and the
                    // others are still checked.
                    try
                    {
                        RunChecks(assignment);
                    }
                    catch (Exception e)
                    {
                        log.Error(e, "Escalation check of assignment '" + assignment.AssignmentId + "' failed");
                    }
                }
            }
            finally
            {
                // Requeued in finally, so neither an exception nor the early return stops the
                // cycle.
                ThreadJobService.AddToQueue(DateUtilities.Now().AddMinutes(1), this, ThreadJobService.LOW_PRIORITY_JOB_QUEUE_NAME);
            }
        }

        /// <summary>
        /// Runs the checks of the assignment that are due, earliest first, then stores it again so
        /// its next check time is worked out anew (unless a handler removed it).
        /// </summary>
        public static void RunChecks(Assignment assignment)
        {
            AbstractUserContext context = new SystemUserContext();
            DateTime now = DateUtilities.Now();
            // Null handler lists and null check lists count as empty. The due checks of all
            // handlers are merged and sorted by time, and OrderBy is stable, so equal times keep
            // handler order.
            var due = (assignment.EscalationHandlers ?? new IAssignmentEscalationHandler[0])
                .SelectMany(h => (h.NextCheckDateTimes(context, assignment) ?? new AssignmentEscalationCheckData[0])
                    .Where(c => c.When <= now).Select(c => new { Handler = h, Check = c }))
                .OrderBy(d => d.Check.When).ToArray();
            // Later checks overwrite earlier states: with Warn due at 9:00 and Late at 9:30, a
            // 10:00 run stores Warn, then Late, and calls both handlers in that order.
            foreach (var d in due)
            {
                string state = GetState(d.Check.EscalationType);
                // Stores only on a real change, so a repeated state causes no extra write; Check
                // has no state and only reaches its handler.
                if (state != null && assignment.State != state)
                {
                    assignment.State = state;
                    assignment.Store();
                }
                switch (d.Check.EscalationType)
                {
                    case AssignmentHandlerEscalationType.Current: d.Handler.AssignmentCurrent(context, assignment); break;
                    case AssignmentHandlerEscalationType.Warn: d.Handler.AssignmentWarn(context, assignment); break;
                    case AssignmentHandlerEscalationType.Late: d.Handler.AssignmentLate(context, assignment); break;
                    case AssignmentHandlerEscalationType.Escalate: d.Handler.AssignmentEscalate(context, assignment); break;
                    case AssignmentHandlerEscalationType.Expired: d.Handler.AssignmentExpired(context, assignment); break;
                    case AssignmentHandlerEscalationType.Check: d.Handler.AssignmentCheck(context, assignment); break;
                }
            }
            // Fetched again by id so handler changes are kept; if a handler deleted the assignment
            // the fetch gives null and nothing is stored.
            Assignment stored = new ORM<Assignment>().Fetch(assignment.AssignmentId);
            if (stored != null)
            {
                stored.Store();
            }
        }

        /// <summary>
        /// Maps a check type to the State text; Escalate becomes "Escalated", and Check or any
        /// other type gives null.
        /// </summary>
        private static string GetState(AssignmentHandlerEscalationType type)
        {
            switch (type)
            {
                case AssignmentHandlerEscalationType.Current: return "Current";
                case AssignmentHandlerEscalationType.Warn: return "Warn";
                case AssignmentHandlerEscalationType.Late: return "Late";
                case AssignmentHandlerEscalationType.Escalate: return "Escalated";
                case AssignmentHandlerEscalationType.Expired: return "Expired";
                default: return null;
            }
        }

        /// <summary>
        /// Queues the first run for now, so checks start as soon as the job is initialized.
        /// </summary>
        public void Initialize()
        {
            ThreadJobService.AddToQueue(DateUtilities.Now(), this, ThreadJobService.LOW_PRIORITY_JOB_QUEUE_NAME);
        }
    }
}
