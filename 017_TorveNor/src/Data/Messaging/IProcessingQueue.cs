using TorveNor.ServiceLayer.Services.CalendarEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.FileStorage;
using TorveNor.ServiceLayer.Services.SystemLog;
using TorveNor.ServiceLayer.Services.SystemLog.ExceptionOccurrence;
using TorveNor.ServiceLayer.Services.User;

namespace TorveNor.Data.Messaging
{
    /// <summary>
    /// Background queue processing that can be started and stopped.
    /// </summary>
    public interface IProcessingQueue
    {
        void StartQueue();
        void StopQueue();
    }
}
