/*
 * Defines the system folder that holds flow-execution extension folders, and the form used to add
 * one. The folder inherits permissions, may appear among recent items and cannot be set by users.
 * Its action list gains an Add action only when some public type derives from
 * AbstractFlowExecutionExtensionData. Saving that form creates a child folder through
 * FlowExecutionExtensionActionsFolderService, whose extension records the chosen type name.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;
using System.Runtime.Serialization;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities;

namespace TorveNor.Design.EntityActions
{
    public class FlowExecutionExtensionsFolderBehavior : SystemFolderBehavior
    {
        public override FolderPermissionBehavior PermissionBehavior { 
            get 
            {
                return FolderPermissionBehavior.InheritPermissions;
            } 
        }

        public override bool CanBeRecent 
        { 
            get { return true; } 
        }

        public override bool CanBeSetByUser()
        {
            return false;
        }

        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {            
            // Unlike the actions-folder behavior, this keeps every base action and appends to it.
            List<BaseActionType> actions = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types));                                    

            Type[] types2 = TypeUtilities.FindAllPublicTypes(typeof(AbstractFlowExecutionExtensionData));
            // A null or empty lookup result leaves out the Add action.
            if (types2 != null && types2.Length > 0) 
            {
                actions.Add(CreateFlowExectutionAddAction(folder));
            }

            
            actions.Add(new NavigateToFolderAction("Goto Actions Folder", "Goto Actions Folder", null, folderId: folder.FolderID) 
            {
                IsDefaultGridAction = true
            });
            return actions.ToArray();
        }

        /// <summary>
        /// Builds an EditObjectAction whose form is pre-filled with the folder's id and whose
        /// callback is CreateFlowExecutionAction. A null folder throws ArgumentNullException.
        /// </summary>
        public static BaseActionType CreateFlowExectutionAddAction(Folder folder)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }
            var executionConfigurationAddAction = new EditObjectAction(
                typeof(AddFlowExecutionActionEditObject),
                "Add Flow Data Actions And Configuration",
                "Add Flow Data Extension Configuration",
                category: null,
                title: "Add Flow Data Extension Configuration",
                new AddFlowExecutionActionEditObject { FolderId = folder.FolderID },
                CreateFlowExecutionAction
            );
            // Only a SAVE button is named, and CancelActionName is null.
            executionConfigurationAddAction.OkActionName = "SAVE";
            executionConfigurationAddAction.CancelActionName = null;
            executionConfigurationAddAction.CreateGalleryBehaviorIcon = "data-actions-and-configuration.svg";
            executionConfigurationAddAction.DisplayType = ActionDisplayType.Primary;
            return executionConfigurationAddAction;
        }

        /// <summary>
        /// Nothing is created when the selected name resolves to no type. Otherwise the folder is
        /// named from the short type name: a type Foo.OrderData gives "OrderData Configuration
        /// Extension", created in the folder from the form.
        /// </summary>
        private static void CreateFlowExecutionAction(AbstractUserContext usercontext, object obj)
        {
            // The callback expects the AddFlowExecutionActionEditObject built in
            // CreateFlowExectutionAddAction.
            var addActionModel = (AddFlowExecutionActionEditObject)obj;
            FlowExecutionExtensionActionsFolderExtention extension = new FlowExecutionExtensionActionsFolderExtention();
            extension.TypeName = addActionModel.TypeName;
            Type extensionType = TypeUtilities.FindTypeByFullName(addActionModel.TypeName, throwExceptionOnNullTypeName: false);
            if (extensionType != null)
            {
                FlowExecutionExtensionActionsFolderService.Instance.Create(usercontext, $"{extensionType.Name} Configuration Extension", "", addActionModel.FolderId, extension);
            }
        }
    }


    /// <summary>
    /// EditObject for the "Add Flow Data Actions And Configuration" action
    /// </summary>
    [DataContract]
    public class AddFlowExecutionActionEditObject
    {
        /// <summary>
        /// Choices come from FlowExecutionExtensionActionList, shown as a multi-select dropdown.
        /// </summary>
        [DataMember]
        [SelectStringEditor(nameof(FlowExecutionExtensionActionList), SelectStringEditorType.DropdownList, multiSelect: true)]
        [PropertyClassification(0, "Type Name", new string[] { "Customize Entity Behavior" })]
        public string TypeName { get; set; }

        [DataMember]
        [PropertyHidden]
        public string FolderId { get; set; }

        [PropertyHidden]
        [DataMember]
        public string[] FlowExecutionExtensionActionList
        {
            get
            {
                return TypeUtilities.FindAllPublicTypes(typeof(AbstractFlowExecutionExtensionData)).Select(type => type.FullName).ToArray();
            }
        }
    }
}
