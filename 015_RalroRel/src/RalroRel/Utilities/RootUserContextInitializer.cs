using TorveNor.ServiceLayer;

namespace RalroRel.Utilities
{
    /// <summary>
    /// A boot-phase initializer with ordinal 201 whose Initialize does nothing.
    /// </summary>
    public sealed class RootUserContextInitializer : IBootInitializable
    {
        public void Initialize()
        {
        }

        public int Ordinal => 201;

        public InitializableHost[] Environments => new[] { InitializableHost.Control, InitializableHost.User, InitializableHost.Unmanaged };

        public InitializablePhase Phase => InitializablePhase.SystemBoot;

        public string Name => "Set Root User Context";
    }
}
