using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorveNor.ServiceLayer.Containers
{
    /// <summary>
    /// Starts, lists and stops containers on the host; all members are asynchronous.
    /// </summary>
    public interface IContainerManager
    {
        /// <summary>
        /// Start a new container.
        /// </summary>
        /// <param name="port">the port to run on in the container. If the port is zero
        /// then a random unique port is assigned</param>
        /// <param name="settings">Initial settings</param>
        /// <param name="messageQueues">List of messages queues to listen on. If this
        /// is null it means that the default queue should be used.</param>
        Task<RunningContainer> StartContainer(int port, IDictionary<string, string> settings, string[] messageQueues, bool takeRequests);

        /// <summary>
        /// Returns a snapshot of the containers running when it is called; results can be stale
        /// right after a start or stop.
        /// </summary>
        Task<RunningContainer[]> GetRunningContainers();

        /// <summary>
        /// Stop the specified container.
        /// </summary>
        Task StopContainer(string id, bool force);

    }
}
