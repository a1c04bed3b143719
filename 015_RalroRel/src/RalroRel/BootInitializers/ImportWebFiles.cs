using TorveNor.ServiceLayer;
using RalroRel.Helpers;
using TorveNor.ServiceLayer.Utilities;

namespace RalroRel.BootInitializers
{
    /// <summary>
    /// Deploys the web pages at boot on the Unmanaged, Control and User hosts, during the
    /// SystemBoot phase.
    /// </summary>
    public sealed class ImportWebFiles : IBootInitializable
    {
        public void Initialize()
        {
            WebHostHelper.DeployWebPages();
        }

        public int Ordinal => 1401;

        public InitializableHost[] Environments => new[]
                                                   {
                                                       InitializableHost.Unmanaged, InitializableHost.Control,
                                                       InitializableHost.User,
                                                   };

        public InitializablePhase Phase => InitializablePhase.SystemBoot;

        public string Name => "Import Web Files";

        public InstanceType InstanceType { get; set; }
    }
}
