/*
 * Serves as the base for flow steps that reach an ActiveMQ queue by name through the connection
 * manager's shared sessions.
 */
using Apache.NMS;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;

namespace Decisions.ActiveMessageQueue
{
    [DataContract]
    public abstract class BaseActiveMQCustomSteps : BaseFlowAwareStep, IThreadDisposable
    {

        internal ActiveMessageQueue CheckSetupStaticConnectionFromQueue(String QueueName) {
            // Resolves the definition and, as a side effect, caches a session for it; only the
            // definition is returned.
            return ActiveMQConnectionManager.GetQueueAndChannel(QueueName).Item1;
        }
        private void  Dispose() {
            base.Dispose();
        }
    }
}
