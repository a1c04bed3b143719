/*
 * Per-server settings that are serialized and shown in property editors. They say whether a server
 * may act as a job server and at what order, which flow work queues it runs, and which worker
 * profile it uses. The All... lists are not data members; they are read live from the current flow
 * queue and only feed the editors.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Flow.FlowQueues;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    [DataContract]
    public class PlatformServerSettings
    {
        /// <summary>
        /// The defaults are: may be a job server, order 1, all queues run, an empty queue list and
        /// no worker profile.
        /// </summary>
        private int jobServerOrder = 1;
        private bool canBeJobServer = true;
        private string workerName;
        private bool runSpecificQueues;
        private string[] workQueues = new string[0];

        [DataMember]
        [PropertyClassification(new[] { "Server Info" }, "Can Be Job Server", 1)]
        public bool CanBeJobServer
        {
            get { return canBeJobServer; }
            set { canBeJobServer = value; }
        }

        [DataMember]
        [BooleanPropertyHidden("CanBeJobServer", false)]
        [PropertyClassification(new[] { "Server Info" }, "Job Server Order", 1)]
        public int JobServerOrder
        {
            get { return jobServerOrder; }
            set { jobServerOrder = value; }
        }

        [DataMember]
        [PropertyClassification(new[] { "Work Queues" }, "Run All Queues", 0)]
        public bool RunAllQueues
        {
            // Stored inverted, so the default false in runSpecificQueues means all queues run.
            get { return !runSpecificQueues; }
            set { runSpecificQueues = (!value); }
        }

        [PropertyHidden]
        public string[] AllWorkQueues
        {
            // Read live on each access and not serialized; it supplies the choices for the
            // WorkQueues checkbox list.
            get { return FlowQueueService.CurrentFlowQueue.FlowQueueNames; }
        }

        [DataMember]
        [PropertyClassification(new[] { "Work Queues" }, "Selected Work Queues", 1)]
        [CheckboxListEditor("AllWorkQueues")]
        [BooleanPropertyHidden("RunAllQueues", true)]
        public string[] WorkQueues
        {
            get { return workQueues; }
            // The list is kept even when RunAllQueues is true, so turning that back off restores
            // the earlier selection.
            set { workQueues = value; }
        }

        [PropertyHidden(true)]
        public string[] AllWorkQueueWorkers
        {
            // Read live and not serialized; it supplies the dropdown entries for WorkQueueWorker.
            get { return FlowQueueService.CurrentFlowQueue.FlowQueueWorkerNames; }
        }

        [DataMember]
        [PropertyClassification(new[] { "Work Queues" }, "Worker Profile", 2)]
        [SelectStringEditor("AllWorkQueueWorkers", SelectStringEditorType.DropdownList, true)]
        public string WorkQueueWorker
        {
            get { return workerName; }
            set { workerName = value; }
        }
    }
}
