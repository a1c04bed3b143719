/*
 * Exports stored entities, together with the entities they depend on, as XML description files on
 * disk, and turns serialized bytes back into entities on import. The export entry points resolve a
 * top entity and call Export. Export uses MakeGraph and ProcessDependencyForGraph to gather every
 * reachable dependency and its module, then writes one description file per entity through
 * ExportOneEntity and SaveDescription, whose names come from GetFileNameBase. Graph walks share a
 * per-traversal visited set held in a weak table, so each entity is handled once even across
 * cycles. The import settings, the ORM instance and the description cache are static and shared by
 * every caller.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.Design.DataStructure;
using System.ServiceModel;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.AuditService;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ImportExport;
using TorveNor.ServiceLayer.Services.Tagging;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Accounts;
using Rebex;
using CyroTec;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Xml.Serialization;
using System.Web;
using System.Diagnostics;
using System.Text.RegularExpressions;
using RenroNix;
using RenroNix.Modules;
using System.Collections;
using System.Diagnostics.Contracts;
using System.Runtime.CompilerServices;

namespace TorveNor.ServiceLayer.Utilities
{
    public class EntitySerializer
    {
        /// <summary>
        /// Shared ORM instance used to fetch top objects and parent entities.
        /// </summary>
        private static DynamicORM orm = new DynamicORM();
        private static Log log = new Log("Service Layer");
        /// <summary>
        /// Parsed descriptions keyed by file path, so repeated lookups of the same file during one
        /// export skip re-reading the XML. The cache is built with two 60-second time spans.
        /// </summary>
        private static TimeBoundCache<string, ExportDescription> descriptionCache = new TimeBoundCache<string, ExportDescription>(TimeSpan.FromSeconds(60), TimeSpan.FromSeconds(60));
        /// <summary>
        /// Maps each traversal's result set to a second set of every entity already visited. An
        /// entity skipped by the changed-only filter never reaches the result set but is still
        /// recorded here. Because the table holds its keys weakly, an entry lasts only as long as
        /// the traversal's set is reachable.
        /// </summary>
        private static readonly ConditionalWeakTable<HashSet<IORMEntity>, HashSet<IORMEntity>> visitedSets = new ConditionalWeakTable<HashSet<IORMEntity>, HashSet<IORMEntity>>();

        /// <summary>
        /// Returns true only the first time an entity is seen for a given result set, which stops
        /// recursion on cycles and on unchanged entities that were left out. The shadow set reuses
        /// the result set's comparer, so "same entity" means the same thing in both, and a lock
        /// guards it against concurrent walks.
        /// </summary>
        private static bool MarkVisited(HashSet<IORMEntity> objSet, IORMEntity obj)
        {
            HashSet<IORMEntity> visited = visitedSets.GetValue(objSet, s => new HashSet<IORMEntity>(s.Comparer));
            lock (visited)
            {
                return visited.Add(obj);
            }
        }
		#region Import

		/// <summary>
		/// Import/export settings, loaded lazily on first use by ExportOneEntity, GetFileNameBase
		/// or GetTypeName and then kept for the life of the process.
		/// </summary>
		private static ImportExportSettings settings;

		/// <summary>
		/// Wrapper for a serialized batch: a list of entities plus the top object, stored under
		/// string keys so Read can rebuild each value with its concrete runtime type.
		/// </summary>
		public class Data : IWritable
		{
			private IORMEntity[] entities;
			private IORMEntity topObject;

			public IORMEntity[] Entities
			{
				get { return this.entities; }
				set { this.entities = value; }
			}

			public IORMEntity TopObject
			{
				get { return this.topObject; }
				set { this.topObject = value; }
			}

			#region IWritable Members

			/// <summary>
			/// Reads "count", then for each index reads the "-TYPE" name first, because the value
			/// can only be materialized once its type has been resolved and confirmed to be an
			/// IORMEntity. The top object is restored the same way, under the "topObject" keys.
			/// </summary>
			public void Read(ReadStream stream)
			{
				int length = stream.GetValue<int>("count");
				this.entities = new IORMEntity[length];
				string typeName;
				Type type;

				for (int i = 0; i < length; i++)
				{
					typeName = stream.GetValue<string>("entity[" + i + "]-TYPE");
					type = TypeUtilities.FindTypeByFullName(typeName, false);
					if (type == null)
					{
						throw new LoggedException(string.Format("type cannot be found '{0}'", typeName));
					}
					if (!typeof(IORMEntity).IsAssignableFrom(type))
					{
						throw new LoggedException(string.Format("type '{0}' is not an IORMEntity", typeName));
					}

					// Index keys must match the ones written by Save, e.g. "entity[0]" and
					// "entity[0]-TYPE" for the first element.
					this.entities[i] = (IORMEntity)stream.GetValue("entity[" + i + "]", type);
				}

				typeName = stream.GetValue<string>("topObject-TYPE");
				type = TypeUtilities.FindTypeByFullName(typeName, false);
				if (type == null)
				{
					throw new LoggedException(string.Format("type cannot be found '{0}'", typeName));
				}
				if (!typeof(IORMEntity).IsAssignableFrom(type))
				{
					throw new LoggedException(string.Format("type '{0}' is not an IORMEntity", typeName));
				}

				this.topObject = (IORMEntity)stream.GetValue("topObject", type);
			}

			/// <summary>
			/// Writes each entity together with its full type name so Read can find the type again,
			/// then does the same for the top object.
			/// </summary>
			public void Save(WriteStream stream)
			{
				stream.Add("count", this.entities.Length);
				for (int i = 0; i < this.entities.Length; i++)
				{
					stream.Add("entity[" + i + "]", this.entities[i]);
					stream.Add("entity[" + i + "]-TYPE", this.entities[i].GetType().FullName);
				}

				stream.Add("topObject-TYPE", this.topObject.GetType().FullName);
				stream.Add("topObject", this.topObject);
			}

			#endregion
		}

		// ENTRY POINT
        public static Data ImportEntities(byte[] data)
        {
            // The payload may hold either a Data wrapper or a single bare entity. A bare entity is
            // wrapped in a new Data whose Entities is left unset, and any other deserialized type
            // fails at the cast.
            if (data == null) throw new ArgumentNullException("data");

            log.Debug("deserializing...");
            // NoUpdate is passed so deserialization builds the graph without updating references.
            object deserializedObject = ObjectGraphSerializer.Deserialize(data, ReferenceUpdatePolicy.NoUpdate);
            log.Debug("deserialization completed successfully.");

            IORMEntity topObject;
            if (deserializedObject is Data)
            {
                return (Data)deserializedObject;
            }
            else
            {
                topObject = (IORMEntity)deserializedObject;
                return new Data() { TopObject = topObject };
            }
        }

		#endregion

		#region Export

		// ENTRY POINT
		public static string ExportEntitiesToServer(
			string entityTypeName,
			string entityID,
			bool includeSubEntities,
			string moduleName,
			bool requiresApproval,
			bool changedEntitiesOnly)
		{
			// Writes the export files to the local export directory, then copies them into the
			// history folder. The history folder path, not the individual files, is returned to
			// the caller.
			FileInfo[] filesExportedList = EntitySerializer.ExportEntities(entityTypeName, entityID, includeSubEntities, moduleName, requiresApproval, changedEntitiesOnly);
			
			//move export to history folder
			string historyFolder = MoveFilesToExportHistoryFolder(filesExportedList);
			
			log.Debug("entity '{0}' of type '{1}' was successfully exported to '{2}'", entityID, entityTypeName, historyFolder);
			return historyFolder;
		}

		/// <summary>
		/// Files are copied with overwrite turned on. The originals stay where they were, and a
		/// file of the same name already in the history folder is replaced. The returned path is
		/// the history directory itself.
		/// </summary>
		public static string MoveFilesToExportHistoryFolder(FileInfo[] filesExportedList)
		{
			DirectoryInfo historyDirectory = ExportDescription.GetHistoryFolderDirectory();
			foreach (FileInfo file in filesExportedList)
			{
				string targetFileName = Path.Combine(historyDirectory.FullName, file.Name);
				File.Copy(file.FullName, targetFileName, true);
			}
			return historyDirectory.FullName; 
		}

		// ENTRY POINT
		public static FileInfo[] ExportEntities(
			string entityTypeName,
			string entityID,
			bool includeSubEntities,
			string moduleName,
			bool requiresApproval,
			bool changedEntitiesOnly)
		{
			// Resolves the type by full name, confirms it is an ORM entity, loads the entity by ID
			// and hands it to Export. An unknown type, a non-entity type or a missing row each
			// raise a LoggedException before anything is written.
			if (entityTypeName == null)
			{
				throw new ArgumentNullException("entityTypeName");
			}

			if (entityID == null)
			{
				throw new ArgumentNullException("entityID");
			}

			Type type = TypeUtilities.FindTypeByFullName(entityTypeName, false);
			if (type == null)
			{
				throw new LoggedException(string.Format("type '{0}' was not found", type));
			}

			if (!typeof(IORMEntity).IsAssignableFrom(type))
			{
				throw new LoggedException(string.Format("type '{0}' is not an IORMEntity", type));
			}

			IORMEntity topObj = orm.Fetch(type, entityID, false, false);
			if (topObj == null)
			{
				throw new LoggedException(string.Format("entity '{0}' of type '{1}' was not found", entityID, type));
			}

			log.Debug("exporting entity '{0}' of type '{1}'", entityID, type);

			return EntitySerializer.Export(topObj, includeSubEntities, moduleName, requiresApproval, changedEntitiesOnly);
		}
		
		// ENTRY POINT
		public static FileData ExportEntities(AbstractFolderEntity entity,
			string filename,
			bool includeSubEntities,
			string moduleName,
			bool requiresApproval,
			bool changedEntitiesOnly)
		{
			// Exports the folder entity, copies the files into the history folder and returns a
			// zip built from that folder path under the given file name.
			if (entity == null)
			{
				throw new ArgumentNullException("entity");
			}
			if (string.IsNullOrEmpty(filename))
			{
				throw new ArgumentException("filename cannot be null nor empty", "filename");
			}

			log.Debug("exporting entity '{0}'", entity);

			var files = EntitySerializer.Export(entity, includeSubEntities, moduleName, requiresApproval, changedEntitiesOnly);
			var filesDir = EntitySerializer.MoveFilesToExportHistoryFolder(files);
			// The path passed on is the whole history directory, so the archive is built from
			// everything that directory holds.
			return EntitySerializer.CreateZipFileForExportedFolder(filename, filesDir);
		}

		/// <summary>
		/// Zips into a fresh temporary file. When the path is an existing directory, the whole
		/// directory is zipped and the bytes are read back. Any other path is treated as a file and
		/// zipped through ZipFiles.
		/// </summary>
		public static FileData CreateZipFileForExportedFolder(
			string zipFileName,
			string exportedPath)
		{
			DirectoryInfo localDir = new DirectoryInfo(exportedPath);
			FileInfo zipFile = new FileInfo(Path.GetTempFileName());
			byte[] data = new byte[0];

			if (Directory.Exists(exportedPath) && !File.Exists(exportedPath))
			{
				ZipUtilities.ZipDirectory(zipFile, localDir);
				data = File.ReadAllBytes(zipFile.FullName);
			}
			else
			{
				data = ZipUtilities.ZipFiles(zipFile.FullName, FileData.ReadFileData(exportedPath)).Contents;
			}
			
			return new FileData(zipFileName, data);
		}

		// ENTRY POINT
		public static ExportObjectInfo[] GetExportObjectInfo(string entityTypeName, string entityID, bool changedEntitiesOnly)
		{
			// Produces a preview of an export without writing files. The top object always comes
			// first, followed by each reachable dependency tagged with the ID and name of the
			// entity that referenced it.
			if (entityTypeName == null)
			{
				throw new ArgumentNullException("entityTypeName");
			}

			if (entityID == null)
			{
				throw new ArgumentNullException("entityID");
			}

			Type type = TypeUtilities.FindTypeByFullName(entityTypeName, false);

			if (type == null)
			{

				throw new LoggedException(string.Format("type '{0}' was not found", type));
			}

			if (!typeof(IORMEntity).IsAssignableFrom(type))
			{
				throw new LoggedException(string.Format("type '{0}' is not an IORMEntity", type));
			}

			IORMEntity topObj = orm.Fetch(type, entityID, false, false);
			if (topObj == null)
			{
				throw new LoggedException(string.Format("entity '{0}' of type '{1}' was not found", entityID, type));
			}

			// Comparer-based set, so two instances of the same stored entity count as one.
			var hash = new HashSet<IORMEntity>(new ORMEntityComparer());
			var expInfo = new List<ExportObjectInfo>();

			expInfo.Add(new ExportObjectInfo(topObj));

			if (topObj is IExportable)
			{
				string entityName = string.Empty;
				if (topObj is AbstractEntity)
				{
					entityName = ((AbstractEntity)topObj).EntityName;
				}

				EntitySerializer.MakeExportObjectInfo((IExportable)topObj, hash, expInfo, entityID, entityName, changedEntitiesOnly);
			}
			return expInfo.ToArray();
		}

		/// <summary>
		/// Recursive walk behind GetExportObjectInfo. The entity's export dependencies are
		/// requested with the already collected set, which lets the implementation leave those out.
		/// With changedEntitiesOnly set, only changed entities are listed, but the walk still
		/// descends into unchanged ones, so changed descendants of an unchanged entity are still
		/// found.
		/// </summary>
		private static void MakeExportObjectInfo(
			IExportable topObj, HashSet<IORMEntity> objSet, List<ExportObjectInfo> objExportInfoList,
			string parentEntityId, string parentEntityName, bool changedEntitiesOnly)
		{
			if (topObj == null)
			{
				throw new ArgumentNullException("topObj");
			}
			if (objSet == null)
			{
				throw new ArgumentNullException("objSet");
			}

			if (!WritableHelper.IsWritable(topObj.GetType()))
			{
				throw new LoggedException(string.Format("invalid topObj. Type '{0}' is not writable", topObj.GetType()));
			}

			var dependencies = topObj.GetExportEntities(objSet.ToArray()) ?? new IORMEntity[0];

			foreach (IORMEntity obj in dependencies)
			{
				if (obj != null)
				{
					if (!WritableHelper.IsWritable(topObj.GetType()))
					{
						throw new LoggedException(string.Format("invalid topObj. Type '{0}' is not writable", obj.GetType()));
					}
					var objId = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(obj);

					// The first check skips entities already listed. MarkVisited covers entities
					// seen but not listed, such as unchanged ones in changed-only mode, so they
					// are not walked twice.
					if (!objSet.Contains(obj) && MarkVisited(objSet, obj))
					{
						bool changed = RenroNix.ModuleResource.IsChangedAfterLastExport(obj);

						if (changedEntitiesOnly)
						{
							if (changed)
							{
								objSet.Add(obj);
								objExportInfoList.Add(new ExportObjectInfo(obj, parentEntityId, parentEntityName));
							}
						}
						else
						{
							objSet.Add(obj);
							objExportInfoList.Add(new ExportObjectInfo(obj, parentEntityId, parentEntityName));
						}

						if (obj is IExportable)
						{
							string entityName = string.Empty;
							if (obj is AbstractEntity)
							{
								entityName = ((AbstractEntity)obj).EntityName;
							}
							// The child's own key becomes the parent ID for its dependencies. For
							// example, if A references B and B references C, C is listed with B's
							// ID.
							MakeExportObjectInfo((IExportable)obj, objSet, objExportInfoList, objId, entityName, changedEntitiesOnly);
						}
					}
				}
			}
		}

		/// <summary>
		/// Fills objSet with every entity the top object reaches and moduleMap with the module each
		/// one belongs to. A folder also contributes its behavior's suggested exports. Dependencies
		/// declared for the entity at import time are fetched and processed after the computed
		/// ones, so they follow the same filtering and module rules.
		/// </summary>
		internal static void MakeGraph(
			IExportable topObj, HashSet<IORMEntity> objSet, IDictionary<IORMEntity, Storage<string, ModuleResource>> moduleMap,
			string currentModule, bool changedEntitiesOnly, bool onlyIncludeNonEntities = false)
		{
			if (topObj == null)
			{
				throw new ArgumentNullException("topObj");
			}
			if (objSet == null)
			{
				throw new ArgumentNullException("objSet");
			}

			if (!WritableHelper.IsWritable(topObj.GetType()))
			{
				throw new LoggedException(string.Format("invalid topObj. Type '{0}' is not writable", topObj.GetType()));
			}

			IORMEntity[] dependencies = topObj.GetExportEntities(objSet.ToArray()) ?? new IORMEntity[0];

			if (topObj is Folder)
			{
				dependencies = dependencies.Concat((topObj as Folder).GetFolderBehavior().GetSuggestedExports(topObj as Folder)).ToArray();
			}

			//export dependency flow steps are slow and mostly unnecessary, so we're just going to disable them (and export them in a graph update job)
			if (topObj is IORMEntity)
			{
				// The closure captures the dependencies array, including a folder's suggested
				// exports. The job runs about ten seconds later on the named queue and stores only
				// those dependencies that are not conditionally excluded.
				var dependencyJob = new DefaultThreadJob("Dependency Update - " + (topObj as IORMEntity).GetPrimaryKeyValue(false), () =>
				{
					if (dependencies.Length > 0)
					{
						ModuleResourceDependency.SetDependenciesForEntity(topObj as IORMEntity,
							dependencies.Where(d => (!(d is IConditionalExportable) || (d is IConditionalExportable && (d as IConditionalExportable).IsExportable()))).ToArray());

					}
				});
				ThreadJobService.AddToQueue(DateUtilities.Now().AddSeconds(10), dependencyJob, "DependencyUpdateQueue");
			}

			foreach (IORMEntity obj in dependencies)
			{
				ProcessDependencyForGraph(obj, topObj, objSet, moduleMap, currentModule, changedEntitiesOnly, onlyIncludeNonEntities);
			}

			//Check to see if there is exporting we must add manually (we use all the dependencies from objects (above), plus any
			//others we manually declared in a special way for this object when it was imported.
			if (topObj is IORMEntity)
			{
				// Each declared dependency names a type and an ID. A row that no longer exists
				// comes back null and is skipped.
				DynamicORM dataORM = new DynamicORM();
				DeclaredModuleResourceDependency[] resourceDependencies = ModuleResourceDependency.GetDeclaredDependenciesFromObject(topObj.GetType().FullName, (topObj as IORMEntity).GetPrimaryKeyValue(false));

				if (resourceDependencies == null)
				{
					resourceDependencies = new DeclaredModuleResourceDependency[0];
				}

				foreach (DeclaredModuleResourceDependency rd in resourceDependencies)
				{
					IORMEntity declaredDependency = dataORM.Fetch(TypeUtilities.FindTypeByFullName(rd.ToEntityType), rd.ToEntityId, false, false);
					if (declaredDependency != null)
					{
						ProcessDependencyForGraph(declaredDependency, topObj, objSet, moduleMap, currentModule, changedEntitiesOnly, onlyIncludeNonEntities);
					}
				}
			}
		}

		/// <summary>
		/// Handles one dependency edge. Nulls, conditionally non-exportable entities and native
		/// data types are dropped, and an entity already handled in this traversal is ignored. If
		/// the entity has its own module resource, that module replaces the inherited one, both for
		/// the entity and for everything below it.
		/// </summary>
		private static void ProcessDependencyForGraph(
			IORMEntity obj, IExportable topObj, HashSet<IORMEntity> objSet, IDictionary<IORMEntity, Storage<string, ModuleResource>> moduleMap,
			string currentModule, bool changedEntitiesOnly, bool onlyIncludeNonEntities)
		{
			if (obj == null)
				return;

			if (obj is IConditionalExportable && !(obj as IConditionalExportable).IsExportable())
				return;
			if (obj is NativeDataType)
			{
				//native data dependency (Will return "Collection of Collection of date" as a dependency, for example)
				return;
			}
			if (!WritableHelper.IsWritable(topObj.GetType()))
			{
				throw new LoggedException(string.Format("invalid topObj. Type '{0}' is not writable", obj.GetType()));
			}

			// The visited check comes before the module lookup and the changed check, so each
			// entity is looked up only once per export even when several parents reference it.
			if (objSet.Contains(obj) || !MarkVisited(objSet, obj))
				return;

			bool changed = RenroNix.ModuleResource.IsChangedAfterLastExport(obj);
			var objId = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(obj);

			ModuleResource moduleResource = null;
			
			if (objId != null) 
			{ 
				moduleResource = RenroNix.ModuleResource.GetModuleResources(objId, obj.GetType().FullName);

				// Example: the parent walk carries module "Core", but this entity has a resource
				// in module "Sales". It is then mapped to "Sales", and "Sales" is passed down to
				// its children.
				if (moduleResource != null)
					currentModule = moduleResource.ModuleName;
			}

			// When sub-entities are excluded, an AbstractEntity is dropped here, before it is
			// added or walked, so nothing reached only through it is exported. Both operands are
			// evaluated, but the result is the same as with a short-circuit and.
			if (obj is AbstractEntity & onlyIncludeNonEntities)
			{
				return;
			}

			if (changedEntitiesOnly)
			{
				if (changed)
				{
					if (currentModule != null)
					{
						// A mapping is stored only when a module is known. Entities without one
						// are exported later without module handling unless an explicit module
						// name was given.
						moduleMap[obj] = new Storage<string, ModuleResource>(currentModule, moduleResource);
					}
					objSet.Add(obj);
				}
			}
			else
			{
				if (currentModule != null)
				{
					moduleMap[obj] = new Storage<string, ModuleResource>(currentModule, moduleResource);
				}
				objSet.Add(obj);
			}

			if (obj is IExportable)
			{
				EntitySerializer.MakeGraph((IExportable)obj, objSet, moduleMap, currentModule, changedEntitiesOnly, onlyIncludeNonEntities);
			}

			
		}

		/// <summary>
		/// Builds the dependency graph when the top object is exportable, adds the top object, then
		/// writes one file per collected entity. Entities with a module get a module resource
		/// record through SaveResource. Entities without a module are written only to the export
		/// directory. Entities whose export returns no file are left out of the result.
		/// </summary>
		private static FileInfo[] Export(
			IORMEntity topObj,
			bool includeSubEntities,
			string moduleName,
			bool requiresApproval,
			bool changedEntitiesOnly)
		{
			// setup
			var hash = new HashSet<IORMEntity>(new ORMEntityComparer());
			IDictionary<IORMEntity, Storage<string, ModuleResource>> moduleMap = new Dictionary<IORMEntity, Storage<string, ModuleResource>>();
			if (topObj is IExportable)
			{
				// Sub-entities are excluded by passing the negated flag as onlyIncludeNonEntities.
				EntitySerializer.MakeGraph((IExportable)topObj, hash, moduleMap, moduleName, changedEntitiesOnly, !includeSubEntities);
			}
			if (!WritableHelper.IsWritable(topObj.GetType()))
			{
				throw new LoggedException(string.Format("invalid top object. Type '{0}' is not writable", topObj.GetType()));
			}
			hash.Add(topObj);

			var exportDirectory = ExportDescription.GetLocalExportDirectoryBase().FullName;
			var files = new List<FileInfo>();
			var objSet = new List<IORMEntity>();
			if (hash.Count > 0)
				objSet.AddRange(hash);
			objSet.Add(topObj);

			foreach (IORMEntity obj in objSet.ToArray())
			{
				if (!string.IsNullOrEmpty(moduleName) || moduleMap.ContainsKey(obj))
				{
					// An explicit module name takes precedence over the module found in the graph,
					// which is used only when moduleName is null.
					string currentModuleName = moduleName ?? moduleMap[obj].First;
					FileInfo exportedFile = null;

					// A mapped module resource carries its own file name and extra target
					// directories, so it takes the resource overload. Otherwise the file goes into
					// the export base directory under the module name.
					if (moduleMap.ContainsKey(obj) && moduleMap[obj].Second != null)
					{
						exportedFile = EntitySerializer.ExportOneEntity(obj, moduleMap[obj].Second, false, requiresApproval);
					}
					else
					{
						exportedFile = EntitySerializer.ExportOneEntity(obj, exportDirectory, currentModuleName, false, requiresApproval);
					}
					var objId = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(obj, true);
					if (exportedFile != null)
					{
						RenroNix.ModuleResource.SaveResource(RenroNix.ResourceType.ImportObject,
							exportedFile, currentModuleName, objId, obj.GetType().FullName, obj is AbstractEntity ? (obj as AbstractEntity).EntityName : string.Format("{0}_{1}", obj.GetType().Name, objId),
							obj is AbstractEntity ? (obj as AbstractEntity).GetEntityShortName() : null);
						files.Add(exportedFile);
					}
					else
					{
						log.Warn($"Exported file is not cretated for entity id ={objId}");
					}
				}
				else
				{
					FileInfo exportedFile = EntitySerializer.ExportOneEntity(obj, exportDirectory, null, false, requiresApproval);
					if (exportedFile != null)
					{
						files.Add(exportedFile);
					}
				}
			}
			return files.ToArray();
		}

		/// <summary>
		/// Returns a cached description when one is present. Otherwise the XML is parsed and the
		/// stream is always closed. A file the serializer rejects with InvalidOperationException is
		/// logged and yields null, and null results are not cached, so the next call reads the file
		/// again.
		/// </summary>
		public static ExportDescription GetDescription(string fileName)
		{
			if (descriptionCache[fileName] != null)
			{
				return descriptionCache[fileName];
			}

			XmlSerializer xs = XmlSerializerFactory.GetSerializerForType(typeof(ExportDescription));
			FileStream fs = File.OpenRead(fileName);
			ExportDescription result = null;
			try
			{
				result = (ExportDescription)xs.Deserialize(fs);
			}
			catch (InvalidOperationException io)
			{
				log.Warn(io, "Error importing description from {0}", fileName);
			}
			finally
			{
				fs.Close();
			}

			if (result != null)
			{
				descriptionCache[fileName] = result;
			}
			return result;
		}

        /// <summary>
        /// Writes the entity into the given directory with no module, no approval flag and a
        /// generated file name.
        /// </summary>
        public static FileInfo ExportOneEntity(IORMEntity entity, string directory)
        {
            return ExportOneEntity(entity, directory, null, false, false);
        }

        public static FileInfo ExportOneEntity(IORMEntity entity, RenroNix.ModuleResource resource, bool initialImportExpand = false)
        {
            return ExportOneEntity(entity, resource, initialImportExpand, false);
        }

        /// <summary>
        /// Picks an extra target directory: the server directory configured for the resource's
        /// module, or else the default export directory, optionally with a subfolder named after
        /// the module. The primary file still goes to the local export base. The resource's
        /// override file name wins over its regular file name.
        /// </summary>
        public static FileInfo ExportOneEntity(IORMEntity entity, RenroNix.ModuleResource resource, bool initialImportExpand, bool requiresApproval)
        {
            if (settings == null)
                settings = ModuleSettingsAccessor<ImportExportSettings>.GetSettings();

			string exportDirectory = null;
            if (!string.IsNullOrEmpty(resource.ModuleName) && settings.ExportToDirectories != null)
            {
                ExportToDirectory dir = settings.ExportToDirectories.FirstOrDefault(ss => ss.ModuleName == resource.ModuleName);
                if (dir != null && !string.IsNullOrEmpty(dir.ServerDirectory))
                {
                    exportDirectory = dir.ServerDirectory;
                }
            }

            if (string.IsNullOrEmpty(exportDirectory) && !string.IsNullOrEmpty(settings.DefaultExportDirectory))
            {
                exportDirectory = settings.DefaultExportDirectory;
                if (settings.MakeSubdirectoryModuleInDefaultExportDirectory && !string.IsNullOrEmpty(resource.ModuleName))
                {
                    exportDirectory = Path.Combine(exportDirectory, resource.ModuleName);
                }
            }

            return EntitySerializer.ExportOneEntity(
                        entity,
                        ExportDescription.GetLocalExportDirectoryBase().FullName,
                        resource.ModuleName,
                        false,
						requiresApproval,
						resource.OverrideFileName != null ? resource.OverrideFileName : resource.FileName,
                        exportDirectory == null ? null : new string[] { exportDirectory });
        }

        /// <summary>
        /// Builds or refreshes the entity's description and saves it. Returns null when the
        /// instance is starting and the entity has no key, when a module export is byte-identical
        /// to the last one, or when any step throws, because every exception is logged and
        /// swallowed here.
        /// </summary>
        public static FileInfo ExportOneEntity(IORMEntity entity, string directory, string moduleName, bool initialImportExpand, bool requiresApproval, string overrideFileName = null, string[] additionalDirectories = null)
        {
            try
            {
                //should error when save is called, if there is a problem with writing the entity.				
                byte[] data = ObjectGraphSerializer.Serialize(entity);
				
				ExportDescription desc = null;
				// This key is read before the override name is applied so that, while the instance
				// is starting, keyless entities can be skipped before any file work happens.
				var entityId = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entity, false);

				if (Settings.InstanceSettings != null && Settings.InstanceSettings.Status == InstanceStatus.Starting && entityId == null)
				{
					return null;
				}

				if (overrideFileName != null)
				{
					// Override names get the same extension as generated names. For example,
					// "orders" becomes "orders.decObj", while "orders.decObj" stays as it is.
					if (!overrideFileName.EndsWith(".decObj"))
					{
						overrideFileName = overrideFileName + ".decObj";
					}
				}

				var fileBase = overrideFileName == null ? EntitySerializer.GetFileNameBase(directory, entity) : Path.Combine(directory, overrideFileName);
                // An existing file is loaded and updated rather than replaced, so any description
                // fields not reassigned below keep their earlier values.
                if (File.Exists(fileBase))
                {
                    desc = EntitySerializer.GetDescription(fileBase);
                }
                else
                {
                    desc = new ExportDescription();
                }

                desc.Id = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entity, false);
                desc.TypeName = entity.GetType().FullName;
                desc.ExportedBy = UserContextHolder.GetRootUserContext().GetAccount().EmailAddress;
                desc.ExportedOn = DateUtilities.Now();
                desc.PlatformVersion = ZenriVia.VERSION;
                desc.Size = data.Length;
                desc.Data = data;
                desc.RequiresApproval = requiresApproval;
                desc.ModuleName = moduleName;
                desc.DependsOn = GetExportDependsOn(entity);

                if (entity is IExportRelatedData)
                {
                    desc.RelatedData = (entity as IExportRelatedData).GetRelatedData();
                }

                if (entity is IExportAssembly)
                {
                    desc.DependsOnAssemblies = (entity as IExportAssembly).GetAssemblyDependencies();
                }

                if (entity is BaseORMEntity)
                {
                    desc.ImportOrder = (entity as BaseORMEntity).GetImportOrder();
                }

                if (entity is AbstractEntity)
                {
                    desc.AllTagsData = (entity as AbstractEntity).AllTagsData;

                    desc.TagData = TaggingService.Instance.GetTagsByObjectID(UserContextHolder.GetRootUserContext(), entity.GetPrimaryKeyValue(false), entity.GetType().FullName);
                }

                if (entity is DefinedDataStructure || entity is EnumDataType)
                {
                    desc.StructureImport = true;
                }

                if (entity is Folder)
                {
                    Folder folder = (entity as Folder);

                    if (folder.GetFolderBehavior().ContainsStructures())
                    {
                        desc.StructureImport = true;
                    }
                    desc.BehaviorTypeName = folder.FolderBehaviorType;
                }

                if (entity is ElementRegistration)
                {
                    ElementRegistration elementRegistration = (entity as ElementRegistration);

                    //Include a list of all of the steps in a flow so that if a element is exported during a flow step, the entities on the flow are marked exported.
                    if (elementRegistration.ElementAttribute.Contains(ElementType.Flow))
                    {
                        Flow flow = FlowEngine.LoadFlowByID(elementRegistration.ComponentRegistrationId, false, true);
                        // Stores the flow's step IDs as one comma-separated string, e.g. steps 7
                        // and 9 give "7,9".
                        desc.RelatedIds = String.Join(",", flow.Steps.Select(s => s.FlowStepId));
                    }
                }

                // Set up for Export Validation
                if (entity is IExportValidation)
                {
                    desc.ValidationData = (entity as IExportValidation).GetExportValidationData();
                }

                // Set up for Structure dependency
                if (TypeUtilities.CurrentGeneratedAssembly != null)
                {
                    if (entity is Folder)
                    {
                        Folder folderData = (entity as Folder);
                        if (folderData.GetExtensionType() != null)
                        {
                            if (TypeUtilities.GetAllTypes(TypeUtilities.CurrentGeneratedAssembly).Contains(folderData.GetExtensionType()))
                            {
                                desc.DependsOnStructures = true;
                            }
                        }
                    }
                    else if (TypeUtilities.GetAllTypes(TypeUtilities.CurrentGeneratedAssembly).Contains(entity.GetType()))
                    {
                        desc.DependsOnStructures = true;
                    }
                }

                if (entity is AbstractEntity)
                {
                    AbstractEntity abstractEntity = (AbstractEntity)entity;

                    desc.ShortTypeName = abstractEntity.GetEntityShortName();
                    desc.Name = abstractEntity.EntityName;
                    desc.ModifiedOn = abstractEntity.ModifiedDate;

                }

                if (entity is AbstractFolderEntity)
                {
                    AbstractFolderEntity folderEntity = (AbstractFolderEntity)entity;
                    if (folderEntity.EntityFolderID != null)
                    {
                        desc.ParentFolderId = folderEntity.EntityFolderID;
                        if (folderEntity.GetFolder() != null)
                            desc.ParentFolderPath = folderEntity.GetFolder().FullPath;
                    }
                }
                else
                {
                    // A non-folder entity takes its parent folder from the first entity that
                    // depends on it and is a folder entity. The loop stops at the first match, so
                    // later matches are ignored.
                    ModuleResourceDependency[] dependencies = ModuleResourceDependency.GetDependenciesToObject(entity.GetType().FullName, entity.GetPrimaryKeyValue(true));

                    foreach (ModuleResourceDependency dependency in dependencies)
                    {
                        Type type = TypeUtilities.FindTypeByFullName(dependency.FromEntityType, true);
                        IORMEntity parentFolder = type == null ? null : orm.Fetch(type, dependency.FromEntityId, true, false);

                        if (parentFolder != null && parentFolder is AbstractFolderEntity)
                        {
                            desc.ParentFolderId = (parentFolder as AbstractFolderEntity).EntityFolderID;
                            if ((parentFolder as AbstractFolderEntity).GetFolder() != null)
                                desc.ParentFolderPath = (parentFolder as AbstractFolderEntity).GetFolder().FullPath;
                            break;
                        }
                    }
                }
                
                // For module exports, the previous export of the same ID is compared byte for
                // byte, and an unchanged entity produces no file. Otherwise the target directory
                // is replaced by the module's folder under the local export base, which is created
                // when missing.
                if (moduleName != null)
                {
                    var currentExport = ExportDescription.GetObjectFileById(desc.Id, false, null);
                    if (currentExport != null)
                    {
                        var description = EntitySerializer.GetDescription(currentExport.FullName);

                        if (description.Size == data.Length && FileUtilities.CompareByteArrays(data, description.Data))
                        {
                            return null;
                        }
                    }

                    DirectoryInfo file = new DirectoryInfo(Path.Combine(ExportDescription.GetLocalExportDirectoryBase().FullName, ModulesHelper.RemoveReservedFileChars(moduleName)));

                    if (!file.Exists)
                        file.Create();

                    directory = file.FullName;
                }

                // Extra copies are written before the main file and flagged as additional, so only
                // the main file is entered in the file map.
                if (additionalDirectories != null)
                {
                    foreach (string additionalDirectory in additionalDirectories)
                    {
                        if (!Directory.Exists(additionalDirectory))
                        {
                            Directory.CreateDirectory(additionalDirectory);
                        }
                        EntitySerializer.SaveDescription(entity, additionalDirectory, desc, overrideFileName, true);
                    }
                }

                if (ModuleSettingsAccessor<DefaultAuditSettings>.GetSettings().ExportEntities)
                {
                    AuditSteps.PostAuditMessageWithEntityName(typeof(ExportDescription).FullName, desc.Id, desc.Name, ChangeType.Activity,  "Exported: " + desc.Name);
                }

                return EntitySerializer.SaveDescription(entity, directory, desc, overrideFileName);
            }
            catch (Exception e)
            {
                log.Error(e, "Export Error");
                return null;
            }

        }

        /// <summary>
        /// Lists what the entity depends on for the description's DependsOn field: its computed
        /// export entities plus the dependencies declared for it at import time. Folders always
        /// return an empty list. Nulls, conditionally non-exportable entities and native data types
        /// are skipped, and entries are deduplicated by ID, with the first occurrence kept.
        /// </summary>
        public static ExportDependency[] GetExportDependsOn(IORMEntity entity)
        {
            List<ExportDependency> dependencies = new List<ExportDependency>();
            if (entity is IExportable && !(entity is Folder))
            {
                // An empty exclusion set is passed, so every dependency is returned, not just
                // those not yet collected in a graph walk.
                IORMEntity[] exportDependsOn = (entity as IExportable).GetExportEntities(new IORMEntity[0]);

                DynamicORM dataORM = new DynamicORM();
                DeclaredModuleResourceDependency[] resourceDependencies = ModuleResourceDependency.GetDeclaredDependenciesFromObject(entity.GetType().FullName, entity.GetPrimaryKeyValue(false));

                if (resourceDependencies == null)
                {
                    resourceDependencies = new DeclaredModuleResourceDependency[0];
                }
                List<IORMEntity> declaredDependencies = new List<IORMEntity>();

                foreach (DeclaredModuleResourceDependency rd in resourceDependencies)
                {
                    IORMEntity declaredDependency = dataORM.Fetch(TypeUtilities.FindTypeByFullName(rd.ToEntityType), rd.ToEntityId, false, false);
                    if (declaredDependency != null)
                    {
                        declaredDependencies.Add(declaredDependency);
                    }
                }

                exportDependsOn = exportDependsOn.Concat(declaredDependencies).ToArray();

                if (exportDependsOn != null && exportDependsOn.Length > 0)
                {
                    foreach (var d in exportDependsOn)
                    {
                        if (d != null)
                        {
                            if (!(d is IConditionalExportable) || (d as IConditionalExportable).IsExportable())
                            {
                                //native data dependency (Will return "Collection of Collection of date" as a dependency, for example)
                                if (!(d is NativeDataType))
                                {
                                    string entityId = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(d, true);
                                    if (!dependencies.Any(dep => dep.Id == entityId))
                                    {
                                        var dependency = new ExportDependency();
                                        dependency.Id = entityId;
                                        dependency.TypeName = d.GetType().FullName;
                                        // Marks entries that came from the declared list, which
                                        // lets an importer tell them apart from dependencies
                                        // computed from the entity itself.
                                        dependency.IsDeclaredDependency = declaredDependencies.Contains(d);

                                        if (d is AbstractEntity)
                                        {
                                            AbstractEntity abstractEntity = (AbstractEntity)d;

                                            dependency.Name = abstractEntity.EntityName;
                                            dependency.ShortTypeName = abstractEntity.GetEntityShortName();
                                        }

                                        if (d is Folder)
                                        {
                                            dependency.BehaviorTypeName = ((Folder)d).FolderBehaviorType;
                                        }
                                        dependencies.Add(dependency);
                                    }
                                }
                            }
                        }
                    }
                }
            }



            return dependencies.ToArray();
        }

		/// <summary>
		/// Serializes the description as XML to the target path and returns the file. When the path
		/// already holds a description of a different entity, a numbered name is tried instead
		/// until a free path or this entity's own file is found. An existing file at the final path
		/// is deleted first, so the write starts from an empty file.
		/// </summary>
		private static FileInfo SaveDescription(IORMEntity entity, string directory, ExportDescription description, string overideName, bool additional = false)
		{
			XmlSerializer xs = XmlSerializerFactory.GetSerializerForType(typeof(ExportDescription));
			string fileName = string.IsNullOrEmpty(overideName) ? EntitySerializer.GetFileNameBase(directory, entity) : Path.Combine(directory, overideName);

			if (File.Exists(fileName))
			{
				var existingDescription = EntitySerializer.GetDescription(fileName);

				string objectId = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entity);
				int iteration = 0;
				while (File.Exists(fileName) && !existingDescription.Id.Equals(objectId))
				{
					iteration = iteration + 1;
					// Removes the last 11 characters, the length of a four-digit counter plus
					// ".decObj", and appends the next counter. For example, "Folder__abc.decObj"
					// (18 characters) first becomes "Folder_0001.decObj". Later passes replace
					// only the counter, giving "Folder_0002.decObj" and so on.
					fileName = fileName.Substring(0, Math.Max(fileName.Length - 11, 0)) + iteration.ToString("0000") + ".decObj";
					if (!File.Exists(fileName)) break;
					existingDescription = EntitySerializer.GetDescription(fileName);
				}

				if (File.Exists(fileName)) File.Delete(fileName);
			}


			Stream stream = File.Open(fileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
			xs.Serialize(stream, description);
			stream.Flush();
			stream.Close();
			FileInfo fileInfo = new FileInfo(fileName);

			// Only main files are registered, under the directory followed by the bracketed ID,
			// e.g. "C:\exp\Mod" + "[42]".
			if (!additional)
			{
				string id = "[" + description.Id + "]";
				ExportDescription.fileMap[directory + id] = fileInfo;
			}
			return fileInfo;
		}

		/// <summary>
		/// Builds "&lt;type&gt;__&lt;id&gt;" or, when names are included for AbstractEntity,
		/// "&lt;type&gt;__&lt;id&gt;__&lt;name&gt;" with the name cut to 35 characters. It then
		/// strips characters that are invalid in file names or paths, joins the result with the
		/// directory, cuts it to 210 characters and adds ".decObj". Returns null when the entity's
		/// key yields no file ID.
		/// </summary>
		internal static string GetFileNameBase(string directory, IORMEntity entity)
		{
			if (settings == null)
				settings = ModuleSettingsAccessor<ImportExportSettings>.GetSettings();
			string fileName = null;
			string id = ExportDescription.GetFileId(ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entity));
			if (id == null)
				return null;
			if (entity is AbstractEntity)
			{
				if (settings.IncludeNameInExportName)
				{
					string name;
					if ((entity as AbstractEntity).EntityName == null)
						name = "";
					else
						name = StringUtils.Truncate((entity as AbstractEntity).EntityName, 35);
					// Example: type name "Folder", file ID "42" and entity name "Sales Reports"
					// give "Folder__42__" followed by the name with invalid characters stripped.
					fileName = GetTypeName(entity) + "__" + id + "__" + StringUtils.StripInvalidCharactersFromLanguageName(name);
				}
				else
				{
					fileName = GetTypeName(entity) + "__" + id;
				}
			}
			else
			{
				fileName = GetTypeName(entity) + "__" + id;
			}

			string invalidChars = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
			// All invalid characters are escaped into one character class, so each one is removed
			// wherever it appears.
			Regex rgx = new Regex(string.Format("[{0}]", Regex.Escape(invalidChars)));
			fileName = rgx.Replace(fileName, "");
			fileName = Path.Combine(directory, fileName);

			//this is right here so we cut it off directly before saving description to disk as well.
			if (fileName.Length > 210)
				fileName = fileName.Substring(0, 210);
			fileName += ".decObj";
			return fileName;
		}

		/// <summary>
		/// With the short-type-name policy, an AbstractEntity uses its short entity name. Every
		/// other case uses the CLR class name without its namespace.
		/// </summary>
		private static string GetTypeName(IORMEntity entity)
		{
			if (settings == null)
			{
				settings = ModuleSettingsAccessor<ImportExportSettings>.GetSettings();
			}

			if (settings.TypeInclusionPolicy == TypeInclusion.ShortTypeName && entity is AbstractEntity)
			{
				return (entity as AbstractEntity).GetEntityShortName();
			}
			else
			{
				return entity.GetType().Name;
			}

		}



		#endregion

		#region Helper Methods

		/// <summary>
		/// Returns the "ImportTemp" folder under the base directory, creating it on first use.
		/// </summary>
		public static DirectoryInfo GetLocalTempImportDirectory()
		{
			DirectoryInfo dir = new DirectoryInfo(Path.Combine(BaseDirectoryConstant.BaseDirectory, "ImportTemp"));

			if (!dir.Exists)
				dir.Create();

			return dir;
		}

		#endregion
	}
}
