using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;


namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
    /// <summary>
    /// A registered service, keyed by its service name: the contract it is reached by, the type that
    /// implements it, when it is started and the module that installed it.
    /// </summary>
    [DataContract]
    [ORMEntity("service_registration")]
    [Writable]
    [Exportable]
    public class ServiceRegistration : AbstractFolderEntity
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        private string serviceName;

        [ORMField]
        [WritableValue]
        private string serviceInterfaceName;

        [ORMField]
        [WritableValue]
        private string serviceImplementationName;

        [ORMField(typeof(EnumFieldConverter))]
        [WritableValue]
        private StartPolicy startPolicy;

        [ORMField]
        [WritableValue]
        private string moduleName;

        [ORMField(typeof(KeyFieldConverter))]
        [WritableValue]
        private string entityId;

        [DataMember]
        public string ServiceName
        {
            get { return serviceName; }
            set { serviceName = value; }
        }

        [DataMember]
        public string ServiceInterfaceName
        {
            get { return serviceInterfaceName; }
            set { serviceInterfaceName = value; }
        }

        [DataMember]
        public string ServiceImplementationName
        {
            get { return serviceImplementationName; }
            set { serviceImplementationName = value; }
        }

        [DataMember]
        public StartPolicy StartPolicy
        {
            get { return startPolicy; }
            set { startPolicy = value; }
        }

        [DataMember]
        public string ModuleName
        {
            get { return moduleName; }
            set { moduleName = value; }
        }

        /// <summary>
        /// The entity the service belongs to, when its AutoRegisterService attribute names one.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public string EntityId
        {
            get { return entityId; }
            set { entityId = value; }
        }

        /// <summary>
        /// Registrations are written by the platform when services are installed; they offer no
        /// actions of their own.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[0];
        }
    }
}
