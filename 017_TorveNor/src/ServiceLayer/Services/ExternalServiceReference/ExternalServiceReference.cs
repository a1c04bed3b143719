/*
 * Builds and regenerates the client code for an external SOAP web service reference that is stored
 * as a foldered entity. The WSDL comes either from a URL or from an uploaded file, and the entity
 * also keeps the service endpoint and optional credentials. ReGenerate passes that WSDL to the
 * dotnet-svcutil tool in a temporary folder and reads the generated source through
 * WebServiceClientGenerator. It stores the source in a code bucket, compiles it, and records the
 * name of the generated ClientBase<T> subclass in ClientClassName. Import, delete and the entity
 * actions hook into this process: an import regenerates the code, and a delete removes the code
 * bucket.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using TorveNor;
using TorveNor.Data;
using TorveNor.Data.ORMapper;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.CodeBucket;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.validation;
using TorveNor.Utilities.validation.Rules;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using TorveNor.Utilities.CodeGeneration.CodeBucket;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
    [ORMEntity("external_web_service_reference", OldName="entity_external_web_service_reference"), DataContract]
    [Exportable]
    [Writable]
    public class ExternalWebServiceReference : AbstractFolderEntity, IValidationSource, IImportable, IManualArchiveEntity, IArchivedEntity, ILogicalDeleteEntity
    {
        private readonly Log log = new Log(typeof(ExternalWebServiceReference));

        /// <summary>
        /// Leaves every field at its default and sets no sourceType; GetCopyForEditing uses it and
        /// then fills the properties itself.
        /// </summary>
        public ExternalWebServiceReference()
        {
            
        }

        /// <summary>
        /// Creates a reference whose WSDL is read from wsdlUrl, with sourceType set to Url. Each
        /// string argument is checked, and a null or empty value throws ArgumentException naming
        /// that argument.
        /// </summary>
        public ExternalWebServiceReference(string folderId, string name, string wsdlUrl, string url, bool shareSession, string agentId)
        {
            if (string.IsNullOrEmpty(folderId))
                throw new ArgumentException("folderId cannot be null nor empty", "folderId");

            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("name cannot be null nor empty", "name");

            if (string.IsNullOrEmpty(wsdlUrl))
                throw new ArgumentException("wsdlUrl cannot be null nor empty", "wsdlUrl");

            if (string.IsNullOrEmpty(url))
                throw new ArgumentException("url cannot be null nor empty", "url");

            this.EntityFolderID = folderId;
            this.EntityName = name;
            this.wsdlUrl = wsdlUrl;
            this.url = url;
            this.shareSession = shareSession;
            this.sourceType = WsdlSourceType.Url;
        }

        /// <summary>
        /// Creates a reference from the raw WSDL bytes, with sourceType set to File. A null or
        /// empty wsdlFile array is rejected in the same way as the other required arguments.
        /// </summary>
        public ExternalWebServiceReference(string folderId, string name, byte[] wsdlFile, string url, bool shareSession, string agentId)
        {
            if (string.IsNullOrEmpty(folderId))
                throw new ArgumentException("folderId cannot be null nor empty", "folderId");

            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("name cannot be null nor empty", "name");

            if (ArrayUtilities.IsEmpty(wsdlFile))
                throw new ArgumentException("wsdlFile cannot be null nor empty", "wsdlFile");

            if (string.IsNullOrEmpty(url))
                throw new ArgumentException("url cannot be null nor empty", "url");

            this.EntityFolderID = folderId;
            this.EntityName = name;
            this.wsdlFile = wsdlFile;
            this.url = url;
            this.shareSession = shareSession;
            this.sourceType = WsdlSourceType.File;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the WSDL file.
        /// </summary>
        /// <value>The WSDL XMLSchemaCodeFile.</value>
        [ExcludeInDescription]
        public byte[] WsdlFile
        {
            get { return this.wsdlFile; }
            set { this.wsdlFile = value; }
        }

        /// <summary>
        /// Gets or sets the WSDL URL.
        /// </summary>
        /// <value>The WSDL URL.</value>
        public string WsdlUrl
        {
            get { return this.wsdlUrl; }
            set { this.wsdlUrl = value; }
        }

        /// <summary>
        /// Gets or sets the default credentials.
        /// </summary>
        /// <value>The default credentials.</value>
        [DataMember]
        public Credentials DefaultCredentials
        {
            get { return this.credentials; }
            set { this.credentials = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [use creds].
        /// </summary>
        /// <value><c>true</c> if [use creds]; otherwise, <c>false</c>.</value>
        public bool UseCredentials
        {
            get { return useCreds; }
            set { useCreds = value; }
        }

        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        /// <value>The username.</value>
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        public string Password
        {
            // Reads and writes the field that is persisted through EncryptedConverter, not the
            // plain password field; AfterRead copies any older plain value into it.
            get { return this.encryptedPassword; }
            set { this.encryptedPassword = value; }
        }

        /// <summary>
        /// Gets or sets the web service URL.
        /// </summary>
        /// <value>The URL.</value>
        public string Url
        {
            get { return this.url; }
            set { this.url = value; }
        }

        /// <summary>
        /// The source type of the WSDL
        /// </summary>
        public WsdlSourceType SourceType
        {
            // ReGenerate uses this value to decide whether it writes WsdlFile to disk or passes
            // WsdlUrl straight to the tool.
            get { return this.sourceType; }
            set { this.sourceType = value; }
        }

        public bool ShareSession
        {
            get { return this.shareSession; }
            set { this.shareSession = value; }
        }

        [DataMember]
        [PropertyHidden]
        public string Id { get => this.id; internal set { } }

        public string ClientClassName
        {
            // Holds the full type name that ReGenerate finds; it stays empty until a regeneration
            // has succeeded.
            get => clientClassName;
            set => clientClassName = value;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Regenerates the client and its data types from the WSDL, replacing the contents of the
        /// code bucket. Any failure is logged and thrown again as a BusinessRuleException, and the
        /// temporary folder is removed in every case.
        /// </summary>
        public void ReGenerate()
        {
            // A fresh GUID-named folder under the system temp path keeps concurrent runs from
            // overwriting each other's reference.wsdl and reference.cs.
            DirectoryInfo tempDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Decisions", Guid.NewGuid().ToString()));

            string wsdlFileUrl;
            if (this.SourceType == WsdlSourceType.File)
            {
                //Write the local WSDL copy to a file
                var wsdlPath = Path.Combine(tempDirectory.FullName, "reference.wsdl");
                using (FileStream fs = File.Create(wsdlPath))
                {
                    fs.Write(this.WsdlFile);
                }

                // The tool is given a file URI to the temporary copy, so both source types reach
                // it as one URL string.
                wsdlFileUrl = new Uri(wsdlPath).AbsoluteUri;
            }
            else
            {
                wsdlFileUrl = this.wsdlUrl;
            }

            try
            {
                // Import the client code using the new dotnet-svcutil global tool from
                // https://github.com/dotnet/wcf/blob/master/src/dotnet-svcutil/dotnet-svcutil-lib/README.md
                // https://www.nuget.org/packages/dotnet-svcutil/

                string referenceName = StringUtils.StripInvalidCharactersFromLanguageName(this.EntityName);
                // Prefixes referenceName with a fixed namespace; the later search for the client
                // class matches types against this exact string.
                string serviceNamespace = "Decisions.WebServices.Clients." + referenceName;

                string dotnetSvcUtilToolPath = Path.Combine(BaseDirectoryConstant.BaseDirectory, "Tools", "Unpacked", "Dotnet-SvcUtil");
                string dotnetSvcUtilDllPath = Path.Combine(dotnetSvcUtilToolPath, "dotnet-svcutil.dll");
                // The tool is unpacked again from Tools/dotnet-svcutil.zip whenever either the
                // folder or the dll is missing. Any partial folder is deleted first, so the unzip
                // always starts empty.
                if (!Directory.Exists(dotnetSvcUtilToolPath) || !File.Exists(dotnetSvcUtilDllPath))
                {
                    string zipPath = Path.Combine(BaseDirectoryConstant.BaseDirectory, "Tools", "dotnet-svcutil.zip");
                    if (!File.Exists(zipPath))
                    {
                        throw new InvalidOperationException($"Svcutil tool archive not found!");
                    }

                    if (Directory.Exists(dotnetSvcUtilToolPath))
                    {
                        Directory.Delete(dotnetSvcUtilToolPath, true);
                    }
                    Directory.CreateDirectory(dotnetSvcUtilToolPath);
                    
                    var zipFile = new FileInfo(zipPath);
                    var zipDestinationDirectory = new DirectoryInfo(dotnetSvcUtilToolPath);
                    ZipUtilities.UnzipFile(zipFile, zipDestinationDirectory);
                }

                // Checks again after unpacking, because the archive may not contain
                // dotnet-svcutil.dll at the expected path.
                if (!File.Exists(dotnetSvcUtilDllPath))
                {
                    throw new InvalidOperationException($"Svcutil tool not found!");
                }

                Process process = new Process();
                process.StartInfo.FileName = "dotnet";
                // Each item goes in as a separate ArgumentList entry, so paths that contain spaces
                // need no manual quoting. The "-n *,ns" mapping puts every generated type into
                // serviceNamespace.
                foreach (string argument in new[]
                {
                    dotnetSvcUtilDllPath,
                    "-n", $"*,{serviceNamespace}", // to change namespaces for external wsdl
                    "-syn", // to not create system.web.services need this when we use external wsdl
                    "-d", tempDirectory.FullName,
                    "-o", "reference.cs",
                    wsdlFileUrl
                })
                {
                    process.StartInfo.ArgumentList.Add(argument);
                }
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;

                // The line buffers are reset on every run and shared by the two handlers, which is
                // why they are fields rather than locals.
                outputStrings = new List<string>();
                errorStrings = new List<string>();

                process.Start();
#pragma warning disable CS8622
                // Attaching the handlers after Start loses no lines, because the events fire only
                // once BeginOutputReadLine and BeginErrorReadLine have been called.
                process.OutputDataReceived += CreateOutputHandler();
                process.ErrorDataReceived += CreateOutputHandler(true);
#pragma warning restore CS8622

                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                // Waits at most 300000 ms, which is five minutes. On timeout the output collected
                // so far is attached as the inner exception, under the same lock that the handlers
                // use.
                if (!process.WaitForExit(300000))
                {
                    lock (outputStrings)
                    {
                        string output = string.Join(Environment.NewLine, outputStrings);
                        throw new InvalidOperationException("Process did not complete within the allotted time", new Exception(output));
                    }
                }
                // Any stderr line with visible text fails the run. Null or whitespace-only lines,
                // such as the end-of-stream event, are trimmed away and do not count.
                if (errorStrings.Count > 0)
                {
                    string error = string.Join(Environment.NewLine, errorStrings);
                    if (!string.IsNullOrEmpty(error.Trim()))
                    {
                        throw new InvalidOperationException("Error running svcutil tool.", new Exception(error));
                    }
                }

                FileInfo agentReferenceFile =
                    new FileInfo(Path.Combine(tempDirectory.FullName, "reference.cs"));

                if (agentReferenceFile.Exists)
                {
                    // The bucket name is derived from the stripped referenceName, and the whole
                    // bucket is overwritten with the single generated file and no extra assembly
                    // references.
                    string bucketName = ExternalWebServiceHelper.GetCodeBucketName(referenceName);

                    var webServiceClientCode = WebServiceClientGenerator.ProcessGeneratedFile(agentReferenceFile);
                    var clientAndDataTypesCodeFile = new FileData("ClientAndDataTypes.cs", Encoding.UTF8.GetBytes(webServiceClientCode.Code));

                    var assemblyReferences = new AbstractAssemblyReference[0];

                    try
                    {
                        // The flag is raised only around the bucket update and build. The inner
                        // finally lowers it again even when compilation or the type search throws.
                        CodeBucketHelper.ForceCompileAndLoadAssemblyInSync = true;
                        CodeBucketService.Instance.AddOrUpdateCodeBucket(
                            UserContextHolder.GetCurrent(), bucketName, new FileData[]
                                {clientAndDataTypesCodeFile}, assemblyReferences, BucketUpdateType.Override);

                        CodeBucketHelper.BuildAndCompileAllCodeBuckets();

                        if (TypeUtilities.CurrentGeneratedAssembly != null)
                        {
                            // Find the client class by searching public types in the namespace we created earlier
                            var clientBaseType = typeof(ClientBase<>);
                            // Takes the first type in serviceNamespace whose base type is a
                            // constructed ClientBase<T>; types with no base type or a non-generic
                            // base are skipped.
                            var foundType = TypeUtilities.GetAllTypes(TypeUtilities.CurrentGeneratedAssembly)
                                .Where(t => t.Namespace == serviceNamespace)
                                .FirstOrDefault(t => t.BaseType != null && t.BaseType.IsConstructedGenericType &&
                                            t.BaseType.GetGenericTypeDefinition() == clientBaseType);
                            if (foundType != null)
                                ClientClassName = foundType.FullName;
                        }

                        // If no type was found, ClientClassName keeps its earlier value, and only
                        // an empty or whitespace value stops the method before the data types are
                        // registered.
                        if (string.IsNullOrWhiteSpace(ClientClassName))
                            throw new LoggedException($"Client class name not found for service '{this.EntityName}'.");

                        log.Debug($"registering datatypes");
                        ExternalWebServiceHelper.RegisterWebServiceTypes(referenceName);
                    }
                    finally
                    {
                        CodeBucketHelper.ForceCompileAndLoadAssemblyInSync = false;
                    }
                }
                else
                {
                    throw new InvalidOperationException("Running dotnet-svcutil didn't produce the expected output.");
                }
            }
            catch (Exception e)
            {
                log.Error(e);
                throw new BusinessRuleException("Error generating web service code.", e);
            }
            finally
            {
                // Errors while deleting the temporary folder are swallowed, so they never replace
                // the exception from the main block.
                if (tempDirectory.Exists)
                {
                    try
                    {
                        tempDirectory.Delete(true);
                    }
                    catch { }
                }
            }
        }

        private List<string> outputStrings;
        private List<string> errorStrings;
        /// <summary>
        /// Returns a handler that appends every received line to outputStrings and, for stderr,
        /// also to errorStrings. Both lists are guarded by a lock on outputStrings, because the
        /// events arrive on other threads.
        /// </summary>
        private DataReceivedEventHandler CreateOutputHandler(bool isError = false)
        {
            return (sender, e) =>
            {
                lock (this.outputStrings)
                {
                    this.outputStrings.Add(e.Data);
                    if (isError)
                    {
                        this.errorStrings.Add(e.Data);
                    }
                }
            };
        }




        #endregion

        #region Actions

        /// <summary>
        /// Offers three actions: regenerate through the service, edit this reference, and copy it.
        /// The copy action builds its copy with GetCopyForEditing and saves it with
        /// SaveNewWebServiceReference.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new List<BaseActionType>
            {
                new SimpleAction("Regenerate", "Regenerates client and datatypes against wsdl.",
                    new InvokeServiceMethod(ExternalServiceReferenceService.Instance.RegenerateWebServiceReference)),
                new EditExternalWebServiceReferenceAction("Edit WebService Reference", "Edit WebService webservice", null, "Edit ExternalWebServiceReference", this.EntityFolderID, this.Id)
                {
                    AllowGroupActions = false
                },
                new EditObjectAction(typeof(ExternalWebServiceReference), "Copy WebService Reference", "", "", "Edit WebService Reference", GetCopyForEditing, SaveNewWebServiceReference){
                    Order = 2
                },
            }.ToArray();
        }

        /// <summary>
        /// Copies the settings into a new entity named "Copy of " plus this name. The id is not
        /// copied, and DefaultCredentials is rebuilt as a new Credentials object instead of being
        /// shared.
        /// </summary>
        private ExternalWebServiceReference GetCopyForEditing()
        {
            ExternalWebServiceReference ws = new ExternalWebServiceReference()
            {
                ClientClassName = ClientClassName,
                EntityName = "Copy of " + this.EntityName,
                EntityFolderID = this.EntityFolderID,
                EntityDescription = this.EntityDescription,
                Password = this.Password,
                ShareSession = this.ShareSession,
                SourceType = this.SourceType,
                Url = this.Url,
                UserName = this.UserName,
                WsdlUrl = this.WsdlUrl,
                WsdlFile = this.WsdlFile,
                UseCredentials = this.UseCredentials,
            };
            if (this.DefaultCredentials != null)
            {
                ws.DefaultCredentials = new Credentials(this.DefaultCredentials.UserName, this.DefaultCredentials.Password);
            }
            return ws;
        }

        /// <summary>
        /// Stores the edited object only when it is an ExternalWebServiceReference; any other
        /// object, or null, is ignored.
        /// </summary>
        private void SaveNewWebServiceReference(AbstractUserContext userContext, object obj)
        {
            (obj as ExternalWebServiceReference)?.Store();
        }

        #endregion
        
        /// <summary>
        /// Runs after the entity is loaded. A value that is only in the plain password field moves
        /// into encryptedPassword and the plain field is cleared. DefaultCredentials, which has no
        /// ORM field, is then rebuilt from userName and encryptedPassword, or set to null when
        /// UseCredentials is off.
        /// </summary>
        public override void AfterRead()
        {
            base.AfterRead();

            if (String.IsNullOrEmpty(this.encryptedPassword) && !String.IsNullOrEmpty(this.password))
            {
                this.encryptedPassword = this.password;
                this.password = null;
            }

            this.DefaultCredentials = this.UseCredentials ? new Credentials(this.userName, this.encryptedPassword) : null;
        }
        /// <summary>
        /// Reports a fatal issue when stripping invalid variable-name characters changes the name's
        /// length. For example, a 10-character name that loses one character becomes 9 and is
        /// flagged. A null or empty name produces no issue.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            if (!String.IsNullOrEmpty(this.EntityName))
            {
                if (StringUtils.StripInvalidCharactersFromVariableName(this.EntityName).Length != this.EntityName.Length)
                {
                    issues.Add(new ValidationIssue(null, "You may only use letters and numbers in a service name.", "You may only use letters and numbers in a service name.", BreakLevel.Fatal, "EntityName"));
                }
            }

            return issues.ToArray();
        }

        [ORMPrimaryKeyField]
        [WritableValue]
        private string id;

        [ORMField]
        [WritableValue]
        private string wsdlUrl;
        [ORMField]
        [WritableValue]
        private string url;

        [ORMField]
        [WritableValue]
        private bool shareSession;

        /// <summary>
        /// Not an ORM field, so it is never persisted; AfterRead recreates it after each load.
        /// </summary>
        private Credentials credentials;

        [ORMField]
        [WritableValue]
        private bool useCreds;

        [ORMField]
        [WritableValue]
        private string userName;

        [ORMField]
        [WritableValue]
        private string password;

        [ORMField(typeof(EncryptedConverter))]
        [WritableValue]
        private string encryptedPassword;

        [ORMField]
        [WritableValue]
        private string clientClassName;

        [ORMField]
        [WritableValue]
        private byte[] wsdlFile;

        [ORMField(typeof(EnumFieldConverter))]
        [WritableValue]
        private WsdlSourceType sourceType;

        /// <summary>
        /// Regenerates the client code after an import. Failures are only logged, so a reference
        /// whose WSDL cannot be reached still finishes importing.
        /// </summary>
        public void ImportEntityCompleted()
        {
            try
            {
                ReGenerate();
            }
            catch (Exception e)
            {
                log.Error(e, "External Web Service Regeernation Failed. URL: '" + this.WsdlUrl + "' is not reachable");
            }
        }

        public void CheckBeforeImport()
        {
            
        }

        /// <summary>
        /// Removes the code bucket registration, deletes the bucket itself if it still exists, and
        /// only then runs the base delete logic.
        /// </summary>
        public override void BeforeDelete()
        {
            CodeBucketHelper.RemoveCodeBucketWithId(ExternalWebServiceHelper.GetCodeBucketName(this.EntityName), this.EntityName);

            // clear generated source codes
            var currentBucket = CodeBucketService.Instance.GetCodeBucket(UserContextHolder.GetCurrent(),ExternalWebServiceHelper.GetCodeBucketName(this.EntityName));
            currentBucket?.Delete();

            base.BeforeDelete();
        }

        public override int GetImportOrder()
        {
            return 250;
        }
    }

    [DataContract]
    public class WebServiceWSDLResult
    {
        [DataMember] public string ServiceDescription { get; set; }
        [DataMember] public string[] XmlSchemas { get; set; }
        [DataMember] public string[] ImportServiceDescriptions { get; set; }
    }

    public static class WebServiceClientGenerator
    {
        private static Log log = new Log("Utilities");

        public class WebServiceClientCode {
            private string code;
            public string ClientClassName { get; set; }
            public string Code { get => this.code; set => this.code = value; }
        }

        /// <summary>
        /// Returns null when the file is null or does not exist; otherwise it reads the whole file
        /// as text into Code. ClientClassName is left unset.
        /// </summary>
        public static WebServiceClientCode ProcessGeneratedFile(FileInfo reference)
        {
            if (reference == null)
                return null;

            if (!reference.Exists)
                return null;

            // Load code
            WebServiceClientCode clientCode = new WebServiceClientCode();
            
            // Load the file contents into a string
            using (StreamReader streamReader = reference.OpenText())
            {
                clientCode.Code = streamReader.ReadToEnd();
            }
            
            return clientCode;
        }
    }
}
