/*
 * Runs a chosen flow repeatedly on several background threads to measure execution time, reporting
 * each thread's elapsed time to the log and to the starting user as a popup. One shared instance
 * holds the settings, which the property setters change before Start is called. Start records the
 * user context and launches the threads, and each thread reads the flow id, count and that context
 * while it runs.
 */
using System;
using System.Threading;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design
{
    public class FlowTest
    {
        private static FlowTest testme = new FlowTest();

        private int count = 1000;
        private int numberOfThreads = 8;
        private AbstractUserContext userContext;
        private string flowId = null;
        private bool useTasks = false;

        public static FlowTest Instance { get { return testme; } }

        public void Start(AbstractUserContext uc, object obj)
        {
            // Without a flow id, nothing starts.
            if (flowId == null)
            {
                return;
            }
            userContext = uc;
            var i = 0;

                // start a bunch of new threads....
                while (i < numberOfThreads)
                {
                    // With the default eight threads and count of 1000, this queues 8000 flow
                    // starts in total.
                    i++;
                    var thread = new Thread(MyLongRunningMethod);
                    // Background threads do not keep the process alive, so runs still in progress
                    // stop when it exits.
                    thread.IsBackground = true;
                    thread.Start();
                }
        }

        private void MyLongRunningMethod()
        {
            try
            {
                var start = DateUtilities.Now();
                // Each thread runs its whole loop under its own system user context.
                using (UserContextHolder.Register(new SystemUserContext()))
                {
                    var i = 0;
                    while (i < count)
                    {
                        i++;
                        // The flow is fetched again for every start, and each run gets fresh state
                        // data.
                        FlowEngine.Start(FlowEngine.GetFlow(FlowId), new FlowStateData());
                    }
                }

                new Log("Perf Output").Info("Execution Results For Thread " + count + " " + DateUtilities.Now().Subtract(start));
                NotificationService.Instance.SendPopupNotificationToAccount(new SystemUserContext(), userContext.GetAccount().AccountID, UserIdentifierType.AccountID, 
                    new NotificationMessage("Execution Results For Thread", count + " " + DateUtilities.Now().Subtract(start)));
            }
            catch (Exception ex)
            {
                // Any failure, including one inside a flow run, ends that thread's loop and is
                // only logged as a warning.
                new Log("Flow Test").Warn(ex, "Error running test");
            }
        }

        [ElementRegistrationPickerEditor(ElementType.Flow)]
        [TorveNor.Utilities.validation.Rules.EmptyStringRule]
        public string FlowId
        {
            get
            {
                return flowId;
            }
            set
            {
                flowId = value;
            }
        }

        public int Count
        {
            get
            {
                return count;
            }
            set
            {
                count = value;
            }
        }

        public int NumberOfThreads
        {
            get
            {
                return numberOfThreads;
            }
            set
            {
                numberOfThreads = value;
            }
        }

    }
}
