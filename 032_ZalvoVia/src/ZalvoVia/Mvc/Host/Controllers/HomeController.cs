/*
 * Serves the portal's home MVC endpoints. It builds per-user portal settings, the folder
 * navigation tree and the current folder, and renders standalone views for running assignments,
 * pages, flows and reports and for opening the form, report and text-merge designers. Most actions
 * read the current user through ContextHolder and the user and session caches, load an entity
 * through a ServiceHolder service, copy request options onto a view model, attach theme data and
 * return a named view. The impersonation methods swap the user context and then rewrite the
 * forms-authentication ticket and session cookies so that later requests resolve the new identity.
 * The folder-tree helpers share the static root field and the per-user navigation-item dictionary,
 * and they register items in that dictionary by folder id.
 */
using ZalvoVia.MVC.Host.Models.Home;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Mvc.Host.Models.Home;
using System;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Actions;
using System.ServiceModel;
using Silverdark.Core;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Web;
using System.Web.Configuration;
using System.Web.Security;
using TorveNor.Design.Form;
using TorveNor.Design.Text;
using TorveNor.Design.ConfigurationStorage;
using ZalvoVia.Mvc.Host.Models.Forms;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using Newtonsoft.Json;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Models.Actions;
using TorveNor.ServiceLayer.Services.UserExperience;
using TorveNor.ServiceLayer.Services.Image;
using ZalvoVia.Mvc.Host.Areas.Studio.Models.Action;
using ZalvoVia.Mvc.Host.Areas.Studio.ViewModels;
using ZalvoVia.Security;
using ZalvoVia.Security.ServerConfiguration;
using ZalvoVia.Security.UserIdentityStorage;
using TorveNor.Utilities.Data;
using ZalvoVia.Mvc.Host.Handlers.ResubmitHandler;
using Newtonsoft.Json.Linq;
using ZalvoVia.Mvc.Host.Areas.DebuggerDatabase;

namespace ZalvoVia.MVC.Host.Controllers
{
	public class HomeController : DecisionsController
	{
		/// <summary>
		/// Prepended to a folder's FullPath to form its tree link; a folder whose FullPath is
		/// "Finance/Q1" gets "~/Path/Finance/Q1".
		/// </summary>
		public const string FolderNavigationUrlPrefix = "~/Path/";
		/// <summary>
		/// Used as a folder id in two places: the startup-assignment popup and the mobile fallback
		/// in SetCurrentFolder.
		/// </summary>
		public const string INBOX_FOLDER_ID = "INBOX_FOLDER_ID";
		public const string DesignerViewName = "Designer View";
		public static string StartupAssignmentsPageName = "Startup Assignments";
		/// <summary>
		/// Static, so one instance is shared by every request and user; GetRootFolders passes it as
		/// the parent of the home node and of each root folder item.
		/// </summary>
		private static FolderNavigationItem root;
		/// <summary>
		/// Records how many well-known nodes GetRootFolders placed before the user's root folders:
		/// 1 when a home folder is shown, otherwise 0.
		/// </summary>
		private static int rootCustomNodesCount;
		/// <summary>
		/// When false, LoadNavigationItems skips the folder whose id is exactly "APP STORE FOLDER".
		/// </summary>
		public static bool ShowAppStoreNode = true;

		/// <summary>
		/// SetCurrentFolder resolves the folder string as a path only for Path; Default and Id both
		/// treat it as a folder id.
		/// </summary>
		public enum FolderNavType
		{
			Default = 0,
			Path = 1,
			Id = 2
		}

		/// <summary>
		/// The Where is deferred, so the AvailableForDisplayType test runs each time the result is
		/// enumerated, not when this method returns.
		/// </summary>
		private IEnumerable<FolderForTreeViewModel> GetFilterFolder(IEnumerable<FolderForTreeViewModel> folders)
		{
			// Return not systemic folder only
			return folders.Where((s) => s.FolderForTree.AvailableForDisplayType);
		}

		/// <summary>
		/// Replaces "/", "." and "&amp;" with tokens so a page name can travel in a URL;
		/// "A/B.c&amp;d" becomes "A~|~B|~|c||~d". Null or empty input is returned unchanged.
		/// </summary>
		private static string GetEncodedPageName(string pageName)
		{
			if(String.IsNullOrEmpty(pageName))
				return pageName;

			return pageName.Replace("/", "~|~").Replace(".", "|~|").Replace("&", "||~");
		}

		/// <summary>
		/// Undoes GetEncodedPageName in the same token order: "A~|~B|~|c||~d" gives "A/B|~|c||~d",
		/// then "A/B.c||~d", then "A/B.c&amp;d". Null or empty input is returned unchanged.
		/// </summary>
		public static string GetDecodedPageName(string pageName)
		{
			if (String.IsNullOrEmpty(pageName))
				return pageName;

			return pageName.Replace("~|~", "/").Replace("|~|", ".").Replace("||~", "&");
		}

		/// <summary>
		/// Returns false without changing any state when the id is empty or no account is found.
		/// The account lookup runs under a new LocalMachineUserContext rather than the caller's
		/// context. On success it installs an ImpersonateUserContext that wraps the caller's real
		/// context, rewrites the auth ticket and cookies, and returns true.
		/// </summary>
		public bool ImpersonateAccount(string accountId)
		{
			if (String.IsNullOrEmpty(accountId)) return false;

			//Check if account exists
			Account account = ServiceHolder.AccountService.GetByID(new LocalMachineUserContext(), accountId);

			if (account == null) return false;

			// Normal is used only when no ContextDisplayType cookie is present. When the cookie is
			// present but fails to parse, TryParse still overwrites dt, with the enum's zero
			// value.
			DisplayType dt = DisplayType.Normal;

			//get the Context DisplayType.
			HttpCookie cookie = HttpContext.Current.Request.Cookies["ContextDisplayType"];

			if (cookie != null)
			{
				string strdt = cookie.Value;

				Enum.TryParse<DisplayType>(strdt, out dt);
			}

			//create a new UserContext using the Account ID and current AuthenticationID
			var userContext = new ImpersonateUserContext
			{
				Type = UserIdentifierType.AccountID,
				Identifier = accountId,
				RealUserContext = ContextHolder.GetCurrentUserContext(),
				ClientEventSessionId = Guid.NewGuid().ToString(),
				DisplayType = dt
			};

			//clear the session specific cache
			SessionSpecificCache.ClearSessionDataForMe();
			
			// The next statement reads the current context back. This call must come first so that
			// newSessionValue belongs to the impersonated context and not to the real one.
			ContextHolder.SetImpersonationUserContext(userContext);

			//Set the SessionValue of the new UserContext to ASP.NET Cookie
			string newSessionValue = AccountUtilities.GetSessionValueForUserContext(ContextHolder.GetCurrentUserContext()).SessionValue;

			// The "IUC" ticket holds six tab-separated fields in a fixed order: real session
			// value, impersonated session value, account id, display type, client event session id
			// and instance name. The cast requires the real context to be a SessionUserContext, or
			// it throws.
			string authTicketString = String.Format("IUC\t{0}\t{1}\t{2}\t{3}\t{4}\t{5}",
				((SessionUserContext)userContext.RealUserContext).SessionValue,
				newSessionValue,
				accountId,
				dt,
				userContext.ClientEventSessionId,
				ServiceClientFactory.InstanceName);

			// The false argument makes the authentication cookie non-persistent, so it lasts only
			// for the browser session.
			FormsAuthentication.SetAuthCookie(authTicketString, false);

			Response.Cookies.Add(new HttpCookie("DecisionsSessionID", newSessionValue));

			// Joins the real session value, the new session value and the account id with "--";
			// "r1", "n2" and "acc3" give "r1--n2--acc3".
			Response.Cookies.Add(new HttpCookie("ImpersonationKey", ((SessionUserContext)userContext.RealUserContext).SessionValue + "--" + newSessionValue + "--" + accountId));

			return true;

		}

