/*
 * Asks a peer node to install a named module. The name carried in the event is passed to
 * ModuleInstallationHelper under a system user context.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.PeerCache
{
    [Writable]
    [DataContract]
    public class InstallModule : NotifyServerEvent
    {
        /// <summary>
        /// The Writable attribute sits on this field while DataMember sits on the property. Both
        /// read and write the same value.
        /// </summary>
        [WritableValue]
        private string moduleName;

        [DataMember]
        public string ModuleName
        {
            get { return this.moduleName; }
            set { this.moduleName = value; }
        }

        public InstallModule()
        {
            
        }
        public InstallModule( string moduleName )
        {
            this.moduleName = moduleName;
        }

        public override void Apply( string sourceIp )
        {
            // The module name is passed as both the second and the third argument.
            ModuleInstallationHelper.InstallModule( new SystemUserContext(), this.moduleName, this.moduleName, false );
        }

        public override string ToString()
        {
            return "Install Module " + this.moduleName;
        }
    }
}
