/*
 * Stores and retrieves configuration records (ElementRegistration) and finds the folders that hold
 * them or hold external form references. The folder lookups build or run queries, fetch Folder
 * rows through an ORM, reduce them to roots (by dropping folders whose parent is among the fetched
 * ids, or by walking parent links upward), and pass the result through VerifyPermissions. The data
 * methods check that the registration exists, then read, set or clear its payload and store it.
 * SaveWithHistory also resolves or creates a history folder, may archive the previous payload and
 * preview, raises change events on two buses, refreshes wrapped flow steps and, for pages, queues
 * a notification.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.ExternalForm;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage {

    [AutoRegisterService("ConfigurationStorageService", typeof(IConfigurationStorageService))]
    public partial class ConfigurationStorageService : BaseEntityService<ElementRegistration>, IConfigurationStorageService {

        /// <summary>
        /// Extends the statement from GetFolderWithPermissionsStatement so that only folders tied
        /// to an external form reference remain. A folder matches when its own folder_id, or the
        /// child_folder_id of the FolderParentXref table, equals an entity_folder_id from the
        /// reference table. With folderID null there is no parent filter, so matching folders at
        /// every depth are returned; FindRootFoldersWithExternalFormReferences relies on that and
        /// reduces them to roots itself.
        /// </summary>
        private CompositeSelectStatement GetFolderWithExternalFormReferencesStatement(string folderID, Account account)
        {
            DynamicORM orm = new DynamicORM();
            // Called with the ExternalFormReference type before that type's table name is resolved
            // below.
            orm.CheckType(typeof(ExternalFormReference), true);

            string folderTable = ORMEntityAttribute.Of(typeof (Folder.Folder)).GetTableName(typeof (Folder.Folder));
            CompositeSelectStatement rootStatement = GetFolderWithPermissionsStatement(folderID, account);
            string efrTable = ORMEntityAttribute.Of(typeof(ExternalFormReference)).GetTableName(typeof(ExternalFormReference));
            string alias = "efr";
            // The derived table selects only entity_folder_id from the reference table, and the
            // conditions below reach that column through the "efr" alias, so the alias and the
            // selected column name must stay in step.
            CompositeSelectStatement.TableDefinition subEfr = new CompositeSelectStatement.TableDefinition( String.Format("select entity_folder_id from {0}", efrTable), alias);
            subEfr.IsSubQuery = true;
            subEfr.AllFields = false;
            // Either side may match, so a folder qualifies when it holds a reference itself or
            // when it appears as a child in the parent xref table. KeyFieldConverter is set on
            // both comparisons so key values are compared in the same form.
            OrWhereSet conditions = new OrWhereSet(
                new FieldToFieldWhereCondition(String.Format("{0}.{1}", folderTable, "folder_id"), 
                        String.Format("{0}.{1}", alias, "entity_folder_id"), QueryMatchType.Equals)
                    {FieldConverter = new KeyFieldConverter()},
                new FieldToFieldWhereCondition(String.Format("{0}.{1}", FolderParentXref.GetTableName(), "child_folder_id"),
                        String.Format("{0}.{1}", alias, "entity_folder_id"), QueryMatchType.Equals)
                        {FieldConverter = new KeyFieldConverter()}
            );

            // An inner join, so folders with no matching reference row are dropped from the result
            // rather than returned with empty columns.
            rootStatement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, subEfr,
                new AndWhereSet(conditions)));
            
            // Look for the entity_folder_id specified by the folderID param--we want only child folders
            if (folderID != null)
            {
                // Filters on the parent column, so only direct children of folderID are returned,
                // not deeper descendants.
                rootStatement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(String.Format("{0}.{1}", folderTable, "entity_folder_id"),
                    QueryMatchType.Equals, folderID) {FieldConverter = new KeyFieldConverter()});
            }
            
            // duplicate ids can be returned for complex folder structures (flat ones don't have the issue because of
            // the entity_folder_id index, so explicitly skip them here.
            rootStatement.Distinct = true;
            return rootStatement;
        }

        /// <summary>
        /// Treats as a root every fetched folder whose parent id is not the FolderID of another
        /// fetched folder, so "root" is relative to the fetched set. Example: fetched A (parent
        /// null), B (parent A), C (parent X, X not fetched) gives parentIds {A, B, C}; A and C are
        /// kept and B is dropped.
        /// </summary>
        public Folder.Folder[] FindRootFoldersWithExternalFormReferences(AbstractUserContext userContext)
        {
            var account = userContext.GetAccount();
            // Checked before the query is built, because the statement is constructed for this
            // account.
            if (account == null)
            {
                throw new LoggedException("account cannot be null");
            }

            CompositeSelectStatement statement = GetFolderWithExternalFormReferencesStatement(null, account);

            var orm = new ORM<Folder.Folder>();
            // A null fetch result becomes an empty array, so the projection and loop below run
            // safely and an empty result is returned.
            var folders = orm.Fetch(statement, false, false) ?? new Folder.Folder[0];

            List<string> parentIds = folders.Select(f => f.FolderID).ToList();

            List<Folder.Folder> tempFolders = new List<Folder.Folder>();
            foreach (var folder in folders)
            {
                // List.Contains is a linear scan, so this filter costs roughly the square of the
                // folder count. A folder with a null parent is kept, because no FolderID in the
                // list is null.
                if (!parentIds.Contains(folder.EntityFolderID))
                {
                    tempFolders.Add(folder);
                }
            }

            return VerifyPermissions(tempFolders.ToArray());
        }

        /// <summary>
        /// Returns the direct children of folderId that hold external form references, after
        /// VerifyPermissions. If folderId is null, the parent filter is skipped and every matching
        /// folder is returned, with no root reduction.
        /// </summary>
        public Folder.Folder[] FindSubFoldersWithExternalFormReferences(AbstractUserContext userContext, string folderId)
        {
            var account = userContext.GetAccount();
            if (account == null)
            {
                throw new LoggedException("account cannot be null");
            }

            var statement = GetFolderWithExternalFormReferencesStatement(folderId, account);

            var orm = new ORM<Folder.Folder>();
            var folders = orm.Fetch(statement, false, false) ?? new Folder.Folder[0];

            return VerifyPermissions(folders);
        }

		/// <summary>
		/// Same root reduction as FindRootFoldersWithExternalFormReferences, but the query comes
		/// from GetFolderWithElementRegistrationStatement filtered by the given element types. A
		/// null attributes array is rejected before the account is read. An empty array is passed
		/// through unchanged.
		/// </summary>
		public Folder.Folder[] FindRootFoldersWithConfigurations( AbstractUserContext userContext, ElementType[] attributes )
		{
			if (attributes == null)
			{
				throw new ArgumentNullException(nameof(attributes));
			}

			log.Debug("getting my root folders");
			// Query all of the folders from a top-level

			Account account = userContext.GetAccount();
			if (account == null)
			{
				throw new LoggedException("account cannot be null");
			}
			log.Debug( "creating sql statement for finding root folders with configurations" );
			CompositeSelectStatement statement = GetFolderWithElementRegistrationStatement(null, attributes, account);

			var orm = new ORM<Folder.Folder>();
			log.Debug("fetching rootfolders from database");
			var folders = orm.Fetch(statement, false, false) ?? new Folder.Folder[0];

			List<string> parentIds = folders.Select(f => f.FolderID).ToList();

			List<Folder.Folder> tempFolders = new List<Folder.Folder>();
			foreach (var folder in folders)
			{
				if (!parentIds.Contains(folder.EntityFolderID))
				{
					tempFolders.Add(folder);
				}
			}

			return VerifyPermissions(tempFolders.ToArray());
		}

		/// <summary>
		/// Returns folders that contain configurations filtered by the inputted filter.
		/// </summary>
		/// <param name="userContext">The user context this executes in.</param>
		/// <param name="filter">The filter on what the configurations should look like inside each folder.</param>
		/// <returns>The filtered list of folders that contain configurations specified in the filter.</returns>
		public Folder.Folder[] FindRootFoldersWithConfigurationsByQuery(AbstractUserContext userContext, BaseElementRegistrationFilter filter)
		{
			log.Debug("getting root folders by filter");

			//run the query
			log.Debug("running filter");
			// Runs the caller's filter once and materialises all matching registrations before any
			// root lookups begin.
			ElementRegistration[] filteredRegistrations = Helper.RunQuery(filter, null, false).ToArray();

			// configurationCache maps a configuration's folder to its computed root, so folders
			// that hold several configurations are walked only once. checkedRoots makes sure each
			// root is fetched at most once. parentCache is handed to every GetRootFolderId call.
			var parentCache = new Dictionary<string, string>();
			var configurationCache = new Dictionary<string, string>();
			var checkedRoots = new HashSet<string>();
			var rootFolders = new List<Folder.Folder>();

			// Configurations with a null EntityFolderID fail the check below and contribute no
			// folder.
			foreach (var configuration in filteredRegistrations)
			{
				// If the configuration is in a subfolder
				if (configuration.EntityFolderID != null && !configurationCache.ContainsKey(configuration.EntityFolderID))
				{
					// Get the root folder
					string rootId = GetRootFolderId(configuration.EntityFolderID, parentCache);
					// Store in a cache
					configurationCache.Add(configuration.EntityFolderID, rootId);

					// Example: configurations in folders F1 and F2, both under root R. The first
					// one computes R, adds it to checkedRoots and fetches it. The second still
					// walks to R but skips the fetch, so R is listed once.
					if (!checkedRoots.Contains(rootId))
					{
						checkedRoots.Add(rootId);

						// Fetch it
						var rootFolder = (Folder.Folder) orm.Fetch(typeof (Folder.Folder), rootId, false, false);
						// Add it if it is non-null
						if (rootFolder != null)
						{
							// If the fetch returns null, the root id stays in checkedRoots, so
							// later configurations under it do not retry the fetch.
							rootFolders.Add(rootFolder);
						}
					}
				}
			}

			log.Debug("creating result folders list");

			// Since the stuff in rootFolders is not necessarily all true root folders
			// that means we may have to filter out some folders based on the permission checks.
			return VerifyPermissions(rootFolders.ToArray());
		}

		/// <summary>
		/// Walks parent links upward until a folder has no parent and returns that last id.
		/// Example: F3's parent is F2, F2's parent is F1, and F1's parent is null, so the result is
		/// F1. A folder whose own lookup yields no parent is returned as its own root. A cached
		/// entry is used instead of a query, and a cached null value ends the walk.
		/// </summary>
		private string GetRootFolderId(string folderId, Dictionary<string, string> parentCache)
		{
			if (folderId == null)
			{
				throw new ArgumentNullException(nameof (folderId));
			}
			if (parentCache == null)
			{
				throw new ArgumentNullException(nameof (parentCache));
			}

			// While the parent isn't null, keep going up
			string parentFolderId = folderId;
			DataSet ds;
			do
			{
				folderId = parentFolderId;
				// If we've already found the parent of this folder,
				// continue our search from that folder.
				if (parentCache.ContainsKey(folderId))
				{
					parentFolderId = parentCache[folderId];
				}
				// Otherwise find it
				else
				{
					ds = RunGetParentFolderQuery(folderId);

					// A missing dataset, table or row is treated as "no parent", so a folder that
					// cannot be found counts as a root.
					if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
					{
						parentFolderId = null;
					}
					else
					{
						// DBNull is checked before the cast, because casting a DBNull value to
						// string would throw.
						parentFolderId = ds.Tables[0].Rows[0].IsNull("entity_folder_id") ? null : (string) ds.Tables[0].Rows[0]["entity_folder_id"];
					}
				}
			}
			while (parentFolderId != null);

			// The final step through this search will end up providing a null for parent folder
			// However folderId will be the last non-null value, which is the root id
			return folderId;
		}

		/// <summary>
		/// Selects the entity_folder_id (the parent) of one folder from entity_folder. The
		/// folder_id match is ANDed with the condition from LogicalDeleteHelper.GetDeletedWhere.
		/// </summary>
		private DataSet RunGetParentFolderQuery(string folderId)
		{
			return orm.RunQuery(
				new SimpleSelectStatement("entity_folder",
					new AbstractWhereSet[]
					{
						new AndWhereSet(new FieldWhereCondition("folder_id", QueryMatchType.Equals, folderId) 
						{FieldConverter = new KeyFieldConverter()}, LogicalDeleteHelper.GetDeletedWhere(null))
				},
					new List<string>(new[] {"entity_folder_id"}) )
			);
		}

        /// <summary>
        /// Passes false for includeUserDefined to the private overload.
        /// </summary>
        public byte[] GetConfigurationData(AbstractUserContext userContext, string registrationID) {
            return GetConfigurationData(userContext, registrationID, false);
        }

        /// <summary>
        /// Passes true for includeUserDefined to the private overload.
        /// </summary>
        public byte[] GetAnyConfigurationData(AbstractUserContext userContext, string registrationID) {
            return GetConfigurationData(userContext, registrationID, true);
        }

        /// <summary>
        /// Throws ArgumentNullException for a null id and LoggedException when the registration
        /// does not exist. Otherwise it returns GetData(false) when HasConfiguratonData is set, or
        /// null with a debug log entry when there is no data.
        /// </summary>
        private byte[] GetConfigurationData(AbstractUserContext userContext, string registrationID, bool includeUserDefined ) {
	        if (registrationID == null)
	        {
		        throw new ArgumentNullException(nameof (registrationID));
	        }

	        // Existence is checked before fetching, so an unknown id produces a LoggedException
	        // instead of a null entity being dereferenced below.
	        if (!GetORM().Exists(registrationID, false, false)) {
				throw new LoggedException("Component Registration does not exist");
			}

			byte[] toReturn = null;
            ElementRegistration elementRegistration = GetORM().Fetch(registrationID, false,false);

	        if (elementRegistration.HasConfiguratonData)
	        {
		        if (toReturn == null)
		        {
			        toReturn = elementRegistration.GetData(false);
		        }
	        }
	        else
	        {
				log.Debug( "Configuration "+registrationID+" has no data. Returning null.");
	        }

            return toReturn;
        }

		/// <summary>
		/// Determines if the given component registration has any associated configuration data.
		/// </summary>
		/// <param name="userContext">The user context determining accessibility.</param>
		/// <param name="registrationID">The component registration.</param>
		/// <returns>True if the configuration contains configuration data, otherwise false.</returns>
		public bool HasConfigurationData(AbstractUserContext userContext, string registrationID)
		{
			if (registrationID == null)
			{
				throw new ArgumentNullException(nameof(registrationID));
			}

			if (!GetORM().Exists(registrationID, false, false))
			{
				throw new LoggedException("Component Registration does not exist");
			}

			// Fetch failures are wrapped in a LoggedException. The existence check above sits
			// outside this try, so its own LoggedException passes through unwrapped.
			try
			{
				ElementRegistration elementRegistration = GetORM().Fetch(registrationID, false, false);
				return elementRegistration.HasConfiguratonData;
			}
			catch (Exception ex)
			{
				throw new LoggedException("Error fetching configuration", ex);
			}
		}

		/// <summary>
		/// Sets configuration data in the given component registration.
		/// </summary>
		/// <param name="userContext">The user context determining accessibility.</param>
		/// <param name="registrationID">The component registration.</param>
		/// <param name="data">The configuration deta</param>
		public void SetConfigurationData(AbstractUserContext userContext, string registrationID, byte[] data)
		{
			if (registrationID == null)
			{
				throw new ArgumentNullException(nameof (registrationID));
			}

			if (!GetORM().Exists(registrationID, false, false))
			{
				throw new LoggedException("Component Registration does not exist");
			}

			ElementRegistration registration = GetORM().Fetch(registrationID, false, false);

			// A null payload clears the stored data rather than storing null. An empty array still
			// goes through SetData.
			if (data == null)
			{
				registration.ClearData();
			}
			else
			{
				registration.SetData(data);
			}

			// Persists the change through Store only. Unlike SaveWithConfigurationData, no change
			// events are raised and no wrapped steps are refreshed.
			GetORM().Store(registration);
		}

		/// <summary>
		/// Saves first, so the event carries the ComponentRegistrationId and ModifiedDate of the
		/// stored configuration. It then publishes the same event on the plain bus and on the
		/// instance-aware bus before refreshing in-memory wrapped steps.
		/// </summary>
		public void SaveWithConfigurationData(AbstractUserContext userContext, ElementRegistration configuration, byte[] data)
		{
			configuration = SaveWithConfigurationDataInternal(configuration, data);
			var saveEvent = new ElementRegistrationChanged()
				{
					RegistrationId = configuration.ComponentRegistrationId,
					Timestamp = configuration.ModifiedDate.Ticks
				};
			ClientEventsService.SendEvent("ConfigurationStorageBus", saveEvent);

			InstanceAwareClientEventHelper.SendEvent("ConfigurationStorageBus.FOR_INSTANCE", saveEvent);

			// cause wrapper steps to be updated if they are still in memory.
			FlowEditService.UpdateWrappedSteps( configuration.ComponentRegistrationId );
			
		}
		

		/// <summary>
		/// A registration whose id is not yet stored is treated as new and given a name that is
		/// free in its folder. An existing one is marked with EditCompleted. Example: if "Form" and
		/// "Form 1" are taken, the loop tries "Form 1" and then "Form 2", and keeps "Form 2". The
		/// suffix is always appended to the original name, never to a previous attempt.
		/// </summary>
		public ElementRegistration SaveWithConfigurationDataInternal(ElementRegistration configuration, byte[] data)
		{
			if (configuration == null)
			{
				throw new ArgumentNullException(nameof (configuration));
			}

			if (data == null)
			{
				throw new ArgumentNullException(nameof (data));
			}

			// The caller must assign the id before saving. Whether the record is new is decided
			// only by whether that id exists in storage.
			if (configuration.ComponentRegistrationId == null)
			{
				throw new LoggedException("ComponentRegistrationId cannot be null");
			}

			if ((configuration.ComponentRegistrationId == null) || !GetORM().Exists(configuration.ComponentRegistrationId, false, false))
			{
				int idx = 1;
				string curName = configuration.Name;

				// The name lookup uses UserContextHolder.GetCurrent() rather than a passed-in
				// context. The loop ends once no configuration with that name, class name and
				// primary element type exists in the folder.
				while (FindConfigurationInFolderByNameAndClassName(UserContextHolder.GetCurrent(), configuration.EntityFolderID, curName, configuration.ClassName, configuration.GetPrimaryElementType()) != null)
				{
					curName = $"{configuration.Name} {idx}";
					idx++;
				}
				configuration.Name = curName;
			}
			else
			{
				configuration.EditCompleted();
			}

			// Failures from SetData or Store are rethrown wrapped in a LoggedException.
			try
			{
				log.Debug("setting Configuration Data");
				configuration.SetData(data);
				GetORM().Store(configuration);
				return configuration;
			}
			catch (Exception ex)
			{
				throw new LoggedException("Error saving configuration", ex);
			}
		}

        /// <summary>
        /// Overload that uses the auto-backup settings to decide on backups, since forceHistoryItem
        /// is false.
        /// </summary>
        public void SaveWithHistory(AbstractUserContext userContext, ElementRegistration configuration, byte[] data, byte[] thumbnail, byte[] preview) {
            SaveWithHistory(userContext, configuration, data, thumbnail, preview, false);
        }

		/// <summary>
		/// Static, so instance lookups go through Instance. The call order matters: resolve the
		/// history folder, decide on a backup, read the old payload, store the new one, write the
		/// preview, then raise events.
		/// </summary>
		public static void SaveWithHistory(AbstractUserContext userContext, ElementRegistration configuration, byte[] data, byte[] thumbnail, byte[] preview, bool forceHistoryItem)
		{
			#region Preconditions
			if (configuration == null)
			{
				throw new ArgumentNullException(nameof (configuration));
			}

			if (data == null)
			{
				throw new ArgumentNullException(nameof (data));
			}

			// An empty id is rejected as well as a null one, which also means the history-folder
			// block below always runs.
			if (String.IsNullOrEmpty(configuration.ComponentRegistrationId))
			{
				throw new LoggedException("ComponentRegistrationId cannot be null");
			}
            #endregion

            configuration.SetData(data);

            // Validate that the name is not used in that folder with that classname if it is new
            if (new ORM<ElementRegistration>().Fetch(configuration.ComponentRegistrationId, false, false) == null)
            {
                // Unlike SaveWithConfigurationDataInternal, a name clash for a new registration
                // throws instead of renaming. A registration is considered new here when Fetch
                // returns null.
                var existingConfig = Instance.FindConfigurationInFolderByNameAndClassName(UserContextHolder.GetCurrent(), configuration.EntityFolderID, configuration.Name, configuration.ClassName, configuration.GetPrimaryElementType());
                if (existingConfig != null)
                {
                    throw new LoggedException($"An ElementRegistration with the name '{configuration.Name}' and classname '{configuration.ClassName}' already exists in folder '{configuration.EntityFolderID}'");
                }
            }
            else
            {
                configuration.EditCompleted();
            }

			try
			{
				string historyFolderId = string.Empty;

				#region History Folders
				if (!String.IsNullOrEmpty(configuration.ComponentRegistrationId))
				{
					//get history folder id
					var isRegisteredElementHistoriedInFolder = FolderService.Instance.HasHistoryFolder(userContext, configuration.ComponentRegistrationId, typeof(ElementRegistration).FullName);
					// If no history folder exists for this registration, one is created with the
					// HistoryFolderBehavior type; otherwise the existing folder's id is used.
					if (!isRegisteredElementHistoriedInFolder)
					{
						var behaviorType = typeof(HistoryFolderBehavior).FullName;
						historyFolderId = FolderService.Instance.CreateHistoryFolder(userContext, configuration.ComponentRegistrationId, typeof(ElementRegistration).FullName, behaviorType);
					}
					else
					{
						historyFolderId = FolderService.Instance.GetHistoryFolderId(userContext, configuration.ComponentRegistrationId, typeof(ElementRegistration).FullName);
					}
				}
				#endregion

				// When forceHistoryItem is true, the settings are skipped and a backup is
				// attempted. It still happens only if a non-empty previous payload is found below.
				bool saveBackup = forceHistoryItem;

#pragma warning disable 618
				if (!saveBackup)
				{
					DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
					saveBackup = settings.AutoSaveBackups;

					// Automatic backups need a history folder. If one exists and no earlier
					// archive is found, saveBackup stays true. Example: with a 10-minute interval,
					// a last archive from 4 minutes ago means no backup, while one from 12 minutes
					// ago means a backup.
					if (saveBackup)
					{
						if (string.IsNullOrEmpty(historyFolderId))
						{
							saveBackup = false;
						}
						else
						{
							// A null result is treated as empty, null entries are skipped, and the
							// newest Archive by CreatedOnDate is used.
							var lastBackup = (Instance.FindConfigurationsInFolder(userContext, historyFolderId, new ElementType[]
							{
								ElementType.Archive
							}) ?? new ElementRegistration[0]).Where(r => r != null).OrderByDescending(r => r.CreatedOnDate).FirstOrDefault();
							if (lastBackup != null)
							{
								saveBackup = settings.AutoSaveBackupsInterval < DateUtilities.Now() - lastBackup.CreatedOnDate;
							}
						}
					}
				}
#pragma warning restore 618

				#region Auto backup settings
				ElementRegistration originalConfiguration = null;
				byte[] originalData = null;
				if (saveBackup)
				{
					//save backup
					originalConfiguration = new ORM<ElementRegistration>().Fetch(configuration.ComponentRegistrationId, false, false);
					originalData = originalConfiguration == null || !originalConfiguration.HasConfiguratonData ? null : originalConfiguration.GetData(false);
				}
				#endregion

				configuration.SetData(data);
				configuration.HistoryFolderID = historyFolderId;
				configuration.Store();

				// Without a history folder, only a warning is logged: no backup or preview is
				// written, but the events below are still sent.
				if (string.IsNullOrEmpty(historyFolderId))
				{
					log.Warn("Could not get history folder id for element registration.");
				}
				else
				{
					DateTime archiveDate = DateUtilities.Now();
					ElementRegistration backup = null;
					// A first save, or a previous version without data, produces no backup even
					// when saveBackup is true.
					if (saveBackup && originalData != null && originalData.Length > 0)
					{
						backup = ElementRegistrationBackup.CreateBackup(userContext, originalConfiguration, null, null, null, null);
					}

					// Called whenever a history folder exists, so the preview is updated even when
					// no backup was made. SavePreviewImage returns immediately if there is no
					// preview.
					SavePreviewImage(configuration.ComponentRegistrationId, userContext, saveBackup, historyFolderId, backup, archiveDate, preview, thumbnail);

					//don't store preview folder id anymore, get the docs in the preview folder
					configuration.hasPreview = true;
					configuration.hasThumbnail = null;
				}

                // Built after Store, so Timestamp reflects the saved ModifiedDate.
                var saveEvent = new ElementRegistrationChanged()
				{
					RegistrationId = configuration.ComponentRegistrationId,
					Timestamp = configuration.ModifiedDate.Ticks
				};
				InstanceAwareClientEventHelper.SendEvent("ConfigurationStorageBus.FOR_INSTANCE", saveEvent);
				ClientEventsService.SendEvent("ConfigurationStorageBus", saveEvent);

				// cause wrapper steps to be updated if they are still in memory.
				FlowEditService.UpdateWrappedSteps( configuration.ComponentRegistrationId);

				// Only registrations carrying the Page element type trigger a "Page Edited"
				// notification.
				if (configuration.ElementAttribute != null && configuration.ElementAttribute.Contains(ElementType.Page))
				{
					SendNotificationMessage(userContext, configuration.EntityFolderID, configuration.ComponentRegistrationId);
				}

			}
			catch (Exception ex)
			{
				// Any failure after the preconditions, including event and notification errors, is
				// rethrown wrapped in a LoggedException.
				throw new LoggedException("Error saving configuration", ex);
			}

		}

		/// <summary>
		/// Keeps one preview document per configuration, with id "{configurationId}.preview". If it
		/// exists and a backup was made, the current preview and thumbnail are first copied into a
		/// hidden, archived document in the history folder under the backup's id; both must be
		/// non-empty. If it does not exist, a new "Preview Image" document is created there. The
		/// new preview, and the thumbnail when given, are then uploaded.
		/// </summary>
		internal static void SavePreviewImage(string configurationId, AbstractUserContext userContext, bool saveBackup, string historyFolderId, ElementRegistration backup, DateTime archiveDate, byte[] preview, byte[] thumbnail)
		{
			// Null or empty preview bytes leave every document untouched.
			if (preview == null || preview.Length == 0)
			{
				return;
			}
			Document.Document previewDoc = DocumentService.Instance.GetByID(userContext, $"{configurationId}.preview");
			if (previewDoc != null)
			{
				if (saveBackup && backup != null)
				{
					FileData fd = previewDoc.Data == null ? null : previewDoc.Data.GetFileData();
					FileData tfd = previewDoc.ThumbnailData == null ? null : previewDoc.ThumbnailData.GetFileData();

					if (fd != null && tfd != null && fd.Contents != null && tfd.Contents != null && fd.Contents.Length > 0 && tfd.Contents.Length > 0)
					{
						Document.Document d = new Document.Document();
						d.EntityFolderID = historyFolderId;
						d.DocumentID = $"{backup.ComponentRegistrationId}.preview";
						d.Hidden = true;
						// The name starts with the archive time formatted as yyyyMMddHHmmss,
						// giving 14 digits.
						d.EntityName = d.DocumentName = $"{archiveDate:yyyyMMddHHmmss} - Backup of Preview Image";
						d.DocumentType = DocumentService.GetDocumentType("png").Extension;
						d.Archived = true;
						d.ArchivedBy = userContext.GetAccount().EntityName;
						d.ArchivedDate = DateUtilities.Now();
						// The document is saved before its content and thumbnail are attached,
						// because both calls address it by DocumentID.
						DocumentService.Instance.Save(userContext, d);

						DocumentService.Instance.UpdateDocument(userContext, d.DocumentID, fd);
						DocumentService.Instance.AddThumbnailToDocument(userContext, d.DocumentID, tfd);
					}
				}
				else
				{
					if (previewDoc.DocumentType == null)
					{
						previewDoc.DocumentType = DocumentService.GetDocumentType("png").Extension;
					}
				}
			}
			else
			{
				previewDoc = new Document.Document();
				previewDoc.EntityFolderID = historyFolderId;
				previewDoc.DocumentID = $"{configurationId}.preview";
				previewDoc.EntityName = previewDoc.DocumentName = $"Preview Image";
				DocumentService.Instance.Save(userContext, previewDoc);
			}

			//must set document type
			if (previewDoc.DocumentType == null)
			{
				// The type must be set before the upload below, because it becomes the file name's
				// extension.
				previewDoc.DocumentType = DocumentService.GetDocumentType("png").Extension;
			}

			//only do if the history folder ids differs
			if (previewDoc.EntityFolderID != historyFolderId)
			{
				previewDoc.EntityFolderID = historyFolderId;
			}

			// The file name is "PreviewImage." followed by the document type.
			DocumentService.Instance.UpdateDocument(userContext, previewDoc.DocumentID, new FileData(
				$"PreviewImage.{previewDoc.DocumentType}", preview));

			// The thumbnail is optional and is uploaded only when non-empty.
			if (thumbnail != null && thumbnail.Length > 0)
			{
				DocumentService.Instance.AddThumbnailToDocument(userContext, previewDoc.DocumentID,
							new FileData("thumb", thumbnail));
			}
		}

        /// <summary>
        /// Looks up PageData rows whose configuration_storage_id equals the registration. If none
        /// exist, or the "Page Edited" notification type is missing, nothing is sent. Only the
        /// first row supplies the page name and folder.
        /// </summary>
        private static void SendNotificationMessage(AbstractUserContext userContext, string configurationFolderID, string configurationID)
        {
            var data = new ORM<PageData>().Fetch(new WhereCondition[] { new FieldWhereCondition("configuration_storage_id", QueryMatchType.Equals, configurationID) }, false, false);
            if (data != null && data.Length > 0)
            {
                var notifType = NotificationService.Instance.GetNotificationTypeByName( userContext, "Page Edited" );
                if( notifType != null )
                {
	                NotificationMessage notificationMessage = new NotificationMessage();
	                notificationMessage.Subject = $"'{data[0].EntityName}' {"Page Updated"}";
	                var messageBody = new System.Text.StringBuilder();
	                messageBody.AppendLine("<html><body>");
	                messageBody.Append("<p><span style=\"font-weight:bold\">Updated by: </span><span>");
	                // The email address and page name are HTML-encoded so characters such as < and
	                // & show as text in the HTML body.
	                messageBody.Append(System.Net.WebUtility.HtmlEncode(userContext.GetAccount().EmailAddress));
	                messageBody.Append("</span></p>");
	                messageBody.AppendFormat("Page '{0}' has been Updated", System.Net.WebUtility.HtmlEncode(data[0].EntityName));
	                messageBody.Append("</body></html>");
	                notificationMessage.Text = messageBody.ToString();
	                notificationMessage.FolderId = data[0].EntityFolderID;
	                notificationMessage.FolderPath = FolderService.Instance.GetByID(userContext, data[0].EntityFolderID).FullPath;
	                notificationMessage.ResponseUrl = FolderService.Instance.GetFolderUrl(userContext, data[0].EntityFolderID);
	                // Queued under the notification type, with the page's configuration storage id
	                // and folder id.
	                NotificationService.Instance.QueueNotification(userContext, notifType.NotificationTypeID, data[0].ConfigurationStorageID, data[0].EntityFolderID, notificationMessage);
                }
            }
        }

		/// <summary>
		/// Restores the inputted configuration backup to its latest saved state.
		/// </summary>
		/// <param name="userContext">The user context.</param>
		/// <param name="registrationId">The backup configuration to revert to.</param>
		public void RestoreBackup(AbstractUserContext userContext, string registrationId)
		{
			// Whitespace-only ids are rejected too, although the exception type is
			// ArgumentNullException.
			if (string.IsNullOrWhiteSpace(registrationId))
			{
				throw new ArgumentNullException(nameof(registrationId));
			}

			ElementRegistrationBackup.RestoreBackup(userContext, registrationId);
		}

        /// <summary>
        /// Returns true if there is a thumbnail.
        /// </summary>
        /// <param name="userContext">The userContext to retrieve the thumbnail document with</param>
        /// <param name="registrationId">The registration ID that we are retrieving the thumbnail for</param>
        /// <returns>True if there is a thumbnail</returns>
        public bool HasThumbnail(AbstractUserContext userContext, string registrationId)
        {
            // Empty ids are rejected as well as null ones.
            if (string.IsNullOrEmpty(registrationId))
            {
                throw new ArgumentNullException(nameof (registrationId));
            }

			Document.Document document = null;
			bool hasThumbnail = false;
			
			// Any failure while loading the preview document is rethrown as a LoggedException.
			try
			{
				document = GetPreviewDocument(userContext, registrationId);
			}
			catch (Exception ex)
			{
                throw new LoggedException("Error loading configuration thumbnail data.", ex);
			}

			// No preview document means false. Thumbnail data that is present counts as true
			// without its bytes being checked. Otherwise the result is true only when the main
			// file's contents are non-empty.
			if (document != null)
			{
				// Thumbnail data may not have been loaded on the document so load it up
				// load the thumbnail bytes. Don't actually send the thumbnail to this expression if the thumbnail bytes themselves are 'empty'.
				if (document.ThumbnailData != null)
				{
					hasThumbnail = true;
				}
				else if (document.Data != null && document.Data.GetFileData() != null)
				{
					hasThumbnail = ArrayUtilities.IsNotEmpty(document.Data.GetFileData().Contents);
				}
			}

            return hasThumbnail;
        }
    }
}
