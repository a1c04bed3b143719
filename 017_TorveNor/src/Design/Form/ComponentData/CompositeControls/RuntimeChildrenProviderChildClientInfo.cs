/*
 * Client-facing data contracts that copy the Id and client data pairs from a server-side child
 * info. For user control list containers they also copy the rule and key-trigger JSON, so only
 * these fields go to the client. Each copying constructor reads its argument directly, so the
 * argument must be non-null.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ContextData;
using Newtonsoft.Json.Serialization;

namespace TorveNor.Design.Form.ComponentData.CompositeControls
{
    [DataContract]
    public class RuntimeChildrenProviderChildClientInfo
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public DataPair[] ClientData { get; set; }

        public RuntimeChildrenProviderChildClientInfo()
        {
        }

        public RuntimeChildrenProviderChildClientInfo(RuntimeChildrenProviderChildInfo runtimeChildrenProviderChildInfo)
        {
            this.Id = runtimeChildrenProviderChildInfo.Id;
            this.ClientData = runtimeChildrenProviderChildInfo.ClientData;
        }
    }

    [DataContract]
    public class UserControlListContainerClientInfo : RuntimeChildrenProviderChildClientInfo
    {
        [DataMember]
        public string RuleInfoJson { get; set; }

        [DataMember]
        public string SurfaceKeyTriggersJson { get; set; }

        public UserControlListContainerClientInfo()
        {
        }

        /// <summary>
        /// The base constructor runs first and copies Id and ClientData; here only the two JSON
        /// strings are added, and they are taken already serialized.
        /// </summary>
        public UserControlListContainerClientInfo(UserControlListContainerChildInfo userControlListContainerChildInfo) 
            : base(userControlListContainerChildInfo)
        {
            this.RuleInfoJson = userControlListContainerChildInfo.RuleInfoJson;
            this.SurfaceKeyTriggersJson = userControlListContainerChildInfo.SurfaceKeyTriggersJson;
        }
    }
}
