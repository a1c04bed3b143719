/*
 * A thread job that, while a positive allowed processor core count is set, counts manual changes
 * to processor affinity, warns on the first change and ends the process on the second. Each run
 * queues a fresh instance five minutes ahead.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Notifications;
using System;

namespace TorveNor.Utilities
{
    public class CheckProcessorRestrictionJob : IThreadJob
    {
        /// <summary>
        /// Static, so the count survives across the new instances queued each run and is shared by
        /// all of them.
        /// </summary>
        public static int changeCount = 0;
        Log log = new Log(typeof(CheckProcessorRestrictionJob));
        string id = "Check Processor Restriction";
        public string Id { get { return id; } }

        public void Run()
        {
            // With no limit set, or a limit of zero or less, no check is done and the job only
            // requeues itself.
            if (ProcessorUtilities.AllowedProcessorCores.HasValue && ProcessorUtilities.AllowedProcessorCores.Value > 0)
            {
                if (ProcessorUtilities.CheckIfProcessorAffinityHasChangedManually(ProcessorUtilities.AllowedProcessorCores.Value))
                    changeCount++;

                // The switch runs on every pass, not only on a new change. For example, once the
                // count reaches 1, the notification and fatal log repeat every five minutes until
                // a second change makes it 2 and the process exits with code -1.
                switch (changeCount)
                {
                    case 1:
                        ClientEventsService.SendEvent(ServiceLayer.Constants.UI_NOTIFICATION_QUEUE_NAME, 
                            new NotificationMessage("Allowed Processor Cores Changed", "Allowed Processor Cores has been changed manually. Please revert it back."));
                        log.LogFatal(this, "Allowed Processor Cores has been changed manually.");
                        break;
                    case 2:
                        log.LogFatal(this, "Allowed Processor Cores Changed Mutiple Times. Terminating Process");
                        System.Environment.Exit(-1);
                        break;
                    default: break;
                }
            }

            // A new instance is queued rather than this one, but the static count still carries
            // over.
            ThreadJobService.AddToQueue(DateUtilities.Now().AddMinutes(5),
                new CheckProcessorRestrictionJob());
        }
    }
}
