/*
 * Asks a peer to resynchronize selected server resources. Each boolean chooses one kind of
 * resource, and Apply passes them to ServerResourcesUtilitites.SyncServerResources.
 */
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.PeerCache
{
    [Writable]
    [DataContract]
    public class SyncResourcesServerEvent : NotifyServerEvent
    {
        [WritableValue]
        [DataMember]
        public bool SyncCodeBucketAssembly { get; set; }
        [WritableValue]
        [DataMember]
        public bool SyncLessStyles { get; set; }
        [WritableValue]
        [DataMember]
        public bool SyncLocalModule { get; set; }
        [WritableValue]
        [DataMember]
        public bool SyncOtherModules { get; set; }

        public SyncResourcesServerEvent()
        {
            // Every construction through this constructor logs the current stack trace at Info
            // level, which records where the event was created.
            new Log("Server Event").Info("Sync Resource Server Event Generated - " + System.Environment.StackTrace);
        }

        public override void Apply( string sourceIp )
        {
            // The local-module flag takes effect only when the receiving node's settings enable
            // DynamicLocalModuleLoading. For example, SyncLocalModule set to true with that
            // setting off passes false.
            ServerResourcesUtilitites.SyncServerResources(
                this.SyncCodeBucketAssembly,
                this.SyncLessStyles,
                Settings.GetSettings().DynamicLocalModuleLoading && this.SyncLocalModule,
                this.SyncOtherModules);
        }

        public override string ToString()
        {
            return "Sync Server Resources - " +
                $"Code Buckets: {this.SyncCodeBucketAssembly}  " + 
                $"LESS: {this.SyncLessStyles}  " + 
                $"Local: {this.SyncLocalModule}  " + 
                $"Other Modules: {this.SyncOtherModules} ";
        }
    }
}
