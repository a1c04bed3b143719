/*
 * Serves the authenticated portal's start page and a set of standalone views: reports, flows,
 * assignments, pages, designers and mapping editors. It also signs users into and out of
 * impersonated sessions, renders error output for normal and ajax requests, and returns health and
 * diagnostic data. Index first fills the folder tree through GetRootFolders, which merges an
 * optional home folder with the deduplicated root folders. It then picks the current folder
 * through SetCurrentFolder's fallback chain, which depends on that tree being filled. Almost every
 * action reads the single user context captured when the controller is built. Most views are
 * resolved through Helpers.GetView with the device utilities.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.ServiceModel;
using System.Threading.Tasks;
using RalroRel.Areas.HtmlPage.Controllers;
using RalroRel.Helpers;
using RalroRel.Models;
using RalroRel.Models.Home;
using RalroRel.Utilities;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Mvc.Host.Models.Home;
using JalroTia.Models;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Text;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Support;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Service;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using DisplayLocation = ZalvoVia.Mvc.Host.Models.DisplayLocation;
using ChromeSetting = Welnotec.Core.ChromeSetting;
using DisplayType = TorveNor.ServiceLayer.Services.Folder.DisplayType;

namespace RalroRel.Controllers
{
    /// <summary>
    /// Every action here needs an authenticated user unless it carries AllowAnonymous, as the
    /// error, health-check and browser-support actions below do.
    /// </summary>
    [Authorize]
    public class HomeController : Controller
    {
        private readonly PortalSettingsService portalSettingsService;
        private readonly ContextHolder contextHolder;
        private readonly AccountService accountService;
        private readonly CommonActionService commonActionService;
        private readonly UserSpecificCache userSpecificCache;
        /// <summary>
        /// Captured once in the constructor from the context holder and reused by every action.
        /// CancelImpersonation is the exception: it reads the holder again.
        /// </summary>
        private readonly AbstractUserContext userContext;
        private readonly AccountUtilities accountUtilities;
        private readonly FolderService folderService;
        private readonly PageController pageController;
        private readonly ImageInfoExtension imageInfoExtension;
        private readonly PortalSettingsModel portalSettingsModel;
        private readonly PortalSetUpInformationForUser portalSetUpInformationForUser;
        private readonly DeviceUtilities deviceUtilities;
        private readonly IConfiguration configuration;

        /// <summary>
        /// Passed to the folder lookups as a folder id exactly as written; it is the last fixed
        /// fallback in SetCurrentFolder before the first visible tree folder is tried.
        /// </summary>
        public const string INBOX_FOLDER_ID = "INBOX_FOLDER_ID";
        /// <summary>
        /// Prepended to a folder's FullPath to build its tree link; for example, a FullPath of
        /// "Designers/Reports" gives "~/Path/Designers/Reports".
        /// </summary>
        public const string FolderNavigationUrlPrefix = "~/Path/";
        private Log log = new Log("HomeController");
        private const string ZALVOVEX_DOWN_ERROR_MESSAGE = "UNABLE TO CONNECT TO SERVICE HOST MANAGER";
        /// <summary>
        /// Static, so one value is shared by every controller instance and request. GetRootFolders
        /// overwrites it with the number of well-known nodes added before the real folders, which
        /// is 0 or 1.
        /// </summary>
        private static int rootCustomNodesCount = 0;

        public HomeController(PortalSettingsService portalSettingsService, ContextHolder contextHolder, AccountService accountService,
            CommonActionService commonActionService, UserSpecificCache userSpecificCache,
            AccountUtilities accountUtilities,
            FolderService folderService,
            PageController pageController,
            ImageInfoExtension imageInfoExtension, PortalSettingsModel portalSettingsModel,PortalSetUpInformationForUser portalSetUpInformationForUser, DeviceUtilities deviceUtilities, IConfiguration configuration)
        {
            this.portalSettingsService = portalSettingsService;
            this.contextHolder = contextHolder;
            this.accountService = accountService;
            this.commonActionService = commonActionService;
            this.userSpecificCache = userSpecificCache;
            // The context is resolved at construction time, so all later calls use whichever
            // context was current when the controller was created.
            this.userContext = contextHolder.GetCurrentUserContext();
            this.accountUtilities = accountUtilities;
            this.folderService = folderService;
            this.pageController = pageController;
            this.imageInfoExtension = imageInfoExtension;
            this.portalSettingsModel = portalSettingsModel;
            this.portalSetUpInformationForUser = portalSetUpInformationForUser;
            this.deviceUtilities = deviceUtilities;
            this.configuration = configuration;
        }

        /// <summary>
        /// Tells Index how to read its id argument. Path looks the folder up by path; Default and
        /// Id both take the by-id branch in SetCurrentFolder.
        /// </summary>
        public enum FolderNavType
        {
            Default,
            Path,
            Id
        }

        /// <summary>
        /// The portal's start page: the user's portal setup, the tree's root folders and the folder
        /// to open (given by path or id, else the default, home or inbox folder).
        /// </summary>
        public async Task<IActionResult> Index(string id, FolderNavType folderType = FolderNavType.Default)
        {
            Account account = this.userContext.GetAccount();
            // HomeFolder comes from GetHomeFolder, and GetRootFolders calls that method again, so
            // the home folder is fetched from the service more than once per request.
            IndexViewModel model = new IndexViewModel
            {
                PortalSetupInfo = this.portalSettingsService.GetPortalSetupInfo(this.userContext),
                PortalSetup = await this.portalSetUpInformationForUser.GeneratePortalSetUpInformationForUser(),
                HomeFolder = this.GetHomeFolder(this.portalSettingsModel.PortalSettings, account)
            };
            List<FolderForTreeViewModel> folders = new List<FolderForTreeViewModel>();
            // The synthetic parent is labelled "Root" on purpose, because LoadNavigationItems
            // compares the label case-insensitively with "root" to clear each child's ParentId.
            // Only the folders list reaches the model.
            this.GetRootFolders(folders, new List<FolderNavigationItem>(), new FolderNavigationItem { Label = "Root", IsWellKnownNode = true }, account);
            // This must run after GetRootFolders: SetCurrentFolder's last fallback takes the first
            // visible entry of the already filled folders list.
            await this.SetCurrentFolder(this.folderService, model.PortalSetupInfo, account, id, folderType, folders, model, this.deviceUtilities.IsMobileOrMobileTablet());
            model.Folders = folders;
            return this.View(model);
        }

        /// <summary>
        /// Gets the current user's root folders for the tree, one per folder id.
        /// </summary>
        public TorveNor.ServiceLayer.Services.Folder.FolderForTree[] GetUsersRootFolders()
        {
            // Duplicate folder ids are collapsed to the first entry seen. GroupBy keeps groups in
            // order of each key's first appearance, so [A, B, A'] becomes [A, B].
            return this.folderService
                .GetMyRootFoldersForTree(this.userContext)
                .GroupBy(item => item.FolderID)
                .ToDictionary(
                    grp => grp.Key,
                    grp => grp.ToList()
                ).Select(kvp => kvp.Value[0]).ToArray();

        }

        /// <summary>
        /// Fills two parallel lists: folder view models for the tree, and navigation items. The
        /// home folder comes first when shown, then the user's real root folders.
        /// </summary>
        private void GetRootFolders(List<FolderForTreeViewModel> folders, List<FolderNavigationItem> itemList, FolderNavigationItem root, TorveNor.ServiceLayer.Services.Accounts.Account currentAccount)
        {
            PortalSettings portalSettings = portalSettingsModel.PortalSettings;

            // My Tasks folder.
            TorveNor.ServiceLayer.Services.Folder.FolderForTree homeFolder = this.GetHomeFolder(portalSettings, currentAccount);
            // A non-null home folder means ShowHomeFolder is on, the account has a home folder id,
            // and the service found that folder.
            if (homeFolder != null)
            {
                // The loader lambda returns the folder already fetched, so LoadWellKnownFolder
                // never yields null here.
                FolderNavigationItem navigationItem =
                    this.LoadWellKnownFolder(root, () => homeFolder);

                string customMyTasksNode = portalSettings.MyTasksNodeName;

                navigationItem.CustomLabel = customMyTasksNode;
                // A subfolder check separate from the HasSubFolders value that GetHomeFolder
                // already set on the folder.
                navigationItem.HasChildren = this.folderService.HasSubFoldersInTree(this.userContext, currentAccount.HomeFolderID);
                itemList.Add(navigationItem);
                // Unlike the real folders below, the home folder's view model gets no Path or
                // Label, only the folder itself.
                folders.Add(new FolderForTreeViewModel
                {
                    FolderForTree = homeFolder                   
                });
            }

            // Records how many well-known nodes were added before the real folders.
            rootCustomNodesCount = itemList.Count;

            // collection for real folders.
            TorveNor.ServiceLayer.Services.Folder.FolderForTree[] rootSubFolders = this.GetUsersRootFolders();

            // Each real folder gets a "~/Path/"-prefixed link, and its folder name is used for
            // both Label and CustomLabel.
            folders.AddRange(rootSubFolders.Select(f => new FolderForTreeViewModel
                {
                    FolderForTree = f,
                    Path = string.Format("{0}{1}", FolderNavigationUrlPrefix, f.FullPath),
                    Label = f.FolderName,
                    CustomLabel = f.FolderName,
                }
            ));

            // add all real folders to itemList.
            itemList.AddRange(
                LoadNavigationItems(
                    this.imageInfoExtension,
                    rootSubFolders,
                    root,
                    isVirtualParent: false));
        }

        /// <summary>
        /// Returns null when the loader yields no folder. Otherwise it returns a tree-only,
        /// well-known item. The VirtualParents initializer adds the parent's id to the collection
        /// the item already holds, so the constructor must leave that collection non-null.
        /// </summary>
        private FolderNavigationItem LoadWellKnownFolder(FolderNavigationItem parent, Func<FolderForTree> loadFunction)
        {
            FolderForTree folder = loadFunction.Invoke();
            if (folder == null)
            {
                return null;
            }

            return new FolderNavigationItem(folder, this.imageInfoExtension)
            {
                ShowInTree = true,
                ShowInMenus = false,
                IsWellKnownNode = true,
                VirtualParents = { parent.FolderId }
            };
        }

        /// <summary>
        /// Returns a folder only when the portal settings enable the home folder and the account
        /// has a home folder id the service can resolve. The returned folder's name is replaced by
        /// the configured My Tasks node name, and its subfolder flag is recomputed.
        /// </summary>
        private FolderForTree GetHomeFolder(PortalSettings portalSettings, Account currentAccount)
        {
            if (portalSettings?.ShowHomeFolder == true && currentAccount != null && !string.IsNullOrEmpty(currentAccount.HomeFolderID))
            {
                FolderForTree homeFolderForTree = this.folderService.GetFolderForTreeById(this.userContext, currentAccount.HomeFolderID);
                if (homeFolderForTree == null)
                {
                    return null;
                }
                homeFolderForTree.FolderName = portalSettings.MyTasksNodeName;
                homeFolderForTree.HasSubFolders = this.folderService.HasSubFoldersInTree(this.userContext, currentAccount.HomeFolderID);
                return homeFolderForTree;
            }

            return null;
        }

        private async Task LoadParentOfCurrentFolder(FolderService folderService, FolderViewData currentFolderView, List<FolderForTreeViewModel> folders)
        {
            // Building a Stack from a sequence pushes the items in order, so the last entry of
            // Parents is popped first. For example, Parents [C, B, A] yields A, then B, then C, so
            // the outermost ancestor must be listed last.
            Stack<ParentFolderData> parentsStack = new Stack<ParentFolderData>(currentFolderView.Parents);
            if (parentsStack.Count > 0)
            {
                ParentFolderData parent = parentsStack.Pop();
                if (parent != null)
                {
                    // The outermost ancestor is matched among the top-level view models with an
                    // ordinal, case-sensitive id comparison.
                    FolderForTreeViewModel currentFolderViewModel = folders.FirstOrDefault(fv => fv != null && fv.FolderForTree != null && fv.FolderForTree.FolderID == parent.FolderId);

                    // Walks down one level per iteration. It loads the matched folder's subfolders
                    // into its SubFolders, then searches them for the next popped ancestor. The
                    // walk stops when the stack empties or no match is found at a level.
                    while (currentFolderViewModel != null)
                    {
                        TorveNor.ServiceLayer.Services.Folder.FolderForTree[] viewModels = folderService.GetSubFoldersForTree(userContext, currentFolderViewModel.FolderForTree.FolderID);
                        currentFolderViewModel.SubFolders = viewModels.Select(f => new FolderForTreeViewModel()
                        {
                            FolderForTree = f,
                            Path = string.Format("{0}{1}", FolderNavigationUrlPrefix, f.FullPath),
                        }
                        ).ToArray();

                        if (parentsStack.Count <= 0)
                        {
                            break;
                        }

                        parent = parentsStack.Pop();

                        // Below the top level, ids are compared case-insensitively, so "abc"
                        // matches "ABC".
                        currentFolderViewModel = currentFolderViewModel.SubFolders.FirstOrDefault(s =>

                            string.Equals(s.FolderForTree.FolderID, parent.FolderId, StringComparison.OrdinalIgnoreCase));
                    }
                }
            }
        }
        

        /// <summary>
        /// Picks the folder to open, trying each source in turn until one is found. The order is:
        /// the requested folder (by path or by id), the portal default folder, the account's home
        /// folder, the inbox, and finally the first visible tree folder. It throws when nothing
        /// remains.
        /// </summary>
        private async Task SetCurrentFolder(FolderService folderService, TorveNor.ServiceLayer.Services.Portal.UserPortalSetupInfo portalSetup, Account account, string folderIdOrPath, FolderNavType nav, List<FolderForTreeViewModel> folders, IndexViewModel model, bool forMobile)
        {
            FolderForTree currentFolder = null;


            // A null or blank id skips straight to the fallbacks.
            if (!string.IsNullOrWhiteSpace(folderIdOrPath))
            {
                // Lookup failures for the requested folder are only logged, so a bad id or path
                // falls through to the default folder. The later fallbacks sit outside this try,
                // so their exceptions propagate out of Index.
                try
                {
                    // Path navigation uses the path lookup on every device. Only the id branch
                    // distinguishes mobile devices.
                    if (nav == FolderNavType.Path)
                    {
                        currentFolder = folderService.GetFolderForTreeByPath(this.userContext, folderIdOrPath);
                        if (currentFolder == null)
                        {
                            log.Debug("Current folder not found by path:" + folderIdOrPath);
                        }
                    }
                    else
                    {
                        if (!forMobile)
                        {
                            currentFolder = folderService.GetFolderForTreeById(this.userContext, folderIdOrPath);
                            if (currentFolder == null)
                            {
                                log.Debug("Current folder not found for '" + folderIdOrPath + "'");
                            }
                        }
                        else
                        {
                            currentFolder = folderService.GetFolderForTreeByIdForMobile(this.userContext, folderIdOrPath);
                            if (currentFolder == null)
                            {
                                log.Debug("Current folder not found from GetFolderForTreeByIdForMobile for '" + folderIdOrPath + "'");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            }

            // The portal default folder is tried next. On desktop, GetFolderForTreeByFolderId asks
            // the device utilities again instead of using forMobile.
            if (currentFolder == null && !string.IsNullOrWhiteSpace(portalSetup.DefaultFolderID))
            {
                if (forMobile)
                {
                    currentFolder = folderService.GetFolderForTreeByIdForMobile(this.userContext, portalSetup.DefaultFolderID);
                }
                else
                {
                    currentFolder = this.GetFolderForTreeByFolderId(portalSetup.DefaultFolderID);
                }

                if (currentFolder == null)
                {
                    log.Debug("Current Folder not found for Default FolderId: '" + portalSetup.DefaultFolderID + "'");
                }
            }

            // On mobile, the home folder is looked up directly. On desktop it goes through
            // GetHomeFolder, which also requires ShowHomeFolder, so a desktop user with the
            // setting off moves on to the inbox.
            if (currentFolder == null && !string.IsNullOrEmpty(account.HomeFolderID))
            {
                if (forMobile)
                {
                    currentFolder = folderService.GetFolderForTreeByIdForMobile(this.userContext, account.HomeFolderID);
                }
                else
                {
                    currentFolder = GetHomeFolder(portalSettingsModel.PortalSettings, account);
                }

                if (currentFolder == null)
                {
                    log.Debug("Current Folder not found for Home FolderId: '" + account.HomeFolderID + "'");
                }
            }

            // Last fixed fallback: the inbox, looked up by the literal INBOX_FOLDER_ID id.
            if (currentFolder == null)
            {
                if (forMobile)
                {
                    currentFolder = folderService.GetFolderForTreeByIdForMobile(this.userContext, INBOX_FOLDER_ID);
                }
                else
                {
                    currentFolder = this.GetFolderForTreeByFolderId(INBOX_FOLDER_ID);
                }

                if (currentFolder == null)
                {
                    log.Debug("Current Folder not found for Inbox Folder Id: 'INBOX_FOLDER_ID'");
                }
            }

            // A found folder is also replaced when the service says it should not be shown in this
            // session. The replacement from GetFirstVisibleFolderFromTree is not checked for
            // visibility again.
            if (currentFolder == null || currentFolder != null && !folderService.ShowFolderInSession(this.userContext, currentFolder.FolderID))
            {
                log.Debug("Setting current folder as first visible folder");
                currentFolder = await this.GetFirstVisibleFolderFromTree(folderService, folders);
            }
            // Reached only when no source produced a folder and the tree had no usable entry. The
            // exception propagates out of Index.
            if (currentFolder == null)
            {
                throw new Exception("You do not have permissions to access Folders. Please contact the Administrator");
            }

            model.CurrentFolder = currentFolder;
        }

        /// <summary>
        /// Throws ArgumentNullException for a null or empty id. Otherwise it chooses the mobile or
        /// desktop lookup from the current device, not from a caller-supplied flag.
        /// </summary>
        private FolderForTree GetFolderForTreeByFolderId(string folderId)
        {
            if (string.IsNullOrEmpty(folderId))
            {
                throw new ArgumentNullException(nameof(folderId));
            }
            FolderForTree folderForTree = null;

            if (this.deviceUtilities.IsMobileOrMobileTablet()) //device is mobile
            {
                folderForTree = this.folderService.GetFolderForTreeByIdForMobile(this.userContext, folderId);
            }
            else
            {
                folderForTree = this.folderService.GetFolderForTreeById(this.userContext, folderId);
            }

            return folderForTree;
        }
 
        private async Task<FolderForTree> GetFirstVisibleFolderFromTree(FolderService folderService, List<FolderForTreeViewModel> folders)
        {
            // Skips tree entries named "Favorites" or "Recent" and takes the first other one. When
            // shown, the home folder is first in the list and is picked unless its configured name
            // is one of those two.
            FolderForTreeViewModel folder = folders.FirstOrDefault(f => !new[] { "Favorites", "Recent" }.Contains(f.FolderForTree.FolderName));

            if (folder != null)
            {
                // The folder is fetched again by id with the desktop lookup, whatever the device.
                return folderService.GetFolderForTreeById(this.userContext, folder.FolderForTree.FolderID);
            }

            return null;
        }

        /// <summary>
        /// Runs the assignment.
        /// </summary>
        /// <param name="assignmentService">The assignment service.</param>
        /// <param name="assignmentId">The assignment identifier.</param>
        /// <param name="responseName">Name of the response.</param>
        /// <returns></returns>
        /// <exception cref="Exception">
        /// Assignment ID must be specified in URL by '{0}' parameter
        /// or
        /// Response name must be specified in URL by '{0}' parameter
        /// or
        /// Assignment is not assigned to you
        /// or
        /// Assignment not found with Id:  + assignmentId
        /// </exception>
        public async Task<IActionResult> RespondToTask([FromServices] AssignmentService assignmentService, string assignmentId, string responseName)
        {
            // Both parameters are validated first. The effective-assignment check then runs before
            // the assignment is loaded, so an unassigned user gets "Assignment is not assigned to
            // you" even for an id that does not exist.
            AssignmentResponseModel model = new AssignmentResponseModel();
            try
            {
                if (string.IsNullOrEmpty(assignmentId))
                {
                    throw new Exception(string.Format("Assignment ID must be specified in URL by '{0}' parameter", assignmentId));
                }
                if (string.IsNullOrEmpty(responseName))
                {
                    throw new Exception(string.Format("Response name must be specified in URL by '{0}' parameter", responseName));
                }
                AbstractUserContext context = this.userContext;
                string currentAccountId = this.accountService.GetCurrentAccountID(context);

                if (!assignmentService.IsAccountEffectivelyAssignedTo(context, currentAccountId, assignmentId))
                {
                    throw new Exception("Assignment is not assigned to you");
                }

                Assignment assignment = assignmentService.GetByID(context, assignmentId);
                if (assignment == null)
                {
                    throw new Exception("Assignment not found with Id: " + assignmentId);
                }

                // The response is recorded with no comment text and no files before the model is
                // filled. If this call throws, no view is rendered.
                assignmentService.ProcessFormAssignmentResponse(context, assignmentId, responseName, (string)null, (FileData[])null);


                model.ResponseName = responseName;
                model.AssignmentName = assignment.EntityName;
                model.AssignmentNotes = assignment.Notes;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                // A bare throw keeps the original stack trace after the message is logged, leaving
                // the exception to the app's error handling.
                throw;
            }

            return View(model);
        }

        public async Task<IActionResult> RunReport([FromServices] ConfigurationStorageService configurationStorageService, string reportId, string folderId, string sizeX = null, string sizeY = null, ChromeSetting? chrome = null)
        {
            // Problems are reported through model.ErrorMessage instead of exceptions, so the view
            // renders whether or not the report loads.
            var model = new RunReportModel(sizeX, sizeY);

            if (string.IsNullOrWhiteSpace(reportId))
            {
                model.ErrorMessage = "ReportId cannot be null";
            }
            else
            {
                model.DefaultFolderId = folderId;
                model.DefaultReportId = reportId;
                model.ReportId = reportId;
                // The model's ComponentId and ViewBag.ComponentID are two separately generated
                // GUIDs, not the same value.
                model.ComponentId = Guid.NewGuid().ToString();
                model.IsOpenInDialog = false;
                ViewBag.ComponentID = Guid.NewGuid();
                ViewBag.IsDrill = false;
                // A null chrome argument leaves the report without chrome; only an explicit Enable
                // adds the user name and slogan.
                if (chrome != null && chrome == ChromeSetting.Enable)
                {
                    MvcUserPortalSetupInfo portalSetupInfoForUser = portalSetUpInformationForUser.GetUserPortalSetupInfo();
                    model.UserName = HttpContext.GetCurrentUserName();
                    model.SloganText = portalSetupInfoForUser?.Slogan;
                    model.HasChrome = true;
                }
                try
                {
                    // A missing report and a lookup exception both end up as an error message on
                    // the same view.
                    model.Report = configurationStorageService.GetByID(userContext, reportId);
                    if (model.Report == null)
                    {
                        model.ErrorMessage = string.Format("Report with id '{0}' not found.", reportId);
                    }
                }
                catch (Exception ex)
                {
                    model.ErrorMessage = ex.Message;
                }
            }

            model.ThemeFilePath = deviceUtilities.GetStyleSheetPath();

            // The view path is resolved through Helpers.GetView from the device utilities and the
            // base RunReport view.
            return View(Helpers.Helpers.GetView(deviceUtilities, "~/Views/Home/RunReport.cshtml"), model);
        }


        /// <summary>
        /// Without a FlowId the action returns an EmptyResult, an empty response body.
        /// </summary>
        public IActionResult RunFlow(RunFlowInputModel inputModel)
        {
            if (!string.IsNullOrEmpty(inputModel.FlowId))
            {
                RunFlowModel viewModel = new RunFlowModel(inputModel);
                MvcUserPortalSetupInfo portalSetupInfoForUser = portalSetUpInformationForUser.GetUserPortalSetupInfo();
                // Chrome is compared by the string names of the two values, not by value.
                if (inputModel.Chrome.ToString() == ChromeSetting.Enable.ToString())
                {
                    viewModel.UserName = HttpContext.GetCurrentUserName();
                    viewModel.SloganText = portalSetupInfoForUser?.Slogan;
                    viewModel.HasChrome = true;
                }
                viewModel.ThemeFilePath = deviceUtilities.GetStyleSheetPath();
                viewModel.DefaultWebPageTitle = portalSetupInfoForUser.DefaultWebPageTitle;
                return View(Helpers.Helpers.GetView(deviceUtilities, "~/Views/Home/RunFlow.cshtml"), viewModel);
            }

            return new EmptyResult();
        }

        /// <summary>
        /// Keyed on FlowTrackingId instead of FlowId. It copies the flow, tracking and step ids
        /// into the model, adds no chrome, and reuses the RunFlow view.
        /// </summary>
        public ActionResult RunFlowWithFlowTrackingID(RunFlowInputModel inputModel)
        {
            if (!string.IsNullOrEmpty(inputModel.FlowTrackingId))
            {
                RunFlowModel viewModel = new RunFlowModel(inputModel);

                viewModel.FlowTrackingId = inputModel.FlowTrackingId;
                viewModel.StepTrackingId = inputModel.StepTrackingId;
                viewModel.FlowId = inputModel.FlowId;
                viewModel.ThemeFilePath = deviceUtilities.GetStyleSheetPath();
                
                return View(Helpers.Helpers.GetView(deviceUtilities, "~/Views/Home/RunFlow.cshtml"), viewModel);
            }

            return new EmptyResult();
        }

        /// <summary>
        /// The instruction string is handed to the view unchanged as SerializedInstruction, on a
        /// model created with null flow arguments.
        /// </summary>
        public ActionResult RunFlowWithInstruction(string instruction)
        {
            if (!string.IsNullOrEmpty(instruction))
            {
                RunFlowModel viewModel = new RunFlowModel((string)null, (string)null);
                viewModel.SerializedInstruction = instruction;
                viewModel.ThemeFilePath = deviceUtilities.GetStyleSheetPath();

                return View(Helpers.Helpers.GetView(deviceUtilities, "~/Views/Home/RunFlow.cshtml"), viewModel);
            }

            return new EmptyResult();
        }

        /// <summary>
        /// Builds the assignment view model. A named action is looked up directly; otherwise the
        /// view-only action or the primary actions are used. Lookup failures become an on-page
        /// error message instead of an exception.
        /// </summary>
        public IActionResult RunAssignment([FromServices]AssignmentService assignmentService, string assignmentId, string actionName, DisplayLocation location = DisplayLocation.Center, string sizeX = null, string sizeY = null, bool background = false, bool border = false, ChromeSetting chrome = ChromeSetting.Enable, bool redirectToSl = false, string actionType = null)
        {
            RunAssignmentModel model = new RunAssignmentModel(sizeX, sizeY);
            model.AssignmentId = assignmentId;
            model.DisplayLocation = location;
            model.HasBackground = background;
            model.HasBorder = border;
            try
            {
                // Any failure while reading the user name or portal setup is rethrown as a plain
                // Exception carrying only the original message.
                model.UserName = this.HttpContext.GetCurrentUserName();
                if (chrome == ChromeSetting.Enable)
                {
                    var portalSetupInfoForUser = portalSetUpInformationForUser.GetUserPortalSetupInfo();

                    model.SloganText = portalSetupInfoForUser?.Slogan;
                    model.HasChrome = true;
                    model.DefaultWebPageTitle = portalSetupInfoForUser?.DefaultWebPageTitle;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            if (location == DisplayLocation.Maximized)
            {
                model.Maximized = true;
            }

            try
            {
                // With a named action, its unique name is stored unencoded. The fallback branch
                // below URL-encodes the primary action's name, so "a b" becomes "a+b".
                if (!string.IsNullOrEmpty(actionName))
                {
                    BaseActionType assignmentAction = assignmentService.GetAssignmentAction(userContext, assignmentId, actionName);
                    if (assignmentAction == null)
                    {
                        throw new Exception(string.Format("Action '{0}' was not found in assignment '{1}'", actionName, assignmentId));
                    }

                    model.ActionUniqueName = assignmentAction.ActionUniqueName;
                    model.AssignmentActions.Add(assignmentAction);

                }
                else
                {
                    BaseActionType[] assignmentActions = null;
                    // "viewCompleted" requests only the view-only action. Any other action type
                    // takes the primary actions, with null replaced by an empty array.
                    if (actionType == "viewCompleted")
                    {
                        BaseActionType viewOnlyAction = assignmentService.GetViewOnlyAssignmentAction(userContext, assignmentId);
                        if (viewOnlyAction != null)
                        {
                            assignmentActions = new[] { viewOnlyAction };
                        }
                    }
                    else
                    {
                        assignmentActions = assignmentService.GetPrimaryAssignmentActions(userContext, assignmentId)
                                            ?? new BaseActionType[0];
                    }

                    // When no actions are found, the exception thrown here is caught below and
                    // shown as the page's error message.
                    if (!ArrayUtilities.IsEmpty(assignmentActions))
                    {
                        BaseActionType primaryAction = assignmentActions.FirstOrDefault();
                        if (primaryAction != null)
                        {
                            model.ActionUniqueName = WebUtility.UrlEncode(primaryAction.ActionUniqueName);
                        }
                    }
                    else
                    {
                        throw new Exception(string.Format("Assignment '{0}' doesn't have any action", assignmentId));
                    }
                    model.AssignmentActions.AddRange(assignmentActions);
                }
            }
            catch (Exception ex)
            {
                // A service fault whose detail names AssignmentNotAssignedToUserException, matched
                // by full type name, also shows the login-as link.
                FaultException<ExceptionDetail> faultException = ex as FaultException<ExceptionDetail>;
                if (faultException != null && faultException.Detail.Type == typeof(TorveNor.AssignmentNotAssignedToUserException).FullName)
                {
                    model.ShowLoginAsLink = true;
                }
                // Carriage returns and line feeds become spaces so the message stays on one line,
                // so "a\r\nb" becomes "a  b".
                model.ErrorMessage = ex.Message.Replace("\r", " ").Replace("\n", " ");
            }

            model.ThemeFilePath = deviceUtilities.GetStyleSheetPath();

            return View(Helpers.Helpers.GetView(deviceUtilities, "~/Views/Home/RunAssignmentFromUrl.cshtml"), model);
        }

        /// <summary>
        /// Opens MVC Form Designer.
        /// </summary>
        /// <param name="configurationStorageService">Configuration storage service.</param>
        /// <param name="formId">Form id.</param>
        /// <param name="folderId">Folder id</param>
        /// <param name="flowSessionId">Flow session id. Used when opened for debugger.</param>
        /// <param name="flowStepId">Flow step id. Used for debugger</param>                
        /// <param name="inLayer">OUT. In layer.</param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when <paramref name="formId"/> is <b>null</b> or white space.
        /// </exception>
        /// <returns></returns>
        public IActionResult FormDesigner([FromServices] ConfigurationStorageService configurationStorageService, string formId, string folderId, string flowSessionId, string flowStepId, string componentId, bool inLayer = false, bool isPage = false)
        {
            // A null or blank formId throws ArgumentNullException. PageDesigner reaches this check
            // too, so its failures also name "formId".
            if (string.IsNullOrWhiteSpace(formId))
            {
                throw new ArgumentNullException("formId");
            }
            AbstractUserContext userContext = this.userContext;


            FormDesignerModel model = new FormDesignerModel(componentId);
            model.ElementId = formId;
            model.FolderId = folderId;
            model.IsPage = isPage;
            model.FlowSessionId = flowSessionId;
            model.FlowStepId = flowStepId;
            model.ThemeFilePath = deviceUtilities.GetStyleSheetPath();

            // Only when opened in a layer is the element's registration fetched to fill a full
            // designer header; otherwise the header just records that it is not in a layer.
            if (inLayer)
            {
                ElementRegistration regForm = configurationStorageService.GetByID(userContext, model.ElementId);
                model.HeaderModel = new DesignerHeaderModel
                {
                    Name = regForm.Name,
                    ElementAttribute = model.IsPage ? ElementType.Page : ElementType.Form, // this version has no portlet or mobile form kinds
                    CanSave = true,
                    CanClose = true,
                    NoDebuggerAvailable = true,
                    IsOpenInLayer = inLayer
                };
            }
            else
            {
                model.HeaderModel = new DesignerHeaderModel { IsOpenInLayer = false };
            }

            // Initialize runs after the header is assigned, once all model fields are set.
            model.Initialize();
            ViewBag.IsDynamicObject = true;
            return View("FormDesigner", model);
        }

        /// <summary>
        /// Opens MVC Page Designer.
        /// </summary>
        /// <param name="configurationStorageService">Configuration storage service.</param>
        /// <param name="pageid">Page Id.</param>
        /// <param name="inLayer">OUT. In layer.</param>
        /// <returns></returns>
        public IActionResult PageDesigner([FromServices] ConfigurationStorageService configurationStorageService, string pageid, bool inLayer = false)
        {
            // Delegates to FormDesigner with isPage set and no folder, flow session, step or
            // component id.
            return this.FormDesigner(configurationStorageService, pageid, null, null, null, null, inLayer, true);
        }

        /// <summary>
        /// Launch the editor
        /// </summary>
        /// <param name="configurationStorageService">The configuration storage service.</param>
        /// <param name="reportService">The report service.</param>
        /// <param name="reportId">Is the report's key id.</param>
        /// <param name="componentId">Is a temporary key for the editor's data (update value).</param>
        /// <param name="folderId">Is the report's key folder id.</param>
        /// <param name="inLayer">Determines if the editor should be launched as a layer inside the current workspace.</param>
        /// <returns></returns>
        public IActionResult ReportDesigner([FromServices]ConfigurationStorageService configurationStorageService, [FromServices]ReportService reportService, string reportId, string componentId, string folderId, bool inLayer = false)
        {
            // A null or blank reportId throws ArgumentNullException before any lookup.
            if (string.IsNullOrWhiteSpace(reportId))
            {
                throw new ArgumentNullException("reportId");
            }

            AbstractUserContext userContext = this.userContext;

            ReportDesignerModel model = new ReportDesignerModel(componentId)
            {
                ThemeFilePath =  deviceUtilities.GetStyleSheetPath(),
                ReportId = reportId,
                FolderId = folderId
            };

            if (inLayer)
            {
                // The breadcrumb path splits the folder path on '/', so "A/B/C" gives ["A", "B",
                // "C"] and "/A" gives ["", "A"].
                ElementRegistration regReport = configurationStorageService.GetByID(userContext, model.ReportId);
                model.HeaderModel = new DesignerHeaderModel
                {
                    Name = regReport.Name,
                    ElementAttribute = ElementType.Report,
                    CanSave = true,
                    CanClose = true,   
                    CanRun = true,
                    NoDebuggerAvailable = true,
                    IsOpenInLayer = true,
                    DesignerHeaderDisplayData = new DesignerHeaderDisplayData
                    {
                        Title = regReport.Name,
                        Path = regReport.FolderFullPath.Split('/')
                    }
                };
            }
            else
            {
                model.HeaderModel = new DesignerHeaderModel { IsOpenInLayer = false };
            }

            // Initialize receives the user context and report service after the header is set.
            model.Initialize(userContext, reportService);
            ViewBag.IsDynamicObject = true;
            return View("ReportDesigner", model);
        }

        /// <summary>
        /// Text Merge Designer.
        /// </summary>
        /// <param name="configurationStorageService">Configuration storage service.</param>
        /// <param name="textMergeEditService">Text Merge Edit Service.</param>
        /// <param name="textMergeId">Text Merge Id.</param>
        /// <param name="inLayer">OUT. In layer.</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown when <paramref name="textMergeId">textMergeId</paramref> is <b>null</b> or white space.
        /// </exception>
        /// <returns></returns>
        public IActionResult TextMergeDesigner([FromServices] ConfigurationStorageService configurationStorageService, [FromServices] TextMergeEditService textMergeEditService, string textMergeId, bool inLayer = false)
        {           
            // A null or blank textMergeId throws ArgumentNullException.
            if (string.IsNullOrWhiteSpace(textMergeId))
            {
                throw new ArgumentNullException("textMergeId");
            }

            TextMergeDesignerModel model = new TextMergeDesignerModel
            {
                ThemeFilePath =  deviceUtilities.GetStyleSheetPath(),
                TextMergeId = textMergeId,
            };
            AbstractUserContext userContext = this.userContext;

            // Unlike the form and report designers, the registration is fetched and the full
            // header built whether or not inLayer is set; inLayer only sets IsOpenInLayer.
            ElementRegistration regTextMerge = configurationStorageService.GetByID(userContext, model.TextMergeId);
            
            model.HeaderModel = new DesignerHeaderModel
            {
                Name = regTextMerge.Name,
                ElementAttribute = ElementType.TextMerge,
                CanSave = true,
                CanClose = true,
                NoDebuggerAvailable = true,
                IsOpenInLayer = inLayer,
                HasPreviewAction = true,
                DesignerHeaderDisplayData = new DesignerHeaderDisplayData()
                {
                    Title = regTextMerge.Name,
                    Path = regTextMerge.FolderFullPath.Split('/')
                }
            };
            // Opens an editing session on the service and keeps its id in the model for the view.
            model.TextMergeSessionId = textMergeEditService.OpenTextMergeForEditing(userContext, model.TextMergeId);
            ViewBag.IsDynamicObject = true;
            return View("TextMergeDesigner", model);
        }

        /// <summary>
        /// Shows the page.
        /// </summary>
        /// <param name="configurationStorageService">The configuration storage service.</param>
        /// <param name="pageService">The page service.</param>
        /// <param name="pageId">The page unique name.</param>
        /// <param name="sizeX">The size x.</param>
        /// <param name="sizeY">The size y.</param>
        /// <param name="chrome">The chrome.</param>
        /// <returns></returns>
        public IActionResult ShowPage([FromServices] ConfigurationStorageService configurationStorageService, [FromServices] PageService pageService, string pageId, string sizeX = null, string sizeY = null, ChromeSetting? chrome = null)
        {
            ShowPageModel model = new ShowPageModel(sizeX, sizeY);
            // Fetched before validation because the page title is set on both the error and
            // success paths.
            var portalSetupInfoForUser = portalSetUpInformationForUser.GetUserPortalSetupInfo();
            if (string.IsNullOrWhiteSpace(pageId))
            {
                model.ErrorMessage = "PageId cannot be empty";

            }
            else
            {
                model.PageId = pageId;
                model.DisplayLocation = DisplayLocation.Center;

                if (chrome != null && chrome == ChromeSetting.Enable)
                {
                    // The chrome user name here comes from the account email in the context
                    // holder, not from HttpContext as in the other actions.
                    model.UserName = this.contextHolder.GetCurrentAccountEmail();
                    model.SloganText = portalSetupInfoForUser?.Slogan;
                    model.HasChrome = true;
                }

                if (model.DisplayLocation == DisplayLocation.Maximized)
                {
                    model.Maximized = true;
                }

                try
                {
                    // Page configuration is read as raw bytes; null means the page id is unknown
                    // and gives a not-found message.
                    byte[] data = configurationStorageService.GetConfigurationData(this.userContext, pageId);
                    if (data != null)
                    {
                        SilverlightPageViewModel pageViewModel = new SilverlightPageViewModel();
                        // Deserializes the stored object graph into a new view model using the
                        // NoUpdate reference policy.
                        ObjectGraphSerializer.Deserialize(data, pageViewModel, ReferenceUpdatePolicy.NoUpdate);

                        // Pages stored without a context id get a new page context, created from
                        // their folder id (or empty) and the current request URL.
                        if (string.IsNullOrWhiteSpace(pageViewModel.PageContextId))
                        {
                            pageViewModel.PageContextId = pageService.CreatePageContext(this.userContext, string.Empty, pageViewModel.FolderId ?? string.Empty, string.Empty, this.HttpContext.Request.GetDisplayUrl());
                        }

                        // Fills the view model through PageController's static helper in "Window"
                        // mode.
                        PageController.FillSilverlightPageViewModel(pageViewModel, null, pageId, false, null, "Window");

                        model.PageViewModel = pageViewModel;
                    }
                    else
                    {
                        model.ErrorMessage = string.Format("Page with id '{0}' not found.", pageId);
                    }
                }
                catch (Exception ex)
                {
                    model.ErrorMessage = ex.Message;
                }
            }
            model.ThemeFilePath = this.deviceUtilities.GetStyleSheetPath();
            model.DefaultWebPageTitle = portalSetupInfoForUser?.DefaultWebPageTitle;
            return this.View(Helpers.Helpers.GetView(this.deviceUtilities, "~/Views/Home/ShowPage.cshtml"), model);
        }



        /// <summary>
        /// Shows the mapping editor.
        /// NOTE: Mapping editing is available only for asynchronous steps. Synchronous steps mapping do not have input/output variables or output mapping.
        /// </summary>
        /// <param name="flowSessionId">The flow session identifier.</param>
        /// <param name="stepId">The step identifier.</param>
        /// <param name="forInput">if set to <c>true</c> [for input].</param>
        /// <param name="componentId">The component identifier.</param>
        /// <param name="showConfirmationOnSave">Show confirmation on save, default is true</param>
        /// <returns></returns>
        public ActionResult ShowMappingEditor(
            string flowSessionId,
            string stepId,
            bool forInput,
            string componentId,
            bool showConfirmationOnSave = true)
        {
            // A null componentId is replaced with a new GUID so the editor always has an id.
            MappingEditorModel model = new MappingEditorModel
            {
                FlowSessionId = flowSessionId,
                StepId = stepId,
                ForInput = forInput,
                ComponentId = componentId ?? Guid.NewGuid().ToString(),
                ShowConfirmationOnSave = showConfirmationOnSave
            };
            return View("MappingEditor", model);
        }


        public ActionResult ShowConversionMappingEditor(
            string flowSessionId,
            string stepId,
            string componentId)
        {
            // The conversion editor always edits input mapping and sets ForCustom.
            // ShowConfirmationOnSave is left at the model's own default.
            MappingEditorModel model = new MappingEditorModel
            {
                FlowSessionId = flowSessionId,
                StepId = stepId,
                ForInput = true,
                ComponentId = componentId ?? Guid.NewGuid().ToString(),
                ForCustom = true
            };
            return View("MappingEditor", model);
        }

        public ActionResult ShowDescriptionAndAction(
           string entityId,
           string entityType,
           bool showActions = true)
        {
            // Renders the description view directly without Helpers.GetView, passing the theme
            // path and the showActions flag.
            return this.View("~/Views/Home/ShowDescriptionAndAction.cshtml", new DescriptionAndAction() { ActionEntityID = entityId, EntityTypeName = entityType, ThemeFilePath = deviceUtilities.GetStyleSheetPath(), ShowActions = showActions });
        }

        /// <summary>
        /// Impersonate login as - start session for desired user id
        /// </summary>
        /// <param name="accountId">The account id.</param>
        /// <returns><c>true</c> if impersonation successful, <c>false</c> - otherwise.</returns>
        public async Task<bool> ImpersonateAccount(string accountId)
        {
            // Returns false for an empty id or an account the system context cannot find, without
            // touching the session or cookies.
            if (string.IsNullOrEmpty(accountId))
            {
                return false;
            }

            Account account = accountService.GetByID(new SystemUserContext(), accountId);
            if (account == null)
                return false;

            // An absent cookie leaves the display type at its default. A value Enum.TryParse
            // cannot parse, compared case-sensitively, also leaves the default.
            string displayType = HttpContext.Request.Cookies["ContextDisplayType"];
            DisplayType displayTypeValue = default(DisplayType);
            if (!String.IsNullOrEmpty(displayType))
            {
                Enum.TryParse(displayType, out displayTypeValue);
            }
            // The impersonated context wraps the caller's context as RealUserContext so the real
            // user can be restored later.
            var context = new ImpersonateUserContext() { Type = UserIdentifierType.AccountID, Identifier = accountId, RealUserContext = userContext, ClientEventSessionId = Guid.NewGuid().ToString(), DisplayType = displayTypeValue };
            SessionUserContext session = accountUtilities.GetSessionForUserContext(context, true);
            // The new session id is copied into the context before SignIn so the sign-in carries
            // it.
            context.SessionId = session.SessionId;
            await this.accountUtilities.SignIn(context, account, true, "ImpersonateUserContext");
            HttpContext.AddCookie("DecisionsSessionID", session.SessionId);
            // The key joins three parts with "--": the real session value, the new session id and
            // the account id, for example "v--s--a". The real user context must be a
            // SessionUserContext here.
            HttpContext.AddCookie("ImpersonationKey", (context.RealUserContext as SessionUserContext).SessionValue + "--" + session.SessionId + "--" + accountId);

            return true;
        }

        /// <summary>
        /// Impersonate login as - end session
        /// </summary>
        /// <returns>System.Boolean.</returns>
        public async Task<bool> CancelImpersonation()
        {
            // Reads the current context from the holder again rather than the one captured at
            // construction.
            AbstractUserContext context = contextHolder.GetCurrentUserContext();
            // When the user is not impersonating, nothing changes and the method still returns
            // true.
            if (context is ImpersonateUserContext)
            {
                ImpersonateUserContext userContext = context as ImpersonateUserContext;
                if (userContext == null) return false;
                String accountId = userContext.Identifier;
                SessionUserContext userNameContext = (context as ImpersonateUserContext).RealUserContext as SessionUserContext;
                if (userNameContext == null)
                    return false;

                Account account = this.accountService.GetByID(new SystemUserContext(), accountId);
                // The account looked up from the impersonation identifier is passed along with the
                // real user's session context.
                await accountUtilities.SignIn(userNameContext, account, true, "SessionUserContext");
                HttpContext.AddCookie("DecisionsSessionID", userNameContext.SessionId);
                // The session cookie is set back to the real session, and the impersonation key is
                // cleared to an empty string.
                HttpContext.AddCookie("ImpersonationKey", String.Empty);
            }

            return true;
        }

        /// <summary>
        /// Builds navigation items for the given root folders, with null treated as none. Each item
        /// gets its list position as Index, and a map from folder id to item is returned.
        /// </summary>
        public static Dictionary<string, FolderNavigationItem> GetNavigationItems(ImageInfoExtension imageInfoExtension, FolderForTree[] rootFolders = null)
        {
            FolderNavigationItem root = new FolderNavigationItem
            {
                Label = "Root",
                IsWellKnownNode = true
            };

            List<FolderNavigationItem> itemList = new List<FolderNavigationItem>();
            Dictionary<string, FolderNavigationItem> folderIdToNavigationItem = new Dictionary<string, FolderNavigationItem>();

            itemList.AddRange(LoadNavigationItems(imageInfoExtension, rootFolders ?? new FolderForTree[0], root, isVirtualParent: false));

            for (int index = 0; index < itemList.Count; index++)
            {
                itemList[index].Index = index;
                // Items with no folder id are indexed but not mapped, and a repeated id keeps its
                // first item. For ids [A, "", A], the indexes are 0, 1, 2 and the map is {A: item
                // 0}.
                if (!string.IsNullOrEmpty(itemList[index].FolderId) && !folderIdToNavigationItem.ContainsKey(itemList[index].FolderId))
                {
                    folderIdToNavigationItem[itemList[index].FolderId] = itemList[index];
                }
            }

            return folderIdToNavigationItem;
        }

        /// <summary>
        /// Creates one navigation item per folder, in input order. The list is built eagerly, so
        /// every item exists when the method returns.
        /// </summary>
        private static IEnumerable<FolderNavigationItem> LoadNavigationItems(ImageInfoExtension imageInfoExtension, IEnumerable<FolderForTree> foldersForTree, FolderNavigationItem parent, bool isVirtualParent)
        {
            List<FolderNavigationItem> virtualChildren = new List<FolderNavigationItem>();

            foreach (FolderForTree singleFolderForTree in foldersForTree)
            {
                FolderNavigationItem child = new FolderNavigationItem(singleFolderForTree, imageInfoExtension);

                // Children of the synthetic root have their ParentId cleared, matched
                // case-insensitively on the label "root".
                if (parent?.Label?.ToLower() == "root")
                {
                    child.ParentId = null;
                }

                // The parent's id is added once to the child's virtual parents in two cases: the
                // parent is virtual, or the child's ParentId differs from the parent's EntityId.
                if (((child != null && isVirtualParent) || ((child.ParentId != parent.EntityId) && !isVirtualParent)) && child.VirtualParents != null && !child.VirtualParents.Contains(parent.FolderId))
                {
                    child.VirtualParents.Add(parent.FolderId);
                }

                virtualChildren.Add(child);
            }

            return virtualChildren;

           
        }

        [AllowAnonymous]
        public IActionResult Error()
        {
            // The exception comes from the feature that ASP.NET Core's exception-handler
            // middleware sets when it re-runs this action; a direct request finds none.
            Exception errorException = this.HttpContext.Features.Get<Microsoft.AspNetCore.Diagnostics.IExceptionHandlerPathFeature>()?.Error;

            // Ajax requests get a script that opens an error popup, and other requests get the
            // full error page.
            if (RalroRel.Helpers.Helpers.IsAjaxRequest(this.HttpContext.Request))
            {
                return this.AjaxErrorHandling(errorException);
            }
            else
            {
                return this.CommonErrorPage(errorException);
            }

        }


        /// <summary>
        /// Shows the common error page.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <returns>ActionResult.</returns>
        [AllowAnonymous]
        public IActionResult CommonErrorPage(Exception exception)
        {
            ZalvoVia.Mvc.Host.Areas.HtmlPage.Models.ErrorModel tempErrorModel = new ZalvoVia.Mvc.Host.Areas.HtmlPage.Models.ErrorModel();
            try
            {
                // A null exception yields an empty result without logging.
                if (exception == null)
                    return new EmptyResult();
                try
                {
                    // Any failure reading the portal settings, such as settings not being
                    // available, hides the details link.
                    tempErrorModel.ShowDetails = this.portalSettingsModel.PortalSettings.ShowDetailLinkOnErrorDialog;
                } catch (Exception)
                {
                    tempErrorModel.ShowDetails = false;
                }
                #region Log exception

                new Log("Portal Load_Error").LogException(null, exception);

                #endregion

                // When InvalidUserSessionException appears in the exception's full text, which
                // includes the type name, message and stack, the user is redirected to
                // Account/Logout instead of seeing the page.
                if (exception.ToString().IndexOf("InvalidUserSessionException", StringComparison.OrdinalIgnoreCase) > 0)
                {
                    return this.RedirectToAction("Logout", "Account");
                }

                // Timeouts, including subclasses of TimeoutException, show a fixed message, and
                // the original message is placed in the stack-trace field.
                if (typeof(System.TimeoutException).IsAssignableFrom(exception.GetType()))
                {
                    tempErrorModel.ErrorMessage = "Sorry, connection timeout error occured. Please contact your system administrator.";
                    tempErrorModel.ErrorStackTrace = WebUtility.HtmlEncode(exception.Message);
                    Response.StatusCode = 500;
                }
                else
                {
                    // Other errors show the HTML-encoded message in upper case; "Access denied"
                    // becomes "ACCESS DENIED".
                    tempErrorModel.ErrorMessage = WebUtility.HtmlEncode(exception.Message).ToUpperInvariant();
                    tempErrorModel.ErrorStackTrace = WebUtility.HtmlEncode(exception.StackTrace);
                    Response.StatusCode = 500;
                }

                // A logout button is offered for portal-permission, forced password change and
                // offline-mode errors. The first check is case-sensitive and relies on the message
                // being upper case.
                if (tempErrorModel.ErrorMessage.Contains("DOES NOT HAVE PERMISSIONS TO USE PORTAL") ||
                    tempErrorModel.ErrorMessage.IndexOf("MustChangePassword:You must change your password", StringComparison.InvariantCultureIgnoreCase) > 0 ||
                    tempErrorModel.ErrorMessage.IndexOf("Offline Mode", StringComparison.InvariantCultureIgnoreCase) > 0)
                {
                    tempErrorModel.ShowLogoutButton = true;
                }

            }
            catch (Exception)
            {

            }
            // Any failure while building the model is swallowed above, so the page renders with
            // whatever fields were already set.
            return this.View("CommonErrorPage", tempErrorModel);
        }

        /// <summary>
        /// Return ajax erros popup result
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <returns>ActionResult.</returns>
        /// <exception cref="ArgumentNullException">exception</exception>
        [AllowAnonymous]
        public IActionResult AjaxErrorHandling(Exception exception)
        {

            // A null exception throws, so an ajax request to Error with no recorded exception
            // fails here.
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            new Log("Ajax Error").LogException(null, exception);
            // Line breaks are removed so the text can sit inside a single-line JavaScript string
            // literal.
            var stackTrace = exception.ToString().Replace("\r", string.Empty)
                .Replace("\n", string.Empty)
                .Replace(System.Environment.NewLine, string.Empty);

            var message = exception.Message.Replace("\r", string.Empty).Replace("\n", string.Empty).Replace("'", "\\'");
            // JavaScriptEncoder escapes the text for embedding in the quoted script arguments
            // below.
            message = System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(message);
            stackTrace = System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(stackTrace);

            // For a 404 response, the message is replaced by one naming the requested URL and is
            // also passed as the popup's first argument. Other statuses pass undefined there.
            if (this.HttpContext.Response.StatusCode == 404)
            {
                var requestedUrl = this.HttpContext.Request.GetDisplayUrl();
                message = "Sorry, \"" + requestedUrl + "\" url not found.";
                message = System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(message);
                return this.Content($"<script>$DP.Dialogs.ErrorPopup.showError('{message}','{stackTrace}', 'Error','{message}');</script>");
            }
            else
            {
                return this.Content($"<script>$DP.Dialogs.ErrorPopup.showError(undefined,'{stackTrace}', 'Error','{message}');</script>");
            }
        }

        /// <summary>
        /// Healths the check.
        /// </summary>
        /// <returns></returns>
        [AllowAnonymous]
        public ActionResult HealthCheck()
        {
            HealthCheckModel model = new HealthCheckModel();
            bool configurationValue = false;
            // A missing or unparsable HealthCheckInSecure setting counts as false.
            if (!bool.TryParse(configuration["HealthCheckInSecure"], out configurationValue))
            {
                configurationValue = false;
            }

            model.HealthCheckInSecure = configurationValue;
            model.UserIsAuthenticated = this.HttpContext.User.Identity.IsAuthenticated;
            // The status flag is always set to true here.
            model.ZalvovexStatus = true;

            return this.View(model);
        }

        /// <summary>
        /// Gets the memory detalis.
        /// </summary>
        /// <returns></returns>
        [Authorize]
        [Route("Account/GetMemoryDetals")]
        public JsonResult GetMemoryDetals()
        {
            decimal availableMemory = 0m;
            // Process.GetProcesses lists every process on the local machine, not just this
            // application.
            Process[] allProcesses = Process.GetProcesses();
            List<ProcessDetails> details = new List<ProcessDetails>();
            foreach (var p in allProcesses)
            {
                // The division happens on whole numbers before conversion to decimal, so the
                // megabytes are truncated: 734003200 bytes gives 700, and 524287999 gives 499.
                decimal MB = p.PrivateMemorySize64 / (1024 * 1024);
                // Only processes above 500 MB are listed; exactly 500 is left out.
                if (MB > 500)
                {
                    details.Add(new ProcessDetails(p.ProcessName, MB));
                }
            }

            MemoryDetalis memoryDetalis = new MemoryDetalis();
            // AvailableMemory stays at its initial 0 in the returned data.
            memoryDetalis.AvailableMemory = availableMemory;
            memoryDetalis.ProcessDetails = details.ToArray();
            return Json(memoryDetalis);
        }


        /// <summary>
        /// Gets the database details.
        /// </summary>
        /// <param name="supportService">The support service.</param>
        /// <returns></returns>
        [Authorize]
        [Route("Account/GetDatabaseDetails")]
        public JsonResult GetDatabaseDetails([FromServices]SupportService supportService)
        {
            // A null health result or null table data returns an empty JSON array instead of null.
            DatabaseHealthTableData[] tableDatas = supportService.GetDBHealth()?.TableData ?? new DatabaseHealthTableData[] { };
            return Json(tableDatas);
        }

        /// <summary>
        /// Gets the file system details.
        /// </summary>
        /// <param name="supportService">The support service.</param>
        /// <returns></returns>
        [Authorize]
        [Route("Account/GetFileSystemDetails")]
        public JsonResult GetFileSystemDetails([FromServices]SupportService supportService)
        {
            // As with the database details, a null result returns an empty array.
            FSUnitHealth[] details = supportService.GetFSHealth()?.FSHealth ?? new FSUnitHealth[] { };
            return Json(details);
        }

        /// <summary>
        /// Runnings the in compatibility mode.
        /// </summary>
        /// <returns></returns>
        [AllowAnonymous]
        public IActionResult RunningInCompatibilityMode()
        {
            // Reuses the common error page with a fixed message. The exception is never thrown, so
            // its StackTrace is null and the message shows in upper case.
            return this.CommonErrorPage(new System.Exception("Your browser is running in compatibility mode, which is not supported"));
        }

        /// <summary>
        /// Uns the supported portal.
        /// </summary>
        /// <returns></returns>
        [AllowAnonymous]
        [Microsoft.AspNetCore.Mvc.Route("Page/UnSupportedPortal")]
        public IActionResult UnSupportedPortal()
        {
            // Uses the same common error page path with a fixed message for browsers without HTML5
            // support or in compatibility mode.
            return this.CommonErrorPage(new System.Exception("Either your browser does not support HTML5 or you are running in compatibility mode"));
        }
    }
}
