using TorveNor.ServiceLayer;
using RalroRel.Helpers;
using TorveNor.ServiceLayer.Utilities;

namespace RalroRel.BootInitializers
{
    /// <summary>
    /// Deploys the web pages at boot on web server, dev worker and child service hosts, during the
    /// Services phase.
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
                                                       InitializableHost.WebServer, InitializableHost.DevWorker,
                                                       InitializableHost.ChildService,
                                                   };

        public InitializablePhase Phase => InitializablePhase.Services;

        public string Name => "Import Web Files";

        public InstanceType InstanceType { get; set; }
    }
}
