/*
 * Builds, downloads, lists and validates deployment images, which are zip archives holding a
 * server's module packages, instance assemblies, exported entities, styles, web.config and a JSON
 * manifest. CreateDeploymentImage stores a record and calls BuildDeploymentImagePackage. That
 * method marks the record as building around CreateDeploymentImageZipFile, which stages everything
 * in a timestamped temp folder, exports entities through ExportInstanceEntities and its helpers,
 * then zips the folder and deletes it. The export helpers share one dictionary of written entity
 * IDs and one of failed IDs, so an entity reached by several routes is written once.
 * ValidateDeploymentImage unzips a stored image, loads its assemblies, and returns missing types,
 * modules, assemblies and dependencies as text lines.
 */
using TorveNor.Data.ORMapper;
using System;
using System.Collections.Generic;
using TorveNor.Utilities;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using TorveNor.Data.DataTypes;
using Decisions.Logging;
using TorveNor.Design;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Modules;
using TorveNor.ServiceLayer.Services.Support;
using TorveNor.ServiceLayer.Utilities;
using Newtonsoft.Json;

using Serilog;
using Serilog.Events;
using RenroNix;

namespace TorveNor.ServiceLayer.Services.DeploymentImage
{
	#region Base Deployment Image Service

	/// <summary>
	/// Provides access to all existing Deployment Image Service functionality
	/// </summary>
	[AutoRegisterService("DeploymentImageService", typeof(IDeploymentImageService))]
    [RegisterUser]
    public class BaseDeploymentImageService : AuthenticatedService, IDeploymentImageService
	{
        /// <summary>
        /// Named logger shared by every instance of the service.
        /// </summary>
        private static Log log = new Log("DeploymentImageService");

		/// <summary>
		/// Default Constructor
		/// </summary>
		public BaseDeploymentImageService(){}

		/// <summary>
		/// A reference to this service that automatically registers it if it hasn't already been registered.
		/// </summary>
		public static IDeploymentImageService Instance
		{
			get
			{
				// Registers a new instance only on the first read. After that it always returns
				// whatever ServicesHolder holds, so an implementation registered earlier under
				// this interface is returned instead of this class.
				if(!ServicesHolder.ContainsService(typeof(IDeploymentImageService)))
				{
					ServicesHolder.RegisterService(typeof(IDeploymentImageService), new BaseDeploymentImageService());
				}
				return ServicesHolder.GetService<IDeploymentImageService>();
			}
		}

        #region IDeploymentImageService Implementation

        /// <summary>
        /// Creates the deployment image record in the database and creates the package
        /// </summary>
        /// <param name="context"></param>
        /// <param name="name"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        public DeploymentImage CreateDeploymentImage(AbstractUserContext context, String name, String description)
        {
            // The record is stored before the package is built because the build fetches it again
            // by ID. Store assigns the ID passed on below.
            DeploymentImage depImage = new DeploymentImage()
            {
                EntityName = name,
                EntityDescription = description
            };

            TorveNor.Data.ORMapper.ORM<DeploymentImage> depImageORM = new ORM<DeploymentImage>();
            depImageORM.Store(depImage);

            // A failed build surfaces here as a BusinessRuleException. The stored record stays in
            // the database with IsBuilding reset and no FileName.
            this.BuildDeploymentImagePackage(context, depImage.ID);

            // The returned object is the one created above. The build works on the copy it fetched
            // by ID.
            return depImage;
        }

        /// <summary>
        /// Builds the deployment image package.  File will be saved locally on the server and the filename stored
        /// on the deployment image object.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="deploymentImageId"></param>
        /// <returns></returns>
        public FileData BuildDeploymentImagePackage(AbstractUserContext context, String deploymentImageId)
        {
            FileData outputZipData = null;
            
            TorveNor.Data.ORMapper.ORM<DeploymentImage> depImageORM = new ORM<DeploymentImage>();
            DeploymentImage depImage = null;

            try
            {
                // An unknown ID yields null. The throw below is inside the try, so the caller
                // receives the wrapping "Error building deployment image" exception with this one
                // as its inner exception.
                depImage = depImageORM.Fetch(deploymentImageId);

                if (depImage == null)
                    throw new BusinessRuleException("Incorrect Deployment Image ID");

                // IsBuilding is persisted before the slow build starts, so ValidateDeploymentImage
                // can refuse to work on an image that is still being assembled.
                depImage.IsBuilding = true;
                depImageORM.Store(depImage);

                outputZipData = this.CreateDeploymentImageZipFile(context, depImage);

                // DownloadDeploymentImage and ValidateDeploymentImage later combine this value
                // with the Deployment_Images export directory to find the archive.
                depImage.FileName = outputZipData.FileName;
                depImage.IsBuilding = false;
                depImageORM.Store(depImage);
            }
            catch (Exception ex)
            {
                // depImage is null only when the fetch failed or found nothing. Otherwise the flag
                // is cleared so the record is not left marked as building after a failure.
                if (depImage != null)
                {
                    depImage.IsBuilding = false;
                    depImageORM.Store(depImage);
                }
                // Every failure, including an unknown ID, leaves this method as a
                // BusinessRuleException.
                throw new BusinessRuleException("Error building deployment image", ex);
            }


            return outputZipData;
        }
        
