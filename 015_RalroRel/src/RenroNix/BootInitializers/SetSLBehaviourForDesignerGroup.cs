using TorveNor.ServiceLayer;
using System;

namespace RenroNix.BootInitializers
{
    /// <summary>
    /// Upgrade step that registers for application boot on all hosts, with ordinal 1020 and an
    /// OnlyRunIfUpgradingFrom version, but does no work when run.
    /// </summary>
    public class SetSLBehaviourForDesignerGroup : IBootInitializable, IInitializeUpgrade
    {
        /// <summary>
        /// The body is empty, so running this step changes nothing.
        /// </summary>
        public void Initialize()
        {
        }

        public int Ordinal { get { return 1020; } }
        public InitializableHost[] Environments
        {
            get
            {
                return new InitializableHost[]
                {
                    InitializableHost.User,
                    InitializableHost.Control,
                    InitializableHost.Unmanaged
                };
            }
        }

        public InitializablePhase Phase
        {
            get
            {
                return InitializablePhase.ApplicationBoot;
            }
        }

        public string Name
        {
            get
            {
                return "Update Designer Group Browser Behavior";
            }
        }

        public Version OnlyRunIfUpgradingFrom => new Version("3.0.1.20496");
    }
}
