/*
 * Loads and caches the folders and entities an entity picker shows for one set of entity types,
 * filters and settings. The folder, recent and favorite properties load on first read and keep
 * their results in fields. Single folders and entity headers go through locked per-instance
 * dictionaries keyed by id, while lists of root folders, subfolders and entities are fetched
 * afresh on every call with the same types and filters. Reading RootFolder or CurrentFolder can
 * write a resolved or normalized id back into the settings object, and RefreshFavorites clears the
 * favorite caches so the next read reloads them.
 */
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalvoVia.Mvc.Host.Helpers
{
	public class EntityPickerDataLoader
	{
        /// <summary>
        /// The settings object is stored as given, so the folder ids that RootFolder and
        /// CurrentFolder write into it are visible to the caller's object.
        /// </summary>
        public EntityPickerDataLoader(EntityTypeInfo[] types, string[] filters, EntityPickerSettings settings)
		{
			this.types = types;
			this.filters = filters;
			this.settings = settings;
		}

        private Log log = new Log(typeof(EntityPickerDataLoader));

        private EntityTypeInfo[] types;
        private string[] filters;

        /// <summary>
        /// Reads the current user context on every access instead of capturing it at construction.
        /// </summary>
        public AbstractUserContext UserContext
        {
            get
            {
                return UserContextHolder.GetCurrent();
            }
        }

		#region Load Folders


		private EntityPickerSettings settings;
		public EntityPickerSettings Settings
		{
			get { return this.settings; }
		}

		private FolderForTree rootFolder;
		public FolderForTree RootFolder
		{
			get
			{
				// A null result is not cached, so each read retries the lookup for as long as no
				// root folder resolves.
				if (rootFolder == null)
				{
					// When asked to use a system folder as root and no root id was given, this
					// writes the resolved system folder id into settings, so later reads and other
					// holders of settings see it.
					if (settings.UseSystemFolderAsRoot && string.IsNullOrEmpty(settings.RootFolderId))
						settings.RootFolderId = ServiceHolder.FolderService.GetSystemFolderID(this.UserContext, settings.RootSystemFolder);

					if (!string.IsNullOrEmpty(settings.RootFolderId))
						rootFolder = FetchFolder(settings.RootFolderId);
				}

				return rootFolder;
			}
		}

		private FolderForTree currentFolder;
		public FolderForTree CurrentFolder
		{
			get 
			{
				if (currentFolder == null)
				{
					// A whitespace-only current folder id is normalized to "" in settings and then
					// treated as no current folder.
					if (string.IsNullOrWhiteSpace(settings.CurrentFolderId))
						settings.CurrentFolderId = "";
					if (!string.IsNullOrEmpty(settings.CurrentFolderId))
						currentFolder = FetchFolder(settings.CurrentFolderId);
				}

				return currentFolder; 
			}
		}

		private FolderForTree parentFolder;
		public FolderForTree ParentFolder
		{
			get
			{
				if (parentFolder == null)
				{
					// Depends on CurrentFolder, so reading ParentFolder may load the current
					// folder first. A current folder without an EntityFolderID has no parent.
					if (CurrentFolder != null && !string.IsNullOrEmpty(CurrentFolder.EntityFolderID))
						parentFolder = FetchFolder(CurrentFolder.EntityFolderID);
				}

				return parentFolder;
			}
		}

		private FolderForTree sharedFolder = null;
		public FolderForTree SharedFolder
		{
			get
			{
				if (sharedFolder == null)
				{
					// Resolves the user's shared-with-me system folder id and loads that folder
					// through the folder cache.
					string mineId = ServiceHolder.FolderService.GetSystemFolderID(this.UserContext,
							SystemFolder.SharedWithMe);
					if (!string.IsNullOrEmpty(mineId))
						sharedFolder = FetchFolder(mineId);
				}

				return sharedFolder;
			}
		}
		#endregion

		#region Load Recent and Favorites

		private EntityHeaderData[] recentItems;
		public EntityHeaderData[] RecentItems
		{
			get
			{
				if (recentItems == null)
				{
					recentItems = ServiceHolder.RecentPickedEntityService.GetMyRecentPickedEntities(
							 UserContextHolder.GetCurrent(), types, filters);
											
					// A null from the service becomes an empty array, which is cached, so the
					// service is asked only once.
					if (recentItems == null)
					{
						recentItems = new EntityHeaderData[0];
				}
			}
				return recentItems;
			}
		}

        private FavoriteReturn[] favoritesData;
        public FavoriteReturn[] FavoritesData
        {
            get
            {
                // Only a non-null result is cached.
                if(favoritesData == null)
                    favoritesData = ServiceHolder.FolderService.GetMyFavoriteEntities(UserContextHolder.GetCurrent(), types, filters);
                
                return favoritesData;
            }
        }

        private EntityHeaderData[] favoriteItems;
        public EntityHeaderData[] FavoriteItems
        {
            get
            {

                if (favoriteItems == null)
                {
                    System.Collections.Generic.List<EntityHeaderData> allData = new System.Collections.Generic.List<EntityHeaderData>();

                    // Each favorite's ReferenceId is resolved through the entity cache. Favorites
                    // whose header cannot be loaded are left out, so the result can be shorter
                    // than FavoritesData.
                    foreach (FavoriteReturn favData in this.FavoritesData)
                    {
                        EntityHeaderData entity = this.FetchEntityHeader(favData.ReferenceId);
						if (entity != null)
							allData.Add(entity);
                    }
                    favoriteItems = allData.ToArray();
                }
                return favoriteItems;
            }
        }

		/// <summary>
		/// Clears both favorite caches so the next read of FavoriteItems reloads from the service.
		/// It also adds the Favorites flag to ExpandFolders in settings.
		/// </summary>
		internal void RefreshFavorites()
		{
			this.favoriteItems = null;
			this.favoritesData = null;
			this.settings.ExpandFolders |= PickerFolders.Favorites;
		}

		#endregion

		#region Fetch (with caching)

		private Dictionary<string, FolderForTree> foldersCache = new Dictionary<string, FolderForTree>();
		private object lockFetchFolder = new object();
		/// <summary>
		/// Returns the cached folder for an id, or fetches and caches it under a per-instance lock.
		/// Null results are not cached, so a missing folder is looked up again on each call.
		/// </summary>
		internal FolderForTree FetchFolder(string folderId)
		{
			lock (lockFetchFolder)
			{
				FolderForTree folder = null;
				if (this.foldersCache.ContainsKey(folderId))
					folder = this.foldersCache[folderId];
				else
				{
					folder = ServiceHolder.FolderService.GetFolderForTreeById(UserContextHolder.GetCurrent(), folderId);
					if (folder != null)
						this.foldersCache[folderId] = folder;
				}
				return folder;
			}
		}

		private Dictionary<string, EntityHeaderData> entitiesCache = new Dictionary<string, EntityHeaderData>();
		private object lockFetchEntity = new object();
		/// <summary>
		/// Follows the same caching rule as FetchFolder, with its own lock and dictionary for
		/// entity headers.
		/// </summary>
		internal EntityHeaderData FetchEntityHeader(string entityId)
		{
			lock (lockFetchEntity)
			{
				EntityHeaderData ehdata = null;
				if (this.entitiesCache.ContainsKey(entityId))
					ehdata = this.entitiesCache[entityId];
				else
				{
					ehdata = ServiceHolder.FolderService.GetEntityByID(UserContextHolder.GetCurrent(), entityId);
					if (ehdata != null)
						this.entitiesCache[entityId] = ehdata;
				}

				return ehdata;
			}
		}

		/// <summary>
		/// The list fetches below are not cached, and each turns a null service result into an
		/// empty array.
		/// </summary>
		internal FolderForTree[] FetchRootFolders()
		{
            FolderForTree[] folders = ServiceHolder.FolderService.GetRootFoldersWithFilters(this.UserContext, types, filters);
            return folders ?? (new FolderForTree[] { });
		}

		internal FolderForTree[] FetchSubFolders(string folderId)
		{
			FolderForTree[] folders = ServiceHolder.FolderService.GetSubFoldersWithFilters(this.UserContext, types, folderId, filters);
            return folders ?? (new FolderForTree[] { });
		}

		internal EntityHeaderData[] FetchEntities(string folderId)
		{
            EntityHeaderData[] data = ServiceHolder.FolderService.GetEntitiesWithFilters(this.UserContext, types, folderId, filters);
            return data ?? (new EntityHeaderData[] { });
		}


		/// <summary>
		/// Unlike the static helper, a type whose extension name is null or empty matches any
		/// entity with that type name, whatever the entity's extension. The entity must still pass
		/// the folder service filter. Exceptions are logged and give false.
		/// </summary>
		internal bool EntityCanBePicked(EntityHeaderData entity)
		{
			try
			{

				if (!types.Any(t =>
						(t.EntityTypeName == entity.TypeName && (string.IsNullOrEmpty(t.ExtensionTypeName) || 
						t.ExtensionTypeName == entity.ExtensionTypeName))))
				{
					return false;
				}

				return ServiceHolder.FolderService.FilterEntity(UserContext, entity.Id, filters);
			}
			catch(Exception e)
			{
                log.Error(e);
                return false;
			}
		}

		internal EntityHeaderData[] FetchEntitiesOfType(EntityTypeInfo ofType)
		{
			// Queries a single type with the loader's filters, passing a null folder id where the
			// other fetches pass a folder.
			EntityHeaderData[] data = ServiceHolder.FolderService.GetEntitiesWithFilters(this.UserContext, new EntityTypeInfo[] { ofType }, null, filters);
            return data ?? (new EntityHeaderData[] { });
		}

		#endregion
	}
}