        /// <summary>
        /// Returns the complete zip package of deployment image
        /// </summary>
        /// <param name="context"></param>
        /// <param name="depImage"></param>
        /// <returns></returns>
        protected FileData CreateDeploymentImageZipFile(AbstractUserContext context, DeploymentImage depImage)
        {
            // Setup directories and file paths
            var exportDir = Path.Combine(ExportDescription.GetLocalExportDirectoryBase().FullName, "Deployment_Images");

            // Layout under the export base is Deployment_Images for finished archives and
            // Deployment_Images/Temp for per-build work folders.
            if (!Directory.Exists(exportDir))
                Directory.CreateDirectory(exportDir);

            
            var depImageTempDir = Path.Combine(exportDir, "Temp");
            if (!Directory.Exists(depImageTempDir))
                Directory.CreateDirectory(depImageTempDir);

            // The work folder name carries a day, month, year, hour, minute and second stamp,
            // which keeps separate builds apart.
            var tempWorkDir = Path.Combine(depImageTempDir, "Temp-" + DateUtilities.Now().ToString("ddMMyyyy-hhmmss"));
            if (!Directory.Exists(tempWorkDir))
                Directory.CreateDirectory(tempWorkDir);

            // This folder is created before the instance check. The archive therefore always
            // contains Instances/Control, which stays empty when the current instance is not the
            // primary one.
            var instanceWorkDir = Path.Combine(tempWorkDir, "Instances", "Control");
            if (!Directory.Exists(instanceWorkDir))
                Directory.CreateDirectory(instanceWorkDir);

            // Both log files sit inside the work folder, so they end up in the final archive. They
            // are disposed near the end before the folder is deleted.
            ILogger processedLog = new SerilogConfiguration().ConfigureFileSink(Path.Combine(tempWorkDir, "DeploymentImage.processed.log"));
            ILogger errorLog = new SerilogConfiguration().ConfigureFileSink(Path.Combine(tempWorkDir, "DeploymentImage.error.log"));

            // Zip file name will have the name of the image + time stamp for uniqueness
            var zipFileNameNoPath = String.Join("_", (depImage.EntityName ?? String.Empty).Split(Path.GetInvalidFileNameChars()));
            // Invalid file-name characters are replaced by underscores: the name "Sales/Q1" splits
            // at '/' and joins back as "Sales_Q1". A null name gives an empty middle part, as in
            // "deploymentImage--<stamp>.zip".
            var zipFileNameWithPath = Path.Combine(exportDir, "deploymentImage" + "-" + zipFileNameNoPath + "-" + DateUtilities.Now().ToString("ddMMyyyy-hhmmss") + ".zip");

            // This path locates the local module's CoreServicesDlls folder, which goes into the
            // image under its own top-level folder name.
            var localModuleDir = Path.Combine(BaseDirectoryConstant.BaseDirectory, "modules", "Decisions.Local");

            //Add Local Module - the dlls folder
            this.CopyDirectory(Path.Combine(localModuleDir, "CoreServicesDlls"), Path.Combine(tempWorkDir, "Decisions.Local.CoreServicesDlls"));
            // Logged even when the source folder is missing, because CopyDirectory returns quietly
            // in that case.
            processedLog.Write(LogEventLevel.Information, "Added Local module");
            
            // Export each of the instances - Control and others
            var name = Settings.InstanceSettings.AppDomainName;
            // An empty app-domain name or "Primary" means this is the control instance. Any other
            // name is exported under Instances/<name>, with its entities exported before its files
            // are copied.
            if (string.IsNullOrEmpty(name) || name.Equals("Primary"))
            {
                //Control to Instances/Control
                var appDir = Path.Combine(BaseDirectoryConstant.BaseDirectory, "Instances", "Control");
                // Copies assemblies and reference folders, then writes entities to
                // Instances/Control/ImportedObjects through ExportInstanceEntities.
                CopyInstanceContents(appDir, instanceWorkDir, processedLog);
                
                //Export Entities
                ExportInstanceEntities("Control", tempWorkDir, processedLog, errorLog);
            }
            else
            {
                //Export Entities for the instance we're connected to first (since it's probably got the workdir anyways)
                ExportInstanceEntities(name, tempWorkDir, processedLog, errorLog);

                //connected to other, copy this instance to primary
                instanceWorkDir = Path.Combine(tempWorkDir, "Instances", name);
                // The folder may already exist, because ExportInstanceEntities has just created
                // Instances/<name>/ImportedObjects beneath it.
                if (!Directory.Exists(instanceWorkDir))
                    Directory.CreateDirectory(instanceWorkDir);

                //Instance to Instances/<my-folder>
                var appDir = Path.Combine(BaseDirectoryConstant.BaseDirectory, "Instances", name);
                // Copies from the instance's own folder under the base directory into the folder
                // of the same name in the image.
                CopyInstanceContents(appDir, instanceWorkDir, processedLog);
            }

            //modules folder - copy the module packages
            var modules_dest_dir = Path.Combine(tempWorkDir, "Modules");
            // Only module packages are taken from the server's modules folder. Unpacked module
            // folders there are not copied.
            if (!Directory.Exists(modules_dest_dir))
                Directory.CreateDirectory(modules_dest_dir);

            var modules_source_dir = new DirectoryInfo(Path.Combine(BaseDirectoryConstant.BaseDirectory, "modules"));
            // Only top-level *.zip files are matched. Subfolders are not searched.
            var module_files = modules_source_dir.GetFiles("*.zip");
            foreach (FileInfo file in module_files)
            {
                string temppath = Path.Combine(modules_dest_dir, file.Name);
                // Overwriting is allowed, although the destination folder is new for each build.
                file.CopyTo(temppath, true);
                continue;
            }

            // Add LESS files
            var basePath = Path.Combine(BaseDirectoryConstant.BaseDirectory, "wwwroot");
            // The styles folder is zipped into styles.zip inside the work folder, so the final
            // archive holds a nested zip.
            this.CreateZipFile(Path.Combine(tempWorkDir, "styles.zip"), Path.Combine(basePath, "styles"));
            processedLog.Write(LogEventLevel.Information, "LESS files added.");

            // Add the web.config file
            this.CreateZipFile(Path.Combine(tempWorkDir, "web.config.zip"), Path.Combine(BaseDirectoryConstant.BaseDirectory, "web.config"));
            // web.config is likewise stored as its own zip inside the work folder, not as a plain
            // file.
            processedLog.Write(LogEventLevel.Information, "Web.config file added.");

            // Add the manifest file with installed portal and module information
            this.WriteManifestFile(Path.Combine(tempWorkDir, "manifest.json"));
             // The manifest records server details and installed module versions as JSON, produced
             // by WriteManifestFile.
             processedLog.Write(LogEventLevel.Information, "Manifest file written.");

            // Zip the total files and Deployment Image
            CreateZipFile(zipFileNameWithPath, tempWorkDir);

            // The final archive is written to the Deployment_Images folder, outside the work
            // folder, so it survives the delete below. Its bytes are then read back from disk for
            // the caller.
            FileData zipData = FileData.ReadFileData(zipFileNameWithPath);

            // Delete the temp work directory
            (processedLog as IDisposable)?.Dispose();
            (errorLog as IDisposable)?.Dispose();
            // The loggers are disposed first so their log files are closed before the work folder
            // is deleted recursively.
            Directory.Delete(tempWorkDir, true);

            return zipData;
        }

