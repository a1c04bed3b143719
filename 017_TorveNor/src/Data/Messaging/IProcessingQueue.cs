/*
 * Queue whose processing can be started and stopped.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Data.Messaging
{
    public interface IProcessingQueue
    {
        void StartQueue();
        void StopQueue();
    }
}
