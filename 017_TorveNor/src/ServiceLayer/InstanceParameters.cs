using System;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// What one running instance of the platform is: its name, type, state, base directory and
    /// database. The running instance's own parameters are Settings.InstanceSettings.
    /// </summary>
    [DataContract]
    public class InstanceParameters
    {
        public InstanceParameters()
        {
        }

        public InstanceParameters(string appDomainName, string baseDirectory, string databaseConnectString, InstanceType typeOfInstance, string virtualDirectory, int baseEndpointsPort)
        {
            AppDomainName = appDomainName;
            BaseDirectory = baseDirectory;
            DatabaseConnectString = databaseConnectString;
            TypeOfInstance = typeOfInstance;
            VirtualDirectory = virtualDirectory;
            BaseEndpointsPort = baseEndpointsPort;
        }

        [DataMember]
        public string AppDomainName { get; set; }

        [DataMember]
        public InstanceStatus Status { get; set; }

        [DataMember]
        public InstanceType TypeOfInstance { get; set; }

        [DataMember]
        public string InstanceId { get; set; }

        [DataMember]
        public string BaseDirectory { get; set; }

        [DataMember]
        public string DatabaseConnectString { get; set; }

        [DataMember]
        public string CodeBucketsDirectory { get; set; }

        [DataMember]
        public string CodeBucketsAssembliesDirectory { get; set; }

        [DataMember]
        public string CodeBucketsHistoryDirectory { get; set; }

        [DataMember]
        public string CodeBucketsLoadDirectory { get; set; }

        [DataMember]
        public string ExternalServicesReferences { get; set; }

        [DataMember]
        public string SqlScriptsLocation { get; set; }

        [DataMember]
        public string InstallScriptsLocation { get; set; }

        [DataMember]
        public string WrapperCacheDirectory { get; set; }

        [DataMember]
        public string VirtualDirectory { get; set; }

        [DataMember]
        public string InstanceFileStorage { get; set; }

        [DataMember]
        public string ServiceClientCode { get; set; }

        [DataMember]
        public string ServiceClientCodeSL { get; set; }

        [DataMember]
        public string LogToDirectory { get; set; }

        [DataMember]
        public string TempCompilerDirectory { get; set; }

        [DataMember]
        public string ServiceDlls { get; set; }

        [DataMember]
        public string InstanceBaseUrl { get; set; }

        /// <summary>
        /// First port of the instance's endpoints; -1 when the instance takes none of its own.
        /// </summary>
        [DataMember]
        public int BaseEndpointsPort { get; set; }
    }
}
