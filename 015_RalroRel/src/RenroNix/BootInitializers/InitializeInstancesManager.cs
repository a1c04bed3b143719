/*
 * Boot step that hands the singleton TownhouseInstancesManager.Instance to InstancesManagerHolder,
 * so the holder has a manager registered once this step has run.
 */
using TorveNor.ServiceLayer;
using RenroNix.Instances;

namespace RenroNix.BootInitializers
{
    /// <summary>
    /// Registers TownhouseInstancesManager.Instance with InstancesManagerHolder in the
    /// ImportComplete phase, on the Unmanaged host only.
    /// </summary>
    public class InitializeInstancesManager : IBootInitializable
    {
        public void Initialize()
        {
            InstancesManagerHolder.RegisterManager(TownhouseInstancesManager.Instance);
        }

        /// <summary>
        /// Ordinal 100 is much lower than the other steps in this folder.
        /// </summary>
        public int Ordinal { get { return 100; } }
        public InitializableHost[] Environments { get { return new InitializableHost[] { InitializableHost.Unmanaged }; } }
        public InitializablePhase Phase { get { return InitializablePhase.ImportComplete; } }
        public string Name { get { return "Initialize Instances Manager"; } }
    }
}
