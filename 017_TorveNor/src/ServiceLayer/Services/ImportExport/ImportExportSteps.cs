/*
 * Static flow steps that move configuration entities between servers. Export writes each module
 * resource into a per-module directory under the local export base; that directory can be zipped
 * into a time-stamped file in a Downloads subfolder and sent to a peer server's
 * InstallConfigurations. A second group works out which entities belong in an export by walking
 * folder trees and entity dependency graphs, filtering by ModuleResource membership and by ignored
 * type names. Import runs through sessions: StartImportSession puts an ObjectsImporter into a
 * shared static concurrent dictionary under a GUID string, later steps look it up by that id, and
 * FinishImport, FinishImportAndGetErrorList or CancelImport remove it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.ServiceLayer.Services.Module;
using TorveNor.ServiceLayer.Services.Support;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using RenroNix;
using RenroNix.Modules;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.UnitTesting;
using Settings = TorveNor.ServiceLayer.Settings;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.ServiceLayer.Services.ImportExport
{
    using Folder = TorveNor.ServiceLayer.Services.Folder.Folder;
    using FileReference = TorveNor.ServiceLayer.Services.FileReference.FileReference;

    [AutoRegisterMethodsOnClass(true, "System", "Advanced", "Import-Export")]
    public static class ImportExportSteps
    {
        #region Export
        [ShapeImageAndColorProvider(null, "flow step images|export_single_object.svg")]
        public static string ExportSingleObject(string entityId)
        {
            // GetExportModuleForEntity returns an empty string, not null, when the entity cannot
            // be found or belongs to no module, so in those cases the server export below receives
            // an empty module name.
            string module = GetExportModuleForEntity(entityId);
            // Runs under the caller's current user context. PublishSingleEntityToServer passes the
            // returned string to FileData.ReadFileData, so its content must stay in a form that
            // call accepts.
            return ImportExportService.Instance.ExportEntityToServer(UserContextHolder.GetCurrent(), entityId, false, module, false, false);
        }

        [ShapeImageAndColorProvider(null, "flow step images|export_module_into_zip.svg")]
        public static FileData ExportModuleIntoZip(string moduleName)
        {
            // Runs a full export and zip of the module first. The zip stays on disk in the
            // Downloads folder after it has been read.
            string file = ExportModuleIntoZipFileReturnPath(moduleName);
            // Reads the whole zip into memory. The FileData name is only the file name, without
            // its directory, so the receiver sees a name such as Sales-ddMMyyyy-hhmmss.zip and
            // never the local path.
            FileData fileData = new FileData(Path.GetFileName(file), FileUtilities.LoadFile(file));
            return fileData;
        }
        [ShapeImageAndColorProvider(null, "flow step images|Export_Module_Into_Zip_File_Return_Path.svg")]
        public static string ExportModuleIntoZipFileReturnPath(string moduleName)
        {
            // onlyChanged is false, so ExportModule first deletes the files already in the module
            // directory and then rewrites every current resource. The zip therefore matches the
            // module's present membership.
            ExportModule(moduleName, false);
            // Must build the same path that ExportModule writes to: both join the local export
            // base with RemoveReservedFileChars(moduleName). Changing how one of them builds the
            // path without changing the other would zip a different or empty directory.
            string file = Path.Combine(ExportDescription.GetLocalExportDirectoryBase().FullName, ModulesHelper.RemoveReservedFileChars(moduleName));
            // The return value is the path of the new zip file, not the module directory.
            return ZipDirectoryForModuleDownload(moduleName, file);
        }
        [ShapeImageAndColorProvider(null, "flow step images|zip_directory_for_module_download.svg")]
        public static string ZipDirectoryForModuleDownload(string moduleName, string pathToZip)
        {
            // Downloads is a subdirectory of the export base, next to the per-module export
            // directories. Every zip made by this class is placed there.
            var downloadsPath = Path.Combine(ExportDescription.GetLocalExportDirectoryBase().FullName, "Downloads");
            // CreateDirectory is only called when the folder is missing, so the first download on
            // a server creates it and later calls reuse it.
            if (!Directory.Exists(downloadsPath))
                Directory.CreateDirectory(downloadsPath);
            // The file name is the cleaned module name, a hyphen, the current time formatted
            // ddMMyyyy-hhmmss, and ".zip". The stamp has one-second resolution, so two zips of the
            // same module made within the same second get the same path.
            var zipPath = Path.Combine(downloadsPath, ModulesHelper.RemoveReservedFileChars(moduleName) + "-" + DateUtilities.Now().ToString("ddMMyyyy-hhmmss") + ".zip");
            // The first argument is the target zip file and the second is the source directory
            // whose contents are packed.
            ZipUtilities.ZipDirectory(new FileInfo(zipPath), new DirectoryInfo(pathToZip));
            return zipPath;
        }

        [ShapeImageAndColorProvider(null, "flow step images|Get_module_zip_file_for_entity.svg")]
        public static string GetModuleZipFileForEntity(string entityid)
        {
            // Unlike GetExportModuleForEntity, which returns an empty string, this step throws a
            // BusinessRuleException both for an unknown entity and for an entity that belongs to
            // no module.
            AbstractEntity abstractEntity = AbstractEntity.GetEntityById(entityid);
            if (abstractEntity == null)
            {
                throw new BusinessRuleException("could not find entity " + entityid);
            }
            // Module membership is looked up by the entity's primary key together with the full
            // name of its runtime type, which is the same key pair used by
            // GetExportModuleForEntity and ExportModule.
            ModuleResource resource = ModuleResource.GetModuleResources(
                ORMPrimaryKeyFieldAttribute.GetKeyOnObject(abstractEntity, true),
                abstractEntity.GetType().FullName);
            if (resource == null)
            {
                throw new BusinessRuleException("entity " + entityid + " not part of a module");
            }

            // Exports and zips the whole module the entity belongs to, not just the entity, and
            // returns the zip path.
            return ExportModuleIntoZipFileReturnPath(resource.ModuleName);
        }

        [ShapeImageAndColorProvider(null, "flow step images|publish_module_to_server.svg")]
        public static void PublishModuleToServer(string moduleName, string serverAddress, string instanceName, string userId, [PasswordText] string password, bool confirmConfiguration)
        {
            // Builds a fresh full export and zip of the module, then sends it. The zip file is
            // left behind in the Downloads folder.
            FileData file = ExportModuleIntoZip(moduleName);
            PublishFileToServer(file, serverAddress, instanceName, userId, password, confirmConfiguration);
        }

        [ShapeImageAndColorProvider(null, "flow step images|publish_to_single_entity_server.svg")]
        public static void PublishSingleEntityToServer(string entityId, string serverAddress, string instanceName, string userId, [PasswordText] string password, bool confirmConfiguration)
        {
            // ExportSingleObject exports the entity through ImportExportService. The string it
            // returns is read back into a FileData so it can go through the same publishing path
            // as a module zip.
            FileData file = FileData.ReadFileData(ExportSingleObject(entityId));
            PublishFileToServer(file, serverAddress, instanceName, userId, password, confirmConfiguration);
        }

        [ShapeImageAndColorProvider(null, "flow step images|publish_file_to_server.svg")]
        public static void PublishFileToServer(FileData file, string serverAddress, string instanceName, string userId, [PasswordText] string password, bool confirmConfiguration = true)
        {
            // This server's record. Only its IpAddress is sent to the target, together with the
            // package.
            PlatformServer currentServer = PlatformServer.GetMe(true);
            // A null instanceName falls back to this instance's AppDomainName, so by default the
            // target is addressed under the same instance name as the local one.
            var info = TorveNor.ServiceLayer.Services.PeerCache.NotifyClusterHelper.GetPeerCacheService(serverAddress, instanceName ?? Settings.InstanceSettings.AppDomainName, "TargetServer");
            // userId and password are the target server's credentials and are wrapped in a
            // PasswordCredentialsUserContext. Alongside the file, the target receives the confirm
            // flag, the local code version and the names of the non-core modules that have a
            // directory under BaseDirectory/modules. Modules without such a directory are left out
            // of that list.
            string resultString = info.Proxy.InstallConfigurations(
                new PasswordCredentialsUserContext()
                {
                    UserID = userId,
                    Password = password
                },
                currentServer.IpAddress,
                file,
                confirmConfiguration,
                GetAllModuleNames().Where(mn => Directory.Exists(Path.Combine(BaseDirectoryConstant.BaseDirectory, "modules", mn))).ToArray(),
                ZenriVia.CODE_VERSION);

            // The remote call reports failure as a message. A null or empty result counts as
            // success, and any other text is thrown with a "Publishing Error: " prefix.
            if (!string.IsNullOrEmpty(resultString))
            {
                throw new BusinessRuleException("Publishing Error: " + resultString);
            }
        }
        [ShapeImageAndColorProvider(null, "flow step images|get_all_module_names.svg")]
        public static string[] GetAllModuleNames(bool includeOther = false)
        {
            // The list of names to hide starts with every module in the manifest and then adds
            // "JaltaTec" and the support chat's default module. Only the remaining names from
            // ModuleResource.AllModuleNames are returned.
            List<string> coreModules = new List<string>(ModuleInfoManifest.INSTANCE.AllModuleInfos.Select(m => m.ModuleName))
            {
                "JaltaTec",
                SupportChatSettings.DEFAULT_MODULE_NAME
            };
            // Except works as a set operation, so it also removes duplicate names. For example,
            // with AllModuleNames {Sales, JaltaTec, Billing, Sales} and an empty manifest, the
            // result is {Sales, Billing} before sorting.
            IEnumerable<string> other = ModuleResource.AllModuleNames.Except(coreModules);
            // With includeOther the pseudo-name "Other" is sorted in with the real names, so the
            // example above yields Billing, Other, Sales. Without it the result is Billing, Sales.
            if (includeOther)
                return other.Concat(new string[] { "Other" }).OrderBy(m => m).ToArray();
            else
                return other.OrderBy(m => m).ToArray();
        }

        [ShapeImageAndColorProvider(null, "flow step images|export_module_for_entity.svg")]
        public static string ExportModuleForEntity(string entityid,bool onlyChanged)
        {
            // An entity that is unknown or belongs to no module yields an empty module name, and
            // ExportModule returns at once for it. An empty return value therefore means nothing
            // was exported.
            string module = GetExportModuleForEntity(entityid);
            ExportModule(module, onlyChanged);
            return module;
        }
        [ShapeImageAndColorProvider(null, "flow step images|get_export_module_for_entity.svg")]
        public static string GetExportModuleForEntity(string entityid)
        {
            // Never throws for a missing entity or a missing resource. Both cases return
            // String.Empty, which callers test for with IsNullOrEmpty.
            AbstractEntity entity = AbstractEntity.GetEntityById(entityid);
            if (entity == null)
            {
                return String.Empty;
            }
            ModuleResource resource = ModuleResource.GetModuleResources(
                                                        ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entity, true),
                                                        entity.GetType().FullName);
            if (resource == null)
                return String.Empty;
            return resource.ModuleName;
        }

        [ShapeImageAndColorProvider(null, "flow step images|export_module.svg")]
        public static void ExportModule(string moduleName, bool onlyChanged)
        {
            // A null or empty module name makes the whole export a no-op. This is how
            // ExportModuleForEntity and ExportSingleObject pass on entities that belong to no
            // module.
            if (string.IsNullOrEmpty(moduleName))
                return;
            // All resources registered for the module are read before any file is removed from the
            // module directory.
            ModuleResource[] resources = ModuleResource.GetAllModuleResources(moduleName);
            string path = Path.Combine(ExportDescription.GetLocalExportDirectoryBase().FullName, ModulesHelper.RemoveReservedFileChars(moduleName));

            // Settings are read once per call. IgnoredDependencyTypeNames holds short type names
            // (Type.Name), not full names.
            ImportExportSettings settings = ModuleSettingsAccessor<ImportExportSettings>.GetSettings();

            // clear existing directory if we are not doing incremental export and the direcotry exists.

            if (!onlyChanged && Directory.Exists(path))
            {
                // EnumerateFiles without a search option lists only the top level of the
                // directory, so subdirectories and their files are not deleted.
                Directory.EnumerateFiles(path).ToList().ForEach(f => File.Delete(f));
            }
            // One DynamicORM instance serves every fetch in the loop, and each fetch uses the type
            // resolved at run time from the resource's TypeName.
            DynamicORM dorm = new DynamicORM();
            foreach (ModuleResource r in resources)
            {
                // Resources without a TypeName are skipped silently, and no file is written or
                // deleted for them.
                if (!String.IsNullOrEmpty(r.TypeName))
                {
                    Type entityType = TypeUtilities.FindTypeByFullName(r.TypeName, true);
                    if (entityType == null)
                    {
                        // An unresolvable type is only logged. Any file exported earlier for that
                        // resource stays in the directory on an incremental run.
                        new Log("Export").Warn("Could not find type for export " + r.TypeName);
                        continue;
                    }
                    IORMEntity entity = dorm.Fetch(entityType, r.EntityId);
                    // The unit-test check runs before the null test, so it receives the fetched
                    // value as it is, whether or not the entity exists.
                    bool dependentOnUnitTest = UnitTestHelper.CheckEntityAndExcludeIfNeeded(entity);
                    // The || chain short-circuits, so entity.GetType() is only evaluated when the
                    // entity exists and does not depend on a unit test.
                    if (entity == null || dependentOnUnitTest || (settings.IgnoredDependencyTypeNames != null && settings.IgnoredDependencyTypeNames.Contains(entity.GetType().Name)))
                    {
                        // Removes the entity's previously exported file from this module
                        // directory, if there is one. On a full export that file was already
                        // deleted above, so this matters mainly for incremental runs, where a
                        // deleted or excluded entity would otherwise stay in the export.
                        FileInfo file = ExportDescription.GetObjectFileById(r.EntityId, false, path);
                        if (file != null)
                            file.Delete();
                        continue;
                    }
                    // if we have an incremental export and no meta changes.
                    if ((onlyChanged && !ModuleResource.IsChangedAfterLastExport(entity)))
                    {
                        continue;
                    }
                    // Reached for every kept entity on a full export, and on an incremental export
                    // only for entities changed since their last export. The resource is passed
                    // along with the entity.
                    EntitySerializer.ExportOneEntity(entity, r, false);
                }
            }
        }

        /// <summary>
        /// Returns three kinds of result: an empty array when the entity is not IExportable
        /// (including when it is null), null when MakeGraph finds nothing, and otherwise the
        /// filtered graph members. GetExportDataForFolder tests the result with
        /// ArrayUtilities.IsEmpty.
        /// </summary>
        public static ExportModuleData[] GetDependenciesForEntity(IORMEntity entity, string moduleName, bool onlyUnattached = true)
        {
            // Settings are read once per call and supply the ignored short type names used in the
            // filter below.
            ImportExportSettings settings = ModuleSettingsAccessor<ImportExportSettings>.GetSettings();

            if (entity is IExportable)
            {
                // The HashSet ensures that each reachable entity appears once, however many paths
                // lead to it.
                HashSet<IORMEntity> graph = new HashSet<IORMEntity>();
                // MakeGraph fills the set. It receives a fresh dictionary each call, so no graph
                // state is shared between calls.
                EntitySerializer.MakeGraph(entity as IExportable, graph, new Dictionary<IORMEntity, TorveNor.Utilities.Storage<string, ModuleResource>>(), null, false);
                if (graph.Count == 0)
                    return null;
                List<ExportModuleData> ret = new List<ExportModuleData>();
                foreach (IORMEntity entityInGraph in graph)
                {
                    // Entities that declare NeverExport are dropped whatever their module
                    // membership.
                    if (entityInGraph is IDoNotIndexEntity && (entityInGraph as IDoNotIndexEntity).NeverExport)
                        continue;

                    // Membership lookup by primary key and full runtime type name, the same key
                    // pair used by the export methods.
                    ModuleResource resources = ModuleResource.GetModuleResources(ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entityInGraph, true), entityInGraph.GetType().FullName);
                    // With onlyUnattached, any entity that already has a module resource is
                    // dropped, including one in the requested module.
                    if (onlyUnattached && resources != null)
                        continue;
                    // Keeps entities with no resource, with an empty module name, or already in
                    // moduleName. For example, with moduleName Sales and a graph A (no resource),
                    // B (Sales), C (Billing): onlyUnattached false gives A and B, and
                    // onlyUnattached true gives only A.
                    if (resources == null || string.IsNullOrEmpty(resources.ModuleName) || resources.ModuleName == moduleName)
                    {
                        // A missing ignore list means no type is ignored. Otherwise the check
                        // compares the entity's short type name.
                        if (settings.IgnoredDependencyTypeNames == null || !settings.IgnoredDependencyTypeNames.Contains(entityInGraph.GetType().Name))
                        {
                            ret.Add(new ExportModuleData(entityInGraph));
                        }
                    }
                }
                return ret.ToArray();
            }
            else
            {
                return new ExportModuleData[0];
            }
        }
        [ShapeImageAndColorProvider(null, "flow step images|get_dependencies.svg")]
        public static ExportModuleData[] GetDependencies(ExportModuleData forItem, bool onlyUnattached = true)
        {
            DynamicORM dorm = new DynamicORM();
            // The entity is fetched by the item's class type and id. If the fetch returns null,
            // the call below returns an empty array, because null is never IExportable.
            IORMEntity entity = dorm.Fetch(forItem.ClassType, forItem.Id);
            // The item's own ModuleName decides which attached dependencies count as belonging to
            // the same module.
            return GetDependenciesForEntity(entity, forItem.ModuleName, onlyUnattached);
        }

        /// <summary>
        /// Returns the entity's folder only when it is an ordinary, exportable folder that is not
        /// yet in any module. Every other case yields null: a non-folder entity, no folder id, an
        /// unknown folder, a system folder, a system behavior, a non-exportable behavior, or a
        /// folder already in a module.
        /// </summary>
        public static ExportModuleData GetUnattachedParentForEntity(IORMEntity entity)
        {
            Folder folder = null;
            if (!(entity is AbstractFolderEntity))
                return null;

            AbstractFolderEntity folderEntity = (AbstractFolderEntity)entity;
            if (folderEntity.EntityFolderID != null)
                folder = folderEntity.GetFolder();
            if (folder == null)
                return null;
            if (folder.IsSystemFolder)
                return null;

            // Two system checks are made: the folder's own IsSystemFolder flag above, and the
            // behavior type here. Either one is enough to reject the folder.
            IFolderBehavior behavior = folder.GetFolderBehavior();
            if (behavior is ISystemFolderBehavior)
                return null;

            if (!behavior.IsExportable(folder))
                return null;

            // Membership is looked up by FolderID and the folder's runtime type name. Only a
            // folder that has no resource at all is returned.
            if (ModuleResource.GetModuleResources(folder.FolderID, folder.GetType().FullName) == null)
            {
                return new ExportModuleData(folder);
            }
            else
                return null;

        }
        [ShapeImageAndColorProvider(null, "flow step images|attatch_to_module.svg")]
        public static void AttachToModule(ExportModuleData data, string moduleName)
        {
            ORM<ModuleResource> orm = new ORM<ModuleResource>();
            // This lookup uses the id alone, without the type name. An existing resource is moved
            // to the new module; otherwise a new ImportObject resource is created.
            ModuleResource mr = ModuleResource.GetModuleResources(data.Id);
            if (mr != null)
            {
                mr.ModuleName = moduleName;
                orm.Store(mr);
            }
            else
            {
                // A new resource records the class full name and the item's name. It also stores a
                // short name, but only when the export object is an AbstractEntity; otherwise the
                // short name is null.
                ModuleResource.SaveResource(ResourceType.ImportObject, null,
                    moduleName, data.Id, data.ClassType.FullName,
                    data.Name, data.ExportObject is AbstractEntity ? (data.ExportObject as AbstractEntity).GetEntityShortName() : null);
            }
            // Also updates the in-memory item, so a caller holding it sees the new module without
            // reloading.
            data.ModuleName = moduleName;
            // If it's an element registration, see if we export unit tests alongside it.
            if (data.ClassType.Equals(typeof(ElementRegistration)) && ModuleSettingsAccessor<DesignerSettings>.GetSettings().ExportUnitTests)
            {
                // From here on, attaching an element registration also attaches its unit tests,
                // the other registrations in its unit-test folder, and that folder itself. The
                // same move-or-create rule is used for each of them, and the same ORM stores all
                // their resources.
                ORM<ElementRegistration> elemOrm = new ORM<ElementRegistration>();
                ElementRegistration reg = elemOrm.Fetch(data.Id);
                if (reg != null)
                {
                    // Starts as an empty array, so a registration that is neither a flow nor a
                    // rule attaches no tests and skips the folder step.
                    UnitTest[] tests = new UnitTest[0];
                    if (reg.IsFlow)
                    {
                        // Tests come from the flow or rule debug service under the current user
                        // context, according to the registration's kind.
                        tests = FlowDebugService.Instance.GetUnitTestsForFlow(UserContextHolder.GetCurrent(), data.Id);
                    }
                    else if (reg.IsRule)
                    {
                        tests = RuleDebugService.Instance.GetUnitTestsForRule(UserContextHolder.GetCurrent(), data.Id);
                    }
                    foreach (UnitTest t in tests)
                    {
                        mr = ModuleResource.GetModuleResources(t.Id);
                        if (mr != null)
                        {
                            mr.ModuleName = moduleName;
                            orm.Store(mr);
                        }
                        else
                        {
                            ModuleResource.SaveResource(ResourceType.ImportObject, null,
                                moduleName, t.GetPrimaryKeyValue(true), t.GetType().FullName,
                                t.EntityName, t.GetEntityShortName());
                        }
                    }
                    if (reg.IsFlow || reg.IsRule)
                    {
                        // Resolves the unit-test folder of the flow or rule. A null result skips
                        // both the folder contents and the folder resource.
                        string folderId = UnitTestHelper.GetUnitTestFolderId(data.Id, false);
                        if (folderId != null)
                        {
                            // Fetches only the registrations whose entity_folder_id equals the
                            // folder, so nested subfolders are not visited. A null fetch result is
                            // replaced by an empty array so the loop and the length test below
                            // still work.
                            ElementRegistration[] allUnitTests = elemOrm.Fetch(
                                new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderId) { FieldConverter = new KeyFieldConverter() }
                            ) ?? new ElementRegistration[0];

                            foreach (ElementRegistration badassRegistrationHere in allUnitTests)
                            {
                                // Each registration found in the test folder is moved to, or newly
                                // registered in, the same module as the flow or rule.
                                mr = ModuleResource.GetModuleResources(badassRegistrationHere.GetEntityId());
                                if (mr != null)
                                {
                                    mr.ModuleName = moduleName;
                                    orm.Store(mr);
                                }
                                else
                                {
                                    ModuleResource.SaveResource(ResourceType.ImportObject, null,
                                        moduleName, badassRegistrationHere.GetPrimaryKeyValue(true), badassRegistrationHere.GetType().FullName,
                                        badassRegistrationHere.EntityName, badassRegistrationHere.GetEntityShortName());
                                }
                            }

                            // we need a folder resource for non-historical reasons, in case the user hasn't ever
                            // explicitly exported it.
                            if (tests.Length > 0 | allUnitTests.Length > 0)
                            {
                                // Moves the folder's existing resource to the module. Otherwise a
                                // resource is created from the fetched folder, and if the folder
                                // cannot be fetched no resource is written.
                                ModuleResource folderMr = ModuleResource.GetModuleResources(folderId);
                                if (folderMr != null)
                                {
                                    folderMr.ModuleName = moduleName;
                                    orm.Store(folderMr);
                                }
                                else
                                {
                                    ORM<Folder> folderOrm = new ORM<Folder>();
                                    Folder folder = folderOrm.Fetch(folderId);
                                    if (folder != null)
                                    {
                                        ModuleResource.SaveResource(ResourceType.ImportObject, null,
                                            moduleName, folder.GetPrimaryKeyValue(true), folder.GetType().FullName,
                                            folder.EntityName, folder.GetEntityShortName());
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Export data
        [ShapeImageAndColorProvider(null, "flow step images|get_export_module_data.svg")]
        public static ExportModuleData GetExportModuleData(string id, string typeName)
        {
            // Each of the three failures throws a LoggedException with its own message, so this
            // step never returns null.
            Type type = TypeUtilities.FindTypeByFullName(typeName, false);
            if (type == null)
            {
                throw new LoggedException(string.Format("type '{0}' was not found", typeName));
            }
            // The type must implement IORMEntity, because DynamicORM fetches are typed that way.
            if (!typeof(IORMEntity).IsAssignableFrom(type))
            {
                throw new LoggedException(string.Format("type '{0}' is not an IORMEntity", type));
            }
            DynamicORM dorm = new DynamicORM();
            IORMEntity entity = dorm.Fetch(type, id);
            if (entity == null)
            {
                throw new LoggedException(string.Format("entity '{0}' of type '{1}' was not found", id, type));
            }
            return new ExportModuleData(entity);
        }

        [ShapeImageAndColorProvider(null, "flow step images|export_folder.svg")]
        public static string ExportFolder(string id, string moduleName, bool includeSubFolders = true, bool excludeHistoryFolders = true, bool includeHiddenItems = true, bool includeDependencies = true)
        {
            // If the folder id is unknown, the ORM fetch passes its result on to ExportFolderData
            // unchecked.
            ORM<Folder> orm = new ORM<Folder>();
            // moduleName is used twice: as the module the exported items are put into, and below
            // as the name of the zip. ModulesHelper writes the export and returns the directory to
            // zip.
            string exportFolder = ModulesHelper.ExportFolderReturningExportFolder(
                new ExportFolderData(orm.Fetch(id))
                {
                    ExcludeHistoryFolders = excludeHistoryFolders,
                    IncludeHiddenItems = includeHiddenItems,
                    PutItemsInModuleName = moduleName,
                    IncludeSubFolders = includeSubFolders,
                    IncludeDependencies = includeDependencies
                });
            // Returns the path of a time-stamped zip in the Downloads folder. The exported
            // directory itself is left in place.
            return ZipDirectoryForModuleDownload(moduleName, exportFolder);
        }

        [ShapeImageAndColorProvider(null, "flow step images|get_exported_data_for_folder.svg")]
        public static ExportModuleData[] GetExportDataForFolder(string folderId, string moduleName, bool includeSubFolders = true, bool excludeHistoryFolders = true,
                                                                    bool excludeHiddenItems = true, bool includeDependencies = true, bool onlyUnattached = false)
        {
            // Works in two phases: first it collects the folder tree, then it turns each collected
            // folder's items into export entries. Unlike ExportFolder, the hidden-item flag here
            // excludes items when true.
            ORM<Folder> orm = new ORM<Folder>();
            Folder folder = orm.Fetch(folderId);
            ImportExportSettings settings = ModuleSettingsAccessor<ImportExportSettings>.GetSettings();

            // Depth-first walk with an explicit stack instead of recursion. The root is always
            // collected without any checks, and only subfolders are filtered.
            Stack<Folder> s = new Stack<Folder>();
            s.Push(folder);
            List<Folder> folderstack = new List<Folder>();
            while (s.Count > 0)
            {
                Folder f = s.Pop();
                folderstack.Add(f);
                // Fetches direct children only. Deeper levels are reached when each pushed child
                // is popped in turn, so a skipped folder's whole subtree is never visited.
                Folder[] subfolders = orm.Fetch(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, f.FolderID) { FieldConverter = new KeyFieldConverter() });
                if (subfolders != null)
                {
                    foreach (Folder subf in subfolders)
                    {
                        bool isSystem = false;
                        // History folders count as system folders. When excludeHistoryFolders is
                        // true they are skipped; otherwise they are pushed without the hidden or
                        // IsExportable checks.
                        if (subf.GetFolderBehavior() is HistoryFolderBehavior)
                        {
                            isSystem = true;
                            if (excludeHistoryFolders)
                                continue;
                        }
                        // Unit-test folders also count as system folders, but they are kept only
                        // when their behavior reports them as exportable.
                        if (subf.GetFolderBehavior() is UnitTestFolder)
                        {
                            isSystem = true;
                            if (!subf.GetFolderBehavior().IsExportable(subf))
                                continue;
                        }
                        // Only non-system folders can be skipped for being hidden.
                        if (!isSystem && subf.Hidden && excludeHiddenItems)
                            continue;
                        // System folders that survived the checks above are always walked. Other
                        // folders must pass IsExportable.
                        if (isSystem || subf.IsExportable())
                            s.Push(subf);
                    }
                }
            }

            // The folder tree is ignored in this phase. The walk above has already chosen which
            // folders' direct items are read.
            ORM<EntityHeaderData> headerorm = new ORM<EntityHeaderData>();
            List<ExportModuleData> ret = new List<ExportModuleData>();


            foreach (Folder f in folderstack)
            {
                // Items whose entity_folder_id is the folder. The folder's own header is appended
                // so that the folder itself can also become an export entry.
                EntityHeaderData[] headers = headerorm.Fetch(
                                new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, f.FolderID) { FieldConverter = new KeyFieldConverter() }
                                                            );
                headers = headers.Concat(new EntityHeaderData[] { new EntityHeaderData(f) }).ToArray();

                // The folder behavior can suggest extra entities. AbstractEntity suggestions not
                // already found by the headers' Contains check are added as headers.
                IORMEntity[] suggestedExports = f.GetFolderBehavior().GetSuggestedExports(f);
                Dictionary<string, AbstractEntity> idToEntity = new Dictionary<string, AbstractEntity>();
                foreach (IORMEntity e in suggestedExports)
                {
                    if (typeof(AbstractEntity).IsAssignableFrom(e.GetType()) && !headers.Contains(e))
                    {
                        headers = headers.Concat(new EntityHeaderData[] { new EntityHeaderData(e as AbstractEntity) }).ToArray();
                        // Remembers each suggested entity by id, so it can still be used when the
                        // lookup by id below returns null for it.
                        idToEntity.Add(e.GetPrimaryKeyValue(false), e as AbstractEntity);
                    }
                }
                // Read once per folder. When it is off, UnitTest entities are dropped below.
                bool unitTestingEnabled = ModuleSettingsAccessor<DesignerSettings>.GetSettings().ExportUnitTests;

                foreach (EntityHeaderData header in headers)
                {
                    // Each header goes through a fixed sequence of filters. The order matters only
                    // for which check rejects an item first, because every rejection simply moves
                    // on to the next header.
                    AbstractEntity entity = AbstractEntity.GetEntityById(header.Id);
                    if (entity == null && idToEntity.ContainsKey(header.Id))
                    {
                        entity = idToEntity[header.Id];
                    }
                    if (entity != null)
                    {
                        // History folders found as items are dropped when excludeHistoryFolders is
                        // set, matching the rule used in the walk.
                        if ((entity is Folder && (entity as Folder).GetFolderBehavior() is HistoryFolderBehavior) && excludeHistoryFolders)
                            continue;
                        // Ignored types are matched by short name, as in ExportModule and
                        // GetDependenciesForEntity.
                        if (settings.IgnoredDependencyTypeNames != null && settings.IgnoredDependencyTypeNames.Contains(entity.GetType().Name))
                            continue;
                        // Unit-test and history folders count as system items here, which exempts
                        // them from the hidden check and the IConditionalExportable check.
                        bool isSystemItem = entity is Folder && ((entity as Folder).GetFolderBehavior() is UnitTestFolder || (entity as Folder).GetFolderBehavior() is HistoryFolderBehavior);
                        // Non-folders always pass this gate. Folders must report IsExportable.
                        if (!(entity is Folder) || (entity as Folder).IsExportable())
                        {
                            if (!unitTestingEnabled && typeof(UnitTest).IsAssignableFrom(entity.GetType()))
                                continue;

                            if (!isSystemItem && header.Hidden && excludeHiddenItems)
                                continue;

                            // Only the Folder entities themselves are dropped here. The walk above
                            // ignores includeSubFolders, so items inside subfolders are still
                            // collected.
                            if (!includeSubFolders && entity is Folder)
                            {
                                continue;
                            }

                            if (!isSystemItem)
                            {
                                // Entities that implement IConditionalExportable decide for
                                // themselves whether they are exported.
                                if (entity is IConditionalExportable && !(entity as IConditionalExportable).IsExportable())
                                    continue;
                            }

                            // The starting folder is never returned, even though its header was
                            // appended.
                            if (header.Id == folderId)
                                continue;
                            // De-duplicates by id, because an item can be reached both as a header
                            // and as a dependency of an earlier item.
                            if (ret.Any(l => l.Id == header.Id))
                                continue;
                            // Membership is checked by id and runtime type name. moduleName must
                            // not be null once an item has a resource, because Equals is called on
                            // it.
                            ModuleResource check = ModuleResource.GetModuleResources(header.Id, entity.GetType().FullName);
                            // Items with no resource or already in moduleName are accepted. With
                            // onlyUnattached, items that already have a resource are dropped.
                            if (check == null || moduleName.Equals(check.ModuleName))
                            {
                                if (onlyUnattached && check != null)
                                    continue;
                                ret.Add(new ExportModuleData(entity));
                                if (includeDependencies)
                                {
                                    // Dependencies go through the rules of
                                    // GetDependenciesForEntity, not through the hidden, unit-test
                                    // or subfolder filters above.
                                    ExportModuleData[] deps = GetDependenciesForEntity(entity, moduleName, onlyUnattached);
                                    if (!ArrayUtilities.IsEmpty(deps))
                                    {
                                        // Where is evaluated lazily while ret grows, so a
                                        // duplicate inside deps itself is added only once.
                                        foreach (ExportModuleData exportData in deps.Where(dep => !ret.Any(l => l.Id == dep.Id)))
                                        {
                                            ret.Add(exportData);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return ret.ToArray();
        }
        #endregion

        #region Import Issues

        [ShapeImageAndColorProvider(null, "flow step images|check_export_file_consistentcy.svg")]
        public static ImportValidationIssue[] CheckExportFileConsistency(FileReference fileReference)
        {
            // An empty or missing payload is rejected before any parsing starts.
            if (fileReference.Data == null || fileReference.Data.Length == 0)
                throw new BusinessRuleException("Invalid File Reference");

            List<ImportValidationIssue> issues = new List<ImportValidationIssue>();
            List<ExportDescription> descriptions = new List<ExportDescription>();

            // One serializer is shared for every entry of the upload.
            var xs = XmlSerializerFactory.GetSerializerForType(typeof(ExportDescription));
            // The test is case-sensitive, so a name ending in ".ZIP" is read as a single
            // description file.
            if (fileReference.FileName.EndsWith(".zip"))
            {
                // Every entry of the zip is tried as an ExportDescription. Entries that fail to
                // deserialize come back as null and are left out.
                var files = new ZipUtilities().UnzipFiles(fileReference.Data);
                foreach (var file in files)
                {
                    var exportDescription = ReadExportDescription(xs, file.FileName, file.Contents);
                    if (exportDescription != null)
                    {
                        descriptions.Add(exportDescription);
                    }
                }
            }
            else
            {
                var exportDescription = ReadExportDescription(xs, fileReference.FileName, fileReference.Data.Contents);
                if (exportDescription != null)
                {
                    descriptions.Add(exportDescription);
                }
            }

            // Checks are made only against the descriptions in this upload, not against entities
            // already on the server. For example, a flow whose DependsOn names D and whose parent
            // folder P are both absent from the upload yields two issues for that flow.
            foreach (ExportDescription description in descriptions)
            {
                // check to see if dependencies for entity exists in uploaded objects
                if (description.DependsOn != null && description.DependsOn.Length > 0)
                {
                    // Dependencies without an id are not checked. The ids are compared with
                    // ordinal string equality.
                    foreach (ExportDependency dep in description.DependsOn.Where(d => d.Id != null))
                    {
                        if (!descriptions.Any(ed => dep.Id.Equals(ed.Id)))
                        {
                            issues.Add(new ImportValidationIssue
                            {
                                Id = description.Id,
                                EntityName = description.Name,
                                ShortTypeName = description.ShortTypeName,
                                TypeName = description.TypeName,
                                ModuleName = description.ModuleName,
                                MissingItemId = dep.Id,
                                MissingItemName = dep.Name,
                                MissingItemTypeName = dep.TypeName,
                                MissingItemShortTypeName = dep.ShortTypeName,
                                Reason = $"{description.Name}'s Dependency {dep.Name} with ID {dep.Id} not included in export"
                            });
                        }
                    }
                }
                if (!string.IsNullOrEmpty(description.ParentFolderId))
                {
                    // A parent folder counts as present only if a description in the same upload
                    // has that id. The issue records the folder path as the missing item's name
                    // and the Folder type as its type.
                    if (!descriptions.Any(ed => description.ParentFolderId.Equals(ed.Id)))
                    {
                        issues.Add(new ImportValidationIssue
                        {
                            Id = description.Id,
                            EntityName = description.Name,
                            TypeName = description.TypeName,
                            ShortTypeName = description.ShortTypeName,
                            ModuleName = description.ModuleName,
                            MissingItemId = description.ParentFolderId,
                            MissingItemName = description.ParentFolderPath,
                            MissingItemShortTypeName = typeof(Folder).Name,
                            MissingItemTypeName = typeof(Folder).FullName,
                            Reason = $"{description.Name}'s Parent Folder {description.ParentFolderPath} with ID {description.ParentFolderId} not included in export"
                        });
                    }
                }
            }

            // Returns an empty array when the upload is consistent.
            return issues.ToArray();
        }

        private static ExportDescription ReadExportDescription(XmlSerializer xs, string fileName, byte[] contents)
        {
            // The finally block closes the stream on both the success and the failure path.
            MemoryStream ms = new MemoryStream(contents);
            ExportDescription description = null;
            try
            {
                // XmlSerializer reports malformed XML or an unexpected root element as
                // InvalidOperationException. Only that exception is caught, logged with the file
                // name and turned into a null result; any other exception reaches the caller.
                description = (ExportDescription)xs.Deserialize(ms);
            }
            catch (InvalidOperationException e)
            {
                Log l = new Log("Import");
                l.Warn(e, "Error importing description from {0}", fileName);
            }
            finally
            {
                ms.Close();
            }
            return description;
        }
        #endregion

        #region Sessions

        /// <summary>
        /// Process-wide and shared by every caller and thread. Entries are removed only by
        /// FinishImport, FinishImportAndGetErrorList and CancelImport, so an abandoned session
        /// stays in memory.
        /// </summary>
        private static ConcurrentDictionary<string, ObjectsImporter> importSessions = new ConcurrentDictionary<string, ObjectsImporter>();
        
        [ShapeImageAndColorProvider(null, "flow step images|start_import_session.svg")]
        public static string StartImportSession()
        {
            // The session id is a new GUID string, 36 characters with hyphens, which every later
            // step must pass back.
            string sessionId = Guid.NewGuid().ToString();
            ObjectsImporter importer = new ObjectsImporter();
            importer.ImportSessionId = sessionId;
            // StartImport runs before the importer is stored, so no other step can find the
            // session before it has started.
            importer.StartImport();
            importSessions[sessionId] = importer;

            return sessionId;
        }

        [ShapeImageAndColorProvider(null, "flow step images|add_file_refrence_to_current_import.svg")]
        public static ImportSessionEntity[] AddFileReferenceToCurrentImportSession(string importSessionId, FileReference fileReference)
        {
            // Validation order is session id, session existence, then payload. This order decides
            // which message a caller sees when several inputs are wrong.
            if (string.IsNullOrEmpty(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id must be provided");
            }

            if (!importSessions.ContainsKey(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id not found");
            }

            if (fileReference.Data == null || fileReference.Data.Length == 0)
                throw new BusinessRuleException("Invalid File Reference");

            // The test is case-sensitive. Zips go through AddObjectsFromZip and anything else is
            // treated as a single file.
            if (fileReference.FileName.EndsWith(".zip"))
            {
                importSessions[importSessionId].AddObjectsFromZip(fileReference.Data, null);
            }
            else
            {
                importSessions[importSessionId].AddObjectsFromFileData(fileReference.Data, null);
            }
            // Re-evaluates after adding, so the returned entities include issues caused by the new
            // objects.
            importSessions[importSessionId].EvaluateCurrentImport();

            return importSessions[importSessionId].GetCurrentImportSessionEntities();
        }
        [ShapeImageAndColorProvider(null, "flow step images|add_file_refrence_to_current_import_session.svg")]
        public static void AddFileDataToCurrentImportSession(string importSessionId, FileData fileData)
        {
            // Unlike the FileReference variant, this one has no zip branch, returns nothing and
            // does not call EvaluateCurrentImport. In this class only
            // AddFileReferenceToCurrentImportSession and the three skip methods call it.
            if (string.IsNullOrEmpty(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id must be provided");
            }

            if (!importSessions.ContainsKey(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id not found");
            }

            if (fileData == null || fileData.Length == 0)
                throw new BusinessRuleException("Invalid File Data");

            importSessions[importSessionId].AddObjectsFromFileData(fileData, null);
        }
        
        [ShapeImageAndColorProvider(null, "flow step images|skip_import_entities.svg")]
        public static ImportSessionEntity[] SkipImportEntity(string importSessionId, string entityId)
        {
            if (string.IsNullOrEmpty(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id must be provided");
            }
            if (string.IsNullOrEmpty(entityId))
            {
                throw new BusinessRuleException("Import Entity Id must be provided");
            }

            if (!importSessions.ContainsKey(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id not found");
            }
            // Each skip change is followed by EvaluateCurrentImport, so the returned array comes
            // from a fresh evaluation.
            importSessions[importSessionId].SkipImportEntity(entityId);
            importSessions[importSessionId].EvaluateCurrentImport();
            return importSessions[importSessionId].GetCurrentImportSessionEntities();
        }

        [ShapeImageAndColorProvider(null, "flow step images|skip_import_entities_with_same_issue.svg")]
        public static ImportSessionEntity[] SkipImportEntitiesWithSameIssue(string importSessionId, string entityId, string missingEntityId)
        {
            if (string.IsNullOrEmpty(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id must be provided");
            }
            // Only the session id and missingEntityId are required, so entityId may reach the
            // importer null or empty.
            if (string.IsNullOrEmpty(missingEntityId))
            {
                throw new BusinessRuleException("Import Entity Id must be provided");
            }

            if (!importSessions.ContainsKey(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id not found");
            }
            importSessions[importSessionId].SkipImportEntitiesWithSameIssue(entityId, missingEntityId);
            importSessions[importSessionId].EvaluateCurrentImport();
            return importSessions[importSessionId].GetCurrentImportSessionEntities();
        }

        [ShapeImageAndColorProvider(null, "flow step images|dont_skip_import_entity.svg")]
        public static ImportSessionEntity[] DontSkipImportEntity(string importSessionId, string entityId)
        {
            if (string.IsNullOrEmpty(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id must be provided");
            }
            if (string.IsNullOrEmpty(entityId))
            {
                throw new BusinessRuleException("Import Entity Id must be provided");
            }

            if (!importSessions.ContainsKey(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id not found");
            }
            // Reverses a skip. The session is re-evaluated before its entities are returned.
            importSessions[importSessionId].DontSkipImportEntity(entityId);
            importSessions[importSessionId].EvaluateCurrentImport();
            return importSessions[importSessionId].GetCurrentImportSessionEntities();
        }

        [ShapeImageAndColorProvider(null, "flow step images|get_import_session_entities.svg")]
        public static ImportSessionEntity[] GetImportSessionEntities(string importSessionId)
        {
            if (string.IsNullOrEmpty(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id must be provided");
            }

            if (!importSessions.ContainsKey(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id not found");
            }
            // Returns the importer's current entities without re-evaluating them.
            return importSessions[importSessionId].GetCurrentImportSessionEntities();
        }

        [ShapeImageAndColorProvider(null, "flow step images|get_import_session_entities_with_issues.svg")]
        public static ImportSessionEntity[] GetImportSessionEntitiesWithIssues(string importSessionId)
        {
            if (string.IsNullOrEmpty(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id must be provided");
            }

            if (!importSessions.ContainsKey(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id not found");
            }
            // Keeps only entities with at least one issue, so each entity's Issues array must be
            // non-null.
            ImportSessionEntity[] entities = importSessions[importSessionId].GetCurrentImportSessionEntities();
            List<ImportSessionEntity> ret = new List<ImportSessionEntity>();
            foreach (ImportSessionEntity entity in entities)
            {
                if (entity.Issues.Length > 0)
                {
                    ret.Add(entity);
                }
            }
            return ret.ToArray();
        }
        [ShapeImageAndColorProvider(null, "flow step images|add_extra_entities.svg")]
        public static void AddExtraEntities(string importSessionId, ImportSessionEntity[] entities)
        {
            if (string.IsNullOrEmpty(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id must be provided");
            }

            if (!importSessions.ContainsKey(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id not found");
            }
            // Extra entities are handed to the importer without re-evaluation.
            importSessions[importSessionId].AddExtraSessionEntities(entities);
        }

        [ShapeImageAndColorProvider(null, "flow step images|get_import_validation_issues.svg")]
        public static ImportValidationIssue[] GetImportValidationIssues(string importSessionId)
        {
            if (string.IsNullOrEmpty(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id must be provided");
            }

            if (!importSessions.ContainsKey(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id not found");
            }
            List<ImportValidationIssue> issues = new List<ImportValidationIssue>();
            // A session with no entities yields an empty array.
            if (ArrayUtilities.IsEmpty(importSessions[importSessionId].GetCurrentImportSessionEntities()))
            {
                return issues.ToArray();
            }
            // Flattens every entity's issues into one list, in entity order.
            foreach (ImportSessionEntity entity in importSessions[importSessionId].GetCurrentImportSessionEntities())
            {
                issues.AddRange(entity.Issues);
            }
            return issues.ToArray();
        }

        [ShapeImageAndColorProvider(null, "flow step images|get_missing_required_modules.svg")]
        public static string[] GetMissingRequiredModules(string importSessionId)
        {
            // GetImportValidationIssues performs the session checks, so invalid ids throw from
            // there.
            ImportValidationIssue[] issues = GetImportValidationIssues(importSessionId);
            if (ArrayUtilities.IsEmpty(issues))
                return new string[0];
            // Keeps MissingReiquiredModuleIssue entries and returns their distinct MissingItemName
            // values. For example, issues naming Sales, Sales and Billing give Sales, Billing.
            return issues
                .Where(i => i is MissingReiquiredModuleIssue)
                .Select(i => i as MissingReiquiredModuleIssue)
                .Select(i => i.MissingItemName).Distinct().ToArray();
        }

        [ShapeImageAndColorProvider(null, "flow step images|has_import_issues.svg")]
        public static bool HasImportIssues(string importSessionId, bool includeOverridingIssues = true)
        {
            if (string.IsNullOrEmpty(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id must be provided");
            }

            if (!importSessions.ContainsKey(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id not found");
            }
            ImportSessionEntity[] entities = importSessions[importSessionId].GetCurrentImportSessionEntities();
            // By default, any entity flagged with HasIssues counts.
            if (includeOverridingIssues)
                return entities.Any(e => e.HasIssues);
            ImportValidationIssue[] issues = GetImportValidationIssues(importSessionId);
            if (ArrayUtilities.IsEmpty(issues))
                return false;
            // if only issues are of type missingEntity issue then we have no issues look for other types
            // that can be resolved through manual forking.
            return issues.Count(i => i is ImportAbstractEntityValidationIssue) != issues.Count();
        }

        [ShapeImageAndColorProvider(null, "flow step images|available_resolutions.svg")]
        public static string[] AvailibleResolutionsDescription(string importSessionId, string entityId, string missingEntityId)
        {
            if (string.IsNullOrEmpty(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id must be provided");
            }
            if (string.IsNullOrEmpty(entityId))
            {
                throw new BusinessRuleException("Import Entity Id must be provided");
            }
            if (string.IsNullOrEmpty(missingEntityId))
            {
                throw new BusinessRuleException("Missing Entity Id must be provided");
            }

            if (!importSessions.ContainsKey(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id not found");
            }
            // All three ids are required before the importer is asked which resolutions it offers.
            return importSessions[importSessionId].AvailibleResolutionDescriptions(entityId, missingEntityId);
        }

        [ShapeImageAndColorProvider(null, "flow step images|resolve_issue.svg")]
        public static ImportSessionEntity ResolveIssue(string importSessionId, string entityId, string missingEntityId, ImportSessionResolution resolution, bool applyForSimilar = false)
        {
            if (string.IsNullOrEmpty(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id must be provided");
            }
            if (string.IsNullOrEmpty(entityId))
            {
                throw new BusinessRuleException("Import Entity Id must be provided");
            }
            if (string.IsNullOrEmpty(missingEntityId))
            {
                throw new BusinessRuleException("Missing Entity Id must be provided");
            }

            if (!importSessions.ContainsKey(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id not found");
            }
            // Returns the updated entity. This step does not re-evaluate the session, and
            // applyForSimilar is passed through unchanged.
            return importSessions[importSessionId].SetIssueResolution(entityId, missingEntityId, resolution, applyForSimilar);
        }


        [ShapeImageAndColorProvider(null, "flow step images|ignore_all_issues.svg")]
        public static ImportSessionEntity IgnoreAllIssues(string importSessionId, string entityId)
        {

            if (string.IsNullOrEmpty(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id must be provided");
            }
            if (string.IsNullOrEmpty(entityId))
            {
                throw new BusinessRuleException("Import Entity Id must be provided");
            }

            if (!importSessions.ContainsKey(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id not found");
            }

            // Returns the entity as updated by the importer, without re-evaluating the session.
            return importSessions[importSessionId].IgnoreAllIssues(entityId);
        }

        [ShapeImageAndColorProvider(null, "flow step images|finish_import.svg")]
        public static void FinishImport(string importSessionId)
        {
            if (string.IsNullOrEmpty(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id must be provided");
            }

            if (!importSessions.ContainsKey(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id not found");
            }
            // The session is removed only after FinishImport returns. If FinishImport throws, the
            // session stays registered and CancelImport can still remove it.
            importSessions[importSessionId].FinishImport();
            ObjectsImporter importer;
            importSessions.TryRemove(importSessionId, out importer);
        }

        [ShapeImageAndColorProvider(null, "flow step images|cancel_import.svg")]
        public static void CancelImport(string importSessionId)
        {

            if (string.IsNullOrEmpty(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id must be provided");
            }

            if (!importSessions.ContainsKey(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id not found");
            }

            ObjectsImporter importer;
            // Removes the session without calling any method on the importer.
            importSessions.TryRemove(importSessionId, out importer);
        }

        [ShapeImageAndColorProvider(null, "flow step images|finish_import_and_get_error_list.svg")]
        public static string[] FinishImportAndGetErrorList(string importSessionId)
        {
            if (string.IsNullOrEmpty(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id must be provided");
            }

            if (!importSessions.ContainsKey(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id not found");
            }
            importSessions[importSessionId].FinishImport();
            // The error list is copied before removal, so the messages survive after the session
            // has gone.
            string[] result = importSessions[importSessionId].ErrorMessageList.ToArray();
            ObjectsImporter importer;
            importSessions.TryRemove(importSessionId, out importer);
            return result;
        }

        [ShapeImageAndColorProvider(null, "flow step images|set_parent_folder_ID.svg")]
        public static void SetParentFolderId(string importSessionId, string parentFolderId)
        {
            if (string.IsNullOrEmpty(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id must be provided");
            }

            if (!importSessions.ContainsKey(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id not found");
            }

            // The session is checked before the folder id, so an unknown session is reported
            // first.
            if (string.IsNullOrEmpty(parentFolderId))
            {
                throw new BusinessRuleException("Parent Folder Id must be provided");
            }

            // Stored directly on the importer. No evaluation or import happens here.
            importSessions[importSessionId].ParentFolderId = parentFolderId;
        }

        [ShapeImageAndColorProvider(null, "flow step images|get_error_message_list.svg")]
        public static string[] GetErrorMessageList(string importSessionId)
        {
            if (string.IsNullOrEmpty(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id must be provided");
            }

            if (!importSessions.ContainsKey(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id not found");
            }
            // ToArray returns a snapshot, so later changes to the importer's list do not alter it.
            return importSessions[importSessionId].ErrorMessageList.ToArray();
        }

        [ShapeImageAndColorProvider(null, "flow step images|Get_import_directory.svg")]
        public static string GetImportDirectory(string importSessionId)
        {
            if (string.IsNullOrEmpty(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id must be provided");
            }

            if (!importSessions.ContainsKey(importSessionId))
            {
                throw new BusinessRuleException("Import Session Id not found");
            }
            // Returns the full path of the importer's current import directory.
            return importSessions[importSessionId].GetCurrentImportDirectory().FullName;
        }
        #endregion
    }
}
