/*
 * Persistent registration records that attach a shared flow to a folder, either as a user action
 * or as a state transition, together with the states it applies in and a set of saved input
 * values. The abstract base keeps the flow id, the valid states, the primary key and the ExtraData
 * pairs, which are held as serialized bytes. After every save or delete it clears the
 * configuration extension cache and sends a change notification under the folder's id. Its grid
 * actions put the flow's setup flow, when one is found, ahead of the plain edit action. Both
 * subclasses expose FlowId and fill in default names from the chosen flow.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.EntityActions.Shared;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.validation.Rules;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.EntityActions
{
    using Flow = TorveNor.Design.Flow.Flow;

    [ORMEntity]
    public abstract class AbstractRegisterSharedFlow : AbstractFolderEntity, IValidInStates
    {
        /// <summary>
        /// This is protected so that the subclasses' FlowId properties can read and set it; HasFlow
        /// treats null or empty as no flow attached.
        /// </summary>
        [WritableValue]
        [ORMField]
        protected string flowId;

        /// <summary>
        /// Persisted through the XML-serializing field converter named in the attribute.
        /// </summary>
        [WritableValue]
        [ORMField(typeof(ORMXmlSerializedFieldConverter))]
        string[] validInStates;

        [PropertyClassification(new[] { "Valid In States" }, "Is Valid Only In Entity State", 1)]
        [DataMember]
        public string[] ValidInStates
        {
            get
            {
                return validInStates;
            }
            set
            {
                validInStates = value;
            }
        }

        [WritableValue]
        [ORMPrimaryKeyField]
        string id;

        [PropertyHidden]
        public string EntityId
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        /// <summary>
        /// Decoded cache of extraDataData, which is the persisted form; the ExtraData setter keeps
        /// the two in step.
        /// </summary>
        DataPair[] extraData;
        [WritableValue]
        [ORMField]
        byte[] extraDataData;

        [DataMember]
        [PropertyHidden]
        public DataPair[] ExtraData
        {
            get
            {
                // Decoding is lazy and happens once: after extraData is set, later reads use the
                // cached array and ignore extraDataData.
                if (extraData == null)
                {
                    if (extraDataData != null)
                    {
                        extraData = ObjectGraphSerializer.Deserialize<WritableHolder>(extraDataData).Value
                            as DataPair[];
                    }
                    // Missing bytes, or a holder whose value is not a DataPair array, both end as
                    // an empty array, so this getter never returns null.
                    if (extraData == null)
                    {
                        extraData = new DataPair[0];
                    }
                }

                return extraData;
            }
            set
            {
                extraData = value;
                // The bytes are rewritten on every assignment, and null is stored as an empty
                // array; the cached field keeps the null, so the next read decodes the bytes and
                // returns an empty array.
                extraDataData = ObjectGraphSerializer.Serialize(new WritableHolder() { Value = extraData ?? new DataPair[0] });
            }
        }

        public override void AfterSave()
        {
            base.AfterSave();
            // Clearing the cache on both save and delete keeps cached configuration from showing
            // the old or removed registration.
            ConfigurationExtensionCache.ClearCache();

            FolderEntitiesChangedNotification notif = new FolderEntitiesChangedNotification()
            {
                FolderId = EntityFolderID,
                UpdatedEntityIDs = new[] { this.EntityId }
            };
            // The folder id is passed as the event name, and the notification lists this record's
            // id as updated.
            ClientEventsService.SendEvent(EntityFolderID, notif);

        }

        public override void AfterDelete()
        {
            base.AfterDelete();
            ConfigurationExtensionCache.ClearCache();

            FolderEntitiesChangedNotification notif = new FolderEntitiesChangedNotification()
            {
                FolderId = EntityFolderID,
                DeletedEntityIDs = new[] { this.EntityId }
            };
            ClientEventsService.SendEvent(EntityFolderID, notif);
        }

        /// <summary>
        /// An empty state list makes the registration valid in every state; for example, with
        /// ["Open", "Review"], "Open" gives true and "Closed" gives false.
        /// </summary>
        public bool IsValidForState(string stateName)
        {
            return (ValidInStates.IsEmpty() || ValidInStates.Any(s => s == stateName));
        }

        public bool HasFlow
        {
            get
            {
                // Both conditions are needed, because a flow id can still be set after no element
                // registration with that id exists.
                return !String.IsNullOrEmpty(flowId) && new ORM<ElementRegistration>().Exists(flowId, false, false);
            }
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            bool setupFlowAdded = false;
            if (HasFlow)
            {
                // The run action passes EntityId as SHARED_REGISTRATION_INPUT_ID, which is the
                // value EditSharedFlowBehavior reads to fetch this record instead of building a
                // new one.
                string registrationId = SharedFlowUtils.GetSharedFlowSetupFlowId(flowId);
                if (!string.IsNullOrEmpty(registrationId))
                {
                    setupFlowAdded = true;
                    actions.Add(new RunFlowWithDataAction("Run Edit Flow", "runs edit flow",
                        null, registrationId, new DataPair[] {
                            new DataPair(
                                SharedFlowConsts.SHARED_REGISTRATION_INPUT_ID,
                                EntityId)
                        })
                    {
                        IsDefaultGridAction = true
                    });
                }
            }

            // The edit action is always offered, but it is the default grid action only when no
            // setup-flow action was added, so exactly one of the two is the default.
            actions.Add(new EditEntityAction(this.GetType(), "Edit", null)
            {
                IsDefaultGridAction = !setupFlowAdded
            });
            return actions.ToArray();
        }
    }

    /// <summary>
    /// Registers a shared flow as a user action, adding action naming, ordering, display settings
    /// and permission flags to the base record.
    /// </summary>
    [ORMEntity]
    public class RegisterSharedActionFlow : AbstractRegisterSharedFlow, IUserDefinedActionData
    {
        [TorveNor.Design.Properties.PropertyClassification(0, "Flow", new string[] { "Action" })]
        [DataMember]
        [EmptyStringRule]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow }, typeof(SharedFolderUserActionFlow))]
        public string FlowId
        {
            get
            {
                return flowId;
            }
            set
            {
                this.flowId = value;

                // Default names are derived only while one of them is empty, and each name is
                // filled only if it is still empty; for example, on a new record a flow named
                // "Approve" gives "Approve Action" for both.
                if (string.IsNullOrEmpty(this.EntityName) || string.IsNullOrEmpty(this.ActionName))
                {
                    if (this.flowId != null)
                    {
                        Flow f = FlowEngine.LoadFlowByID(this.flowId, false, true, false);
                        if (f != null)
                        {
                            if (string.IsNullOrEmpty(this.EntityName))
                                this.EntityName = f.Name + " Action";
                            if (string.IsNullOrEmpty(this.ActionName))
                                this.ActionName = f.Name + " Action";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Persisted under the column name action_order; a new record starts at -1.
        /// </summary>
        [WritableValue]
        [ORMField("action_order")]
        int order = -1;


        /// <summary>
        /// Each of the ten permission flags below starts false and is persisted through its own
        /// field.
        /// </summary>
        [WritableValue]
        [ORMField]
        bool canAdd = false;

        [PropertyClassification(new[] { "Permission For Actions" }, 4)]
        [DataMember]
        public bool CanAddRequired
        {
            get
            {
                return canAdd;
            }
            set
            {
                canAdd = value;
            }
        }

        [WritableValue]
        [ORMField]
        bool canDelete = false;

        [PropertyClassification(new[] { "Permission For Actions" }, 5)]
        [DataMember]
        public bool CanDeleteRequired
        {
            get
            {
                return canDelete;
            }
            set
            {
                canDelete = value;
            }
        }

        [WritableValue]
        [ORMField]
        bool canView = false;

        [PropertyClassification(new[] { "Permission For Actions" }, 2)]
        [DataMember]
        public bool CanViewRequired
        {
            get
            {
                return canView;
            }
            set
            {
                canView = value;
            }
        }

        [WritableValue]
        [ORMField]
        bool canEdit = false;

        [PropertyClassification(new[] { "Permission For Actions" }, 3)]
        [DataMember]
        public bool CanEditRequired
        {
            get
            {
                return canEdit;
            }
            set
            {
                canEdit = value;
            }
        }

        [WritableValue]
        [ORMField]
        bool canAdministrate = false;

        [PropertyClassification(new[] { "Permission For Actions" }, 6)]
        [DataMember]
        public bool CanAdministrateRequired
        {
            get
            {
                return canAdministrate;
            }
            set
            {
                canAdministrate = value;
            }
        }

        [WritableValue]
        [ORMField]
        bool canSeeHidden = false;

        [PropertyClassification(new[] { "Permission For Actions" }, 7)]
        [DataMember]
        public bool CanSeeHiddenRequired
        {
            get
            {
                return canSeeHidden;
            }
            set
            {
                canSeeHidden = value;
            }
        }

        [WritableValue]
        [ORMField]
        bool canSeeArchived = false;

        [PropertyClassification(new[] { "Permission For Actions" }, 8)]
        [DataMember]
        public bool CanSeeArchivedRequired
        {
            get
            {
                return canSeeArchived;
            }
            set
            {
                canSeeArchived = value;
            }
        }

        [WritableValue]
        [ORMField]
        bool canViewBrowsePage = false;

        [PropertyClassification(new[] { "Permission For Actions" }, 9)]
        [DataMember]
        public bool CanViewBrowsePageRequired
        {
            get
            {
                return canViewBrowsePage;
            }
            set
            {
                canViewBrowsePage = value;
            }
        }

        [WritableValue]
        [ORMField]
        bool canOpen = false;

        [PropertyClassification(new[] { "Permission For Actions" }, 1)]
        [DataMember]
        public bool CanOpenRequired
        {
            get
            {
                return canOpen;
            }
            set
            {
                canOpen = value;
            }
        }

        [WritableValue]
        [ORMField]
        bool canUse = false;

        [PropertyClassification(new[] { "Permission For Actions" }, 0)]
        [DataMember]
        public bool CanUseRequired
        {
            get
            {
                return canUse;
            }
            set
            {
                canUse = value;
            }
        }

        [WritableValue]
        [ORMField]
        string actionName;

        [PropertyClassification(new[] { "Action Classification" }, "Action Name", 0)]
        [EmptyStringRule]
        [DataMember]
        public string ActionName
        {
            get
            {
                return actionName;
            }
            set
            {
                this.actionName = value;
            }
        }

        [WritableValue]
        [ORMField]
        string categoryName;

        [PropertyClassification(new[] { "Action Classification" }, "Category Name", 1)]
        [DataMember]
        public string CategoryName
        {
            get
            {
                return categoryName;
            }
            set
            {
                this.categoryName = value;
            }
        }

        /// <summary>
        /// Order has no persistence attributes of its own; it reads and writes the order field,
        /// which is the one persisted.
        /// </summary>
        [PropertyClassification(new[] { "Action Classification" }, 2)]
        [DataMember]
        public int Order
        {
            get
            {
                return order;
            }
            set
            {
                this.order = value;
            }
        }

        [WritableValue]
        [ORMField]
        ActionDisplayType displayType;

        [PropertyClassification(new[] { "Action Classification" }, "Display Type", 3)]
        [DataMember]
        public ActionDisplayType DisplayType
        {
            get
            {
                return displayType;
            }
            set
            {
                displayType = value;
            }
        }

        [WritableValue]
        [ORMField]
        bool isDefaultGridAction;

        [PropertyClassification(new[] { "Action Classification" }, "Is Default Grid Action", 4)]
        [DataMember]
        public bool IsDefaultGridAction
        {
            get
            {
                return isDefaultGridAction;
            }
            set
            {
                isDefaultGridAction = value;
            }
        }

        [WritableValue]
        [ORMField]
        bool showLoadingIndicatorOutsideDialog;

        [PropertyClassification(new[] { "Action Classification" }, "Show Loading Indicator Outside Dialog", 5)]
        [DataMember]
        public bool ShowLoadingIndicatorOutsideDialog
        {
            get { return showLoadingIndicatorOutsideDialog; }
            set { showLoadingIndicatorOutsideDialog = value; }
        }
    }

    /// <summary>
    /// Registers a shared flow as a state transition; it adds only its own FlowId picker and
    /// default name to the base record.
    /// </summary>
    [ORMEntity]
    public class RegisterSharedTransitionFlow : AbstractRegisterSharedFlow
    {
        [PropertyClassification(0, "Flow", new string[] { "State Transition" })]
        [DataMember]
        [EmptyStringRule]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow }, typeof(SharedFolderStateTransitionFlow))]
        public string FlowId
        {
            get
            {
                return flowId;
            }
            set
            {
                this.flowId = value;

                // Only an empty EntityName is filled, so a flow named "Approve" gives "Run
                // Approve"; a null flow id, or a flow that does not load, leaves it as it is.
                if (string.IsNullOrEmpty(this.EntityName) && this.flowId != null)
                {
                    Flow f = FlowEngine.LoadFlowByID(this.flowId, false, true, false);
                    if (f != null)
                    {
                        this.EntityName = "Run " + f.Name;
                    }
                }
            }
        }
    }
}