		/// <summary>
		/// Always returns true. The session cache is cleared and StopImpersonation runs even when
		/// no impersonation is active. The cookies are rewritten only when the current context is
		/// an ImpersonateUserContext.
		/// </summary>
		public bool CancelImpersonation()
		{
			var currentUserContext = ContextHolder.GetCurrentUserContext();

			SessionSpecificCache.ClearSessionDataForMe();

			if (currentUserContext is ImpersonateUserContext)
			{
				string realSessionValue = ((SessionUserContext)((ImpersonateUserContext)currentUserContext).RealUserContext).SessionValue;

				void SetCookies()
				{
					// The "SUC" ticket carries only the real session value and the instance name,
					// so the next request authenticates as the original user again.
					string authTicketString = String.Format("SUC\t{0}\t{1}", realSessionValue, ServiceClientFactory.InstanceName);

					FormsAuthentication.SetAuthCookie(authTicketString, false);

					Response.Cookies.Add(new HttpCookie("DecisionsSessionID", realSessionValue));

					// Adds an ImpersonationKey cookie with no value, which replaces the one that
					// ImpersonateAccount wrote.
					Response.Cookies.Add(new HttpCookie("ImpersonationKey"));
				}

				SetCookies();
			}

			// Runs after the cookies are written, because realSessionValue was read from the
			// impersonation context beforehand.
			ContextHolder.StopImpersonation();

			return true;
		}

		/// <summary>
		/// Copies server-wide portal settings and per-user setup information into a fresh model.
		/// When runActionsInNewWindow is true, the startup-assignment popup is never attached.
		/// </summary>
		public static UserPortalSettingInformation GeneratePortalSetUpInformationForUser(bool runActionsInNewWindow=false)
		{
			var model = new UserPortalSettingInformation();
			model.Settings = new MvcPortalSetting();
			var portalSettings = ServerCache.GetPortalSettings();
			var portalSetupInfo = UserSpecificCache.GetUserPortalSetupInfo();
			model.Settings.IsShowDevelopmentAction = portalSettings.ShowDevelopmentActions;
			model.Settings.ActionLocation = portalSettings.ActionLocation;
			model.Settings.AutoLockReloginAppearance = portalSettings.AutoLockReloginAppearance;
			model.Settings.BrowsePageName = portalSetupInfo.DefaultWebPageTitle;
			model.Settings.InlineSearchResultLimit = portalSettings.InlineSearchResultLimit;
			model.Settings.LockPortalShortcut = portalSettings.LockPortalShortcut;
			model.Settings.Logo = portalSetupInfo.Logo;
			model.Settings.MinPortalHeight = portalSettings.MinPortalHeight;
			model.Settings.MinPortalWidth = portalSettings.MinPortalWidth;
			model.Settings.SloganText = portalSetupInfo.Slogan;
			// TimeSpan values become millisecond doubles; a 5 second timeout becomes 5000.
			model.Settings.NotificationTimeout = portalSettings.NotificationTimeout.TotalMilliseconds;
			model.Settings.NotificationItemsTimeout = portalSettings.NotificationItemsTimeout.TotalMilliseconds;
			model.Settings.ShowLockPortalAction = portalSettings.ShowLockPortalAction;
			model.Settings.AddSecureCookie = portalSettings.AddSecureCookie;
			model.PinnedFolderId = portalSettings.PinnedFolderId;
			model.ShowDetailLinkOnErrorDialog = portalSettings.ShowDetailLinkOnErrorDialog;
			model.ExtensionsNotAllowed = portalSettings.ExtensionsNotAllowed;
			model.ShowFavorites = portalSettings.ShowFavorites;
			model.HideWorkflowCatalog = portalSettings.HideWorkflowCatalog;
			model.ShowFoldersCatalog = portalSettings.ShowFoldersCatalog;
			model.ShowRecentFolder = portalSettings.ShowRecentFolder;
			model.HideTopBarSearch = portalSettings.HideTopBarSearch;
			model.PortalSideBarDefaultPanel = portalSettings.PortalSideBarDefaultPanel;
			model.CollapsedTreeOnStartStudio = portalSettings.CollapsedTreeOnStartStudio;
			model.CollapsedTreeOnStartUserPortal = portalSettings.CollapsedTreeOnStartUserPortal;
			model.ShowCreateRootFolder = portalSettings.ShowCreateRootFolder;
			model.RootWorkflowCatalogItems = portalSettings.RootWorkflowCatalogItems; 
			model.ShowFoldersInSubMenu = portalSettings.ShowFoldersInSubMenu;

			if (!runActionsInNewWindow)
			{
				// The popup is set only when there is at least one startup assignment; a null or
				// empty array leaves StartupPopUpPage unset.
				Assignment[] assignments = UserSpecificCache.GetUserStartupAssignments();
				if (assignments != null && assignments.Length > 0)
					model.StartupPopUpPage = new PopUpFolderPage { FolderID = INBOX_FOLDER_ID, PageName = StartupAssignmentsPageName };
			}

			var context = ContextHolder.GetCurrentUserContext();

			// While impersonating, the header email is the real user's account, not the
			// impersonated one. If that lookup returns null, CurrentUserEmail stays null, and so
			// does UserDisplayName.
			if (context is ImpersonateUserContext)
			{
				var impersonateContext = context as ImpersonateUserContext;

				//add impersonation options to the model.
				var realAccount = ServiceHolder.AccountService.GetCurrentAccount(impersonateContext.RealUserContext);

				if (realAccount != null)
					model.CurrentUserEmail = realAccount.EmailAddress;

			}
			else
			{
				model.CurrentUserEmail = UserSpecificCache.GetCurrentAccount().EmailAddress;
			}
			model.UserDisplayName = model.CurrentUserEmail;
			if (ServerConfigurationClient.GetServerConfiguration().IsMultiInstances)
			{
				model.CurrentInstanceName = ServiceClientsAspNetHelper.GetCurrentInstanceName();
				model.UserDisplayName = model.UserDisplayName + " [" + model.CurrentInstanceName + "]";
			}
			var account = UserSpecificCache.GetCurrentAccount();
			model.TimeZoneInformation = UserSpecificCache.GetCurrentAccount().TimezoneName;
			model.HomeFolderId = account.HomeFolderID;
			// Only a null DefaultFolderId falls back to HomeFolderID; an empty string is kept as
			// it is.
			model.DefaultFodlerId = account.DefaultFolderId ?? account.HomeFolderID;

			model.ShowSettingsInHeader = portalSettings.ShowSettingsInHeader;
			model.ShowAccountInHeader = portalSettings.ShowAccountInHeader;
			model.ShowAboutInHeader = portalSettings.ShowAboutInHeader;
			model.ShowLockInHeader = portalSettings.ShowLockInHeader;
			model.ShowLogoutInHeader = portalSettings.ShowLogoutInHeader;

			// Because || short-circuits, the group lookup in CanAddRootFolder runs only when
			// AnyUserCreateRootFolder is false.
			model.CanAddRootFolder = portalSettings.AnyUserCreateRootFolder || CanAddRootFolder(portalSettings);

			model.UseTimeZoneTranslation = ServerConfigurationClient.GetServerConfiguration().UseTimeZoneTranslation;
			return model;
		}

