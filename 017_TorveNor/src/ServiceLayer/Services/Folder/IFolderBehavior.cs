using System;
using System.Linq;

using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// Contract a folder type implements to control actions, naming, views, caching, export,
    /// navigation and state changes for folders that use it.
    /// </summary>
    public interface IFolderBehavior
    {
        /// <summary>
        /// Receives the proposed actions and returns the set to offer, so a folder type can drop or
        /// add entries.
        /// </summary>
        BaseActionType[] GetFolderActions(
            Folder folder,
            BaseActionType[] proposedActions,
            EntityActionType[] types
        );

        bool CanRemoveEntity(AbstractFolderEntity folderEntity);
        bool CanAddEntity(AbstractFolderEntity folderEntity);
        bool CanBeUnset();

        /// <summary>
        /// Checks a proposed name; it returns nothing, so a rejection must come from the method
        /// itself.
        /// </summary>
        void ValidateFolderName(string folderName);
        bool CanBeSetByUser();
        /// <summary>
        /// Nullable answers here and in the view and event members let null mean no preference,
        /// distinct from an explicit true or false.
        /// </summary>
        bool? CanBeRootFolder();

        void AfterDelete(AbstractFolderEntity folderEntity);
        void AfterSave(AbstractFolderEntity folderEntity);

        bool? ShowInTreeView();
        bool? ShowBrowseView();
        bool? GetSendEventsOnFolderSave();
        bool? GetSendEventsOnFolderOwnedDataSave();
        bool? GetSendEventsOnAddingToFolder();
        bool CanUserChangeDefaultPage();
        SubMenuBehavior GetSubMenuBehavior();
        string SubMenuGroupName { get; }

        bool CanChangeNameAndDescription();
        string GetFolderEntityName(Folder f, string currentName);
        string GetFolderShortTypeName(Folder f);
        /// <summary>
        /// The forHeader flag lets the header text differ from the description shown elsewhere.
        /// </summary>
        string GetFolderEntityDescription(Folder f, string currentDescription, bool forHeader);

        /// <summary>
        /// On the folder properties view, a selector exists which includes all non-abstract classes.
        /// This string is used in that selector.
        /// </summary>
        string FolderBehaviorName { get; }
        /// <summary>
        /// Called during folder creation **prior to saving**
        /// </summary>
        void OnBehaviorAssigned(Folder f);
        /// <summary>
        /// Called after the folder has been saved and behavior has been assigned.
        /// </summary>
        void AfterBehaviorAssigned(Folder f);

        /// <summary>
        /// Receives both states before the change; OnStateChangeCompleted gets only the new state
        /// once the change is done.
        /// </summary>
        void OnStateChange(Folder f, string oldState, string newState);
        void OnStateChangeCompleted(Folder f, string newState);
        bool RecordStateChange { get; }


        void OnFolderHidden(Folder f);
        void OnFolderUnhidden(Folder f);

        Type GetFolderExtensionDataType();
        ViewPageData[] GetViewPages(Folder folder);
        string GetDefaultPageName(Folder folder);

        FolderPermissionBehavior PermissionBehavior { get; }
        bool CanBeRecent { get; }
        bool CanBeDefaultFolder { get; }
        bool CanBeFavorites { get; }
        bool AlwaysOpenInNewWindow { get; }
        bool ShowAlternateViews { get; }

        DataPair[] GetAdditionalFolderViewData(Folder f);
        void CommitAdditionalFolderData(Folder folder, DataPair[] data);
        /// <summary>
        /// Takes the current user's permission flags so read-only status can depend on that user's
        /// rights.
        /// </summary>
        bool IsAdditionalFolderViewDataReadOnly(Folder folder, FolderPermission currentUserPermissions);

        string OverrideCreateActionName { get; }

        bool ShouldAutoLockScreen(Folder folder);
        TimeSpan GetLockScreenTimeout(Folder folder);

        SubFolderViewData[] OrderSubFolders(SubFolderViewData[] subFolders);

        IORMEntity[] ProcessExportEntities(string folderId, IORMEntity[] entities);
        bool IsExportable(Folder f);
        bool ContainsStructures();

        bool AuditFolderViews { get; }

        /// <summary>
        /// By these parameter names, includeDeleted adds deleted items and loadIfNotExists allows
        /// loading when nothing is held yet.
        /// </summary>
        T[] GetFolderObjects<T>(Folder f, bool includeDeleted = false, bool loadIfNotExists = true) where T : AbstractEntity;

        T[] GetFolderObjectsWithExtensionType<T, ExtensionType>(Folder f, bool includeDeleted = false, bool loadIfNotExists = true)
            where T : AbstractEntity;

        AbstractFolderEntity[] GetFolderObjects(Folder f, Type t, bool includeDeleted = false, bool loadIfNotExists = true);

        /// <summary>
        /// The cache members share a createIfNotExist flag whose default is true, so a call without
        /// it may create the cache for the folder.
        /// </summary>
        void AddToCache(Folder f, AbstractFolderEntity value, bool createIfNotExist = true);
        void RemoveFromCache(Folder f, AbstractFolderEntity value, bool createIfNotExist = true);
        void UpdateCacheItem(Folder f, AbstractFolderEntity value, bool createIfNotExist = true);
        void PopulateCache<T>(Folder f, T[] values);
        /// <summary>
        /// When true, page names are passed through the platform translation syntax.
        /// </summary>
        bool TranslatePageNames();                      // page names can be written using platform translation syntax to be able to translate the page names to other languages.
        bool TranslateFolderNames();                    // folder names and descriptions can be written using platform translation syntax to be able translate the folder names and descriptions to other languages.
        bool IsFormAvailableInDisplayType(Folder folder, DisplayType type);     // normal form, preview, print
        DefaultFolderReport[] GetFolderReports(Folder folder);
        IContextProvider GetContext(Folder folder);     // new WF Data Context where data from the folder form pages can be retrieved and written


        FolderNavigationPanel GetNavigationPanelInfo(Folder folder);    // folders can specify details of where there associated left navigation panel is
        bool IsVisible(Folder f);

        IORMEntity[] GetSuggestedExports(Folder folder);

        ImageInfo GetIcon();

	    bool IgnoreShowInTreeForSubFolders { get; }

        PortalActionsBarVisibility DefaultActionsVisibility { get; }
        bool AllowUserPinActions { get; }
        bool CanDeleteFolder(string folderID);
    }

}
