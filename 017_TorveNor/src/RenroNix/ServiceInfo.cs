using System;

namespace RenroNix
{
    /// <summary>
    /// A service the platform hosts: its name, the contract it is called through and the type
    /// that implements it.
    /// </summary>
    [Serializable]
    public class ServiceInfo
    {
        public string ServiceName { get; set; }

        public string ServiceInterfaceName { get; set; }

        public string ServiceImplementationName { get; set; }

        public string ModuleName { get; set; }
    }
}