		/// <summary>
		/// Returns true when any configured group name equals, with ordinal case-sensitive string
		/// equality, the EntityName of one of the caller's groups. An empty configured list gives
		/// false.
		/// </summary>
		private static bool CanAddRootFolder(PortalSettings portalSettings)
		{
			AbstractUserContext context = ContextHolder.GetCurrentUserContext();
			string[] groupNames = portalSettings.GroupsAllowedToCreateRootFolder;
			var groupsForCurrentAccount = ServiceHolder.GroupService.GetMyGroups(context);
			//set if they're allowed to create a root folder.
			return groupNames.Any(g => groupsForCurrentAccount.Any(a => a.EntityName == g));
		}

		/// <summary>
		/// Builds two parallel lists: the view models it returns and the navigation items it
		/// registers in the per-user dictionary. The home folder, when shown, comes first in both
		/// lists, ahead of the user's root folders.
		/// </summary>
		private List<FolderForTreeViewModel> GetRootFolders(PortalSettings portalSettings, Account currentAccount)
		{
			var folders = new List<FolderForTreeViewModel>();
			
			var folderNavigationItems = new List<FolderNavigationItem>();
			FolderForTree homeFolder = GetHomeFolder(portalSettings, currentAccount);
			if (homeFolder != null)
			{
				// The delegate returns the already-loaded homeFolder, which is non-null here, so
				// LoadWellKnownFolder does not return null at this point.
				FolderNavigationItem special = LoadWellKnownFolder(root, (() => homeFolder));
				string nodeName = portalSettings.MyTasksNodeName;
						special.CustomLabel = nodeName;
						special.HasChildren = ServiceHolder.FolderService.HasSubFoldersInTree(ContextHolder.GetCurrentUserContext(), currentAccount.HomeFolderID);
				folderNavigationItems.Add(special);
					
				folders.Add(new FolderForTreeViewModel { FolderForTree = homeFolder });
			}
			// Set before the root folders are appended, so the value counts only the well-known
			// nodes added so far.
			rootCustomNodesCount = folderNavigationItems.Count;
			// Return all folders from the root
			FolderForTree[] userRootFolders = UserSpecificCache.GetUsersRootFolders();
					// Each root folder gets a tree link from its FullPath, and its folder name as
					// both Label and CustomLabel.
					folders.AddRange(userRootFolders.Select(x => new FolderForTreeViewModel
					{
						FolderForTree = x,
						Path = $"{FolderNavigationUrlPrefix}{x.FullPath}",
						Label = x.FolderName,
										CustomLabel = x.FolderName
					}));
					
			folderNavigationItems.AddRange(LoadNavigationItems(userRootFolders, root, false));
			var itemsDictionary = UserSpecificCache.GetUsersFolderNavigationItems();
			// Index is the item's position in the combined list. An item with an empty FolderId,
			// or an id already in the dictionary, is not stored, so the first registration of an
			// id wins.
			for (var i = 0; i < folderNavigationItems.Count; i++)
			{
				folderNavigationItems[i].Index = i;
				if (!String.IsNullOrEmpty(folderNavigationItems[i].FolderId) && !itemsDictionary.ContainsKey(folderNavigationItems[i].FolderId))
				{
					itemsDictionary[folderNavigationItems[i].FolderId] = folderNavigationItems[i];
				}
			}

			return folders;
		}

		/// <summary>
		/// Returns null when ShowHomeFolder is off or the account has no HomeFolderID. Otherwise it
		/// renames the FolderForTree returned by the cache to MyTasksNodeName and sets
		/// HasSubFolders on that same object.
		/// </summary>
		private FolderForTree GetHomeFolder(PortalSettings portalSettings, Account currentAccount)
		{
			if (portalSettings.ShowHomeFolder && !String.IsNullOrEmpty(currentAccount.HomeFolderID))
			{
				FolderForTree nodeLabel = UserSpecificCache.GetUserHomeFolder(currentAccount.HomeFolderID);

				var homeFolder = nodeLabel;
				homeFolder.FolderName = portalSettings.MyTasksNodeName;
				homeFolder.HasSubFolders = ServiceHolder.FolderService.HasSubFoldersInTree(ContextHolder.GetCurrentUserContext(), currentAccount.HomeFolderID); ;
				return homeFolder;
			}
			return null;
		}
		

		/// <summary>
		/// Builds a fresh dictionary instead of writing into the per-user one. The synthetic "Root"
		/// parent makes LoadNavigationItems clear ParentId on items it creates. Duplicate or empty
		/// ids are skipped in the same way as in GetRootFolders.
		/// </summary>
		public static Dictionary<string, FolderNavigationItem> GetNavigationItems(FolderForTree[] rootFolders = null)
		{
			var rootNavigationItem = new FolderNavigationItem { Label = "Root", IsWellKnownNode = true };
			var folderNavigationItems = new List<FolderNavigationItem>();
			var folderItemsDictionary = new Dictionary<string, FolderNavigationItem>();
			folderNavigationItems.AddRange(LoadNavigationItems(rootFolders, rootNavigationItem, false));
			for (var i = 0; i < folderNavigationItems.Count; i++)
			{
				folderNavigationItems[i].Index = i;
				if (!String.IsNullOrEmpty(folderNavigationItems[i].FolderId) && !folderItemsDictionary.ContainsKey(folderNavigationItems[i].FolderId))
				{
					folderItemsDictionary[folderNavigationItems[i].FolderId] = folderNavigationItems[i];
				}
			}
			return folderItemsDictionary;
		}

