/*
 * Holds the settings that describe one platform instance and serializes them as a data contract.
 * Most folder properties keep an optional override in a private field. When the override is null,
 * they derive a folder of the same name under BaseDirectory through InstanceFolder, so setting
 * only BaseDirectory gives a complete layout. The derived paths are computed on each read, so
 * changing BaseDirectory moves every folder that was not set explicitly.
 */
using System;
using System.IO;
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
        /// <summary>
        /// Leaves every property at its default, so the folder properties return null until
        /// BaseDirectory is set.
        /// </summary>
        public InstanceParameters()
        {
        }

        /// <summary>
        /// Sets only the core fields. Status, InstanceId, SocketsPort and InstanceBaseUrl keep
        /// their defaults, and every folder override stays null, so the folders derive from
        /// baseDirectory.
        /// </summary>
        public InstanceParameters(string appDomainName, string baseDirectory, string databaseConnectString, InstanceType typeOfInstance, string virtualDirectory, int baseEndpointsPort)
        {
            AppDomainName = appDomainName;
            BaseDirectory = baseDirectory;
            DatabaseConnectString = databaseConnectString;
            TypeOfInstance = typeOfInstance;
            VirtualDirectory = virtualDirectory;
            BaseEndpointsPort = baseEndpointsPort;
        }

        /// <summary>
        /// Same as the six-argument constructor, then also sets InstanceBaseUrl.
        /// </summary>
        public InstanceParameters(string appDomainName, string baseDirectory, string databaseConnectString, InstanceType typeOfInstance, string virtualDirectory, string instanceBaseUrl, int baseEndpointsPort)
            : this(appDomainName, baseDirectory, databaseConnectString, typeOfInstance, virtualDirectory, baseEndpointsPort)
        {
            InstanceBaseUrl = instanceBaseUrl;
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

        /// <summary>
        /// The port of the instance's socket server for client events, handed to the portal.
        /// </summary>
        [DataMember]
        public int SocketsPort { get; set; }

        /// <summary>
        /// Null means not set. Assigning null to the property again restores the derived folder;
        /// every backing field below follows the same pattern.
        /// </summary>
        string codeBucketsDirectory;

        /// <summary>
        /// The data contract serializer reads the getter, so a serialized instance carries the
        /// derived path. After deserialization that path arrives as an explicit value and no longer
        /// follows BaseDirectory.
        /// </summary>
        [DataMember]
        public string CodeBucketsDirectory
        {
            // With BaseDirectory "inst" and no override, this returns Path.Combine("inst",
            // "CodeBuckets"), that is, inst, the platform's directory separator, then CodeBuckets.
            get { return codeBucketsDirectory ?? InstanceFolder("CodeBuckets"); }
            set { codeBucketsDirectory = value; }
        }

        string codeBucketsAssembliesDirectory;

        [DataMember]
        public string CodeBucketsAssembliesDirectory
        {
            get { return codeBucketsAssembliesDirectory ?? InstanceFolder("CodeBucketsAssemblies"); }
            set { codeBucketsAssembliesDirectory = value; }
        }

        string codeBucketsHistoryDirectory;

        [DataMember]
        public string CodeBucketsHistoryDirectory
        {
            get { return codeBucketsHistoryDirectory ?? InstanceFolder("CodeBucketsHistory"); }
            set { codeBucketsHistoryDirectory = value; }
        }

        string codeBucketsLoadDirectory;

        [DataMember]
        public string CodeBucketsLoadDirectory
        {
            get { return codeBucketsLoadDirectory ?? InstanceFolder("CodeBucketsLoad"); }
            set { codeBucketsLoadDirectory = value; }
        }

        string externalServicesReferences;

        [DataMember]
        public string ExternalServicesReferences
        {
            get { return externalServicesReferences ?? InstanceFolder("ExternalServicesReferences"); }
            set { externalServicesReferences = value; }
        }

        string sqlScriptsLocation;

        [DataMember]
        public string SqlScriptsLocation
        {
            get { return sqlScriptsLocation ?? InstanceFolder("SqlScripts"); }
            set { sqlScriptsLocation = value; }
        }

        string installScriptsLocation;

        [DataMember]
        public string InstallScriptsLocation
        {
            get { return installScriptsLocation ?? InstanceFolder("InstallScripts"); }
            set { installScriptsLocation = value; }
        }

        string wrapperCacheDirectory;

        [DataMember]
        public string WrapperCacheDirectory
        {
            get { return wrapperCacheDirectory ?? InstanceFolder("WrapperCache"); }
            set { wrapperCacheDirectory = value; }
        }

        /// <summary>
        /// Has no derived default and stays null unless set.
        /// </summary>
        [DataMember]
        public string VirtualDirectory { get; set; }

        string instanceFileStorage;

        [DataMember]
        public string InstanceFileStorage
        {
            get { return instanceFileStorage ?? InstanceFolder("FileStorage"); }
            set { instanceFileStorage = value; }
        }

        string serviceClientCode;

        [DataMember]
        public string ServiceClientCode
        {
            get { return serviceClientCode ?? InstanceFolder("ServiceClientCode"); }
            set { serviceClientCode = value; }
        }

        string serviceClientCodeSL;

        [DataMember]
        public string ServiceClientCodeSL
        {
            get { return serviceClientCodeSL ?? InstanceFolder("ServiceClientCodeSL"); }
            set { serviceClientCodeSL = value; }
        }

        string logToDirectory;

        [DataMember]
        public string LogToDirectory
        {
            get { return logToDirectory ?? InstanceFolder("Logs"); }
            set { logToDirectory = value; }
        }

        string tempCompilerDirectory;

        [DataMember]
        public string TempCompilerDirectory
        {
            get { return tempCompilerDirectory ?? InstanceFolder("TempCompiler"); }
            set { tempCompilerDirectory = value; }
        }

        string importedResourceFileName;

        /// <summary>
        /// Name of the XML file in a resources directory that records which of its files were
        /// imported.
        /// </summary>
        [DataMember]
        public string ImportedResourceFileName
        {
            // A plain file name that is not derived from BaseDirectory, so it has a value even
            // when BaseDirectory is null.
            get { return importedResourceFileName ?? "ImportedResources.xml"; }
            set { importedResourceFileName = value; }
        }

        string serviceDlls;

        [DataMember]
        public string ServiceDlls
        {
            // The derived folder is named "ServicesDlls", which differs from the property name.
            get { return serviceDlls ?? InstanceFolder("ServicesDlls"); }
            set { serviceDlls = value; }
        }

        /// <summary>
        /// Has no derived default; only the seven-argument constructor or the setter fills it.
        /// </summary>
        [DataMember]
        public string InstanceBaseUrl { get; set; }

        /// <summary>
        /// First port of the instance's endpoints; -1 when the instance takes none of its own.
        /// </summary>
        [DataMember]
        public int BaseEndpointsPort { get; set; }

        /// <summary>
        /// A folder of the instance layout under BaseDirectory, used where the folder was not set.
        /// </summary>
        string InstanceFolder(string name)
        {
            // Path.Combine throws on a null first argument, so a null BaseDirectory is checked
            // first and makes every unset folder null instead.
            return BaseDirectory == null ? null : Path.Combine(BaseDirectory, name);
        }
    }
}
