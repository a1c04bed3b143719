using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;

namespace RenroNix
{
    /// <summary>
    /// Registers a SystemUserContext with UserContextHolder at ordinal 500, before install scripts
    /// run at 900.
    /// </summary>
    public class RegisterSystemUserContext : IBootInitializable
    {
        public void Initialize()
        {
            // The installation: groups, the SYSTEM and admin accounts and the system folders, which a
            // new database does not hold yet (each is made only when missing).
            SystemFolders.CheckAndInitialize();
            UserContextHolder.Register(new SystemUserContext());
        }

        public int Ordinal
        {
            get { return 500; }
        }

        public InitializableHost[] Environments
        {
            get { return new[] { InitializableHost.Control, InitializableHost.User, InitializableHost.Unmanaged }; }
        }

        public InitializablePhase Phase
        {
            get { return InitializablePhase.SystemBoot; }
        }

        public string Name
        {
            get { return "Register SystemUserContext"; }
        }
    }
}