		/// <summary>
		/// Expands the tree along the ancestor chain in place. At each level it loads the current
		/// folder's subfolders, then finds the next ancestor among them by case-insensitive id. The
		/// walk stops when the chain is used up or an ancestor is not found. The top-level match
		/// uses ==, which is case-sensitive.
		/// </summary>
		private void LoadParentOfCurrentFolder(FolderViewData currentFolderView, List<FolderForTreeViewModel> folders)
		{
			var folderService = ServiceHolder.FolderService;

			// A Stack built from a sequence pushes in order, so the last element of Parents is
			// popped first and matched against the top-level folders. For example, Parents [C, B,
			// A] is walked A, then B, then C.
			var parents = new Stack<ParentFolderData>(currentFolderView.Parents);
			if (parents.Count > 0)
			{
				ParentFolderData parent = parents.Pop();

				if (parent != null)
				{
					FolderForTreeViewModel currentFolder = folders.FirstOrDefault(fv => fv != null && fv.FolderForTree != null && fv.FolderForTree.FolderID == parent.FolderId);

					while (currentFolder != null)
					{
						var tempFolders = folderService.GetSubFoldersForTree(ContextHolder.GetCurrentUserContext(), currentFolder.FolderForTree.FolderID);

						currentFolder.SubFolders = tempFolders.Select(f => new FolderForTreeViewModel { FolderForTree = f, Path = $"{FolderNavigationUrlPrefix}{f.FullPath}" }).ToArray();

						if (parents.Count > 0)
							parent = parents.Pop();
						else
							break;
						currentFolder = currentFolder.SubFolders.FirstOrDefault(s => String.Equals(s.FolderForTree.FolderID, parent.FolderId, StringComparison.OrdinalIgnoreCase));
					}
				}
			}
		}

		/// <summary>
		/// Walks the same ancestor chain as LoadParentOfCurrentFolder, but sorts each level's
		/// subfolders by name. It returns the subfolders of the deepest level reached, or null if
		/// the walk ends early or Parents is empty. firstLevelPartentId is left untouched when
		/// Parents is empty; otherwise it is overwritten.
		/// </summary>
		private List<FolderForTreeViewModel> GetParentOfCurrentFolder(FolderViewData currentFolderView, UserPortalSetupInfo portalSetup, ref string firstLevelPartentId)
		{

			List<FolderForTreeViewModel> result = null;

			var folders = new List<FolderForTreeViewModel>();

			var folderService = ServiceHolder.FolderService;

			var parents = new Stack<ParentFolderData>(currentFolderView.Parents);

			if(parents.Count > 0)
			{
				ParentFolderData parent = parents.Pop();

				var newFirstLevelParentId = new StringBuilder();

				FolderForTreeViewModel currentFolder = folders.FirstOrDefault(fv => fv != null && fv.FolderForTree != null && fv.FolderForTree.FolderID == parent.FolderId);

				while(currentFolder != null)
				{
					if (!String.IsNullOrEmpty(currentFolder.FolderForTree.EntityFolderID))
					{
						// Levels with EntityFolderIDs E1 and E2 build "E1|~|E2". A separator is
						// added only after a level that has an id and still has ancestors left to
						// walk.
						newFirstLevelParentId.Append(currentFolder.FolderForTree.EntityFolderID);
					}

					var tempFolders = folderService.GetSubFoldersForTree(ContextHolder.GetCurrentUserContext(), currentFolder.FolderForTree.FolderID);

					currentFolder.SubFolders = tempFolders.OrderBy(f => f.FolderName).Select(f => new FolderForTreeViewModel { FolderForTree = f, Path = $"{FolderNavigationUrlPrefix}{f.FullPath}" }).ToArray();

					if(parents.Count > 0)
					{
						if(!String.IsNullOrEmpty(currentFolder.FolderForTree.EntityFolderID))
						{
							newFirstLevelParentId.Append("|~|");
						}

						parent = parents.Pop();
					}
					else
					{
						// Reached only when the stack is empty, so the result is the children of
						// the last ancestor.
						result = currentFolder.SubFolders.ToList();
						break;
					}

					currentFolder = currentFolder.SubFolders.FirstOrDefault(s => String.Equals(s.FolderForTree.FolderID, parent.FolderId, StringComparison.OrdinalIgnoreCase));
				}

				firstLevelPartentId = newFirstLevelParentId.ToString();
			}

			return result;

		}

		/// <summary>
		/// Resolves the folder to show in this order: the requested folder by path or id, then
		/// defaults, then a visibility check. The result is written to model.CurrentFolder and may
		/// be null.
		/// </summary>
		private void SetCurrentFolder(UserPortalSetupInfo portalSetup, Account account, string folder, FolderNavType nav, List<FolderForTreeViewModel> folders, IndexViewModel model, bool forMobile)
		{
			var folderService = ServiceHolder.FolderService;

			FolderForTree first = null;

			if (!String.IsNullOrWhiteSpace(folder))
			{
				// Lookup failures are swallowed, so a bad path or id falls through to the same
				// defaults as a missing one.
				try
				{
					if (nav == FolderNavType.Path)
					{
						first = folderService.GetFolderForTreeByPath(ContextHolder.GetCurrentUserContext(), folder);
					}
					else
					{
						if (!forMobile)
						{
							first = UserSpecificCache.GetUserHomeFolder(folder);
						}
						else
						{
							first = folderService.GetFolderForTreeByIdForMobile(ContextHolder.GetCurrentUserContext(), folder);
						}
					}
				}
				catch (Exception)
				{
				}

			}

			// Desktop fallbacks are, in order: the portal's DefaultFolderID, the account's
			// HomeFolderID, then the first visible root folder. Mobile always falls back to
			// INBOX_FOLDER_ID.
			if (first == null)
			{
				if (!forMobile)
				{
					if (!String.IsNullOrWhiteSpace(portalSetup.DefaultFolderID))
					{
						first = UserSpecificCache.GetUserHomeFolder(portalSetup.DefaultFolderID);
					}
					else
					{
						if (!String.IsNullOrEmpty(account.HomeFolderID))
						{
							first = UserSpecificCache.GetUserHomeFolder(account.HomeFolderID);
						}
						else
						{
							first = GetFirstVisibleFolderFromTree(folders);
						}
					}
				}
				else
				{
					first = folderService.GetFolderForTreeById(ContextHolder.GetCurrentUserContext(), INBOX_FOLDER_ID); // Inbox folder
				}

			}

			// If the chosen folder may not be shown in this session, it is replaced by the first
			// visible root folder. That replacement can be null.
			if (first != null && !ServiceHolder.FolderService.ShowFolderInSession(UserContextHolder.GetCurrentUserContext(), first.FolderID))
			{
				first = GetFirstVisibleFolderFromTree(folders);
			}
			model.CurrentFolder = first;
		}
		/// <summary>
		/// Picks the first entry whose name is not exactly "Favorites" or "Recent" and reloads it
		/// by id. Returns null when every entry is excluded or the list is empty.
		/// </summary>
		private static FolderForTree GetFirstVisibleFolderFromTree(List<FolderForTreeViewModel> folders)
		{
			var defaultFolder = folders.FirstOrDefault(f => !new[] {"Favorites", "Recent" }.Contains(f.FolderForTree.FolderName));
			if(defaultFolder != null)
			{
				return ServiceHolder.FolderService.GetFolderForTreeById(ContextHolder.GetCurrentUserContext(), defaultFolder.FolderForTree.FolderID);
			}
			return null;
		}
		
		public ActionResult ResolveAssignment(RunAssignmentModel assignmentModel)
		{
			return View("AssignmentResolver",assignmentModel);
		}