        /// <summary>
        /// Exports all the instance entities, including folders and elements to the passed directory
        /// </summary>
        /// <param name="instanceName"></param>
        /// <param name="workDir"></param>
        private void ExportInstanceEntities(String instanceName, String workDir, ILogger processedLog, ILogger errorLog)
        {
            // Set access to all the things
            var instanceConnectionString = Settings.GetSettings().GetDatabaseConnectionString();

            // Entities always come from the database in the current settings. instanceName only
            // selects the output folder and the log text.
            processedLog.Write(LogEventLevel.Information, "Processing entities for instance " + instanceName);

            // Outputs for the entities
            var exportResourcesDir = Path.Combine(Path.Combine(workDir, "Instances", instanceName), "ImportedObjects");

            if (!Directory.Exists(exportResourcesDir))
                Directory.CreateDirectory(exportResourcesDir);

            // Dictionaries to hold exported and error objects
            Dictionary<String, String> processedResources = new Dictionary<string, string>();
            // processedResources maps an entity ID to the file written for it and is checked
            // before every export. resourcesWithErrors maps an ID to its latest failure. All
            // helpers below share both dictionaries.
            Dictionary<String, Exception> resourcesWithErrors = new Dictionary<string, Exception>();

            // One DynamicORM fetches entities of any type given at run time. The typed ORMs read
            // the header and registration tables.
            DynamicORM orm = new DynamicORM(instanceConnectionString);
            ORM<ModuleResource> ormModuleResources = new ORM<ModuleResource>(instanceConnectionString);

            // Export module entities by project - exclude "Decisions.Platform" and "Decisions.*" projects as those are exported with module dlls
            foreach (var item in ormModuleResources.Fetch(new FieldWhereCondition("module_name", QueryMatchType.DoesNotStartWith, "Decisions.")))
            {
                // Several module resource rows can point at the same entity. Only the first one
                // that writes a file is recorded, and later rows for that ID are skipped.
                if (!processedResources.ContainsKey(item.EntityId))
                {
                    try
                    {
                        // The false argument makes a missing type come back as null, which is
                        // turned into a logged error below rather than skipped.
                        Type type = TypeUtilities.FindTypeByFullName(item.TypeName, false);
                        if (type == null)
                            throw new LoggedException($"type '{item.TypeName}' was not found");

                        // Only ORM entities can be fetched and serialized. Any other type counts
                        // as an error for module resources.
                        if(!typeof(IORMEntity).IsAssignableFrom(type))
                            throw new LoggedException($"type '{type}' is not an IORMEntity");

                        var entity = orm.Fetch(type, item.EntityId) as IORMEntity;
                        if (entity == null)
                            throw new LoggedException($"entity '{item.EntityId}' of type '{item.TypeName}' was not found for project {item.ModuleName}");

                        // When no file is written, the ID goes into neither dictionary, so a later
                        // pass over folders or registrations may try it again.
                        FileInfo newFile = EntitySerializer.ExportOneEntity(entity, exportResourcesDir);
                        if(newFile != null)
                        {
                            processedResources.Add(item.EntityId, newFile.FullName);
                            processedLog.Write(LogEventLevel.Information, $"{item.EntityId} {item.EntityName} [{item.TypeName}]");
                        }
                    }
                    catch (Exception exc)
                    {
                        // The indexer is used instead of Add, so a repeated failure for the same
                        // ID overwrites the entry instead of throwing.
                        resourcesWithErrors[item.EntityId] = exc;
                        // Failures are written at Information level, but to the separate error log
                        // file.
                        errorLog.Write(LogEventLevel.Information, $"[{item.TypeName} {item.EntityId}] {item.EntityName}: {exc.Message}");
                        continue;
                    }
                }
            }
            processedLog.Write(LogEventLevel.Information, "Project entities added.");

            // Type equality decides this. A subclass of one of these behaviour types does not
            // match, and a folder with no behaviour (null from ?.) never matches.
            Type[] folderTypes = { typeof(DesignerProjectFolder), typeof(ComponentsFolder), typeof(TorveNor.Design.AppStoreFolderBehavior) };
            ORM<ElementRegistration> ormElementRegistrations = new ORM<ElementRegistration>(instanceConnectionString);
            ORM<EntityHeaderData> ormEntityHeaderData = new ORM<EntityHeaderData>(instanceConnectionString);
            ORM<TorveNor.ServiceLayer.Services.Folder.Folder> ormFolder = new ORM<TorveNor.ServiceLayer.Services.Folder.Folder>(instanceConnectionString);

            // Export root folders that hold projects, components or app store content
            foreach (TorveNor.ServiceLayer.Services.Folder.Folder folder in ormFolder.Fetch(new ExecuteStoredProcedureWithReturn("GetRootFoldersForAccount", new ProcedureParam("user_id_to_find", new SystemUserContext().GetAccount().AccountID))))
            {
                // Root folders come from a stored procedure run for the system account. Each match
                // is exported with all nested contents, and the folder count is ignored here.
                if (folderTypes.Contains(folder.GetFolderBehavior()?.GetType()))
                    ExportFolderAndContents(folder, exportResourcesDir, processedResources, resourcesWithErrors, processedLog, errorLog, orm, ormElementRegistrations, ormEntityHeaderData);
            }

            // Export element registrations with objects
            foreach (ElementRegistration item in ormElementRegistrations.Fetch(false))
            {
                // Registrations already written through folders or module resources are skipped by
                // their component registration ID.
                if (!processedResources.ContainsKey(item.ComponentRegistrationId))
                {
                    try
                    {
                        // A registration without a class name is skipped silently and is not
                        // recorded as an error.
                        if (String.IsNullOrEmpty(item.ClassName))
                            continue;

                        Type type = TypeUtilities.FindTypeByFullName(item.ClassName, false);
                        if (type == null)
                            throw new LoggedException($"type '{item.ClassName}' was not found");

                        // Unlike the module resource loop, a type that is not an ORM entity is
                        // skipped rather than treated as an error.
                        if (!typeof(IORMEntity).IsAssignableFrom(type))
                            continue;

                        FileInfo newFile = TorveNor.ServiceLayer.Utilities.EntitySerializer.ExportOneEntity(orm.Fetch(type, item.ComponentRegistrationId) as IORMEntity, exportResourcesDir);
                        if (newFile != null)
                        {
                            processedResources.Add(item.ComponentRegistrationId, newFile.FullName);
                            processedLog.Write(LogEventLevel.Information, $"{item.ComponentRegistrationId} {item.EntityName} [{item.ClassName}]");
                        }
                    }
                    catch (Exception exc)
                    {
                        resourcesWithErrors[item.ComponentRegistrationId] = exc;
                        errorLog.Write(LogEventLevel.Information, $"[{item.ClassName} {item.ComponentRegistrationId}] {item.EntityName}: {exc.Message}");
                        continue;
                    }
                }
            }
            processedLog.Write(LogEventLevel.Information, "Element registrations added.");

            // DATABASE CONNECTIONS
            this.ExportDatabaseIntegrations("Databases", exportResourcesDir, processedResources, resourcesWithErrors, processedLog, errorLog);
            // This message is logged unconditionally. Each category below is read from a fixed
            // parent folder ID, and its message appears only when that folder holds at least one
            // header, whether or not any export succeeded. Only scheduled jobs include hidden
            // entries.
            processedLog.Write(LogEventLevel.Information, "Database Connections added.");
            

            // SCHEDULED JOBS
            if (0 < this.ExportFromParentFolder(instanceConnectionString, "SCHEDULED JOBS", "ScheduledJobs", exportResourcesDir, processedResources, resourcesWithErrors, processedLog, errorLog, true))
                processedLog.Write(LogEventLevel.Information, "Scheduled Jobs added.");

            // MESSAGE QUEUES
            if (0 < this.ExportFromParentFolder(instanceConnectionString, "MESSAGE_QUEUES_FOLDER_ID", "MessageQueues", exportResourcesDir, processedResources, resourcesWithErrors, processedLog, errorLog))
                processedLog.Write(LogEventLevel.Information, "Message queues added.");

            // MESSAGE QUEUE HANDLERS
            if (0 < this.ExportFromParentFolder(instanceConnectionString, Constants.MESSAGE_HANDLERS_FOLDER_ID, "MessageQueueHandlers", exportResourcesDir, processedResources, resourcesWithErrors, processedLog, errorLog))
                processedLog.Write(LogEventLevel.Information, "Message queue handlers added.");

            // WORK QUEUE TYPES
            if (0 < this.ExportFromParentFolder(instanceConnectionString, Constants.WORK_QUEUE_CATEGORY_FOLDER_ID, "WorkQueueTypes", exportResourcesDir, processedResources, resourcesWithErrors, processedLog, errorLog))
                processedLog.Write(LogEventLevel.Information, "Work queue types added.");

            // WORK QUEUE WORKERS
            if (0 < this.ExportFromParentFolder(instanceConnectionString, Constants.WORK_QUEUE_WORKER_FOLDER_ID, "WorkQueueWorkers", exportResourcesDir, processedResources, resourcesWithErrors, processedLog, errorLog))
                processedLog.Write(LogEventLevel.Information, "Work queue workers added.");
            
            // OAUTH PROVIDERS
            if (0 < this.ExportFromParentFolder(instanceConnectionString, "INTEGRATIONS_OAUTH_PROVIDERS_FOLDER", "OAuthProviders", exportResourcesDir, processedResources, resourcesWithErrors, processedLog, errorLog))
                processedLog.Write(LogEventLevel.Information, "OAuth providers added.");

            // OAUTH TOKENS
            if (0 < this.ExportFromParentFolder(instanceConnectionString, "INTEGRATIONS_OAUTH_TOKENS_FOLDER", "OAuthTokens", exportResourcesDir, processedResources, resourcesWithErrors, processedLog, errorLog))
                processedLog.Write(LogEventLevel.Information, "OAuth tokens added.");

            // NAMED SESSIONS
            if (0 < this.ExportFromParentFolder(instanceConnectionString, "NAMED_SESSION_FOLDER_ID", "NamedSessions", exportResourcesDir, processedResources, resourcesWithErrors, processedLog, errorLog))
                processedLog.Write(LogEventLevel.Information, "Named sessions added.");

            // MULTI-TENANT CONTRACTS
            TorveNor.ServiceLayer.Services.Folder.Folder multitenantFolder = ormFolder.Fetch("44B0F1A8-EC0A-4269-9F56-D39E57C105C7");
            // The folder itself is not exported because exportFolder is false. Only its contents
            // are written, and nothing happens when the fixed ID matches no folder.
            if (multitenantFolder != null && 0 < this.ExportFolderAndContents(multitenantFolder, exportResourcesDir, processedResources, resourcesWithErrors, processedLog, errorLog, orm, ormElementRegistrations, ormEntityHeaderData, false))
                processedLog.Write(LogEventLevel.Information, "Multi-Tenant Contracts added.");
        }

