/*
 * At ImportComplete on all hosts, calls ServerResourcesUtilitites.SyncServerResources and keeps
 * its boolean result. NeedsRestart reports that result afterwards.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;

namespace RenroNix.BootInitializers
{
    public class SyncServerResources : IBootInitializable, IBootInitalizeRestartCheck, IInstanceAware
    {
        /// <summary>
        /// Stays false until Initialize runs, so reading NeedsRestart before the step runs gives
        /// false.
        /// </summary>
        private bool needsRestart = false;
        public void Initialize()
        {
            needsRestart = ServerResourcesUtilitites.SyncServerResources();
        }

        public int Ordinal { get { return 1050; } }
        public InitializableHost[] Environments { get { return new InitializableHost[] { InitializableHost.User, InitializableHost.Control, InitializableHost.Unmanaged }; } }
        public InitializablePhase Phase { get { return InitializablePhase.ImportComplete; } }
        public string Name { get { return "Sync Server Resources"; } }
        /// <summary>
        /// Settable from outside; nothing in this class reads it.
        /// </summary>
        public InstanceType InstanceType { get; set; }
        public bool NeedsRestart
        {
            get
            {
                return needsRestart;
            }
        }
    }
}