		/// <summary>
		/// Fills a RunAssignmentModel with the display options and the assignment's actions. Lookup
		/// failures become ErrorMessage rather than exceptions. It then either redirects to the SL
		/// client or renders RunAssignmentFromUrl.
		/// </summary>
		public ActionResult RunAssignment(string assignmentId, string actionName, DisplayLocation location = DisplayLocation.Center, string sizeX = null, string sizeY = null, bool background = false, bool border = false, ChromeSetting chrome = ChromeSetting.On, bool redirectToSl = false, string actionType = null)
		{
			var model = new RunAssignmentModel(sizeX, sizeY);
			model.AssignmentId = assignmentId;
			model.DisplayLocation = location;
			model.HasBackground = background;
			model.HasBorder = border;
			
			// A failure reading the account or setup info is rethrown as a plain Exception that
			// carries only the original message.
			try
			{
				model.UserName = UserSpecificCache.GetCurrentAccount().EmailAddress;
				if (chrome == ChromeSetting.On)
				{
					model.SloganText = UserSpecificCache.GetUserPortalSetupInfo().Slogan;
					model.HasChrome = true;
				}
			}
			catch (Exception ex)
			{
				throw new Exception(ex.Message);
			}

			if (location == DisplayLocation.Maximized) model.Maximized = true;

			try
			{
				// With a named action, only that action is added; a missing action raises an
				// exception, which the catch below turns into ErrorMessage.
				if (!String.IsNullOrEmpty(actionName))
				{
					BaseActionType primaryAssignmentAction = ServiceHolder.AssignmentService.GetAssignmentAction(ContextHolder.GetCurrentUserContext(), assignmentId, actionName);
					if (primaryAssignmentAction == null)
					{
						throw new Exception($"Action '{actionName}' was not found in assignment '{assignmentId}'");
					}

					model.ActionUniqueName = primaryAssignmentAction.ActionUniqueName;
					model.AssignmentActions.Add(primaryAssignmentAction);
				}
				else
				{
					BaseActionType[] assignmentActions = null;

					// "viewCompleted" asks for the single view-only action; any other actionType,
					// including null, asks for the primary actions.
					if (actionType == "viewCompleted")
					{
						var viewAction = ServiceHolder.AssignmentService.GetViewOnlyAssignmentAction(ContextHolder.GetCurrentUserContext(), assignmentId);
						if (viewAction != null)
							assignmentActions = new BaseActionType[] { viewAction};
					}
					else
					{
						// A null result is replaced with an empty array, so the emptiness check
						// below reports "doesn't have any action".
						assignmentActions = ServiceHolder.AssignmentService.GetPrimaryAssignmentActions(ContextHolder.GetCurrentUserContext(), assignmentId) ?? new BaseActionType[0];
					}
					
					bool isEmpty = ArrayUtilities.IsEmpty(assignmentActions);

					if (isEmpty)
					{
						throw new Exception($"Assignment '{assignmentId}' doesn't have any action");
					}

					BaseActionType action = assignmentActions.FirstOrDefault();

					// In this branch the first action's unique name is URL-encoded before it is
					// stored.
					if (action != null)
						model.ActionUniqueName = HttpUtility.UrlEncode(action.ActionUniqueName);

					model.AssignmentActions.AddRange(assignmentActions);
				}
			}
			catch (Exception ex)
			{
				FaultException<ExceptionDetail> fault = ex as FaultException<ExceptionDetail>;

				// A WCF fault whose Detail.Type names AssignmentNotAssignedToUserException turns
				// on the login-as link. All other failures only set the message.
				if (fault != null && 
					fault.Detail.Type == typeof(AssignmentNotAssignedToUserException).FullName)
				{
					model.ShowLoginAsLink = true;
				}

				// Line breaks become spaces, so "a\r\nb" becomes "a  b" with two spaces and fits
				// on a single line in the view.
				model.ErrorMessage = ex.Message.Replace("\r", " ").Replace("\n", " ");
			}

			model.ThemeFilePath = GenerateThemeData();

			// Redirects only when there is no error and redirectToSl is set. Returning null means
			// MVC renders no view after the redirect. The target is, for example,
			// base/inst1/SL/?assignmentId=42&ForceFormat=true.
			if (String.IsNullOrWhiteSpace(model.ErrorMessage) & redirectToSl)
			{
				var url = $@"{ZalvoVia.Mvc.Host.Helpers.Helpers.GetBaseUri()}/{ServiceClientFactory.InstanceName}/SL/?assignmentId={assignmentId}&ForceFormat=true";

				if (this.Request.Url != null)
				{
					this.Response.Redirect(url);
				}

				return null;
			}

			return View("RunAssignmentFromUrl", model);
		}

		/// <summary>
		/// A blank pageId skips all lookups and only sets ErrorMessage; theme data is generated in
		/// every case.
		/// </summary>
		public ActionResult ShowPage(string pageId, DisplayLocation Location = DisplayLocation.Center, string sizeX = null, string sizeY = null, bool Background = false, bool Border = false, ChromeSetting? chrome = null)
		{
			var model = new ShowPageModel(sizeX, sizeY);
			if (String.IsNullOrWhiteSpace(pageId))
			{
				model.ErrorMessage = "PageId cannot be empty";
			}
			else
			{
				model.PageId = pageId;

				model.DisplayLocation = Location;
				model.HasBackground = Background;
				model.HasBorder = Border;
				// The chrome argument is nullable, so both null and Off leave the chrome hidden;
				// only On shows the user name and slogan.
				if (chrome == ChromeSetting.On)
				{
					model.UserName = UserSpecificCache.GetCurrentAccount().EmailAddress;
					model.SloganText = UserSpecificCache.GetUserPortalSetupInfo().Slogan;
					model.HasChrome = true;
				}
				if (Location == DisplayLocation.Maximized) model.Maximized = true;

				try
				{
					// The stored bytes are deserialized into a SilverlightPageViewModel. A page
					// without a context id gets one created from its folder and the raw request
					// URL. Null bytes are reported as "not found".
					byte[] pageBytes = ServiceHolder.ConfigurationStorageService.GetConfigurationData(ContextHolder.GetCurrentUserContext(), pageId);

					if (pageBytes != null)
					{
						var page = new SilverlightPageViewModel();

						ObjectGraphSerializer.Deserialize(pageBytes, page);

						var folderService = new PageServiceClient();

						if (String.IsNullOrWhiteSpace(page.PageContextId))
						{
							page.PageContextId = folderService.CreatePageContext(ContextHolder.GetCurrentUserContext(), String.Empty, page.FolderId, null, Request.RawUrl);
						}
						model.PageViewModel = page;
					}
					else
					{
						model.ErrorMessage = $"Page with id '{pageId}' not found.";
					}
				}
				catch (Exception ex)
				{
					model.ErrorMessage = ex.Message;
				}
			}

			model.ThemeFilePath = GenerateThemeData();
			return View(model);
		}

