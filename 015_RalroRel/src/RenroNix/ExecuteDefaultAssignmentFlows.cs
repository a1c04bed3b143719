/*
 * Boot step for the ApplicationBoot phase with ordinal 1000 that also implements
 * IInitializeUpgrade and names version 2.6.0.12111 as its upgrade source. Initialize only calls
 * the static RunDefaultServiceCatalogFlows, whose body is empty, so running it changes nothing.
 */
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ServiceCatalog;
using System;


namespace RenroNix
{
    public class ExecuteDefaultAssignmentFlows : IBootInitializable, IInitializeUpgrade
    {
        public static void RunDefaultServiceCatalogFlows() { }


        public void Initialize()
        {
            RunDefaultServiceCatalogFlows();
        }
        public int Ordinal
        {
            get { return 1000; }
        }

        public InitializableHost[] Environments
        {
            get
            {
                return new[]
                {
                    InitializableHost.Control,
                    InitializableHost.User,
                    InitializableHost.Unmanaged
                };
            }
        }

        public InitializablePhase Phase
        {
            get { return InitializablePhase.ApplicationBoot; }
        }

        public string Name
        {
            get { return "Execute Default Assignment Flows"; }
        }

        public Version OnlyRunIfUpgradingFrom
        {
            get
            {
                // A new Version is parsed from the four-part string on every read.
                return new Version("2.6.0.12111");
            }
        }
    }
}
