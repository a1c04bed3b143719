/*
 * Builds the data a portal client needs to render a folder view, and manages the folder-creation
 * actions and folder lookups that feed it. GetFolderViewData either builds a virtual Favorites or
 * Recent folder, or loads a real folder and follows an alias to its target. For a real folder it
 * checks view permission, then assembles actions, pages, subfolders, parents, settings and
 * favorite status from the folder's behavior and the portal settings. Create actions come from a
 * shared static list of activation services: AddActivationService, RemoveActivationService and
 * ClearActivationServices maintain it, and GetCreateActions walks a copy of it. GetCreateMethods
 * adds one create action per user-settable behavior type plus an add-alias action, whose callback
 * AddAlias stores the new alias folder. GetByID and GetAll apply permission checks before reading
 * through the folder ORM.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.EntityActions;
using TorveNor.Design.Flow;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.AuditService;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.RootNodes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.AOP;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Logging;
using TorveNor.Utilities.Service;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// Provides methods for the management of <see cref="Folder"/> instances.
    /// </summary>
    public partial class FolderService : BaseEntityService<Folder>, IFolderService
    {
        #region FolderViewData
        #region Services used by the FolderService (private)
        /// <summary>
        /// Gets the view data for a Folder. Will contain information traditionally used for rendering the pages for a FolderView in the Portal.
        /// </summary>
        /// <param name="userContext">The user context to use to fetch the folder view data with.</param>
        /// <param name="folderID">The ID of the folder to fetch the view data for.</param>
        /// <param name="actionTypes">
        /// The action types that you want to get when fetching.
        /// As this is on the FolderService, the action types will be for creating child folders/objects in this folder.
        /// </param>
        /// <returns>The view data associated with this folder.</returns>

        public FolderViewData GetFolderViewData(AbstractUserContext userContext, string folderID, EntityActionType[] actionTypes)
        {
            // The caller's actionTypes is replaced by the set derived from the user context's
            // display type, so both the action fetch and the final type filter below work on that
            // set.
            actionTypes = DisplayTypeHelper.ConvertDisplayTypeToEntityActionType(userContext.DisplayType);

            // The two virtual folder IDs have no stored folder. Their view is built entirely here
            // with full permissions, one fixed page and the user's favorites or recent list as
            // subfolders, and it returns before any database lookup or permission check.
            if (folderID == "FavoritesFolder" || folderID == "RecentFolder")
            {
                FolderViewData pvd = new FolderViewData();
                pvd.CurrentUserPermissions = FolderPermission.All;
                FolderForTree[] returnVal = null;

                if (folderID == "FavoritesFolder")
                {
                    pvd.FolderName = "Favorites";
                    pvd.FolderPath = "Favorites";
                    pvd.Pages = new ViewPageData[] {
                        new SilverlightPortalPage("Favorite Folders", 0, null, "e027d523-a500-400f-aa2a-92a333411ef6",
                        new DisplayType[] {DisplayType.Silverlight, DisplayType.Html,  DisplayType.HtmlWithSilverlight})
                    };
                    pvd.DefaultPageName = "Favorite Folders";
                    returnVal = GetMyFavoritesForTree(userContext);
                }
                
                if (folderID == "RecentFolder")
                {
                    pvd.FolderName = "Recent";
                    pvd.FolderPath = "Recent";
                    pvd.Pages = new ViewPageData[] {
                        new SilverlightPortalPage("Recent Folders", 0, null, "328ebe28-6c80-41ab-8b9d-d2bf8186c617",
                        new DisplayType[] {DisplayType.Silverlight, DisplayType.Html,  DisplayType.HtmlWithSilverlight})
                    };
                    pvd.DefaultPageName = "Recent Folders";
                    returnVal = GetMyRecentFoldersForTree(userContext);
                }

                // Favorite status is looked up by the virtual ID itself, so the Favorites or
                // Recent entry can be marked as a favorite like a real folder.
                FavoriteReturn fav = FavoritesManager.GetFavoriteReturn(FavoriteReferenceType.Folder, folderID);
                if (fav != null)
                {
                    pvd.IsFavorite = true;
                    pvd.FavoriteType = fav.FavoriteType;
                    pvd.Alias = fav.Name;
                    pvd.OrderNum = fav.OrderNum;
                }
                
                // get the list of folders that should be under my
                // favorites and return them here as the sub folders.
                if (returnVal != null)
                {
                    List<SubFolderViewData> list = new List<SubFolderViewData>();
                    foreach (FolderForTree i in returnVal)
                    {
                        string subMenuGroupName = null;
                        // A group name is kept only when the subfolder's behavior groups sub-menus
                        // and also names a group; otherwise it stays null.
                        if (i.Folder.GetFolderBehavior().GetSubMenuBehavior() == SubMenuBehavior.Group
                         && !string.IsNullOrEmpty(i.Folder.GetFolderBehavior().SubMenuGroupName))
                            subMenuGroupName = i.Folder.GetFolderBehavior().SubMenuGroupName;
                        list.Add(new SubFolderViewData(i.Folder, i.HasSubFolders, i.Folder.GetFolderBehavior().GetSubMenuBehavior(), subMenuGroupName));
                    }
                    
                    // Virtual folder children are sorted by display name, whereas real subfolders
                    // further down are ordered by the behavior's OrderSubFolders.
                    pvd.SubFolders = list.OrderBy(item => item.FolderDisplayName).ToArray();
                }

                pvd.FolderID = folderID;

                return pvd;
            }
            
            // GetByID returns null for a null or unknown ID, and for an existing folder it first
            // runs EnsureUserContextPermissions with CanUse; the explicit CanView check follows.
            Folder folder = GetByID(userContext, folderID);
            
            if (folder == null)
            {
                // Not found.
                return null;
            }
            // A failed check is logged with the account's email and raised as a
            // BusinessRuleException rather than returned as null. Unlike the later permission
            // calls, this one passes a final false argument.
            if (!FolderPermissionHelper.VerifyAccountPermission(folderID, userContext.GetAccount(), FolderPermission.CanView, false))
            {
                log.Warn("User {0} does not have permission to folder {1}", userContext.GetAccount().EmailAddress, folderID);
                throw new BusinessRuleException("User does not have permission to access this folder");
            }

            // Captured before alias resolution, so the view reports the behavior type of the
            // folder that was opened even when the content shown comes from the alias target.
            string folderBehaviorType = folder.FolderBehaviorType;
            // Stays empty unless the opened folder is an alias; a non-empty value later triggers
            // the delete-action swap.
            string aliasFolderId = string.Empty;
            BaseActionType aliasDeleteAction = null;

            // The system alias folder holds the entity aliases itself (no AliasFolderData): it is shown as it is.
            if (folder.GetFolderBehavior() is AliasFolderBehavior alias && folder.GetExtensionData<AliasFolderData>() != null)
            {
                // The alias's own ID and its behavior's delete action are saved here, before
                // folder is overwritten with the target.
                aliasFolderId = folder.FolderID;
                aliasDeleteAction = alias.GetDeleteAction(folder);
                // The target is fetched with the same user context, so its own permission check
                // applies. A target that is not found yields null, just like an unknown folder.
                folder = GetByID(userContext, folder.GetExtensionData<AliasFolderData>().TargetFolderId);
                if (folder == null)
                {
                    // Target not found.
                    return null;
                }
                // Reassigned so that every later lookup by ID (description, permissions,
                // subfolders, recent list, favorites) uses the target folder.
                folderID = folder.FolderID;
            }

            IFolderBehavior behavior = folder.GetFolderBehavior();
            
            //just need to auditFolderView, this is the point where we know if it is allowed by the user so we need to double check later on the front end
            if (behavior.AuditFolderViews)
            {
                // The audit entry is posted under the root user context rather than the caller's,
                // with change type Viewed.
                AuditService.AuditService.Instance.PostAuditById(UserContextHolder.GetRootUserContext(), folderID, folder.GetEntityShortName(), folder.EntityName, ChangeType.Viewed, "Opened");
            }

            FolderViewData folderViewData = new FolderViewData(folder);
            
            // Availability is judged against the root user context's display type, and the same
            // value is reused for each subfolder further down.
            DisplayType possibleDisp = UserContextHolder.GetRootUserContext().DisplayType;
            folderViewData.AvailableForDisplayType = behavior.IsFormAvailableInDisplayType(folder, possibleDisp);
            
            folderViewData.FolderID = folderID;
            folderViewData.FolderName = folder.EntityName;
            folderViewData.FolderPath = folder.FullPath;
            folderViewData.FolderOrder = folder.FolderOrder;
            folderViewData.FolderBehaviorType = folderBehaviorType;
            folderViewData.AliasFolderId = aliasFolderId;
            folderViewData.AllowUserPinActions = behavior.AllowUserPinActions;
            folderViewData.DefaultActionsVisibility = behavior.DefaultActionsVisibility;

            // Check for the rootnode override name for this folder
            RootNodeFolder rootNodeFolder = GetRootNodeByFolderId(userContext, folder.FolderID);
            // A root-node override name replaces the folder's own name only when it contains
            // non-whitespace text.
            if (rootNodeFolder != null && !string.IsNullOrWhiteSpace(rootNodeFolder.OverrideName))
            {
                folderViewData.FolderName = rootNodeFolder.OverrideName;
            }

            folderViewData.NavigationPanel = behavior.GetNavigationPanelInfo(folder);
            // The description is fetched generically, keyed by the Folder type's full name and the
            // resolved folder ID.
            folderViewData.FolderDescription = GetDescriptionForAnyEntity(userContext, typeof(Folder).FullName, folderID);
            folderViewData.ShowInTree = folder.ShowInTree;
            // FilterActions works on the folder's full action list before the platform filter. A
            // null result leaves FolderActions unset, and the later steps then treat the folder as
            // having no actions.
            BaseActionType[] methods = FilterActions(folder, folder.GetEntityActions(userContext, actionTypes));
            if (methods != null)
            {
                List<BaseActionType> actionList = FilterPlatformEntityActions(folder, new List<BaseActionType>(methods));
                // The create-root-folder action is appended when CreateFolderHelper calls for it,
                // so it exists before favorites processing and the type filter.
                if (CreateFolderHelper.ShouldAddCreateRootFolderAction(actionList))
                {
                    actionList.Add(new CreateRootFolderAction(null));
                }

                methods = actionList.ToArray();

                // Each remaining action is passed with the folder to FavoritesManager before the
                // final filter by action type.
                Array.ForEach(methods, (BaseActionType a) => {
                    FavoritesManager.ProcessActionForFavorite(folder, a);
                });

                // FilterActionListByType applies the action types derived from the display type at
                // the top of the method.
                folderViewData.FolderActions = FilterActionListByType(actionTypes, methods).ToArray();
            }

            if (folderViewData.FolderActions != null)
            {
                //before sending it back we should set the unique name property for every folder action
                //to make sure Studio and Runtime construct the same entity action unique name for each of them.
                foreach (BaseActionType folderAction in folderViewData.FolderActions)
                {
                    // Unnamed actions get no unique name. A named action gets one built from the
                    // folder ID, the Folder type name, its name, category and sub-category; after
                    // alias resolution that folder ID is the target's.
                    if (!string.IsNullOrWhiteSpace(folderAction.Name))
                        folderAction.ActionUniqueName = ActionIdentifierHelper.MakeEntityActionUniqueName(folderID, typeof(Folder).FullName, folderAction.Name, folderAction.Category, folderAction.SubCategory);
                }
                // For an alias, the target's 'Delete Folder' action is replaced by the alias
                // behavior's delete action. If the alias behavior has none, the target's delete
                // action is still removed.
                if (!string.IsNullOrEmpty(aliasFolderId))
                {
                    List<BaseActionType> actions = new List<BaseActionType>(folderViewData.FolderActions);
                    // Only the first action with that exact name is matched and removed.
                    BaseActionType oldDeleteFolderAction = actions.FirstOrDefault(s => s.Name == "Delete Folder");
                    if (oldDeleteFolderAction != null)
                        actions.Remove(oldDeleteFolderAction);
                    if (aliasDeleteAction != null)
                        actions.Add(aliasDeleteAction);
                    folderViewData.FolderActions = actions.ToArray();
                }
            }
            // Pages start with the behavior's view pages. The portal default page may then be
            // added or removed, and finally pages the user may not see are dropped.
            List<ViewPageData> pages = new List<ViewPageData>();
            ViewPageData[] folderPages = behavior.GetViewPages(folder);
            if (folderPages != null)
            {
                pages.AddRange(folderPages);
            }

            bool hasUserPages         = false;
            PortalSettings portalSettings = PortalSettingsService.GetInternalPortalSettings();

            // The folder counts as having user pages when any page is a SilverlightPortalPage with
            // a non-empty ViewPageID; the scan stops at the first match.
            if (folderPages != null && folderPages.Length > 0)
            {
                foreach (ViewPageData p in folderPages)
                {
                    if (p is SilverlightPortalPage && !string.IsNullOrEmpty((p as SilverlightPortalPage).ViewPageID))
                    {
                        hasUserPages = true;
                        break;
                    }
                }
            }

            bool addSystemRootPage = false;

            // The setting that decides whether to add the system default page depends on user
            // pages: ShowDefaultPageIfUserPageSpecified when they exist,
            // ShowDefaultPageIfSystemPageSpecified otherwise.
            if (hasUserPages)
            {
                if (portalSettings.ShowDefaultPageIfUserPageSpecified)
                    addSystemRootPage = true;
            }
            else
            {
                if (portalSettings.ShowDefaultPageIfSystemPageSpecified)
                    addSystemRootPage = true;
            }

            string navigateDefaultPageId = portalSettings.NavigateDefaultPageId;

            // Every display type other than Silverlight uses the HTML default page ID instead.
            if (userContext.DisplayType != DisplayType.Silverlight)
            {
                navigateDefaultPageId = portalSettings.NavigateDefaultHTMLPageId;
            }
            
            SilverlightPortalPage defaultPage = null;
            bool defaultPageHandled = false;

            //add System Root Page and also update HTML one if it exists
            if (addSystemRootPage || pages.Count == 0)
            {
                // This step runs when the settings ask for the default page or the folder has no
                // pages, but only if ShowDefaultPage is on. Setting defaultPageHandled here blocks
                // the removal step below even when no page ID is configured.
                if (portalSettings.ShowDefaultPage)
                {
                    defaultPageHandled = true;
                    if (!string.IsNullOrWhiteSpace(navigateDefaultPageId))
                    {
                        // A page already carrying the default configuration storage ID is kept as
                        // the default and no duplicate is added. Otherwise a new default page with
                        // order -1 is appended.
                        foreach (ViewPageData vd in pages)
                        {
                            if (vd is SilverlightPortalPage && (vd as SilverlightPortalPage).ConfigurationStorageID == navigateDefaultPageId)
                            {
                                defaultPage = (vd as SilverlightPortalPage);
                                break;
                            }
                        }

                        if (defaultPage == null)
                        {
                            pages.Add(new SilverlightPortalPage(portalSettings.NavigateDefaultPageName, -1, null, navigateDefaultPageId, new DisplayType[] {DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight}));
                        }
                    }
                }
            }

            // When the default page was not handled above, and the folder has user pages while the
            // system page is not wanted, the page matching the default page ID is removed.
            if (!defaultPageHandled && hasUserPages && !addSystemRootPage)
            {
                //one user-defined page matched the name so we needed to remove the
                //default system page from our list.
                if (defaultPage == null)
                {
                    defaultPage = pages.OfType<SilverlightPortalPage>().FirstOrDefault(p => p?.ConfigurationStorageID == navigateDefaultPageId);
                }

                if (defaultPage != null)
                {
                    pages.Remove(defaultPage);
                }
            }

            // If the list is empty at this point, the default page is added regardless of
            // ShowDefaultPage, so at least one page exists before the visibility filter; that
            // filter may still remove it.
            if (pages.Count == 0)
            {
                pages.Add(new SilverlightPortalPage(portalSettings.NavigateDefaultPageName, -1, null, navigateDefaultPageId, new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            }

            //remove the pages that are not allowed or not available for this display type
            foreach (ViewPageData page in pages.ToArray())
            {
                // The loop runs over a snapshot array because pages is modified inside it. A page
                // is removed when the visibility rule rejects its name or when its display types
                // omit the user's; for example, a page listing only Silverlight is removed for an
                // Html user.
                if (!PageVisibilityRuleBehavior.IsPageAllowed(folder, page.ViewPageName))
                {
                    pages.Remove(page);
                }
                else if (!page.DisplayType.Contains(userContext.DisplayType))
                {
                    pages.Remove(page);
                }
            }

            folderViewData.Pages           = pages.ToArray();
            // The behavior's default page name is used if set. Only a null name falls back to the
            // first remaining page, and the name stays null when no pages remain.
            folderViewData.DefaultPageName = behavior.GetDefaultPageName(folder);
            if (folderViewData.DefaultPageName == null && folderViewData.Pages != null && folderViewData.Pages.Length > 0)
            {
                folderViewData.DefaultPageName = folderViewData.Pages[0].ViewPageName;
            }

            folderViewData.DefaultReports = behavior.GetFolderReports(folder);

            // A missing account stops the build with a LoggedException before any of the
            // permission-dependent fields are set.
            Account account = userContext.GetAccount();
            if (account == null)
            {
                throw new LoggedException("account cannot be null.");
            }

            folderViewData.CanSeeHidden    = FolderPermissionHelper.VerifyAccountPermission(folderID, account, FolderPermission.CanSeeHidden);
            folderViewData.HeaderDisplay   = behavior.GetFolderEntityDescription(folder, folder.EntityDescription, true);
            // Real subfolders also record their own display availability and are ordered by the
            // behavior, not alphabetically.
            FolderForTree[] subResults     = GetSubFoldersForTree(userContext, folderID);
            if (subResults != null)
            {
                List<SubFolderViewData> l = new List<SubFolderViewData>();
                foreach (FolderForTree i in subResults)
                {
                    string subMenuGroupName = null;
                    if (i.Folder.GetFolderBehavior().GetSubMenuBehavior() == SubMenuBehavior.Group
                     && !string.IsNullOrEmpty(i.Folder.GetFolderBehavior().SubMenuGroupName))
                        subMenuGroupName = i.Folder.GetFolderBehavior().SubMenuGroupName;
                    SubFolderViewData sv = new SubFolderViewData(i.Folder, i.HasSubFolders, i.Folder.GetFolderBehavior().GetSubMenuBehavior(), subMenuGroupName);
                    sv.AvailableForDisplayType = i.Folder.GetFolderBehavior().IsFormAvailableInDisplayType(i.Folder, possibleDisp);
                    l.Add(sv);
                }

                folderViewData.SubFolders = behavior.OrderSubFolders(l.ToArray());
            }

            // The empty array is replaced at once, so Parents is whatever GetParentFolders returns
            // for the resolved folder.
            ParentFolderData[] results = new ParentFolderData[0];
            results = GetParentFolders(userContext, folder);
            folderViewData.Parents = results;
            
            folderViewData.FolderData = SelveNo.EnsureClientSideData(behavior.GetAdditionalFolderViewData(folder));
            // Effective permissions are computed for the resolved folder's ID.
            // ReadOnlyEditControls is derived from them on the next line, so these two steps must
            // stay in this order.
            folderViewData.CurrentUserPermissions = GetAccountEffectivePermission(userContext, folder.FolderID, userContext.GetAccount().AccountID);
            folderViewData.ReadOnlyEditControls = behavior.IsAdditionalFolderViewDataReadOnly(folder, folderViewData.CurrentUserPermissions);
            
            // A null from any of these event settings is treated as false.
            folderViewData.SendEventsOnFolderSave = behavior.GetSendEventsOnFolderSave() ?? false;
            folderViewData.SendEventsOnFolderOwnedDataSave = behavior.GetSendEventsOnFolderOwnedDataSave() ?? false;
            folderViewData.SendEventsOnAddingToFolder = behavior.GetSendEventsOnAddingToFolder() ?? false;
            IContextProvider provider = behavior.GetContext(folder);
            // ContextProviderID is null when the behavior returns no provider, or a provider whose
            // ContextID is null.
            folderViewData.ContextProviderID = provider != null && provider.ContextID != null
                ? provider.ContextID
                : null;
            folderViewData.TranslatePageNames = behavior.TranslatePageNames();
            folderViewData.TranslateFolderName = behavior.TranslateFolderNames();
            folderViewData.AlwaysOpenInNewWindow = behavior.AlwaysOpenInNewWindow;
            folderViewData.ShowAlternateViews = behavior.ShowAlternateViews;
            
            // Browse view defaults to off. ShowBrowsePageToAdministrators takes precedence and
            // then depends only on administrator status. Otherwise, ShowBrowseView also needs the
            // behavior to opt in (null counts as no) and the CanViewBrowsePage permission.
            folderViewData.ShowBrowseView = false;
            
            if (portalSettings.ShowBrowsePageToAdministrators)
                folderViewData.ShowBrowseView = account.IsAdministrator();
            else if (portalSettings.ShowBrowseView)
                folderViewData.ShowBrowseView = (behavior.ShowBrowseView() ?? false) && FolderPermissionHelper.VerifyAccountPermission(folderID, account, FolderPermission.CanViewBrowsePage);
            
            // Recording the folder as recent is queued as a delayed job rather than done inline.
            if (behavior.CanBeRecent)
            {
                SetRecentFolder(userContext, folderID);
            }
            
            bool shouldAutoLockScreen = behavior.ShouldAutoLockScreen(folder);
            if (shouldAutoLockScreen)
            {
                TimeSpan timeOut = behavior.GetLockScreenTimeout(folder);
                // A timeout under one second is treated as no timeout. For example, 0.5 seconds
                // gives null, while 300 seconds is kept as a five-minute TimeSpan.
                folderViewData.AutoLockTimeout = timeOut.TotalSeconds < 1 ? null : (TimeSpan?)timeOut;
            }
            else
            {
                folderViewData.AutoLockTimeout = null;
            }
            
            // Fill in the action headers (icons, actionNames, etc.
            folderViewData.ActionHeaders = folderViewData.GetActionHeaders((folderViewData.FolderActions ?? Array.Empty<BaseActionType>()).Where(ac => userContext.StudioPortal || !ac.HideInUserPortal).ToArray());
            
            // The action headers were built on the previous statement, leaving out actions hidden
            // in the user portal unless the context is the studio portal. The full action objects
            // are then cleared, so only the headers are returned.
            folderViewData.FolderActions = null;

            // Adding this folder to the cached list of recently visited folders
            List<FolderForTree> recentList = recentFolders[userContext.GetAccount().AccountID + "_" + userContext.StudioPortal];
            // The cached recent list is keyed by account ID plus the studio-portal flag, so studio
            // and user portal histories stay apart; when the lookup yields null, no update is
            // made.
            if (recentList != null)
            {
                try
                {
                    // Locking the list object serializes concurrent views for the same key. The
                    // folder is removed first so it appears once, at the end, and the list is then
                    // trimmed while it holds more than 50 entries.
                    lock (recentList)
                    {
                        recentList.RemoveAll(rf => rf.Folder.FolderID == folder.FolderID);
                        recentList.Add(new FolderForTree(folder, folderViewData.SubFolders != null && folderViewData.SubFolders.Length > 0, null));
                        while (recentList.Count > 50)
                        {
                            recentList.RemoveAt(1);
                        }
                    }
                }
                catch
                {
                }
            }

            // Favorite status is read after the alias swap, so it reflects the resolved folder's
            // ID.
            FavoriteReturn fav2 = FavoritesManager.GetFavoriteReturn(FavoriteReferenceType.Folder, folderID);
            if (fav2 != null)
            {
                folderViewData.IsFavorite = true;
                folderViewData.FavoriteType = fav2.FavoriteType;
                folderViewData.Alias = fav2.Name;
                folderViewData.OrderNum = fav2.OrderNum;
            }

            return folderViewData;
        }
        private void SetRecentFolder(AbstractUserContext userContext, string folderId)
        {
            // The job carries the account ID and folder ID and is queued to run 500 milliseconds
            // from now.
            SetRecentJob job = new SetRecentJob(userContext.GetAccount().AccountID, folderId);
            ThreadJobService.AddToQueue(DateUtilities.Now().AddMilliseconds(500), job);
        }
        #endregion
        #endregion

        
        /// <summary>
        /// Gets the look and feel info for a given folder
        /// </summary>
        /// <returns>A fully realized folder look & feel info with results taken from the <see cref="LookAndFeelService"/>.</returns>
        public FolderLookAndFeelContext GetLookAndFeel(AbstractUserContext userContext, string folderId)
        {
            // Combines the look-and-feel settings from LookAndFeelHelper with the folder fetched
            // by FolderUtilities; the user context takes no part in the result.
            return new FolderLookAndFeelContext(LookAndFeelHelper.GetForFolder(folderId), FolderUtilities.Fetch(folderId));
        }
        
        /// <summary>
        /// Gets a generic instance of this service.
        /// </summary>
        public static IFolderService Instance
        {
            get
            {
                // The factory builds a plain FolderService; the instance returned is whatever
                // ServicesHolder supplies for IFolderService.
                return ServicesHolder.GetService<IFolderService>(() => new FolderService());
            }
        }

        public static void AddActivationService(IBaseEntityActivationService service)
        {
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }
            
            // Disallow activation services of AOP Wrapped services. They must always inherit from the service from which they extend.
            if (service is IAspectWrapper) { return; }

            // Any registered service with the same full type name is removed first. For example,
            // registering a second instance of the same class leaves exactly one entry, the new
            // one.
            services.RemoveAll((IBaseEntityActivationService s)=>s.GetType().FullName == service.GetType().FullName);

            if (!services.Contains(service))
            {
                services.Add(service);
                log.Debug("added service '{0}' to activation services list", service);
            }
            else
            {
                throw new LoggedException("activation service " + service + " already added");
            }
            
            // After the add, every service whose assembly reports as unloaded is purged from the
            // shared list.
            services.RemoveAll((IBaseEntityActivationService s) => s.GetType().Assembly.IsUnloadedAssembly());
        }
        public static void RemoveActivationService(IBaseEntityActivationService service)
        {
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }
            // Removal uses the list's equality on the instance; a service that is not registered
            // leaves the list unchanged.
            services.Remove(service);
        }
        public static void ClearActivationServices()
        {
            services.Clear();
        }
        
        public static IEnumerable<BaseActionType> GetCreateActions(Folder folder, AbstractUserContext userContext)
        {
            List<BaseActionType> ret = new List<BaseActionType>();

            foreach (var service in new List<IBaseEntityActivationService>(services))
            {  //clone the list so people cant add to the services list and break our loop
                // Services from unloaded assemblies are skipped even if they are still in the
                // list.
                if (service.GetType().Assembly.IsUnloadedAssembly())
                {
                    continue; 
                }
                log.Debug("adding create actions for service " + service);
                BaseActionType[] actions;
                try
                {
                    // An authorization failure from one service only skips that service's actions.
                    // Any other exception aborts the whole collection as a LoggedException that
                    // names the service type.
                    actions = service.GetCreateMethods(folder, userContext);
                }
                catch (UserNotAuthorizedException e)
                {
                    log.Info(e, "cannot get create actions from service " + service + " due to an Authorization error");
                    continue;
                }
                catch (Exception e)
                {
                    throw new LoggedException("error adding create actions for service " + service.GetType().FullName, e);
                }

                // A null result from a service adds nothing.
                if (actions != null)
                {
                    ret.AddRange(actions);
                }
            }

            return ret.ToArray();
        }
        
         public override BaseActionType[] GetCreateMethods(Folder folder, AbstractUserContext userContext)
        {
            List<BaseActionType> ret = new List<BaseActionType>();
            
            // Base create methods come first. When the deployment lock is on, they are the only
            // ones returned, without behavior or alias actions.
            BaseActionType[] baseResults = base.GetCreateMethods(folder, userContext);

            if (baseResults != null)
            {
                ret.AddRange(baseResults);
            }

            if (Settings.GetSettings().DeploymentLockEnabled)
            {
                return ret.ToArray();
            }
            
            bool needPrimaryAction = false;
            
            // Each public IFolderBehavior type found is instantiated to decide whether it gets its
            // own create action. Types that cannot be instantiated, or cannot be set by users, are
            // skipped.
            foreach (Type behaviorType in TypeUtilities.FindAllPublicTypes(typeof(IFolderBehavior), true, false))
            {
                IFolderBehavior behavior = FolderUtilities.CreateBehaviorInstance(behaviorType);
                if (behavior == null)
                {
                    continue;
                }
                
                if (!behavior.CanBeSetByUser())
                {
                    continue;
                }

                // Behavior types meant for the primary action get no action of their own. Any
                // number of them produce a single shared CreateFolderAction with a null behavior
                // type after the loop.
                if (CreateFolderHelper.ShouldBeCreatedByPrimaryAction(behaviorType))
                {
                    needPrimaryAction = true;
                    continue;
                }

                // The action name comes from OverrideCreateActionName, then FolderBehaviorName,
                // then the class name split by StringUtils.SplitCamelCaseString.
                string actionName = behavior.OverrideCreateActionName;
                if (string.IsNullOrWhiteSpace(actionName))
                {
                    actionName = behavior.FolderBehaviorName ?? StringUtils.SplitCamelCaseString(behaviorType.Name);
                }
                
                ret.Add(
                    new CreateFolderAction(folder.FolderID, behavior.GetType())
                    {
                        CanCreateDesignerProject = false,
                        Category = "Add",
                        SubCategory = "Entity [User Defined]",
                        Name = actionName
                    });
            }

            if (needPrimaryAction)
            {
                ret.Add(new CreateFolderAction(folder.FolderID, null));
            }

            // The add-alias action appears only in the studio portal, and not on a folder whose
            // behavior is already AliasFolderBehavior. It is pre-filled with this folder's name
            // and ID, and AddAlias runs when it is confirmed.
            if (folder.GetFolderBehavior() is not AliasFolderBehavior && userContext.StudioPortal)
            {
                ret.Add(new EditObjectAction(
                    typeof(AliasSetupData), 
                    "Add Alias To Folder",
                    "",
                    "Manage",
                    "Add Alias",
                    new AliasSetupData()
                    {
                        OverrideName = folder.EntityName,
                        TargetFolderId = folder.FolderID
                    }, null, AddAlias)
                {
                    SubCategory = "Page/Dashboard",
                    OkActionName = "ADD ALIAS",
                    CancelActionName = null
                });
            }
            
            return ret.ToArray();
        }

        private void AddAlias(AbstractUserContext usercontext, object obj)
        {
            // Receives the edited AliasSetupData. The new folder is placed in the chosen location
            // with AliasFolderBehavior and the target ID in its extension data, which is the shape
            // GetFolderViewData recognizes as an alias.
            AliasSetupData alias = (AliasSetupData)obj;
            Folder newAlias = new Folder();

            newAlias.EntityName = alias.OverrideName;
            newAlias.EntityFolderID = alias.InLocation;

            AliasFolderData aliasFolderData = new AliasFolderData();
            // OverrideFolderName takes the setup's IsNameChanged flag as it stands.
            aliasFolderData.OverrideFolderName = alias.IsNameChanged;
            aliasFolderData.TargetFolderId = alias.TargetFolderId;

            newAlias.FolderBehaviorType = typeof(AliasFolderBehavior).FullName;
            newAlias.ExtensionData = aliasFolderData;

            // The alias is written directly through the folder ORM.
            folderOrm.Store(newAlias);
        }

        #region Callback functions of EntityActions (predefined methods)
        private static void AddSubFolderActionCallBack(AbstractUserContext userContext, string parentFolderID, string subFolderName)
        {
            if (parentFolderID == null)
            {
                throw new ArgumentNullException("parentFolderID");
            }
            if (subFolderName == null)
            {
                throw new ArgumentNullException("subFolderName");
            }

            log.Debug("adding subfolder with name " + subFolderName + " in folder " + parentFolderID);
            // Creation goes through the static Instance rather than this object, so it uses
            // whichever IFolderService ServicesHolder provides.
            Instance.CreateSubFolder(userContext, null, subFolderName, null, parentFolderID);
            log.Debug("subfolder with name " + subFolderName + " successfully added in folder " + parentFolderID);
        }

        private static void AddRootFolderActionCallBack(AbstractUserContext userContext, string entityID, string rootFolderName)
        {
            if (rootFolderName == null)
            {
                throw new ArgumentNullException("rootFolderName");
            }

            log.Debug("adding root folder with name " + rootFolderName);
            // Creation goes through Instance.CreateRootFolder with only the name supplied.
            Instance.CreateRootFolder(userContext, null, rootFolderName, null);
            log.Debug("root with name " + rootFolderName + " successfully added");
        }
        #endregion Callback functions of EntityActions (predefined methods)
        
        public override Folder GetByID(AbstractUserContext userContext, string id)
        {
            // A null ID returns null before the user context is checked, so a null context
            // together with a null ID does not throw.
            if (id == null)
            {
                return null;
            }
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            // Existence is checked first, so an unknown ID returns null instead of reaching the
            // permission check. For an existing folder, EnsureUserContextPermissions runs with
            // CanUse before the base lookup.
            if (!folderOrm.Exists(id, false, false))
            {
                return null;
            }
            log.Debug(string.Format("ensuring that user 'CanView' permission to folder '{0}'", id));
            EnsureUserContextPermissions(userContext, id, FolderPermission.CanUse);

            Folder folder = base.GetByID(userContext, id);

            return folder;
        }

        public override Folder[] GetAll(AbstractUserContext userContext)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            Account account = userContext.GetAccount();
            if (account == null)
            {
                throw new LoggedException("account cannot be null");
            }
                 // Only an account whose ID equals the SYSTEM ACCOUNT literal gets every folder
                 // from the base lookup. All other accounts get the folders the stored procedure
                 // returns for their account ID.
                 if (account.AccountID == "SYSTEM ACCOUNT")
            {
                log.Debug("fetching all folders");
                return base.GetAll(userContext);
            }
            
            log.Debug("getting all visible folders ids");
            
            return folderOrm.Fetch(new ExecuteStoredProcedureWithReturn(
                SP_GET_ALL_FOLDERS_FOR_ACCOUNT,
                new ProcedureParam(SP_PARAM_USER_ID_TO_FIND, account.AccountID)
            ),false, false);
        }
        
        public Folder[] GetAllFoldersByAccountId(AbstractUserContext userContext, string accountId)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }
                
            log.Debug($"getting all folders for account with id {accountId}");
            
            // Unlike GetAll, the account ID comes from the caller rather than from the user
            // context; the context is only checked for null.
            return folderOrm.Fetch(new ExecuteStoredProcedureWithReturn(
                SP_GET_ALL_FOLDERS_FOR_ACCOUNT,
                new ProcedureParam(SP_PARAM_USER_ID_TO_FIND, accountId)
            ),false, false);
        }
    }
}
