/*
 * A persisted, exportable folder entity that defines a user action, either running a flow or
 * opening a folder page, as chosen by ActionType. ProduceAction turns the stored settings into a
 * RunFolderFlowAction or NavigateToFolderAction that carries the same display type.
 * GetValidationIssues requires the field that the chosen ActionType depends on. GetActions offers
 * edit and delete according to the caller's folder permissions, and GetExportEntities adds the
 * referenced flow registration to an export. The two run-flow action classes carry a flow id and
 * handler names to the client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities;
using TorveNor.Utilities.validation;
using TorveNor.Utilities.validation.Rules;
using TorveNor.ServiceLayer.Actions.Handlers;

namespace TorveNor.ServiceLayer.Services.Folder.FolderUserActions
{
    [Writable]
    [DataContract]
    [Exportable]
    [ORMEntity("folder_user_action", OldName = "entity_folder_user_action")]
    public class FolderUserAction : AbstractFolderEntity, IValidationSource, INotifyPropertyChanged, IExportable
    {
        /// <summary>
        /// Primary key. It is read and written through Id, which is hidden from the property
        /// editor.
        /// </summary>
        [WritableValue]
        [ORMPrimaryKeyField]
        private string id;
        [PropertyHidden]
        [DataMember]
        public string Id { get => this.id; set => this.id = value; }

        [PropertyClassification(1, "Action Name", "Action Definition")]
        [EmptyStringRule("Action name is required")]
        [DataMember]
        public string ActionName { get => base.EntityName; set { base.EntityName = value; this.OnPropertyChanged("ActionName"); } }

        [PropertyHidden]
        public override string EntityName { get => base.EntityName; set => base.EntityName = value; }

        [PropertyHidden]
        public override string EntityDescription { get => base.EntityDescription; set => base.EntityDescription = value; }

        /// <summary>
        /// Persisted through an enum converter, and copied onto each action that ProduceAction
        /// builds.
        /// </summary>
        [WritableValue]
        [ORMField(typeof(EnumFieldConverter))]
        private ActionDisplayType displayType;
        [PropertyClassification(2, "Display Type", "Action Definition")]
        [DataMember]
        public ActionDisplayType DisplayType { get => this.displayType; set => this.displayType = value; }

        /// <summary>
        /// Persisted in the "action_order" column.
        /// </summary>
        [WritableValue]
        [ORMField("action_order", OldNameWasDefault = true)]
        private int order;
        [PropertyClassification(3, "Display Order", "Action Definition")]
        [DataMember]
        public int Order { get => this.order; set => this.order = value; }

        [WritableValue]
        [ORMField]
        private string flowId;
        [PropertyClassification(4, "Flow", "Action Definition")]
        [PropertyHiddenByValue(nameof(ActionType), UserActionType.RunFlow, false)]
        [ElementRegistrationPickerEditor(ServiceLayer.Services.ConfigurationStorage.ElementType.Flow)]
        [DataMember]
        public string FlowId { get => this.flowId; set { this.flowId = value; this.OnPropertyChanged("FlowId"); } }

        [WritableValue]
        [ORMField]
        private string folderId;
        [PropertyClassification(4, "Folder", "Action Definition")]
        [PropertyHiddenByValue("ActionType", UserActionType.OpenFolder, false)]
        [FolderPickerEditor]
        [DataMember]
        public string FolderId {
            get => this.folderId; 
            set
            {
                // Choosing a different folder clears the stored page name. Setting the same id
                // keeps it: changing "a" to "b" clears it, but "a" to "a" does not.
                if(this.folderId != value){
                    this.pageName = null;
                }
                this.folderId = value; 
                this.OnPropertyChanged("FolderId");
                // Raised whether or not the page was cleared, so bound editors reread PageName.
                this.OnPropertyChanged("PageName");
            }
        }

        [WritableValue]
        [ORMField]
        private string pageName;
        [PropertyClassification(5, "Page", "Action Definition")]
        [PropertyHiddenByValue("ActionType", UserActionType.OpenFolder, false)]
        [DataMember]
        public string PageName { get => this.pageName; set { this.pageName = value; this.OnPropertyChanged("PageName"); } }

        [WritableValue]
        [ORMField]
        private UserActionType actionType;
        [PropertyClassification(0, "Action Type", "Action Definition")]
        [DataMember]
        public UserActionType ActionType { get => this.actionType; set { this.actionType = value;
            this.OnPropertyChanged("ActionType"); } }


        /// <summary>
        /// Each permission on the entity's folder is checked for the caller's account on its own. A
        /// caller with neither CanEdit nor CanDelete gets an empty array.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            if (FolderPermissionHelper.VerifyAccountPermission(this.EntityFolderID, userContext.GetAccount(), FolderPermission.CanEdit, false))
            {
                actions.Add(new EditEntityAction(typeof(FolderUserAction), "Edit Action", null));
            }

            if (FolderPermissionHelper.VerifyAccountPermission(this.EntityFolderID, userContext.GetAccount(), FolderPermission.CanDelete, false))
            {
                actions.Add(new DeleteEntityAction(typeof(FolderUserAction), "Delete Action", null));
            }

            return actions.ToArray();
        }

        /// <summary>
        /// Throws NotSupportedException for any action type other than RunFlow or OpenFolder. With
        /// RunFlow and a null FlowId, the RunFolderFlowAction constructor throws
        /// ArgumentNullException, so validation should pass before this is called.
        /// </summary>
        public BaseActionType ProduceAction()
        {
            switch (this.ActionType)
            {
                case UserActionType.RunFlow:
                    return new RunFolderFlowAction(this.ActionName, null, null, this.FlowId)
                        {
                            DisplayType = this.DisplayType
                        };

                case UserActionType.OpenFolder:
                    return new TorveNor.ServiceLayer.Actions.Common.NavigateToFolderAction(ActionName, null, null, FolderId
                    , false, pageName){
                        DisplayType = this.DisplayType
                    };

                default:
                    throw new NotSupportedException($"ActionType {actionType} is not supported");
            }
        }

        /// <summary>
        /// Yields at most one fatal issue, for the field that ActionType needs, and an empty array
        /// for any other action type.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (this.ActionType == UserActionType.RunFlow)
            {
                if (string.IsNullOrEmpty(this.FlowId))
                {
                    issues.Add(new ValidationIssue(this, "Flow is required", "Flow is required", BreakLevel.Fatal, "FlowId"));
                }
            }
            else if (this.ActionType == UserActionType.OpenFolder)
            {
                if (string.IsNullOrEmpty(this.FolderId))
                {
                    issues.Add(new ValidationIssue(this, "Folder is required", "Folder is required", BreakLevel.Fatal, "FolderId"));
                }
            }

            return issues.ToArray();
        }




        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, and nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Uses the flowId field whatever the ActionType is. The result is empty when no flow id is
        /// set or the fetch returns null, and otherwise holds the one fetched flow registration.
        /// </summary>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            if (!string.IsNullOrEmpty(flowId))
            {
                ServiceLayer.Services.ConfigurationStorage.ElementRegistration result = new ORM<ServiceLayer.Services.ConfigurationStorage.ElementRegistration>().Fetch(flowId, false, false);
                if (result != null)
                    return new IORMEntity[] { result };
            }
            return new IORMEntity[] { };
        }
    }


    /// <summary>
    /// Data contract that tells the Silverlight and MVC clients which handler runs the flow.
    /// </summary>
    [DataContract]
    public class RunFolderFlowAction : BaseActionType
    {
       
        [DataMember]
        public string FlowId { get; set; }

        [DataMember]
        public bool TestForFlowInputs { get; set; }

        [DataMember] public bool RunInNewWindow { get; set; }

        public RunFolderFlowAction(string name, string description, string category, string flowId)
            : base(name, description, category)
        {
            // Only null is rejected here; an empty flow id passes.
            if (flowId == null)
                throw new ArgumentNullException("flowId");
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("RunFolderFlowActionHandler");
            this.MvcActionHandler = new MvcActionHandler("RunFolderFlowActionHandler", true);
            this.FlowId = flowId;
            this.TestForFlowInputs = false;
            // Set to true only when the root user context displays as HtmlMobile; otherwise it
            // stays false.
            if (ServiceLayer.Utilities.UserContextHolder.GetRootUserContext().DisplayType == ServiceLayer.Services.Folder.DisplayType.HtmlMobile)
            {
                this.RunInNewWindow = true;
            }
        }
    }

    /// <summary>
    /// Variant of the run-flow action that allows both group and single use.
    /// </summary>
    [DataContract]
    public class RunFolderFlowGroupAction : BaseActionType
    {
        [DataMember]
        public string FlowId { get; set; }
        [DataMember]
        public bool TestForFlowInputs { get; set; }

        public RunFolderFlowGroupAction(string name, string description, string category, string flowId)
            : base(name, description, category)
        {
            if (flowId == null)
                throw new ArgumentNullException("flowId");

            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("RunFolderFlowGroupActionHandler");
            this.MvcActionHandler = new MvcActionHandler("RunFolderFlowGroupActionHandler", true);

            this.FlowId = flowId;
            this.AllowGroupActions = true;
            this.AllowSingleActions = true;
            this.TestForFlowInputs = false;
        }

        /// <summary>
        /// Chains to the main constructor, so its checks and handler setup run first, and then
        /// records the entity to invoke.
        /// </summary>
        public RunFolderFlowGroupAction(string name, string description, string category, string flowId, string entityId)
            : this(name, description, category, flowId)
        {
            this.InvokeEntityId = entityId;
        }
    }
}
