/*
 * Extension data stored with a Folder that turns the folder into a repository project, holding its
 * name, revision, store and app store state, images, dependencies and contact details in ORM
 * fields. GetEntityActions builds the folder's action menu, which creates branches and sub
 * projects, runs download and rollback flows, and deletes or edits the project. ParentModule and
 * ChildrenModules navigate the module hierarchy through the folder tree. After a save, turning off
 * IsInAppStore is pushed down to every child module, and both save and delete ask AppStorage to
 * refresh its cache.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.DesignerRepository.Client;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using Decisions.DesignerRepository.Actions;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Services.Image;
using Decisions.DesignerRepository;

namespace Decisions.DesignerRepository
{
    [ExtensionForType(typeof(Folder))]
    [Writable]
    public class RepositoryModule : AbstractEntityExtensionData
    {
        /// <summary>
        /// Starting value for Color on every new instance.
        /// </summary>
        public const string DefaultColor = "#799ac7";

        [ORMField(typeof(KeyFieldConverter))]
        private string initialRevisionId;
        [ORMField]
        private string moduleName;
        [ORMField]
        private bool isServerStateModule = false;
        /// <summary>
        /// Serialized bytes behind ProjectImage.
        /// </summary>
        [ORMField]
        private byte[] iconData;
        /// <summary>
        /// Serialized bytes behind Image.
        /// </summary>
        [ORMField]
        private byte[] imageData;
        [ORMField]
        public string Color { get; set; } = DefaultColor;

        /// <summary>
        /// Builds a fixed menu and drops every proposed action except folder navigation actions and
        /// actions whose name contains "Permissions", which are appended after the custom actions.
        /// </summary>
        public override BaseActionType[] GetEntityActions(BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            // The callback acts only when the edited object is a CreateBranchContext; anything
            // else is ignored silently.
            actions.Add(new EditObjectAction(typeof(CreateBranchContext), "Create Branch", "Create a new branch", "Create Branch", new CreateBranchContext(this.EntityId), null, (context, o) =>
                {
                    var createBranchContext = o as CreateBranchContext;
                    createBranchContext?.Create();
                })
            {
                Order = 1,
                RefreshScope = ActionRefreshScope.TreeAndOwningFolder,
                OkActionName = "CREATE BRANCH",
                CancelActionName = null,
                DisplayType = ActionDisplayType.Primary,
            });
            
            // The new sub project context starts from this project's folder id, name, app store
            // flag and application state.
            actions.Add(new EditObjectAction(typeof(ModuleContext), "Create Sub Project", "Create a new project", "Create Sub Project", new ModuleContext(this.GetEntity<Folder>().FolderID, this.ModuleName, this.IsInAppStore, this.ApplicationState), null, (context, o) =>
                {
                    var module = o as ModuleContext;
                    module?.Create();
                })
            {
                Order = 1,
                OkActionName = "CREATE SUB PROJECT",
                CancelActionName = null,
                DisplayType = ActionDisplayType.Primary
            }); ;

            // The three download actions run flows by fixed id, each passing this folder's entity
            // id as objectFolderId.
            actions.Add(new RunFlowWithDataAction("Download Project", "Download Project", "Download", "146f4509-1a6f-41d4-8d12-2d0db9729037", new DataPair[]
            {
                new DataPair("objectFolderId",this.EntityId)
            })
            {
                Order = 2,
                DisplayType = ActionDisplayType.Secondary
            });

            actions.Add(new RunFlowWithDataAction("Download as of Date", "Download module of Date", "Download", "513738f3-caaf-422b-9919-aaf1c8320459", new DataPair[]
            {
                new DataPair("objectFolderId",this.EntityId)
            })
            {
                Order = 3,
                DisplayType = ActionDisplayType.Secondary
            });

            actions.Add(new RunFlowWithDataAction("Download Specific Revision", "Download project of Revision", "Download", "4603783a-c27f-43b7-8df2-32a99c07edf5", new DataPair[]
            {
                new("objectFolderId",this.EntityId)
            })
            {
                Order = 4,
                DisplayType = ActionDisplayType.Secondary
            });

            // Asks for confirmation, then hands off to FolderService to delete the folder and its
            // content.
            actions.Add(new YesNoAction("Delete Project", "Deletes repository Project", FolderService.Instance.DeleteFolderWithContent, "Delete Project", "Are you sure you want to delete this repository Project?")
            {
                Order = 5,
                DisplayType = ActionDisplayType.Primary
            });

            // Both rollback actions pass the folder's name, a null branch and server session info
            // that is fetched each time the menu is built; neither sets Order.
            actions.Add(new RunFlowWithDataAction("Rollback Project to Date", "Rollback Project to date", "Rollback", "17fabf9a-5df8-11e5-bf29-d850e6bbcdbe", new DataPair[]
            {
                new("moduleName",GetEntity<Folder>().EntityName),
                new("branchName",null),
                new("sessionInfo",RepositoryHelper.GetServerSessionInfo())
            })
            {
                RefreshScope = ActionRefreshScope.OwningFolder,
            });

            actions.Add(new RunFlowWithDataAction("Rollback Project to Revision", "Rollback Project to revision", "Rollback", "59ff2044-f076-46ef-88bd-c545e9df5329", new DataPair[]
            {
                new("moduleName",GetEntity<Folder>().EntityName),
                new("branchName",null),
                new("sessionInfo",RepositoryHelper.GetServerSessionInfo())
            })
            {
                RefreshScope = ActionRefreshScope.OwningFolder,
            });

            // Unlike the sub project action, this context is built from the module itself and ends
            // in Edit rather than Create.
            actions.Add(new EditObjectAction(typeof(ModuleContext), "Edit [Advanced]", "Edit Project", "Edit Project", new ModuleContext(this), null, (context, o) =>
                {
                    var module = o as ModuleContext;
                    module?.Edit();
                })
            {
                Order = 8,
                RefreshScope = ActionRefreshScope.Self,
                OkActionName = "EDIT PROJECT",
                CancelActionName = null,
                DisplayType = ActionDisplayType.Secondary
            });

            actions.Add(new ManageTagsAction("Manage Tags", "manages tags for module")
            {
                Order = 9,
                RefreshScope = ActionRefreshScope.Self,
                DisplayType = ActionDisplayType.Secondary
            });

            actions.AddRange(proposedActions.OfType<NavigateToFolderAction>());
            // Skips actions with a null Name before the substring test.
            actions.AddRange(proposedActions.Where((p) => p.Name != null && p.Name.Contains("Permissions")));

            return actions.ToArray();
        }

        public override bool IsUserSettable
        {
            get
            {
                return false;
            }
        }

        public string InitialRevisionId
        {
            get
            {
                return initialRevisionId;
            }
            set
            {
                initialRevisionId = value;
            }
        }

        /// <summary>
        /// When moduleName is empty, the folder's name is copied into the field, so later reads
        /// return that copy even if the folder is renamed, and the next Store persists it.
        /// </summary>
        public string ModuleName
        {
            get
            {
                if (!String.IsNullOrEmpty(moduleName))
                {
                    return moduleName;
                }
                Folder folder = this.GetEntity<Folder>();
                if (folder != null)
                {
                    moduleName = folder.EntityName;
                }
                return moduleName;
            }
            set
            {
                moduleName = value;
            }
        }
        
        public string ShortName
        {
            get
            {
                // Always reads the folder's current name and returns null when there is no folder.
                Folder folder = this.GetEntity<Folder>();
                return folder?.EntityName;
            }
        }
        
        public bool IsServerStateModule
        {
            get
            {
                return isServerStateModule;
            }
            set
            {
                isServerStateModule = value;
            }
        }
        
        [ORMField]
        public string DescriptionURL { get; set; }

        [ORMField]
        public string ModuleDescription { get; set; }

        [ORMField(typeof(StringArrayFieldConverter))]
        [WritableValue]
        public string[] ProjectDependencies { get; set; }

        [ORMField]
        public string ContactInfo { get; set; }

        [ORMField]
        public string VideoLink { get; set; }

        [ORMField(typeof(ORMBinaryFieldConverter))]
        [WritableValue]
        [ExcludeInDescription]
        public FileData[] PreviewImagesFileData { get; set; }

        [ORMField(typeof(StringArrayFieldConverter))]
        [WritableValue]
        public string[] PreviewImagesUrl { get; set; }

        [ORMField]
        public string PreviewImagesFolderID { get; set; }

        [ORMField]
        public bool IsInAppStore { get; set; }

        [ORMField]
        public ApplicationState ApplicationState { get; set; }

        [ORMField]
        public string AppSupportedOnVersion { get; set; }
        
        [ORMField]
        public string DisclaimerText { get; set; }
        
        [ORMField]
        public bool Category { get; set; }
        
        [ORMField]
        public bool ForceCopy { get; set; }

        [ORMField]
        public string RootFolderId { get; set; }

        [ORMField]
        public string CheckinNotificationToEmails { get; set; }

        [ExcludeInDescription]
        public ImageInfo ProjectImage
        {
            // Bytes that fail to deserialize are wrapped as raw image data instead of raising an
            // exception.
            get
            {
                ImageInfo imageInfo = null;
                try
                {
                    imageInfo = ObjectGraphSerializer.Deserialize<ImageInfo>(iconData);
                }
                catch
                {
                    imageInfo = new ImageInfo { ImageType = ImageInfoType.RawData, RawData = iconData };
                }
                return imageInfo;
            }
            set
            {
                if (value == null)
                {
                    iconData = null;
                    return;
                }
                iconData = ObjectGraphSerializer.Serialize(value);
            }
        }

        [ExcludeInDescription]
        public ImageInfo Image
        {
            get
            {
                // Unlike ProjectImage, a deserialization failure here propagates to the caller.
                if (imageData == null)
                {
                    return null;
                }

                return ObjectGraphSerializer.Deserialize<ImageInfo>(imageData);
            }
            set
            {
                if (value == null)
                {
                    imageData = null;
                    return;
                }
                imageData = ObjectGraphSerializer.Serialize(value);
            }
        }

        public bool CanBeOnAppStore
        {
            get
            {
                // A name without a dot counts as top level and is eligible. A dotted name such as
                // "Sales.Reports" is eligible only if its parent module is in the app store.
                if (IsServerStateModule) return false;
                if (!ModuleName.Contains(".")) return true;
                // Not eligible if the folder sits directly under the root or its parent has no
                // module, because ParentModule is then null.
                return ParentModule?.IsInAppStore ?? false;
            }
        }
        
        public RepositoryModule ParentModule
        {
            get
            {
                Folder moduleFolder = this.GetEntity<Folder>();
                // A folder directly under the repository root has no parent module.
                if (moduleFolder.EntityFolderID == ServiceRepositoryConstants.ROOT_FOLDER_ID)
                {
                    return null;
                }

                ORM<Folder> mtDataorm = new ORM<Folder>();
                // Fetches the parent folder from the database rather than the cache; the result is
                // null when that folder has no module extension.
                return mtDataorm.Fetch(moduleFolder.EntityFolderID).GetExtensionData<RepositoryModule>();
            }
        }

        public RepositoryModule[] ChildrenModules
        {
            get
            {
                Folder moduleFolder = this.GetEntity<Folder>();
                // Scans every cached module and keeps those whose folder FolderParentXref.IsParent
                // places under this module's folder; modules without a folder are skipped.
                return EntityCache<RepositoryModule>.GetCache().AllEntities.Where(m => m.GetEntity<Folder>() != null && FolderParentXref.IsParent(moduleFolder.FolderID, m.GetEntity<Folder>().FolderID)).ToArray();
            }
        }
        
        public override void AfterSave()
        {
            base.AfterSave();
            // Taking a project out of the app store takes every child module out as well, and each
            // child is stored even if its flag was already false.
            if (!this.IsInAppStore)
            {
                foreach (RepositoryModule subModule in ChildrenModules)
                {
                    subModule.IsInAppStore = false;
                    subModule.Store();
                }
            }
            // Asks AppStorage to refresh its cache so that it reflects the saved state.
            AppStorage.RequestToUpdateCache();

        }

        public override void AfterDelete()
        {
            base.AfterDelete();
            // Refreshes the AppStorage cache after a delete as well, so removed projects drop out.
            AppStorage.RequestToUpdateCache();
        }
    }
}
