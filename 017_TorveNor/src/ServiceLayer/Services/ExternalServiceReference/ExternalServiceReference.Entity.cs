using System.IO;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
    /// <summary>
    /// Persisted WCF service reference: where its metadata and endpoint are, the binding used to
    /// call it, and the client assembly generated from its contract. The generated dll is kept in
    /// the entity as well, so a server that does not have the file yet writes it out on first use.
    /// </summary>
    [ORMEntity("external_service_reference"), DataContract]
    [Exportable]
    [Writable]
    public class ExternalServiceReference : AbstractFolderEntity
    {
        public ExternalServiceReference()
        {
        }

        #region Properties

        [DataMember]
        [PropertyHidden]
        public string ExternalServiceReferenceId
        {
            get { return this.externalServiceReferenceId; }
            set { this.externalServiceReferenceId = value; }
        }

        /// <summary>
        /// Url of the service metadata the client was generated from.
        /// </summary>
        public string WsdlUrl
        {
            get { return this.wsdlUrl; }
            set { this.wsdlUrl = value; }
        }

        /// <summary>
        /// Full name of the generated client class.
        /// </summary>
        public string ClassName
        {
            get { return this.className; }
            set { this.className = value; }
        }

        /// <summary>
        /// Full name of the generated service contract interface the client implements.
        /// </summary>
        public string ContractTypeName
        {
            get { return this.contractTypeName; }
            set { this.contractTypeName = value; }
        }

        public string EndpointName
        {
            get { return this.endpointName; }
            set { this.endpointName = value; }
        }

        /// <summary>
        /// Address the endpoint listens on; the client is created against it.
        /// </summary>
        public string ListenUri
        {
            get { return this.listenUri; }
            set { this.listenUri = value; }
        }

        /// <summary>
        /// Binding of the endpoint as read from the service metadata.
        /// </summary>
        public ServiceBindingDefinition Binding
        {
            get { return this.binding; }
            set { this.binding = value; }
        }

        /// <summary>
        /// Binding given by the user; used instead of Binding when UseSpecifiedBinding is set.
        /// </summary>
        public ServiceBindingDefinition MetaDataBinding
        {
            get { return this.metaDataBinding; }
            set { this.metaDataBinding = value; }
        }

        public bool UseSpecifiedBinding
        {
            get { return this.useSpecifiedBinding; }
            set { this.useSpecifiedBinding = value; }
        }

        public bool UseAuthentication
        {
            get { return this.DefaultCredentials != null; }
        }

        [DataMember]
        public Credentials DefaultCredentials
        {
            get { return this.defaultCredentials; }
            set { this.defaultCredentials = value; }
        }

        public bool UnifyNamespaces
        {
            get { return this.unifyNamespaces; }
            set { this.unifyNamespaces = value; }
        }

        public string AgentId
        {
            get { return this.agentId; }
            set { this.agentId = value; }
        }

        public HttpHeaderDefinition[] HttpHeaders
        {
            get { return this.httpHeaders; }
            set { this.httpHeaders = value; }
        }

        [ExcludeInDescription]
        public byte[] GeneratedAssemblyData
        {
            get { return this.generatedAssemblyData; }
            set { this.generatedAssemblyData = value; }
        }

        /// <summary>
        /// For example, "Sales" maps to "&lt;ExternalServicesReferences&gt;/Sales.dll".
        /// </summary>
        [ExcludeInDescription]
        public string GeneratedAssemblyPath
        {
            get
            {
                if (EntityName == null)
                {
                    return null;
                }

                return Path.Combine(Settings.InstanceSettings.ExternalServicesReferences, EntityName) + ".dll";
            }
        }

        #endregion

        /// <summary>
        /// Path of the generated client dll; the stored bytes are written there first when this
        /// server does not have the file.
        /// </summary>
        internal string GetClientAssemblyPath()
        {
            string path = GeneratedAssemblyPath;
            if (path != null && !File.Exists(path) && generatedAssemblyData != null && generatedAssemblyData.Length > 0)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, generatedAssemblyData);
            }
            return path;
        }

        [ORMPrimaryKeyField]
        [WritableValue]
        private string externalServiceReferenceId;

        [ORMField]
        [WritableValue]
        private string wsdlUrl;

        [ORMField]
        [WritableValue]
        private string className;

        [ORMField]
        [WritableValue]
        private string contractTypeName;

        [ORMField]
        [WritableValue]
        private string endpointName;

        [ORMField]
        [WritableValue]
        private string listenUri;

        [ORMField(typeof(ORMWritableFieldConverter))]
        [WritableValue]
        private ServiceBindingDefinition binding;

        [ORMField(typeof(ORMWritableFieldConverter))]
        [WritableValue]
        private ServiceBindingDefinition metaDataBinding;

        [ORMField]
        [WritableValue]
        private bool useSpecifiedBinding;

        [ORMField(typeof(ORMWritableFieldConverter))]
        [WritableValue]
        private Credentials defaultCredentials;

        [ORMField]
        [WritableValue]
        private bool unifyNamespaces;

        [ORMField]
        [WritableValue]
        private string agentId;

        [ORMField(typeof(ORMWritableFieldConverter))]
        [WritableValue]
        private HttpHeaderDefinition[] httpHeaders;

        [ORMField]
        [WritableValue]
        private byte[] generatedAssemblyData;
    }
}
