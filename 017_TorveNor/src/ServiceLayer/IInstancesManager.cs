/*
 * Starts, stops and uninstalls user instances from InstanceParameters, reports by name whether one
 * is running or installed, and holds a settable free port.
 */
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer
{
    public interface IInstancesManager
    {
        int FreePort { get; set; }
        void StartUserInstance(InstanceParameters parameters);
        void StopUserInstance(InstanceParameters parameters);
        void UninstallUserInstance(InstanceParameters parameters);
        bool IsInstanceRunning(string instanceName);
        bool IsInstanceInstalled(string instanceName);
    }
}
