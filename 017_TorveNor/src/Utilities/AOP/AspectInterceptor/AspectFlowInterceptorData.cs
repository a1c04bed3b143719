/*
 * Stores interceptor settings as extension data on an ElementRegistration: the target method name,
 * the full name of the service interface, and whether the flow runs before or after the call.
 * ServiceMethodInterceptor reads these from the entity cache.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System.Runtime.Serialization;

namespace TorveNor.Utilities.AOP.AspectInterceptor
{
    [ExtensionForType(typeof(ElementRegistration))]
    public class AspectFlowInterceptorData : AbstractEntityExtensionData
    {
        [ORMField]
        private string serviceName;

        [ORMField]
        private string methodName;

        /// <summary>
        /// True sends the flow to BeforeInvoke, false to AfterInvoke.
        /// </summary>
        [ORMField]
        private bool before;

        public AspectFlowInterceptorData() : base() { }

        [DataMember]
        public string MethodName { get { return this.methodName; } set { this.methodName = value; } }

        [DataMember]
        public string ServiceInterfaceName { get { return this.serviceName; } set { this.serviceName = value; } }

        [DataMember]
        public bool Before { get { return this.before; } set { this.before = value; } }
        public override bool IsUserSettable => false;
    }
}
