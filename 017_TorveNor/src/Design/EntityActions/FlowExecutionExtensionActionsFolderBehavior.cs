/*
 * Governs how a folder of flow-execution entity configuration behaves in the designer: which cache
 * holds each entity type, which view page opens first, which pages are listed and which actions
 * the folder offers. GetFolderActions builds its own ordered list, adding creation actions first
 * and then copying only chosen actions (export, import, move, permissions, naming, page creation)
 * out of the base list. The folder's ExtensionData must be a
 * FlowExecutionExtensionActionsFolderExtention, because its TypeName decides whether
 * description-customization actions are added. Every cache update also clears two shared caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.DiagramTile;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ImportExport;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.EntityActions
{    
    public class FlowExecutionExtensionActionsFolderBehavior : DesignerProjectFolder, IActionExtensionFolder
    {                
        private const string FLOW_EXECUTION_EXT_ACTION_FLOW_TEMPLATE_ID = "73aae1af-16c9-4658-80a1-4ff820f9f186";
        public override string GetFolderShortTypeName(Folder f) 
        {
            return "Entity Configuration";
        }

        /// <summary>
        /// Expected states and both shared-flow registrations go to the named memory cache, and
        /// every other type falls back to the base choice.
        /// </summary>
        protected override string GetCacheConfigurationNameForType(Type t)
        {
            if (t == typeof(ExpectedFolderState))
            {
                return "Default.MemoryCache";
            }
            if(t == typeof(RegisterSharedActionFlow)) 
            {
                return "Default.MemoryCache";
            }
            if(t == typeof(RegisterSharedTransitionFlow)) 
            {
                return "Default.MemoryCache";
            }
            return base.GetCacheConfigurationNameForType(t);
        }

        /// <summary>
        /// A folder that holds at least one ExpectedFolderState opens on the State Editor page,
        /// which GetViewPages always appends. Otherwise the base default applies.
        /// </summary>
        public override string GetDefaultPageName(Folder folder)
        {
            if (ArrayUtilities.IsNotEmpty(folder.GetEntitiesOfType<ExpectedFolderState>()))
            {
                return "State Editor";
            }
            return base.GetDefaultPageName(folder);
        }

        public override ViewPageData[] GetViewPages(Folder folder)
        {
            // Base Silverlight portal pages whose storage ID ends in ".page" are dropped, while
            // pages of other kinds or with a null ID are kept. The State Editor page is then
            // appended with order 1.
            return base
                .GetViewPages(folder)
                .Where(pp => !(pp is SilverlightPortalPage) || (pp as SilverlightPortalPage).ConfigurationStorageID == null || !(pp as SilverlightPortalPage).ConfigurationStorageID.EndsWith(".page"))
                .Concat(new ViewPageData[] {
                    new SilverlightPortalPage
                    {
                        ConfigurationStorageID = "c286729a-f764-11e7-a242-c01885cff1d3",
                        ViewPageName = "State Editor",
                        Order = 1,
                        DisplayType = new[] { DisplayType.Html }
                    }
                }).ToArray();
        }

        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            // The base list is only a source: its actions are returned only where a step below
            // picks them out.
            BaseActionType[] starterActions = base.GetFolderActions(folder, proposedActions, types);

            // Creation actions come first and in this order, each shown as primary except Add
            // Expected State.
            actions.Add(new CreateFlowExecutionActionFlowAction(folder.FolderID) { DisplayType = ActionDisplayType.Primary, Category = "User Actions" });
            actions.Add(new CreateEntityGroupActionFlowAction(folder.FolderID) { DisplayType = ActionDisplayType.Primary });
            actions.Add(new AddEntityAction(typeof(RegisterSharedActionFlow), "Use Shared User Action", null, "Setup User Action", "Use Shared User Action") { SubCategory = "User Actions", DisplayType = ActionDisplayType.Primary });
            actions.Add(new AddEntityAction(typeof(RegisterSharedTransitionFlow), "Use Shared Auto Trigger Flow", null, "Setup Auto Trigger", "Use Shared Auto Trigger Flow") { SubCategory = "State Triggers", DisplayType = ActionDisplayType.Primary });
            actions.Add(new CreateFolderTransitionFlowAction(folder.FolderID) { DisplayType = ActionDisplayType.Primary });
            actions.Add(new AddEntityAction(typeof(ExpectedFolderState), "Add Expected State", null, "Expected State", "Add Expected State"));

            // Export and Import are matched by exact name. Import is added only if it is an
            // ImportEntitiesAction, so an Import of another type is left out.
            BaseActionType export = starterActions.FirstOrDefault(act => act.Name == "Export");
            if (export != null)
            {
                actions.Add(export);
            }

            ImportEntitiesAction import = starterActions.FirstOrDefault(act => act.Name == "Import") as ImportEntitiesAction;
            if (import != null)
            {
                actions.Add(import);
            }

            // These filters use Contains and run one after another, so matching actions are
            // grouped by filter. An action whose name matches two filters is added twice.
            actions.AddRange(starterActions.Where(act => act.Name.Contains("Move To")));
            actions.AddRange(starterActions.Where(act => act.Name.Contains("Permission")));
            actions.AddRange(starterActions.Where(act => act.Name.Contains("Set Name")));

            actions.Add(new CreateActionRuleAction(folder.FolderID) { DisplayType = ActionDisplayType.Secondary });

            // The base Create Page/Dashboard action is reused after being made unfiltered and
            // primary. When the base list lacks it, an equivalent action is built with the same
            // name.
            var createPageAction = starterActions.FirstOrDefault(act => act.Name == "Create Page/Dashboard");
            if (createPageAction != null)
            {
                createPageAction.Filtered = false;
                createPageAction.DisplayType = ActionDisplayType.Primary;

                actions.Add(createPageAction);
            }
            else 
            {
                actions.Add(new CreatePageAction {
                    Filtered = false, 
                    Category = "Create Page", 
                    Name = "Create Page/Dashboard",
                    DisplayType = ActionDisplayType.Primary
                });
            }

            actions.Add(new CreateFlowAction
            {
                Name = "Create Diagram Tile [Flow Execution]",
                Order = 10,
                BaseName = "Flow Execution Model",
                DisplayType = ActionDisplayType.Primary,
                FlowBehaviourType = typeof(FlowExecutionDiagramTileFlowBehavior).FullName
            });
            // This navigation is the default grid action. The second navigation below is the
            // primary Open Folder entry for the same folder.
            actions.Add(new NavigateToFolderAction("Goto Actions Folder", "Goto Actions Folder", null, folderId: folder.FolderID)
            {
                IsDefaultGridAction = true
            });

            actions.Add(new NavigateToFolderAction("Open Folder", "", "", folder.FolderID) { DisplayType = ActionDisplayType.Primary });

            // Delete and look-and-feel edit actions are never offered on the
            // SYSTEM/FLOWEXECUTIONEXT folder.
            if (folder.FolderID != "SYSTEM/FLOWEXECUTIONEXT")
            {
                var context = UserContextHolder.GetCurrent();

                // Effective permission is computed under a system context for the current user's
                // account. Delete Folder is added only when the flags include CanDelete, and it
                // refreshes the tree and the owning folder.
                var permission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID, context.GetAccount().AccountID);
                if ((permission & FolderPermission.CanDelete) == FolderPermission.CanDelete)
                {
                    actions.Add(new YesNoAction("Delete Folder", "Deletes Folder", "Manage", new InvokeServiceMethod(FolderService.Instance.Delete), "Delete Folder", "Are you sure you want to delete this folder?")
                    { RefreshScope = ActionRefreshScope.TreeAndOwningFolder });
                }

                if (LookAndFeelHelper.IsUserAllowedToEdit())
                {
                    actions.Add(LookAndFeelHelper.GetEditAction(folder));
                }
            }

            
            // The extension's TypeName is resolved to a type, and description-customization
            // actions are checked for only when a type is found.
            FlowExecutionExtensionActionsFolderExtention extension = (FlowExecutionExtensionActionsFolderExtention)folder.ExtensionData;
            Type extensionType = TypeUtilities.FindTypeByFullName(extension.TypeName, true);
            if (extensionType != null)
            {
                EntityActionsFolderBehavior.CheckForAndAddDescriptionCutomizationActions(folder, actions, extensionType);
            }

            return actions.ToArray();
        }

        public override bool CanBeSetByUser()
        {
            return false;
        }

        /// <summary>
        /// After the base update, the configuration extension cache and the default dynamic view
        /// pages are cleared on every call, whether or not an item was created.
        /// </summary>
        public override void UpdateCacheItem(Folder f, AbstractFolderEntity value, bool createIfNotExist = true)
        {
            base.UpdateCacheItem(f, value, createIfNotExist);

            ConfigurationExtensionCache.ClearCache();
            DefaultFolderBehavior.DefaultDynamicViewPages.RemoveAll();
        }
    }
}