		/// <summary>
		/// Returns a null ActionResult when FlowId is null. Unlike ShowPage, the theme path travels
		/// in ViewBag rather than on the model.
		/// </summary>
		public ActionResult RunFlow(string FlowId, DisplayLocation Location = DisplayLocation.Center, string sizeX = null, string sizeY = null, bool Background = true, bool Border = false, ChromeSetting? chrome = null, bool autoRestart = false)
		{
			if (FlowId != null)
			{
				RunFlowModel model = new RunFlowModel(sizeX, sizeY);
				model.FlowId = FlowId;
				model.DisplayLocation = Location;
				model.HasBackground = Background;
				model.HasBorder = Border;
				if (chrome == ChromeSetting.On)
				{
					model.UserName = UserSpecificCache.GetCurrentAccount().EmailAddress;
					model.SloganText = UserSpecificCache.GetUserPortalSetupInfo().Slogan;
					model.HasChrome = true;
				}
				if (Location == DisplayLocation.Maximized) model.Maximized = true;
				this.ViewBag.ThemeFilePath = GenerateThemeData();

				model.AutoRestartOnComplete = autoRestart;

				return View(ZalvoVia.Mvc.Host.Helpers.Helpers.GetView("~/Views/Home/RunFlow.cshtml"), model);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Same as RunFlow, but the model is keyed by a flow tracking id, with optional step
		/// tracking and flow ids. A null flowTrackingId returns null.
		/// </summary>
		public ActionResult RunFlowWithFlowTrackingID(string flowTrackingId, string stepTrackingId = null, string flowID = null, DisplayLocation Location = DisplayLocation.Center, string sizeX = null, string sizeY = null, bool Background = true, bool Border = false, ChromeSetting? chrome = null, bool autoRestart = false)
		{
			if (flowTrackingId != null)
			{
				RunFlowModel model = new RunFlowModel(sizeX, sizeY);
				model.FlowTrackingId = flowTrackingId;
				model.StepTrackingId = stepTrackingId;
				model.DisplayLocation = Location;
				model.HasBackground = Background;
				model.HasBorder = Border;
				model.FlowId = flowID;

				if (chrome == ChromeSetting.On)
				{
					model.UserName = UserSpecificCache.GetCurrentAccount().EmailAddress;
					model.SloganText = UserSpecificCache.GetUserPortalSetupInfo().Slogan;
					model.HasChrome = true;
				}
				if (Location == DisplayLocation.Maximized) model.Maximized = true;
				this.ViewBag.ThemeFilePath = GenerateThemeData();

				model.AutoRestartOnComplete = autoRestart;

				return View(ZalvoVia.Mvc.Host.Helpers.Helpers.GetView("~/Views/Home/RunFlow.cshtml"), model);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Passes the serialized instruction through unchanged, with default size, location and
		/// chrome. A null or empty instruction returns null.
		/// </summary>
		public ActionResult RunFlowWithInstruction(string instruction)
		{
			if (!String.IsNullOrEmpty(instruction))
			{
				RunFlowModel model = new RunFlowModel();
				model.SerializedInstruction = instruction;
				this.ViewBag.ThemeFilePath = GenerateThemeData();

				return View(ZalvoVia.Mvc.Host.Helpers.Helpers.GetView("~/Views/Home/RunFlow.cshtml"), model);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// A blank reportId sets only the error message. Otherwise the report is loaded by id, and
		/// a null result or exception becomes ErrorMessage.
		/// </summary>
		public ActionResult RunReport(string reportId, string folderId, DisplayLocation Location = DisplayLocation.Center, string sizeX = null, string sizeY = null, bool Background = false, bool Border = false, ChromeSetting? chrome = null)
		{
			var model = new RunReportModel(sizeX, sizeY);
			if (String.IsNullOrWhiteSpace(reportId))
			{
				model.ErrorMessage = "ReportId cannot be null";
			}
			else
			{
				model.DefaultFolderId = folderId;
				model.DefaultReportId = reportId;
				model.ReportId = reportId;
				// Two separate GUIDs are generated, so model.ComponentId and ViewBag.ComponentID
				// never hold the same value.
				model.ComponentId = Guid.NewGuid().ToString();
				model.IsOpenInDialog = false;
				ViewBag.ComponentID = Guid.NewGuid();
				ViewBag.IsDrill = false;

				if (chrome == ChromeSetting.On)
				{
					model.UserName = UserSpecificCache.GetCurrentAccount().EmailAddress;
					model.SloganText = UserSpecificCache.GetUserPortalSetupInfo().Slogan;
					model.HasChrome = true;
				}

				try
				{
					model.Report = ServiceHolder.ConfigurationStorageService.GetByID(ContextHolder.GetCurrentUserContext(),reportId);
					
					if (model.Report == null)
					{
						model.ErrorMessage = $"Report with id '{reportId}' not found.";
					}
				}
				catch (Exception ex)
				{
					model.ErrorMessage = ex.Message;
				}
			}
			
			model.ThemeFilePath = GenerateThemeData();
			return View(model);
		}


		public ActionResult DeveloperActionIsNotEnabled()
		{
			return View("~/Views/Home/DeveloperAction.cshtml");
		}

		/// <summary>
		/// Fills the ViewBag values the plugin host view reads. BuildInitParams produces the
		/// parameters, and BuildStringParams flattens them into one string.
		/// </summary>
		private void InitializeViewBag()
		{
			// Enable GPU acceleration in Silverlight
			this.ViewBag.UseGPUAcceleration = true;

			// Set the InitParameters and XAPSource variables
			this.ViewBag.InitParams = BuildStringParams(BuildInitParams(this.HttpContext));
			this.ViewBag.XAPSource = string.Format("{0}{1}", GetSilverdarkHost(), "/SLUI/SilverBin/silverdark.xap");

			// Determine if the current request is from a mobile device or not
			this.ViewBag.IsMobileRequest = IsMobileRequest;

			
        }

        /// <summary>
        /// Constructs a string formatted set of key/value pairs from the specified collection. The returned
        /// string is somewhat similar to a query string.
        /// </summary>
        /// <param name="initParams">Key/value dictionary of initialization params</param>
        /// <returns>String generated from the initialization params with each pair
        /// being separated by a comma</returns> 
        internal static string BuildStringParams(Dictionary<string, string> initParams)
		{
			// Pairs come out in the dictionary's enumeration order; {a:1, b:2} becomes "a=1,b=2",
			// and an empty dictionary gives an empty string.
			var builder = new StringBuilder();
			foreach (var key in initParams)
			{
				if (builder.Length > 0) builder.Append(",");
				builder.AppendFormat("{0}={1}", key.Key, key.Value);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Constructs a list of key/value parameters that will be passed to Silverlight during bootstrap.
		/// </summary>
		/// <returns>Dictionary with key/value pairs</returns>
		public static Dictionary<string, string> BuildInitParams(HttpContextBase httpContext)
		{
			var parameters = new Dictionary<string, string>();

			if (httpContext == null || httpContext.Session == null) return parameters;

			parameters["aspNetSessionId"] = httpContext.Session.SessionID;

			if (httpContext.User != null && httpContext.User.Identity != null)
			{
				// "context" is added only when a session value can be derived for the current user
				// context.
				var context = AccountUtilities.GetSessionValueForUserContext(ContextHolder.GetCurrentUserContext());
				if (context != null)
					parameters["context"] = context.SessionValue;

			}

			string fetcher = string.Empty;
			HttpRequest request = HttpContext.Current.Request;
			if (request.ApplicationPath != null)
				fetcher = string.Format("{0}{1}", ServiceClientFactory.BaseUrl.Replace("localhost", request.Url.Authority), "ServiceFetcher");

			if (string.IsNullOrEmpty(fetcher))
				parameters["fetcher"] = string.Format("{0}{1}", ServiceClientFactory.BaseUrl, "ServiceFetcher");
			else
				parameters["fetcher"] = fetcher;


			parameters["themeHandler"] = string.Format("{0}{1}", GetSilverdarkHost(), "/SLUI/themehandler.ashx");
			parameters["baseURL"] = GetSilverdarkHost();

			// Each app setting that is missing falls back to "false", or to an empty string for
			// the profiler interval, so every key is always present.
			parameters["profiler"] = WebConfigurationManager.AppSettings["EnableClientsProfiler"] ?? "false";
			parameters["profilerInterval"] = WebConfigurationManager.AppSettings["ProfilerIntervalInSeconds"] ?? "";

			parameters["LogFatal"] = WebConfigurationManager.AppSettings["LogFatal"] ?? "false";
			parameters["LogError"] = WebConfigurationManager.AppSettings["LogError"] ?? "false";
			parameters["LogWarn"] = WebConfigurationManager.AppSettings["LogWarn"] ?? "false";
			parameters["LogInfo"] = WebConfigurationManager.AppSettings["LogInfo"] ?? "false";
			parameters["LogDebug"] = WebConfigurationManager.AppSettings["LogDebug"] ?? "false";

			parameters["isHosted"] = "true";

			return parameters;
		}

		public static string GetSilverdarkHost()
		{
			string uri = GetPortalBaseURLForSilverDarkObject();
			return uri;
		}

		public static string GetPortalBaseURLForSilverDarkObject()
		{
			HttpRequest request = HttpContext.Current.Request;

			if (request.ApplicationPath != null)
			{
				string instanceName = request.ApplicationPath.Split('/')[1];

				if (instanceName == "HUI")
					instanceName = string.Empty;

				return string.Format("{0}://{1}/{2}", request.Url.Scheme, request.Url.Authority, instanceName);
			}

			return string.Empty;
		}

		/// <summary>
		/// Reuses the cached navigation item for each folder id, or creates one. Items created
		/// under the "Root" parent get a null ParentId. The parent's FolderId is added to
		/// VirtualParents, without duplicates, when the parent is virtual or is not the item's own
		/// parent. Items are returned in input order.
		/// </summary>
		private static IEnumerable<FolderNavigationItem> LoadNavigationItems(IEnumerable<FolderForTree> foldersForTree, FolderNavigationItem parent, bool isVirtualParent)
		{
			var retVal = new List<FolderNavigationItem>();
			var items = foldersForTree;
			foreach (var folderForTree in items)
			{
				if (folderForTree.FolderID == "APP STORE FOLDER")
				{
					if (!ShowAppStoreNode)
					{
						continue;
					}
				}
				
				var item = GetNavigationItemById(folderForTree.FolderID);
				if (item == null)
				{
					item = new FolderNavigationItem(folderForTree);
					if (parent?.Label?.ToLower() == "root")
					{
						item.ParentId = null;
					}
				}
				if ((item != null && isVirtualParent || item.ParentId != parent.EntityId && !isVirtualParent) && item.VirtualParents != null)
				{
					if (!item.VirtualParents.Contains(parent.FolderId))
						item.VirtualParents.Add(parent.FolderId);

				}
				
				retVal.Add(item);
			}
			return retVal;
		}

		/// <summary>
		/// Returns null for a null id or an id missing from the per-user dictionary.
		/// </summary>
		public static FolderNavigationItem GetNavigationItemById(string folderId)
		{
			var itemsDictionary = UserSpecificCache.GetUsersFolderNavigationItems();
			FolderNavigationItem retVal = null;
			if (folderId != null)
			{
				if (itemsDictionary.ContainsKey(folderId))
					retVal = itemsDictionary[folderId];
			}
			return retVal;
		}
		/// <summary>
		/// Returns null only when the delegate yields null. Otherwise the cached or new item is
		/// marked as a well-known node shown in the tree but not in menus, and the parent's
		/// FolderId is appended to its VirtualParents.
		/// </summary>
		private FolderNavigationItem LoadWellKnownFolder( FolderNavigationItem parent, Func<FolderForTree> loadFunction)
		{
			FolderForTree folder = loadFunction();
			if (folder == null) return null;

			FolderNavigationItem retVal = GetNavigationItemById(folder.FolderID);

			if (retVal == null)
			{
				retVal = new FolderNavigationItem(folder);
			}

			retVal.ShowInTree = true;
			retVal.ShowInMenus = false;
			retVal.IsWellKnownNode = true;
			retVal.VirtualParents.Add(parent.FolderId);

			return retVal;
		}

		/// <summary>
		/// Reads the cached folder view to supply the popup's email address and registration id.
		/// The page is matched by its exact ViewPageName.
		/// </summary>
		public ActionResult AssignmentAtStatUpPopup(string pageName, string folderId)
        {
            FolderViewData folderView = SessionSpecificCache.GetFolderViewData(folderId);

            this.ViewBag.PageName = pageName;
            this.ViewBag.FolderID = folderId;

            // When folderView is null this empty pair is still used, so EmailAddress gets its
            // OutputValue. When FolderData has no EmailAddress entry, FirstOrDefault yields null
            // and EmailAddress is not set.
            DataPair result = new DataPair();

            if (folderView != null)
            {
				if (folderView.FolderData != null)
					result = folderView.FolderData.FirstOrDefault<DataPair>(p => String.Equals(p.Name, "EmailAddress"));

                SilverlightPortalPage page = folderView.Pages?.Where(p => p is SilverlightPortalPage && String.Compare(p.ViewPageName, pageName, StringComparison.InvariantCulture) == 0).Cast<SilverlightPortalPage>().FirstOrDefault();
                if (page != null)
                {
                    this.ViewBag.RegistrationID = page.ConfigurationStorageID;
                }
            }

            if (result != null)
            {
                this.ViewBag.EmailAddress = result.OutputValue;
            }

            return PartialView("~/Views/Home/_StartUpAssignment.cshtml");
        }

		/// <summary>
		/// Returns null when there is no current user context.
		/// </summary>
		public string GetClientEventSessionID()
		{
			var context = ContextHolder.GetCurrentUserContext();

			if (context != null)
				return context.ClientEventSessionId;
			else
				return null;
		}

		/// <summary>
		/// Picks the last Silverlight page whose ConfigurationStorageID matches. It falls back to
		/// pageName, then to the folder's default page, and issues a permanent redirect such as
		/// "/?folderid=F1&amp;pageName=Main&amp;runActionsInNewWindow=true&amp;chrome=Off".
		/// </summary>
		public ActionResult PageView(string registrationID, string folderID, string pageName=null)
		{
			FolderViewData folderView = SessionSpecificCache.GetFolderViewData(folderID);
			var defaultPageName = pageName ?? folderView.DefaultPageName;
			var silverlightPortalPageData = folderView.Pages.Select(viewPageData => new {viewPageData, silverlightPortalPage = viewPageData as SilverlightPortalPage})
				.Where(a => a.silverlightPortalPage != null)
				.Where(a => a.silverlightPortalPage.ConfigurationStorageID == registrationID).Select(a => a.viewPageData).LastOrDefault();
			pageName = silverlightPortalPageData?.ViewPageName??defaultPageName;
			string url = $"{Url.Content("~/")}?folderid={folderID}&pageName={pageName}&runActionsInNewWindow=true&chrome=Off";
			RedirectResult redirectResult = RedirectPermanent(url);
			return redirectResult;
		}

		/// <summary>
		/// Action to retrieve the Form Designer's initial view for a particular form.
		/// </summary>
		/// <param name="formId">ID of Form to load</param>
		/// <returns>The Form Designer view, loaded with formId</returns>
		public ActionResult FormDesigner(string formId, string folderId, string flowSessionId, string flowStepId, string componentId, bool inLayer=false, bool isPage=false)
		{
			// A blank id throws before any service call or model construction.
			if (String.IsNullOrWhiteSpace(formId)) throw new ArgumentNullException(nameof(formId));

			FormDesignerModel model = new FormDesignerModel(componentId);
			model.ElementId = formId;
			model.FolderId = folderId;
			model.IsPage = isPage;
			model.FlowSessionId = flowSessionId;
			model.FlowStepId = flowStepId;

			var userContext = ContextHolder.GetCurrentUserContext();
			var form = ServiceHolder.ConfigurationStorageService.GetByID(userContext, model.ElementId);
			
			// The same action serves both pages and forms; isPage only switches ElementAttribute
			// between Page and Form.
			model.HeaderModel = new DesignerHeaderModel
			{
				Name = form.Name,
				ElementAttribute = model.IsPage ? ElementType.Page : ElementType.Form,
				CanSave = true,
				CanClose = true,
				NoDebuggerAvailable = true,
				IsOpenInLayer = inLayer
			};
			
			// Called after all identifiers and the header are set, so Initialize sees the complete
			// model.
			model.Initialize();
			this.ViewBag.IsDynamicObject = true;

			return View("FormDesigner", model);
		}

		public ActionResult GetFormQuickAddView()
		{
			return View("FormDesignerQuickAdd");
		}

		/// <summary>
		/// Action to retrieve the Report Designer's initial view for a particular report.
		/// </summary>
		/// <param name="reportId">ID of Report to load</param>
		/// <returns>The Report Designer view, loaded with reportId</returns>
		public ActionResult ReportDesigner(string reportId, string componentId, string folderId, bool inLayer = false)
		{
			// A blank id throws before any service call or model construction.
			if (String.IsNullOrWhiteSpace(reportId)) throw new ArgumentNullException(nameof(reportId));

			ReportDesignerModel model = new ReportDesignerModel(componentId);
			model.ThemeFilePath = GenerateThemeData();
			model.ReportId = reportId;
			model.FolderId = folderId;

			var userContext = ContextHolder.GetCurrentUserContext();
			var report = ServiceHolder.ConfigurationStorageService.GetByID(userContext, model.ReportId);
			
			// Unlike the form and text-merge headers, this one enables CanRun.
			model.HeaderModel = new DesignerHeaderModel
			{
				Name = report.Name,
				ElementAttribute = ElementType.Report,
				CanSave = true,
				CanClose = true,
				CanRun = true,
				NoDebuggerAvailable = true,
				IsOpenInLayer = inLayer
			};

			model.Initialize();

			this.ViewBag.IsDynamicObject = true;

			return View("ReportDesigner", model);
		}


		public ActionResult TextMergeDesigner(string textMergeId, bool inLayer = false)
		{
			// A blank id throws before any service call or model construction.
			if (String.IsNullOrWhiteSpace(textMergeId)) throw new ArgumentNullException("textMergeId");

			TextMergeDesignerModel model = new TextMergeDesignerModel();
			model.ThemeFilePath = GenerateThemeData();
			model.TextMergeId = textMergeId;

			var userContext = ContextHolder.GetCurrentUserContext();

			var textMerge = ServiceHolder.ConfigurationStorageService.GetByID(userContext, model.TextMergeId);
			
			model.HeaderModel = new DesignerHeaderModel
			{
				Name = textMerge.Name,
				ElementAttribute = ElementType.TextMerge,
				CanSave = true,
				CanClose = true,
				NoDebuggerAvailable = true,
				IsOpenInLayer = inLayer,
				HasPreviewAction = true
			};

			// Opens an editing session on the text merge; the returned session id is stored on the
			// model for the designer view.
			model.TextMergeSessionId = ServiceHolder.TextMergeEditService.OpenTextMergeForEditing(userContext, model.TextMergeId);

			this.ViewBag.IsDynamicObject = true;

			return View("TextMergeDesigner", model);
		}

		/// <summary>
		/// Loads the preview options for the given text merge and renders them in a partial view.
		/// </summary>
		public ActionResult TextPreviewHostView(string textMergeId)
		{
			TextMergePreviewOptions options = ServiceHolder.TextMergeService.GetTextMergePreviewOptions(ContextHolder.GetCurrentUserContext(), textMergeId);
			TextPreviewHostModel model = new TextPreviewHostModel()
			{
				TextMergeId = textMergeId,
				PreviewOptions = options
			};

			return PartialView("TextPreviewHostView", model);
		}

		/// <summary>
		/// Shows the Description of the current entity and associated actions.
		/// </summary>
		/// <param name="entityId">The Entity Id.</param>
		public ActionResult ShowDescriptionAndAction(string entityId, string entityType, bool showActions = true)
		{
			// Of the actions shown here, this is the only one that fills the plugin bootstrap
			// values through InitializeViewBag.
			this.InitializeViewBag();

			return this.View("~/Views/Home/ShowDescriptionAndAction.cshtml", new DescriptionAndAction { ActionEntityID = entityId, EntityTypeName = entityType, ThemeFilePath = GenerateThemeData(), ShowActions = showActions });
		}

		/// <summary>
		/// A new GUID is used as the component id when none is supplied.
		/// </summary>
		public ActionResult ShowMappingEditor(string flowSessionId, string stepId, bool forInput, string componentId, bool showConfirmationOnSave = true)
		{
			var model = new MappingEditorModel()
			{
				FlowSessionId = flowSessionId,
				StepId = stepId,
				ForInput = forInput,
				ComponentId = componentId ?? Guid.NewGuid().ToString(),
				ShowConfirmationOnSave = showConfirmationOnSave
			};

			return View("MappingEditor", model);

		}

		/// <summary>
		/// Uses the same MappingEditor view, with ForInput fixed to true and ForCustom set; save
		/// confirmation is left at the model's default.
		/// </summary>
		public ActionResult ShowConversionMappingEditor(string flowSessionId, string stepId, string componentId)
		{
			var model = new MappingEditorModel()
			{
				FlowSessionId = flowSessionId,
				StepId = stepId,
				ForInput = true,
				ComponentId = componentId ?? Guid.NewGuid().ToString(),
				ForCustom = true
			};

			return View("MappingEditor", model);

		}


	}
}
