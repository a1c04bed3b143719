/*
 * Runs one due event schedule as an IThreadJob and decides what becomes of it afterwards. Run
 * skips disabled schedules and calls RunTarget for the next run time. It then either requeues the
 * schedule with that time or, when none remains, hides it and archives, parks or deletes it
 * according to ActionOnInactive. The changed schedule is deleted or stored through the ORM while
 * the caller's user context is registered.
 */
using System;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Events;
using TorveNor.ServiceLayer.Services.ScheduledJob;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    class ScheduledEventWorker : IThreadJob
    {
        private EventSchedule eventSchedule;
        private AbstractUserContext userContext;
        private Log log = new Log("Scheduled Job");
        public ScheduledEventWorker(AbstractUserContext userContext, EventSchedule eventSchedule)
        {
            this.userContext = userContext;
            this.Id = eventSchedule.EventScheduleId;
            this.eventSchedule = eventSchedule;
        }
        #region IThreadJob Members

        public string Id
        {
            get;
            set;
        }


        public void Run()
        {
            if (!eventSchedule.IsEnabled)
            {
                log.Warn(String.Format("Cannot run scheduled event. Event is disabled"));
                return;
            }
            log.Debug("Running worker");
            // RunTarget returns the next run time, and null means the schedule has no more runs.
            DateTime? nextRunDateTime = eventSchedule.RunTarget();
            //has another schedule left for this schedule?
            bool deleteSchedule = false;
            if (nextRunDateTime == null)
            {
                // Hidden is set in every no-more-runs case, whichever ActionOnInactive applies.
                eventSchedule.Hidden = true;
                switch (eventSchedule.ActionOnInactive)
                {
                    case NoAdditionalScheduleAction.Archive:
                        eventSchedule.Active = false;
                        break;
                    case NoAdditionalScheduleAction.LeaveActive:
                        // The schedule stays active, but RunWhen is pushed to the latest
                        // representable time.
                        eventSchedule.RunWhen = DateTime.MaxValue;
                        break;
                    case NoAdditionalScheduleAction.Delete:
                        deleteSchedule = true;
                        break;
                }
            }
            else
            {
                eventSchedule.RunWhen = nextRunDateTime.Value;
                // The schedule is requeued under a SystemUserContext, not the worker's user
                // context.
                ScheduledJobService.AddEventToQueue(new SystemUserContext(), eventSchedule);
            }

            // The user context is registered only around the ORM calls and unregistered in
            // finally, even when Delete or Store throws.
            UserContextHolder.Register(userContext);
            try
            {
                if (deleteSchedule)
                {
                    ORM<EventSchedule> eventSchedules = new ORM<EventSchedule>();
                    eventSchedules.Delete(eventSchedule); // delete now that we're done.
                }
                else
                {
                    ORM<EventSchedule> eventSchedules = new ORM<EventSchedule>();
                    // If a user deletes an event before this point, its bad programming
                  if(eventSchedules.Fetch(eventSchedule.EventScheduleId) != null){
                        eventSchedules.Store(eventSchedule);
                  }
                }
            }
            finally
            {
                UserContextHolder.UnRegister(userContext);
            }

        }

        #endregion
    }
}
