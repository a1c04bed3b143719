/*
 * Defines an action that creates a folder under a given parent or at the root, and a variant that
 * is fixed to the root. The constructors set which client handlers run and whether root creation
 * is offered. Process then passes the name, the parent and the folder behavior type to
 * CreateFolderHelper under the current user.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.EntityActions;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class CreateFolderAction : BaseActionType
    {
        protected string parentFolderId;
        protected Type behaviorType;
        public const string NAME = "Create Folder";
        public const string CLIENT_ACTION_ID = "CreateFolderActionId";

        [DataMember]
        public bool ShowAddAtRoot { get; set; }

        [DataMember]
        public bool CanCreateDesignerProject { get; set; }

        [DataMember]
        public virtual bool? OnlyAtRoot { get; private set; }

        /// <summary>
        /// Whether root creation and designer project creation are allowed is decided once, when
        /// the action is built, by CreateFolderHelper.
        /// </summary>
        protected CreateFolderAction() : base(NAME, "Creates either a " + "Designer Project".ToLower() + " or default folder")
        {
            MvcActionHandler = new MvcActionHandler("CreateFolderActionHandler", true);
            CLIActionHandler = new CLIActionHandler("TorveNor.Services.CLI.Folders.CreateFolderActionHandler");
            ActionAddsType = typeof(Folder);
            ShowAddAtRoot = CreateFolderHelper.IsAllowedToCreateRootFolder();
            ClientActionId = CLIENT_ACTION_ID;
            CanCreateDesignerProject = CreateFolderHelper.IsAllowedToCreateDesignerProject();
        }

        public CreateFolderAction(string parentFolderId, Type behaviorType = null) : this()
        {
            this.parentFolderId = parentFolderId;

            this.behaviorType = behaviorType == null ? typeof(DefaultFolderBehavior) : behaviorType;

            var behaviorInstanceOfParent = FolderUtilities.CreateBehaviorInstance(this.behaviorType);

            // OnlyAtRoot becomes false when root creation isn't allowed or the behavior can't be a
            // root folder, and a null behavior instance counts as can't. Otherwise it stays null.
            if (!ShowAddAtRoot || !(behaviorInstanceOfParent?.CanBeRootFolder() ?? false))
            {
                OnlyAtRoot = false;
            }
        }

        internal ValidationIssue[] GetValidationIssues(string folderName, bool addAtRoot)
        {
            return CreateFolderHelper.GetValidationIssues(folderName, addAtRoot, parentFolderId, this);
        }
        public Type BehaviorType => behaviorType;

        internal void Process(string name, bool addAtRoot, bool createDesignerFolder)
        {
            // The parent is null when OnlyAtRoot is true or addAtRoot is set; for example,
            // OnlyAtRoot null with addAtRoot false passes parentFolderId. Setting
            // createDesignerFolder swaps the behavior type for DesignerProjectFolder.
            CreateFolderHelper.CreateFolder(name,
                OnlyAtRoot == true || addAtRoot ? null : parentFolderId,
                createDesignerFolder ? typeof(DesignerProjectFolder) : behaviorType,
                null,
                UserContextHolder.GetCurrent()
                );
        }
    }

    [DataContract]
    public class CreateRootFolderAction : CreateFolderAction
    {

        /// <summary>
        /// Goes through the protected constructor, so parentFolderId stays null, and the OnlyAtRoot
        /// override makes Process always create the folder at the root.
        /// </summary>
        public CreateRootFolderAction(Type behaviorType = null)
        {
            Name = "Create Root Folder";
            this.behaviorType = behaviorType == null ? typeof(DefaultFolderBehavior) : behaviorType;
        }

        public override bool? OnlyAtRoot => true;
    }
}