        /// <summary>
        /// Looks through the given folder and copies referenced objects to the export folder.
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="resourcesDir"></param>
        /// <param name="processedResources"></param>
        /// <param name="resourcesWithErrors"></param>
        /// <param name="orm"></param>
        /// <param name="ormEntityHeaderData"></param>
        /// <returns></returns>
        private int ExportFolderAndContents(TorveNor.ServiceLayer.Services.Folder.Folder folder, String resourcesDir, Dictionary<String, String> processedResources, Dictionary<String, Exception> resourcesWithErrors, ILogger processedLog, ILogger errorLog, DynamicORM orm, ORM<ElementRegistration> ormElementRegistrations, ORM<EntityHeaderData> ormEntityHeaderData, bool exportFolder = true)
        {
            // Counts the folder itself plus every entity written, including everything in nested
            // folders added through recursion.
            var itemCount = 0;
            
            // add folder itself:
            if (!processedResources.ContainsKey(folder.FolderID) & exportFolder)
            {
                // The folder is written only when exportFolder is true and its ID has not already
                // been written by another route.
                FileInfo newFile = TorveNor.ServiceLayer.Utilities.EntitySerializer.ExportOneEntity(folder, resourcesDir);
                if (newFile != null)
                {
                    // The ID is recorded before the contents are walked. A nested folder that
                    // points back here is therefore skipped by the ContainsKey check, which ends
                    // the recursion.
                    itemCount++;
                    processedResources.Add(folder.FolderID, newFile.FullName);
                    processedLog.Write(LogEventLevel.Information, $"{folder.FolderID} {folder.FolderName} [{folder.FolderTypeName}]");
                }
            }
            // Collects candidates from two tables into one list so they share the same lookup,
            // dedupe and error handling.
            List<DesignerFolderItem> items = new List<DesignerFolderItem>();

            // find ElementRegistrations that are in the folder
            foreach (ElementRegistration item in ormElementRegistrations.Fetch(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folder.FolderID) { FieldConverter = new KeyFieldConverter() }))
            {
                // The type name is the runtime class of the fetched registration, not a stored
                // type column.
                items.Add(new DesignerFolderItem() { EntityId = item.ComponentRegistrationId, EntityTypeName = item.GetType().FullName, EntityFolderId = item.EntityFolderID, Name = item.EntityName });
            }

            // find anything else that is in the folder
            foreach (EntityHeaderData item in ormEntityHeaderData.Fetch(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folder.FolderID) { FieldConverter = new KeyFieldConverter() }))
            {
                // ElementRegistrations were already added above
                if (item.TypeName != typeof(ElementRegistration).FullName)
                {
                    // Header rows of the ElementRegistration type are left out so those entities
                    // are not listed twice.
                    items.Add(new DesignerFolderItem() { EntityId = item.Id, EntityTypeName = item.TypeName, EntityFolderId = item.FolderID, Name = item.EntityName });
                }
            }
            
