/*
 * Defines a case entity type for the designer. CaseDataStructure holds the case ID prefix
 * settings. After a save, it makes sure a cases folder exists for its data type and that its
 * extension folder has starting workflow states. On load it converts older state formats into
 * stored ExpectedFolderState entities. A legacy caseStateData blob is unpacked through
 * CaseStateHolder in AfterRead. A CaseState array found under "CaseStates" in Read is kept in
 * oldCaseStates until ReadComplete stores it. CaseState is that older state shape, ordered by
 * Order.
 */
using NorbeTix.UI.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.Design.DataStructure
{
    [ORMEntity]
    [Writable]
    [Exportable]
    [CategoryClassification(1, "Case Setup")]
    public class CaseDataStructure : FolderExtensionDataStructure, IWritable, IReadComplete, IExportable
    {
        /// <summary>
        /// Legacy serialized CaseStateHolder. AfterRead turns it into ExpectedFolderState entities
        /// and then sets it to null.
        /// </summary>
        [ORMField]
        private byte[] caseStateData;
        [ORMField]
        private string casePrefix = "C";
        [ORMField]
        private int casePrefixLength = 6;
        [ORMField]
        private bool changeCaseStateAction = true;

        /// <summary>
        /// Set only by Read when "CaseStates" holds the older CaseState[] form, and consumed by
        /// ReadComplete. It is not an ORM field, so it exists only on the current instance.
        /// </summary>
        private CaseState[] oldCaseStates;

        /// <summary>
        /// New case types start with the add, add-document and add-comment actions switched on.
        /// </summary>
        public CaseDataStructure()
        {
            ShowAddAction = true;
            AddDocumentAction = true;
            AddCommentAction = true;
            AddSubCategoryName = "Case";
        }

        [PropertyHidden]
        public override bool CanBeBaseType { get; set; }

        [PropertyHidden]
        public override Type DefaultSuperClass => typeof(AbstractDefinedCase);

        [PropertyHidden] 
        public override String FolderBehaviorBaseType => typeof(AbstractBaseCaseFolderBehavior).FullName;

        public override string TreeName => "Case Entity";

        internal override void CreateExtensionFolder(bool store = true)
        {
            base.CreateExtensionFolder(store);
        }

        [DataMember]
        [WritableValue]
        [PropertyClassification(10, "Case ID Prefix", new []{"Case Setup"})]
        public string CasePrefix
        {
            get => casePrefix;
            set { casePrefix = value; }
        }

        [DataMember]
        [WritableValue]
        [PropertyClassification(10, "Case ID Prefix Length", new[] { "Case Setup" })]
        public int CasePrefixLength
        {
            get
            {
                // A stored 0 counts as unset. A record saved with 0 returns 6, and the field
                // itself becomes 6. Negative values are returned as stored.
                if (casePrefixLength == 0)
                {
                    casePrefixLength = 6;
                }
                return casePrefixLength;
            }
            set
            {
                casePrefixLength = value;
            }
        }


        /// <summary>
        /// Case types can never be set by the user; the setter accepts any value and ignores it.
        /// </summary>
        [PropertyHidden]
        public override bool CanBeSetByUser { get { return false; } set { } }

        [PropertyClassification(new[] { "Actions" }, "Show Change State Action", 99)]
        [DataMember]
        public bool ChangeCaseStateAction
        {
            get => changeCaseStateAction;
            set => changeCaseStateAction = value;
        }

        public override void AfterSave()
        {
            base.AfterSave();
            // The cases folder is created only when GetFolderForCaseType finds none, so repeated
            // saves do not add more folders. It sits under CASES_FOLDER_ID and takes the type name
            // through SplitCamelCaseString with "s" appended. It links back through
            // CasesFolderBehaviorData.DataTypeName, and clients get a folder-changed message after
            // the store.
            if (CasesFolderBehavior.GetFolderForCaseType(this.DataTypeFullName) == null)
            {
                Folder action = new Folder();
                action.FolderBehaviorType = typeof(CasesFolderBehavior).FullName;
                action.EntityName = StringUtils.SplitCamelCaseString(DataTypeName, false) + "s";
                action.EntityFolderID = ServiceLayer.Constants.CASES_FOLDER_ID;
                CasesFolderBehaviorData CaseFolderBehaviorData = new CasesFolderBehaviorData();
                CaseFolderBehaviorData.DataTypeName = this.DataTypeFullName;
                action.ExtensionData = CaseFolderBehaviorData;
                action.Store();
                ClientEventsService.SendFolderChangedMessage(ServiceLayer.Constants.CASES_FOLDER_ID);
            }
            // Default states are skipped during import sessions and deep copies. They are also
            // skipped whenever the extension folder already holds an ExpectedFolderState, so
            // existing or brought-along states are not doubled.
            if (!ObjectsImporter.IsInImportSession && !FlowUtilitiesCore.IsInDeepCopyProcess.Value)
            {
                var existing = Folder.GetEntitiesInFolder<ExpectedFolderState>(this.ExtensionFolderId);
                if(existing == null || existing.Length == 0)
                {
                    // Seeds two states in this type's extension folder: Started (Order 1, open)
                    // and Completed (Order 2, ClosedState true).
                    ExpectedFolderState startedState = new ExpectedFolderState();
                    startedState.StateName = "Started";
                    startedState.Order = 1;
                    startedState.EntityFolderID = this.ExtensionFolderId;

                    ExpectedFolderState completedState = new ExpectedFolderState();
                    completedState.StateName = "Completed";
                    completedState.Order = 2;
                    completedState.EntityFolderID = this.ExtensionFolderId;
                    completedState.ClosedState = true;

                    startedState.Store();
                    completedState.Store();
                }     
            }
        }

        public override void OnEntityCreated(string entityId)
        {
            base.OnEntityCreated(entityId);
            // Opens the new entity's folder in "Case View" only when an entity ID came back; a
            // null or empty ID skips navigation.
            if (!String.IsNullOrEmpty(entityId))
            {
                NavigateCurrentSession.NavigateToFolder(entityId, "Case View");
            }
        }

        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            
            // The value may be in the current ExpectedFolderState[] form or the older CaseState[]
            // form. The first read is only an attempt. When it throws, the value is read again as
            // CaseState[] and held until ReadComplete.
            if (stream.ContainsValue("CaseStates"))
            {
                try
                {
                    stream.GetValue<ExpectedFolderState[]>("CaseStates");
                }
                catch
                {
                    oldCaseStates = stream.GetValue<CaseState[]>("CaseStates");
                }
                
            }
        }

        public void ReadComplete()
        {
            // For each old CaseState, stores one ExpectedFolderState with the same order, color,
            // assignees, closed flag and name, placed in this type's extension folder. A null or
            // empty array does nothing.
            if(oldCaseStates != null && oldCaseStates.Any())
            {
                foreach(var caseState in oldCaseStates)
                {
                    ExpectedFolderState newState = new ExpectedFolderState();
                    newState.Order = caseState.Order;
                    newState.Color = caseState.Color;
                    newState.AccountIds = caseState.AccountIds;
                    newState.GroupIds = caseState.GroupIds;
                    newState.ClosedState = caseState.ClosedState;
                    newState.StateName = caseState.StateName;
                    newState.EntityFolderID = this.ExtensionFolderId;
                    newState.Store();
                }
            }
        }

        public override void AfterRead()
        {
            base.AfterRead();
            // WritableHelper.Read with ForceUpdate rebuilds the CaseStateHolder. Each of its
            // States becomes a stored ExpectedFolderState in the extension folder.
            if (caseStateData != null)
            {
                var oldHolder = WritableHelper.Read<CaseStateHolder>(caseStateData, ReferenceUpdatePolicy.ForceUpdate);

                if (oldHolder != null)
                {
                    foreach(var state in oldHolder.States)
                    {
                        ExpectedFolderState newState = new ExpectedFolderState();
                        newState.StateName = state.StateName;
                        newState.AccountIds = state.AccountIds;
                        newState.GroupIds = state.GroupIds;
                        newState.ClosedState = state.ClosedState;
                        newState.Color = state.Color;
                        newState.Order = state.Order;
                        newState.EntityFolderID = this.ExtensionFolderId;
                        newState.Store();
                    }
                }
                // Cleared even when the holder reads back null, so this instance never converts
                // the same blob twice.
                caseStateData = null;
            }
        }
    }

    /// <summary>
    /// Writable wrapper around the legacy case-state array; AfterRead uses it as the target type
    /// when unpacking caseStateData.
    /// </summary>
    [Writable]
    public class CaseStateHolder
    {
        public CaseStateHolder()
        { }

        public CaseStateHolder(CaseState[] states)
        {
            this.states = states;
        }

        [WritableValue]
        private CaseState[] states;
        public CaseState[] States
        {
            get
            {
                return states;
            }
            set
            {
                states = value;
            }
        }
    }

    /// <summary>
    /// Older per-state settings for a case workflow. AfterRead and ReadComplete copy each of its
    /// fields into an ExpectedFolderState.
    /// </summary>
    [DataContract]
    [Writable]
    [ValidationRules]
    public class CaseState : IComparable<CaseState>
    {
        [WritableValue]
        private int order;

        [WritableValue]
        private string stateName;

        [WritableValue]
        private DesignerColor color;

        [WritableValue]
        private string[] accountIds;

        [WritableValue]
        private string[] groupIds;

        [WritableValue]
        private bool closedState;

        [DataMember]
        [PropertyClassification(0, "State Name", new[] { "Case State" })]
        public string StateName
        {
            get { return stateName; }
            set
            {
                stateName = value;
            }
        }

        [DataMember]
        [PropertyClassification(1, "Order", new[] { "Case State" })]
        public int Order
        {
            get { return order; }
            set
            {
                order = value;
            }
        }

        [DataMember]
        [PropertyClassification(2, "Color", new[] { "Case State" })]
        public DesignerColor Color
        {
            get { return color; }
            set
            {
                color = value;
            }
        }

        [DataMember]
        [PropertyClassification(3, "Closed State", new[] { "Case State" })]
        public bool ClosedState
        {
            get { return closedState; }
            set
            {
                closedState = value;
            }
        }

        [DataMember]
        [BooleanPropertyHidden("ClosedState")]
        [PropertyClassification(4, "Assign To Accounts", new[] { "Case State" })]
        [SelectAccountsEditor(ArrayEditorType.Links)]
        public string[] AccountIds
        {
            get { return accountIds; }
            set
            {
                accountIds = value;
            }
        }

        [DataMember]
        [BooleanPropertyHidden("ClosedState")]
        [PropertyClassification(5, "Assign To Groups", new[] { "Case State" })]
        [SelectGroupsEditor(ArrayEditorType.Links)]
        public string[] GroupIds
        {
            get { return groupIds; }
            set
            {
                groupIds = value;
            }
        }
        /// <summary>
        /// Sorts by Order alone: Order 1 comes before Order 2, and equal orders compare as 0
        /// whatever the names are.
        /// </summary>
        public int CompareTo(CaseState other)
        {
            return Order.CompareTo(other.Order);
        }

        /// <summary>
        /// Example: Order 2 with no name gives "2: Undefined".
        /// </summary>
        public override string ToString()
        {
            return Order.ToString() + ": " + (StateName ?? "Undefined");
        }
    }
}
