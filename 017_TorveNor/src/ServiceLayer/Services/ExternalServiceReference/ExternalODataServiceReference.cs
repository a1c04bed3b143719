/*
 * Persists a reference to an external OData service: its URL, the metadata fetched from it, and
 * the bytes of an assembly generated from that metadata. ReGenerate fetches metadata, turns it
 * into code and a compiled assembly in the temp folder, installs that at GeneratedAssemblyPath
 * through FinishInstall, registers the entity types it contains under a data-structures folder,
 * and then stores the entity. The duringImport flag, set only by ImportEntityCompleted, lets a
 * failed generation fall back to reinstalling the stored assembly bytes. An import failure is
 * logged and turned into a high-priority assignment for the administrators group. BeforeSave
 * normalizes the URL and derives the step category, and AfterDelete unloads the installed file and
 * moves it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Accounts;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
    [Writable]
    [ORMEntity]
    [Exportable]
    public class ExternalODataServiceReference : AbstractFolderEntity, IImportable, IValidationSource
    {
        /// <summary>
        /// Removes every "$metadata" occurrence from Url, so "svc/$metadata" becomes "svc/". It
        /// also overwrites stepCategory on each save, so a value set through StepCategory is
        /// replaced by "Dynamics AX" for DynamicsAX services and by "OData" for any other type.
        /// </summary>
        public override void BeforeSave()
        {
            base.BeforeSave();
            if (!string.IsNullOrEmpty(Url) && Url.Contains("$metadata"))
            {
                Url = Url.Replace("$metadata", "");
            }
            if (serviceType == ODataServiceType.DynamicsAX)
            {
                stepCategory = "Dynamics AX";
            }
            else
            {
                stepCategory = "OData";
            }
        }

        /// <summary>
        /// Only portal administrators or administrators receive actions; everyone else gets an
        /// empty array. The two edit actions differ in their labels, the "Advanced" group and the
        /// final true flag. The copy action pairs GetCopyForEditing with
        /// SaveNewWebServiceReference.
        /// </summary>
        public override TorveNor.ServiceLayer.Actions.BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actionList = new List<BaseActionType>();
            Account account = userContext.GetAccount();
            if (account.GetUserRights<PortalAdministratorModuleRight>() != null || account.IsAdministrator())
            {

                actionList.Add(new SimpleAction("Regenerate OData Service Reference", null, this.ReGenerate));

                actionList.Add(new EditExternalODataServiceReferenceAction("Edit OData Service Reference", "Edit OData Service", null, "Edit ExternalODataServiceReference", EntityFolderID, ID, false) { AllowGroupActions = false });
                actionList.Add(new EditExternalODataServiceReferenceAction("Edit Service Config (Without Regenerate)", "Edit OData Service (Without Regenerate)", "Advanced", "Edit ExternalODataServiceReference", EntityFolderID, ID, true) { AllowGroupActions = false });
                actionList.Add(new EditObjectAction(typeof(ExternalODataServiceReference), "Copy OData Service Reference", "", "", "Edit OData Service Reference", this.GetCopyForEditing, this.SaveNewWebServiceReference) { Order = 4 });
                return actionList.ToArray();
            }
            return actionList.ToArray();
        }

        /// <summary>
        /// Copies configuration and the stored metadata but not ID or generatedAssemblyData, which
        /// has no public setter. The copy therefore starts with no assembly bytes, and its name
        /// gains the prefix "Copy of ".
        /// </summary>
        private ExternalODataServiceReference GetCopyForEditing()
        {
            ExternalODataServiceReference ret = new ExternalODataServiceReference
            {
                AlwaysCrossCompany = this.AlwaysCrossCompany,
                EntityName = "Copy of " + EntityName,
                EntityFolderID = EntityFolderID,
                EntityDescription = EntityDescription,
                MetadataContent = MetadataContent,
                ServiceType = this.ServiceType,
                StepCategory = this.StepCategory,
                TokenId = this.TokenId,
                Url = this.Url
            };

            return ret;
        }

        /// <summary>
        /// Only an ExternalODataServiceReference is stored; any other object, or null, is ignored
        /// without error.
        /// </summary>
        private void SaveNewWebServiceReference(AbstractUserContext userContext, object obj)
        {
            (obj as ExternalODataServiceReference)?.Store();
        }

        private readonly Log log = new Log("Service Layer (OData)");

        [WritableValue]
        [ORMPrimaryKeyField]
        private string id;
        [PropertyHidden]
        public string ID
        {
            get { return id; }
            set { id = value; }
        }

        [WritableValue]
        [ORMField]
        private string url;
        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        [WritableValue]
        [ORMField]
        private string tokenId;
        public string TokenId
        {
            get { return tokenId; }
            set { tokenId = value; }
        }

        [WritableValue]
        [ORMField]
        private ODataServiceType serviceType;
        public ODataServiceType ServiceType
        {
            get { return serviceType; }
            set { serviceType = value; }
        }

        [WritableValue]
        [ORMField]
        private bool alwaysCrossCompany;
        public bool AlwaysCrossCompany
        {
            get { return alwaysCrossCompany; }
            set { alwaysCrossCompany = value; }
        }

        [WritableValue]
        [ORMField]
        private string stepCategory = "OData";
        [PropertyHidden]
        public string StepCategory
        {
            get { return stepCategory; }
            set { stepCategory = value; }
        }

        /// <summary>
        /// Has only a public getter. FinishInstall fills it from the installed file, and it is
        /// persisted so that ReGenerate can reinstall it during import when generation fails.
        /// </summary>
        [ORMField]
        [WritableValue]
        private byte[] generatedAssemblyData;

        [ExcludeInDescription]
        public byte[] GeneratedAssemblyData
        {
            get { return generatedAssemblyData; }
        }

        [ORMField(typeof(TextFieldConverter))]
        [WritableValue]
        private string metadataContent;
        [PropertyHidden]
        public string MetadataContent
        {
            get { return metadataContent; }
            set { metadataContent = value; }
        }

        /// <summary>
        /// Also serves as the key into ODataUtility.ODataAssemblyCache. For EntityName "Sales" it
        /// is the instance's external-services folder combined with "Sales", plus ".dll". It
        /// returns null when EntityName is null.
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

        /// <summary>
        /// Never loads anything itself: it only looks the path up in the shared cache. It throws
        /// when the name is missing or when no assembly has been cached under that path.
        /// </summary>
        internal Assembly GetAssembly()
        {
            if (string.IsNullOrEmpty(GeneratedAssemblyPath))
            {
                throw new LoggedException("No assembly path for " + EntityName);
            }

            Assembly assembly;
            if (!ODataUtility.ODataAssemblyCache.TryGetValue(GeneratedAssemblyPath, out assembly))
            {
                throw new LoggedException("No assembly loaded for " + EntityName);
            }

            return assembly;
        }

        public ExternalODataServiceReference()
        {
        }

        /// <summary>
        /// Rejects null or empty arguments. The URL goes straight into the field and is kept as
        /// given until BeforeSave strips "$metadata".
        /// </summary>
        public ExternalODataServiceReference(string folderId, string name, string metadataUrl)
        {
            if (string.IsNullOrEmpty(folderId))
            {
                throw new ArgumentException("folderId cannot be null nor empty", nameof(folderId));
            }
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("name cannot be null nor empty", nameof(name));
            }
            if (string.IsNullOrEmpty(metadataUrl))
            {
                throw new ArgumentException("metadataUrl cannot be null nor empty", nameof(metadataUrl));
            }

            EntityFolderID = folderId;
            EntityName = name;
            url = metadataUrl;
        }

        /// <summary>
        /// Steps run in a fixed order: validate, fetch metadata, generate and install, and finally
        /// Store. An exception at any earlier step skips Store, so nothing new is persisted.
        /// </summary>
        public void ReGenerate()
        {
            if (string.IsNullOrEmpty(EntityName))
            {
                throw new LoggedException("EntityName cannot be null nor empty");
            }
            if (Url == null)
            {
                throw new LoggedException("Url cannot be null");
            }

            string newMetadataContent;
            try
            {
                // Any failure here, including the empty-metadata exception thrown just below,
                // lands in the catch. That catch falls back to the stored metadata if there is
                // any.
                newMetadataContent = ODataUtility.FetchMetadata(url);
                if (string.IsNullOrEmpty(newMetadataContent))
                {
                    throw new LoggedException("Metadata for '" + EntityName + "' was retrieved but is empty");
                }
            }
            catch
            {
                // If fetch fails but we already have metadata, use old one
                if (!string.IsNullOrEmpty(metadataContent))
                {
                    newMetadataContent = metadataContent;
                }
                else
                {
                    throw;
                }
            }

            // Generation reads metadataContent, so the chosen metadata has to be in place before
            // GenerateAndInstall runs.
            metadataContent = newMetadataContent;

            // If new generation fails and we're importing, install the old generated one instead.
            try
            {
                GenerateAndInstall();
            }
            catch
            {
                // The fallback applies only during import, and only when assembly bytes were
                // stored earlier. In every other case the generation error propagates.
                if (duringImport && generatedAssemblyData != null && generatedAssemblyData.Length > 0)
                {
                    InstallOldAssembly();
                }
                else
                {
                    throw;
                }
            }

            // Persists the new metadata together with the assembly bytes that FinishInstall read
            // back.
            Store();
        }

        /// <summary>
        /// The temp file name depends only on EntityName, so references sharing a name share both
        /// the temp path and the installed path.
        /// </summary>
        private void GenerateAndInstall()
        {
            string tempPath = Path.Combine(Path.GetTempPath(), EntityName + ".dll");

            // The previously installed assembly is unloaded, after the library type cache is
            // cleared, before a new one is built for the same path.
            if (ODataUtility.ODataAssemblyCache.ContainsKey(GeneratedAssemblyPath))
            {
                ODataUtility.ClearTypeCacheInLib();
                AssemblyHandling.UnLoadAssembly(ODataUtility.ODataAssemblyCache[GeneratedAssemblyPath]);
            }

            log.Debug("Generating assembly for " + EntityName);
            GenerateAssembly(tempPath);

            FinishInstall(tempPath);
        }

        /// <summary>
        /// Follows the same unload and install sequence as GenerateAndInstall. The difference is
        /// that it writes the stored generatedAssemblyData bytes to the temp file instead of
        /// compiling.
        /// </summary>
        private void InstallOldAssembly()
        {
            string tempPath = Path.Combine(Path.GetTempPath(), EntityName + ".dll");

            if (ODataUtility.ODataAssemblyCache.ContainsKey(GeneratedAssemblyPath))
            {
                ODataUtility.ClearTypeCacheInLib();
                AssemblyHandling.UnLoadAssembly(ODataUtility.ODataAssemblyCache[GeneratedAssemblyPath]);
            }

            log.Debug("Writing assembly for " + EntityName);
            File.WriteAllBytes(tempPath, generatedAssemblyData);

            FinishInstall(tempPath);
        }

        private void FinishInstall(string tempPath)
        {
            log.Debug("Installing assembly for " + EntityName);
            Assembly generatedAssembly = ODataGenerator.InstallODataAssembly(tempPath, GeneratedAssemblyPath);
            // The bytes are read back before the null check below. As a result,
            // generatedAssemblyData is refreshed from the installed file even when this call then
            // throws because loading failed.
            generatedAssemblyData = File.ReadAllBytes(GeneratedAssemblyPath);

            if (generatedAssembly != null)
            {
                CompleteRegistration(generatedAssembly);
            }
            else
            {
                throw new LoggedException("could not load generated assembly " + GeneratedAssemblyPath);
            }
        }

        /// <summary>
        /// Generates source code from the current metadata, using EntityName, and compiles it to
        /// the given temp path.
        /// </summary>
        private void GenerateAssembly(string path)
        {
            string code = ODataUtility.GenerateCode(metadataContent, EntityName);
            ODataGenerator.GenerateODataServiceAssembly(path, code);
        }

        private void CompleteRegistration(Assembly generatedAssembly)
        {
            // Creates or reuses "External OData Services/<EntityName>" under the data structures
            // folder, using a system user context.
            string serviceFolder = FolderService.CreateSubPath(new SystemUserContext(), "DATA STRUCTURES FOLDER", "External OData Services" + "/" + EntityName);

            Type[] entityTypes = ODataUtility.FindEntityTypesInAssembly(generatedAssembly);
            // Each entity type found in the assembly is registered into that service folder.
            foreach (Type type in entityTypes)
            {
                ServiceTypeRegistrator.RegisterDataType(type, serviceFolder);
            }
        }

        public override void AfterDelete()
        {
            base.AfterDelete();

            // Loads the installed file directly to obtain an Assembly handle for unloading, rather
            // than looking it up in the cache. The file is then moved away.
            if (GeneratedAssemblyPath != null && File.Exists(GeneratedAssemblyPath))
            {
                Assembly assemblyToUnload = Assembly.LoadFile(GeneratedAssemblyPath);
                if (assemblyToUnload != null)
                {
                    AssemblyHandling.UnLoadAssembly(assemblyToUnload);
                }
                AssemblyHandling.MoveFile(GeneratedAssemblyPath);
            }
        }

        /// <summary>
        /// True only while ImportEntityCompleted runs ReGenerate, and reset in its finally block.
        /// ReGenerate reads it to decide whether to reinstall stored assembly bytes.
        /// </summary>
        bool duringImport = false;

        /// <summary>
        /// Never throws. Any ReGenerate error is logged as a warning and reported through a
        /// high-priority to-do assignment.
        /// </summary>
        public void ImportEntityCompleted()
        {
            try
            {
                duringImport = true;
                ReGenerate();
            }
            catch (Exception ex)
            {
                log.Warn(ex, "Error Generating References for " + EntityName);

                Assignment assignment = new Assignment
                {
                    EntityName = "External OData Service " + EntityName + " import issues",
                    EntityDescription = "<p><span>External OData Service '" + EntityName + "' has been partially imported. Please check logs for further details. </span></p>",
                    StartDate = DateUtilities.Now(),
                    Priority = "High",
                    Handler = new ToDoAssignmentHandler()
                };
                // The assignment is saved first, because the next call attaches it to the
                // administrators group by its AssignmentId.
                AssignmentService.Instance.Save(new SystemUserContext(), assignment);
                AssignmentService.Instance.AddAssignmentForGroup(new SystemUserContext(), assignment.AssignmentId, "ADMINISTRATORS GROUP", GroupIdentifierType.GroupID);
            }
            finally
            {
                duringImport = false;
            }
        }

        /// <summary>
        /// Performs no checks before import.
        /// </summary>
        public void CheckBeforeImport()
        {
        }

        /// <summary>
        /// A name fails validation when stripping invalid variable-name characters changes its
        /// length. For example, if a space in "My Service" is stripped, 10 characters become 9 and
        /// a Fatal issue results. Null or empty names produce no issue.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (!string.IsNullOrEmpty(EntityName) && StringUtils.StripInvalidCharactersFromVariableName(EntityName).Length != EntityName.Length)
            {
                issues.Add(new ValidationIssue(null,
                    "You may only use letters and numbers in a service name.",
                    "You may only use letters and numbers in a service name.",
                    BreakLevel.Fatal,
                    nameof(EntityName)));
            }
            return issues.ToArray();
        }
    }

}