            // export what we found
            foreach (var item in items)
            {
                // IDs already written anywhere in this export, including earlier folders, are
                // skipped and not counted.
                if (!processedResources.ContainsKey(item.EntityId))
                {
                    try
                    {
                        // An unknown type name becomes a logged error. A known type that is not an
                        // ORM entity is skipped quietly on the next check.
                        Type type = TypeUtilities.FindTypeByFullName(item.EntityTypeName, false);
                        if (type == null)
                            throw new LoggedException($"type '{item.EntityTypeName}' was not found");

                        if (!typeof(IORMEntity).IsAssignableFrom(type))
                            continue;

                        IORMEntity entity = orm.Fetch(type, item.EntityId) as IORMEntity;
                        // A null entity from the fetch is passed through unchanged. Any exception
                        // raised is caught below and recorded for this ID.
                        FileInfo newFile = EntitySerializer.ExportOneEntity(entity, resourcesDir);
                        if (newFile != null)
                        {
                            processedResources.Add(item.EntityId, newFile.FullName);
                            processedLog.Write(LogEventLevel.Information, $"{item.EntityId} {item.Name} [{item.EntityTypeName}]");
                            // Only entities that produced a file add to the count returned to the
                            // caller.
                            itemCount++;

                            // if the object is a folder, make sure we handle its children
                            if (entity.GetType().Equals(typeof(TorveNor.ServiceLayer.Services.Folder.Folder)))
                            {
                                // Only entities whose runtime type is exactly Folder are descended
                                // into. The subfolder is already in processedResources, so the
                                // nested call skips re-exporting it and walks its contents only.
                                // Example: folder A holding folder B holding two items returns 1
                                // for B plus 2 from the nested call.
                                itemCount += ExportFolderAndContents(entity as TorveNor.ServiceLayer.Services.Folder.Folder, resourcesDir, processedResources, resourcesWithErrors, processedLog, errorLog, orm, ormElementRegistrations, ormEntityHeaderData);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // The ID is recorded with its exception and the loop moves on, so one bad
                        // entity does not stop the rest of the folder.
                        resourcesWithErrors[item.EntityId] = exc;
                        errorLog.Write(LogEventLevel.Information, $"[{item.EntityTypeName} {item.EntityId}] {item.Name}: {exc.Message}");
                        continue;
                    }
                }
            }

            // ExportInstanceEntities uses a positive result to decide whether to log that the
            // multi-tenant contracts were added.
            return itemCount;
        }
        
        /// <summary>
        /// Copies specific directories and all the files within them from a given Instance path to another
        /// </summary>
        /// <param name="instanceDir"></param>
        /// <param name="outputWorkDir"></param>
        private void CopyInstanceContents(String instanceDir, String outputWorkDir, ILogger processedLog)
        {
            // Code Buckets
            var outputCBADir = Path.Combine(outputWorkDir, "CodeBucketsAssemblies");
            // The folder is always created, even when the instance has no generated code bucket
            // assembly.
            if (!Directory.Exists(outputCBADir))
                Directory.CreateDirectory(outputCBADir);
            // File.Copy is called without overwrite. This does not fail only because each build
            // writes into a new work folder.
            if (System.IO.File.Exists(Path.Combine(instanceDir, "CodeBucketsAssemblies", "GeneratedCodeBuckets.dll"))){
                System.IO.File.Copy(Path.Combine(instanceDir, "CodeBucketsAssemblies", "GeneratedCodeBuckets.dll"), Path.Combine(outputWorkDir, "CodeBucketsAssemblies", "GeneratedCodeBuckets.dll"));
            }
            // Logged even when the assembly was not present.
            processedLog.Write(LogEventLevel.Information, "Added Code Buckets");
            
            // Custom References
            this.CopyDirectory(Path.Combine(instanceDir, "CustomReferences"), Path.Combine(outputWorkDir, "CustomReferences"));
            // Each CopyDirectory call returns without error when its source folder is missing, so
            // these messages do not prove that anything was copied.
            processedLog.Write(LogEventLevel.Information, "Added Custom References");
            

            // External Services References
            this.CopyDirectory(Path.Combine(instanceDir, "ExternalServicesReferences"), Path.Combine(outputWorkDir, "ExternalServicesReferences"));
            processedLog.Write(LogEventLevel.Information, "Added External Services References");
            
            // Instance DLLs
            this.CopyDirectory(Path.Combine(instanceDir, "InstanceDLLs"), Path.Combine(outputWorkDir, "InstanceDLLs"));
            processedLog.Write(LogEventLevel.Information, "Added Instance DLLs");
            
            // Core Services
            this.CopyDirectory(Path.Combine(instanceDir, "ServicesDlls"), Path.Combine(outputWorkDir, "ServicesDlls"));
            processedLog.Write(LogEventLevel.Information, "Added Service DLLs");

            // Service Client DLLs
            this.CopyDirectory(Path.Combine(instanceDir, "ServiceClientDlls"), Path.Combine(outputWorkDir, "ServiceClientDlls"));
            processedLog.Write(LogEventLevel.Information, "Added Service Client DLLs");
            // An empty entry separates this instance's file copies from the next section in the
            // processed log.
            processedLog.Write(LogEventLevel.Information, "");
        }

        /// <summary>
        /// Serializes the server and module details from GetSupportDataFromServer, wrapped in
        /// SupportDataExportable, to path as JSON, replacing any existing file. Errors while
        /// gathering are logged there, so the manifest can have empty fields but is still written.
        /// </summary>
        private void WriteManifestFile(String path)
        {
            SupportData supportData = BaseDeploymentImageService.GetSupportDataFromServer();
            SupportDataExportable output = new SupportDataExportable(supportData);
            String data = JsonConvert.SerializeObject(output);
            System.IO.File.WriteAllText(path, data);
        }

        /// <summary>
        /// Exports every entity found directly in the given parent folder to the work directory.
        /// Returns the number of entities found.
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="parentFolderId"></param>
        /// <param name="destinationPath"></param>
        /// <param name="workDir"></param>
        private int ExportFromParentFolder(String connectionString, String parentFolderId, String destinationPath, String workDir, Dictionary<String, String> processedResources, Dictionary<String, Exception> resourcesWithErrors, ILogger processedLog, ILogger errorLog, bool includeHidden = false)
        {
            // Fresh ORMs are created on every call against the connection string passed in.
            DynamicORM dORM = new DynamicORM(connectionString);
            ORM<EntityHeaderData> orm = new ORM<EntityHeaderData>(connectionString);
            
            // workDir is the output folder. destinationPath is used only as a label in the log.
            var exportResourcesDir = workDir;
            if (!Directory.Exists(exportResourcesDir))
                Directory.CreateDirectory(exportResourcesDir);
            
            List<WhereCondition> whereConditions = new List<WhereCondition>();
            // Only direct children of the parent folder are selected. Nested folders are not
            // walked here.
            whereConditions.Add(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, parentFolderId));
            // Hidden entries are excluded unless the caller asks for them, as the scheduled jobs
            // export does.
            if(!includeHidden)
                whereConditions.Add(new FieldWhereCondition("hidden", QueryMatchType.Equals, false));

            processedLog.Write(LogEventLevel.Information, "");
            processedLog.Write(LogEventLevel.Information, $"Beginning {destinationPath}");

            var entities = orm.Fetch(whereConditions.ToArray());
            foreach (var queueItem in entities)
            {
                this.ExportEntityHeaderData(queueItem, dORM, exportResourcesDir, processedResources, processedLog, resourcesWithErrors, errorLog);
            }
            // Returns the number of headers found, not the number exported. For example, three
            // headers of which one fails and one was already written still return 3.
            return entities.Length;
        }

        /// <summary>
        /// Exports the database connections together with the database objects defined under each of them
        /// </summary>
        /// <param name="destinationPath"></param>
        /// <param name="workDir"></param>
        private void ExportDatabaseIntegrations(String destinationPath, String workDir, Dictionary<String, String> processedResources, Dictionary<String, Exception> resourcesWithErrors, ILogger processedLog, ILogger errorLog, bool includeHidden = false)
        {
            // These ORMs are built without a connection string, unlike those in
            // ExportFromParentFolder, which take the instance connection string.
            DynamicORM dORM = new DynamicORM();
            ORM<EntityHeaderData> orm = new ORM<EntityHeaderData>();

            var exportResourcesDir = workDir;
            if (!Directory.Exists(exportResourcesDir))
                Directory.CreateDirectory(exportResourcesDir);

            List<WhereCondition> whereConditions = new List<WhereCondition>();
            // Connection headers are the direct children of the fixed databases folder. The
            // includeHidden switch applies to them only.
            whereConditions.Add(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, "DATABASES FOLDER"));
            if (!includeHidden)
                whereConditions.Add(new FieldWhereCondition("hidden", QueryMatchType.Equals, false));
            
            processedLog.Write(LogEventLevel.Information, "");
            processedLog.Write(LogEventLevel.Information, $"Beginning {destinationPath}");

