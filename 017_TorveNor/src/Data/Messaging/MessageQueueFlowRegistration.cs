using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Data.Messaging
{
    /// <summary>
    /// A message handler: runs the flow FlowId for each message of the queue named
    /// MessageQueueName, with NumberOfActiveFlows handlers taking messages at the same time, each
    /// fetching them as FetchType says. Saving the registration applies it to the queue
    /// (MessagingService.SyncQueueFlowRegistration); the handlers of the registration as it was
    /// before stop taking messages (see generation).
    /// </summary>
    [ORMEntity()]
    public class MessageQueueFlowRegistration : AbstractFolderEntity, IExportable
    {
        private static List<Func<string, IORMEntity>> messageQueueFinders = new List<Func<string, IORMEntity>>();

        [ORMPrimaryKeyField]
        private string id;

        [ORMField()]
        private string messageQueueName;

        [ORMField(typeof(KeyFieldConverter))]
        private string flowId;

        [ORMField()]
        private int numberOfActiveFlows = 1;

        [ORMField()]
        private MessageFetchType fetchType = MessageFetchType.LockMessageWithAutoUnlock;

        /// <summary>
        /// Changes at every save and delete. A pickup handler remembers the generation it was
        /// made for and stops once it changes.
        /// </summary>
        internal int generation;

        /// <summary>
        /// Lets a module that keeps its own queue configurations hand out the one of a queue name,
        /// so that it is exported with the handlers of that queue.
        /// </summary>
        public static void RegisterMessageQueueExport(Func<string, IORMEntity> findMessageQueue)
        {
            lock (messageQueueFinders)
            {
                messageQueueFinders.Add(findMessageQueue);
            }
        }

        public string PrimaryKeyValue
        {
            get { return id; }
        }

        [PropertyClassification(0, "Message Queue Name", new string[] { "Handler" })]
        public string MessageQueueName
        {
            get { return messageQueueName; }
            set { messageQueueName = value; }
        }

        [PropertyClassification(1, "Flow", new string[] { "Handler" })]
        public string FlowId
        {
            get { return flowId; }
            set { flowId = value; }
        }

        [PropertyClassification(2, "Number Of Active Flows", new string[] { "Handler" })]
        public int NumberOfActiveFlows
        {
            get { return numberOfActiveFlows; }
            set { numberOfActiveFlows = value; }
        }

        [PropertyClassification(3, "Fetch Type", new string[] { "Handler" })]
        public MessageFetchType FetchType
        {
            get { return fetchType; }
            set { fetchType = value; }
        }

        public override void AfterSave()
        {
            base.AfterSave();
            generation++;
            MessagingService.SyncQueueFlowRegistration(this);
        }

        public override void AfterDelete()
        {
            generation++;
            base.AfterDelete();
        }

        /// <summary>
        /// The registration goes with the configuration of its queue: a local or remote queue of
        /// the platform, else one a module finds by the queue name.
        /// </summary>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            List<IORMEntity> result = new List<IORMEntity>(entities);
            if (string.IsNullOrEmpty(messageQueueName))
                return result.ToArray();

            IORMEntity queueConfiguration = EntityCache<LocalMessageQueueConfiguration>.GetCache().AllEntities.FirstOrDefault(c => c.EntityName == messageQueueName)
                ?? (IORMEntity)EntityCache<RemoteMessageQueueConfiguration>.GetCache().AllEntities.FirstOrDefault(c => c.EntityName == messageQueueName);
            if (queueConfiguration == null)
            {
                Func<string, IORMEntity>[] finders;
                lock (messageQueueFinders)
                {
                    finders = messageQueueFinders.ToArray();
                }
                queueConfiguration = finders.Select(find => find(messageQueueName)).FirstOrDefault(found => found != null);
            }
            if (queueConfiguration != null && !result.Contains(queueConfiguration))
            {
                result.Add(queueConfiguration);
            }
            return result.ToArray();
        }
    }
}
