using TorveNor.ServiceLayer;

namespace RenroNix.BootInitializers
{
    public class StartPrototypeInstance : IBootInitializable
    {
        /// <summary>
        /// Initialize does no work; the step only declares itself for Unmanaged in the
        /// ApplicationBoot phase.
        /// </summary>
        public void Initialize()
        {
        }

        public int Ordinal { get { return 8990; } }
        public InitializableHost[] Environments { get { return new InitializableHost[] { InitializableHost.Unmanaged }; } }
        public InitializablePhase Phase { get { return InitializablePhase.ApplicationBoot; } }
        public string Name { get { return "Start Prototype Instance"; } }
    }
}