            var entities = orm.Fetch(whereConditions.ToArray());
            foreach (var queueItem in entities)
            {
                // Export individual connection headers
                this.ExportEntityHeaderData(queueItem, dORM, exportResourcesDir, processedResources, processedLog, resourcesWithErrors, errorLog);

                // Export individual database objects:
                DatabaseObjectsDataSource dods = new DatabaseObjectsDataSource()
                {
                    FolderId = queueItem.Id
                };
                // A report filtered by this data source yields the database objects defined under
                // the current connection. Its SQL runs through the same DynamicORM.
                var report = new ReportDefinition();
                report.AddFilter(dods, false);
                var databaseObjects = dORM.RunQuery(report.GetSqlStatement());

                // A query with no result table leaves the connection exported without any objects.
                if (databaseObjects.Tables.Count > 0)
                {
                    foreach (DataRow row in databaseObjects.Tables[0].Rows)
                    {
                        // Each row's "id" column is fetched again as a header and exported. These
                        // objects are not filtered on their hidden flag.
                        var ehd = orm.Fetch(row["id"].ToString());
                        this.ExportEntityHeaderData(ehd, dORM, exportResourcesDir, processedResources, processedLog, resourcesWithErrors, errorLog);
                    }
                }
            }
        }

        /// <summary>
        /// Exports the entity described by the given header data
        /// </summary>
        /// <param name="ehd">EntityHeaderData item to export</param>
        /// <param name="orm">Database connection to query</param>
        /// <param name="outputDir">Directory to write the files to</param>
        /// <param name="processedResources">Log of successfuly exported items</param>
        /// <param name="resourcesWithErrors">Log of items with errors</param>
        private void ExportEntityHeaderData(EntityHeaderData ehd, DynamicORM orm, String outputDir, Dictionary<String, String> processedResources, ILogger processedLog, Dictionary<String, Exception> resourcesWithErrors, ILogger errorLog)
        {
            // An ID that already failed is not tried again. This is why Add can be used safely for
            // errors below, where other paths use the indexer.
            if (processedResources.ContainsKey(ehd.Id) || resourcesWithErrors.ContainsKey(ehd.Id))
                return;

            try
            {
                // The true argument is passed for the type lookup. Any exception from the lookup
                // or the fetch is caught below and recorded for this ID.
                IORMEntity entity = orm.Fetch(TypeUtilities.FindTypeByFullName(ehd.TypeName, true), ehd.Id) as IORMEntity;
                if (entity == null)
                    throw new LoggedException($"entity '{ehd.Id}' of type '{ehd.TypeName}' was not found");
                
                FileInfo newFile = TorveNor.ServiceLayer.Utilities.EntitySerializer.ExportOneEntity(entity, outputDir);
                if (newFile != null)
                {
                    // Only a written file marks the ID as done. A null result leaves the ID free
                    // to be tried by another route.
                    processedResources.Add(ehd.Id, newFile.FullName);
                    processedLog.Write(LogEventLevel.Information, $"[{ehd.TypeName} {ehd.Id}] {ehd.EntityName}");
                }
            }
            catch (Exception exc)
            {
                // The exception is kept for the ID and only its message goes to the error log
                // file.
                resourcesWithErrors.Add(ehd.Id, exc);
                errorLog.Write(LogEventLevel.Information, $"[{ehd.TypeName} {ehd.Id}] {ehd.EntityName}: {exc.Message}");
            }
        }

        /// <summary>
        /// Copies all the contents of a directory to another given directory
        /// </summary>
        /// <param name="sourceDirName"></param>
        /// <param name="destDirName"></param>
        /// <param name="copySubDirs"></param>
        private void CopyDirectory(string sourceDirName, string destDirName, bool copySubDirs = true)
        {
            // Copies files first and then, by default, every subfolder recursively, keeping the
            // same relative layout.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);

            if (!dir.Exists)
            {
                // A missing source is not an error, so callers can ask for optional folders
                // without checking first.
                return;
            }

            if (!Directory.Exists(destDirName))
            {
                // The destination is created on demand, including the intermediate folders.
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                // Overwrite is false, so an existing file at the destination makes CopyTo throw an
                // IOException. Callers always copy into new work folders.
                file.CopyTo(temppath, false);
                continue;
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                // Recursion follows the real folder depth. Each level creates its own destination
                // folder before copying into it.
                DirectoryInfo[] dirs = dir.GetDirectories();
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    this.CopyDirectory(subdir.FullName, temppath, copySubDirs);
                }
            }
        }

        /// <summary>
        /// Zips up a folder and gives back the zipped file data.  Also writes the zip file to the local system.
        /// </summary>
        /// <param name="zipFileName"></param>
        /// <param name="sourceDir"></param>
        /// <returns></returns>
        private FileData CreateZipFile(String zipFileName, String sourceDir)
        {
            // EntitySerializer builds the archive contents from the source path. The bytes are
            // then written to zipFileName.
            FileData zipData = EntitySerializer.CreateZipFileForExportedFolder(zipFileName, sourceDir);

            // Write the zip package to local system
            try
            {
                // FileMode.Create replaces an existing file of the same name, and FileShare.None
                // blocks other access while writing.
                using (Stream fileStream = new FileStream(zipFileName, FileMode.Create, FileAccess.Write, FileShare.None))
                using (BinaryWriter binaryWriter = new BinaryWriter(fileStream))
                {
                    binaryWriter.Write(zipData.Contents);
                }
            }
            catch (Exception ex)
            {
                // Only write failures are wrapped here. Errors from building the zip data
                // propagate unchanged.
                throw new LoggedException("Error writing zip file", ex);
            }

            return zipData;
        }

        /// <summary>
        /// Returns a deployment image package file data for download by the client.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="deploymentImageId"></param>
        /// <returns></returns>
        public FileData DownloadDeploymentImage(AbstractUserContext context, String deploymentImageId)
        {
            // Unlike BuildDeploymentImagePackage, an unknown ID here throws the
            // BusinessRuleException directly, without an inner exception.
            TorveNor.Data.ORMapper.ORM<DeploymentImage> depImageORM = new ORM<DeploymentImage>();
            DeploymentImage depImage = depImageORM.Fetch(deploymentImageId);

            if (depImage == null)
                throw new BusinessRuleException("Incorrect Deployment Image ID");

            FileData fileData = null;

            // If the file name isn't yet defined.. create the file
            if (String.IsNullOrEmpty(depImage.FileName))
            {
                // The first download of an image that has no file yet builds it synchronously and
                // returns the new archive.
                fileData = this.BuildDeploymentImagePackage(context, depImage.ID);
            }
            else // READ IN THE FILE AND RETURN IT AS IS.
            {
                var exportDir = Path.Combine(ExportDescription.GetLocalExportDirectoryBase().FullName, "Deployment_Images");
                // The stored FileName is resolved against the same Deployment_Images folder that
                // the build writes to.
                var fileName = Path.Combine(exportDir, depImage.FileName);

                // The stored archive is returned as it is. The IsBuilding flag is not consulted
                // here.
                fileData = FileData.ReadFileData(fileName);
            }

            return fileData;
        }

        /// <summary>
        /// Returns a list of deployment images
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public DeploymentImage[] GetDeploymentImages(AbstractUserContext context)
        {
            TorveNor.Data.ORMapper.ORM<DeploymentImage> depImageORM = new ORM<DeploymentImage>();
            // A null result from the ORM becomes an empty array, so callers never receive null.
            return depImageORM.Fetch(false) ?? new DeploymentImage[0];
        }

        /// <summary>
        /// Unpacks the deployment image and checks it for missing types, modules, assemblies and dependent entities
        /// </summary>
        /// <param name="context"></param>
        /// <param name="deploymentImageId"></param>
        /// <returns></returns>
        public String[] ValidateDeploymentImage(AbstractUserContext context, String deploymentImageId)
        {
            // Problems are collected as text lines. An unknown ID or an image still being built
            // gives a single message instead of an exception.
            List<String> results = new List<String>();

            TorveNor.Data.ORMapper.ORM<DeploymentImage> depImageORM = new ORM<DeploymentImage>();
            DeploymentImage depImage = depImageORM.Fetch(deploymentImageId);

            if (depImage == null)
                results.Add("Unknown Deployment Image ID");
            else if (depImage.IsBuilding)
                results.Add("Deployment image is still being built.  Cannot validate at this time.");
            else
            {
                var exportDir = Path.Combine(ExportDescription.GetLocalExportDirectoryBase().FullName, "Deployment_Images");

                if (!Directory.Exists(exportDir))
                    Directory.CreateDirectory(exportDir);

                var depImageTempDir = Path.Combine(exportDir, "Temp");
                if (!Directory.Exists(depImageTempDir))
                    Directory.CreateDirectory(depImageTempDir);

                // Validation unzips into its own timestamped work folder beside the build folders,
                // so it does not touch the stored archive.
                var tempWorkDir = Path.Combine(depImageTempDir, "Temp-" + DateUtilities.Now().ToString("ddMMyyyy-hhmmss"));
                if (!Directory.Exists(tempWorkDir))
                    Directory.CreateDirectory(tempWorkDir);

                // Each top-level entry of the archive is expanded into the work folder, including
                // the Instances, Modules and CoreServicesDlls folders.
                ZipUtilities.UnzipFile(new FileInfo(Path.Combine(exportDir, depImage.FileName)), new DirectoryInfo(tempWorkDir));


                // Despite its name, this list holds every assembly loaded from the unpacked image.
                // It serves as the type source for the dependency checks.
                List<Assembly> allTypes = new List<Assembly>();

                // Only subfolders are scanned for DLLs, so files at the top level such as
                // styles.zip and manifest.json are ignored. Union removes duplicate messages.
                foreach (var directory in Directory.EnumerateDirectories(tempWorkDir))
                {
                    results = results.Union(this.LoadAssembliesInPath(directory, allTypes)).ToList();
                }

                List<ExportDescription> exports = new List<ExportDescription>();
                List<string> Dlls = new List<string>();
                // Assembly names already on the server's bin folder count as present, as do those
                // in the image's CoreServicesDlls folder below.
                foreach (var file in Directory.GetFiles(Path.Combine(BaseDirectoryConstant.BaseDirectory, "bin"), "*.dll"))
                {
                    Dlls.Add(Path.GetFileNameWithoutExtension(file));
                }
                var coreServices = Path.Combine(tempWorkDir, "Decisions.Local.CoreServicesDlls");
                if (Directory.Exists(coreServices))
                {
                    foreach (var file in Directory.GetFiles(coreServices, "*.dll"))
                    {
                        Dlls.Add(Path.GetFileNameWithoutExtension(file));
                    }
                }
                // The Instances folder always exists in images built here, because the Control
                // folder is created for every build.
                foreach (var instanceDir in Directory.EnumerateDirectories(Path.Combine(tempWorkDir, "Instances")))
                {
                    var importedObjectsDir = Path.Combine(instanceDir, "ImportedObjects");
                    if (Directory.Exists(importedObjectsDir))
                        results = results.Union(this.ExamineDependencies(importedObjectsDir, allTypes, Dlls, exports)).ToList();
                }

                // IDs of every entity in the image. A dependency on one of these is satisfied by
                // the image itself.
                var exportIds = exports.Select(ed => ed.Id).ToList();

                var ehd = new ORM<EntityHeaderData>();

                foreach (var export in exports)
                {
                    if (export.DependsOn == null)
                        continue;

                    foreach (var dependency in export.DependsOn)
                    {
                        // The two "[Loaded]" structure kinds are checked against the image's
                        // assemblies in ExamineDependencies. Here only dependencies outside the
                        // image are looked up in this server's database.
                        if(!dependency.ShortTypeName.Contains("Defined Data Structure [Loaded]") && !dependency.ShortTypeName.Contains("Simple Flow Structure [Loaded]") && !exportIds.Contains(dependency.Id))
                        {
                            EntityHeaderData target = ehd.Fetch(dependency.Id);
                            // A dependency counts as present only when its header exists on this
                            // server, has a folder, and sits somewhere under a default folder.
                            if (target == null || target.FolderID == null || !IsInstalledDefaultObject(target.FolderID, ehd))
                            {
                                results.Add($"[{export.Id}] {export.Name} depends on missing {dependency.ShortTypeName} \"{dependency.Name}\" [{dependency.Id}]");
                            }
                        }
                    }
                }

                try
                {
                    // Cleanup errors are ignored so that the validation results are still
                    // returned.
                    Directory.Delete(tempWorkDir, true);
                }
                catch (Exception ex)
                {
                }
            }
            return results.ToArray();
        }

        /// <summary>
        /// Walks up the folder chain through header data. Example: an object in folder A, with A
        /// inside B and B inside default folder D, checks A, then A's parent B, then B's parent D,
        /// and returns true. The walk stops at a header whose FolderID is null.
        /// </summary>
        private bool IsInstalledDefaultObject(string folderID, ORM<EntityHeaderData> ehd)
        {
            // A fixed list of folder IDs whose contents count as installed defaults on every
            // server.
            string[] defaultFolders = new string[]
            {
                "40f1522a-a028-47b9-a1d5-6e58c0a1ee35",
            };
            if (defaultFolders.Contains(folderID))
                return true;
            for (var folder = ehd.Fetch(folderID); folder.FolderID != null; folder = ehd.Fetch(folder.FolderID))
            {
                if (defaultFolders.Contains(folder.FolderID))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Deserializes each *.decObj file as an ExportDescription. It appends the description to
        /// the caller's exports list and returns messages for types, modules and assemblies the
        /// image cannot supply.
        /// </summary>
        private List<string> ExamineDependencies(string path, List<Assembly> assemblies, List<string> Dlls, List<ExportDescription> exports)
        {
            var results = new List<string>();

            // Names of installed module folders, excluding the all-services folder. The filter is
            // applied again each time Any runs below.
            System.Collections.Generic.IEnumerable<string> moduleFolders = ModuleInstallationService.GetAllModulesFolders().Where(mf => mf.FolderID != Constants.ALL_SERVICES_FOLDER_ID).Select(mf => mf.EntityName);

            XmlSerializer serializer = XmlSerializerFactory.GetSerializerForType(typeof(ExportDescription));
            ExportDescription desc = null;
            foreach (var file in Directory.EnumerateFiles(path, "*.decObj"))
            {
                try
                {
                    // One FileStream per file is opened and disposed for the deserialization.
                    using (FileStream input = new FileStream(file, FileMode.Open))
                    {
                        desc = (ExportDescription)serializer.Deserialize(input);
                        // A description is added only when deserialization succeeds, so unreadable
                        // files contribute an error line but no dependencies to the caller's
                        // check.
                        exports.Add(desc);

                        if (desc.DependsOn != null)
                        {
                            foreach(var dependency in desc.DependsOn)
                            {
                                // Types with these namespace prefixes are assumed to be present.
                                // The exception is the two "[Loaded]" structure kinds, whose Id is
                                // looked up as a type name in the image's assemblies.
                                if (dependency.TypeName.StartsWith("TorveNor.") || dependency.TypeName.StartsWith("Decisions."))
                                {
                                    if ((dependency.ShortTypeName.Equals("Defined Data Structure [Loaded]") || dependency.ShortTypeName.Equals("Simple Flow Structure [Loaded]")) && FindTypeByFullName(dependency.Id, assemblies) == null)
                                    {
                                        results.Add($"[{desc.Id}] {desc.Name} depends on missing {dependency.ShortTypeName} {dependency.Id}");
                                    }
                                }
                                else if (FindTypeByFullName(dependency.TypeName, assemblies) == null)
                                {
                                    // Any other type must exist as a non-generic type in an
                                    // assembly loaded from the image.
                                    results.Add($"[{desc.Id}] {desc.Name} depends on missing Type {dependency.TypeName}");
                                }
                            }
                        }
                        if (desc.DependsOnAssemblies != null)
                        {
                            foreach(var assemblyDependency in desc.DependsOnAssemblies)
                            {
                                // A named module must match an installed module folder. The
                                // assembly check runs only when the module name is empty or the
                                // module is installed.
                                if (!String.IsNullOrEmpty(assemblyDependency.ModuleName) && !moduleFolders.Any(m => m == assemblyDependency.ModuleName))
                                {
                                    results.Add($"[{desc.Id}] {desc.Name} depends on missing Module {assemblyDependency.ModuleName}");
                                }
                                else if(!assemblyDependency.AssemblyName.StartsWith("Decisions.") && !assemblyDependency.AssemblyName.StartsWith("TorveNor.") && !Dlls.Contains(assemblyDependency.AssemblyName))
                                {
                                    // Assemblies without these prefixes pass when their name
                                    // appears in the known DLL list or matches an assembly loaded
                                    // from the image.
                                    if (assemblies.FirstOrDefault(ass => ass.GetName().Name == assemblyDependency.AssemblyName) == null)
                                        results.Add($"[{desc.Id}] {desc.Name} depends on missing Assembly {assemblyDependency.AssemblyName}");
                                }
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    // One failing file becomes a single result line, and the remaining files are
                    // still examined.
                    results.Add($"Error examining {file}: {exc.Message}");
                }
            }
            return results;
        }

        /// <summary>
        /// Searches the image's loaded assemblies in load order and returns the first non-generic
        /// match, or null when there is none.
        /// </summary>
        private Type FindTypeByFullName(string typeName, List<Assembly> assemblies)
        {
            foreach(var assembly in assemblies)
            {
                var type = assembly.GetType(typeName);
                // A generic type with this name is passed over and the search continues in the
                // next assembly.
                if (type != null && ((type.IsGenericType)))
                    continue;
                if (type != null)
                    return type;
            }
            return null;
        }

        /// <summary>
        /// Recursively and then finds every Dll in any of the directories given.  It will internally then store the types in memory
        /// until the entire deployment package has been processed.  Returns a list of build errors if issues found.
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="assemblies"></param>
        /// <returns></returns>
        private List<String> LoadAssembliesInPath(String dir, List<Assembly> assemblies)
        {
            // Loads every DLL found under dir into the shared assemblies list, depth first, and
            // returns one message per file that fails to load.
            List<String> results = new List<string>();

            // Explore Dlls in the top-level directory where we are now
            foreach (var file in Directory.EnumerateFiles(dir, "*.dll"))
            {
                try
                {
                    // Assembly.LoadFile loads the file into the running process, where it stays
                    // after validation ends.
                    assemblies.Add(Assembly.LoadFile(file));
                }
                catch (Exception ex)
                {
                    results.Add($"Error loading {file}: {ex.Message}");
                }                
            }

            // Explore Directories below us
            foreach (var directory in Directory.EnumerateDirectories(dir))
            {
                // Messages from subfolders are merged with Union, which removes duplicate lines.
                results = results.Union(this.LoadAssembliesInPath(directory, assemblies)).ToList();
            }

            // return
            return results;
        }
        #endregion

        #region Install support data
        /// <summary>
        /// This function gathers the data for exporting
        /// This is similar to the diagnostics report, but lets applications call the installer service without security concerns
        /// </summary>
        /// <returns></returns>
        internal static SupportData GetSupportDataFromServer()
        {
            // Any exception leaves the fields filled so far. For example, a failure while reading
            // modules leaves Modules unset, and the partial data is still returned.
            SupportData data = new SupportData();
            try
            {
                data.OSVersion = System.Environment.OSVersion;
                data.ServerName = System.Environment.MachineName;
                data.ProcessorCount = System.Environment.ProcessorCount;
                System.Diagnostics.Process proc = System.Diagnostics.Process.GetCurrentProcess();
                // Converts bytes to whole megabytes by two integer divisions. For example,
                // 157,286,400 bytes becomes 153,600 and then 150.
                data.UsedMemory = proc.PrivateMemorySize64 / 1024 / 1024;
                data.PortalVersion = "7.8.0.68420";

                List<SupportModuleData> modules = new List<SupportModuleData>();
                // Module folders are read with a system context, so the list does not depend on
                // the permissions of the caller.
                foreach (var moduleFolder in FolderService.Instance.GetSubFolders(new SystemUserContext(), "MODULES FOLDER"))
                {
                    ModuleInstallation install = moduleFolder.GetExtensionData<ModuleInstallation>();
                    // Subfolders without ModuleInstallation extension data are left out of the
                    // module list.
                    if (install != null)
                    {
                        SupportModuleData module = new SupportModuleData();
                        module.ModuleName = moduleFolder.EntityName;
                        module.ModuleVersion = install.Version;
                        module.PackageSize = install.PackageSize;
                        module.LastMod = install.PackageLastModified;
                        module.BuiltBy = install.ModuleCompiledOnServer;
                        module.BuiltOn = install.ModuleCompiledOnDate;

                        modules.Add(module);
                    }
                }
                data.Modules = modules.ToArray();
            }
            catch (Exception ex)
            {
                // Logged through a new Log instance and otherwise swallowed, so the caller still
                // gets the partial data.
                new Log("Deployment Image Service").Error(ex, "Error creating manifest data");
            }
            
            return data;

        }










    }
    #endregion

    #endregion
}
