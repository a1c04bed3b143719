using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using NorbeTix.UI.Utilities;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// A state that folders of a defined type are expected to pass through. The states are kept in
    /// the type's configuration folder: the lowest Order is the state a new folder starts in, and
    /// each state may ask for an assignment (for the listed groups and accounts) when a folder
    /// gets its <see cref="FolderState"/> records. The state name is the entity name, so folder
    /// listings show the state by its name.
    /// </summary>
    [DataContract]
    [ORMEntity]
    public class ExpectedFolderState : AbstractFolderEntity
    {
        [ORMPrimaryKeyField]
        private string expectedFolderStateId;

        [ORMField("state_order")]
        private int order;

        [ORMField(typeof(ORMXmlSerializedFieldConverter))]
        private DesignerColor color;

        [ORMField]
        private bool closedState;

        [ORMField]
        private bool shouldCreateAssignment;

        [ORMField(typeof(StringArrayFieldConverter))]
        private string[] accountIds;

        [ORMField(typeof(StringArrayFieldConverter))]
        private string[] groupIds;

        [DataMember]
        [PropertyHidden]
        public string ExpectedFolderStateId
        {
            get { return expectedFolderStateId; }
            set { expectedFolderStateId = value; }
        }

        /// <summary>
        /// The state's name, stored as the entity name.
        /// </summary>
        [DataMember]
        [PropertyClassification(0, "State Name", "Expected State")]
        public string StateName
        {
            get { return EntityName; }
            set { EntityName = value; }
        }

        [DataMember]
        [PropertyClassification(1, "Order", "Expected State")]
        public int Order
        {
            get { return order; }
            set { order = value; }
        }

        /// <summary>
        /// The stored colour; null when none was picked, so callers can tell a chosen colour from
        /// a default one (see DesignerSettings.GetDefaultColor).
        /// </summary>
        [DataMember]
        [PropertyClassification(2, "Color", "Expected State")]
        public DesignerColor Color
        {
            get { return color; }
            set { color = value; }
        }

        /// <summary>
        /// A closed state ends the folder's life (e.g. "Completed" of a case); no assignment is
        /// created for it.
        /// </summary>
        [DataMember]
        [PropertyClassification(3, "Closed State", "Expected State")]
        public bool ClosedState
        {
            get { return closedState; }
            set { closedState = value; }
        }

        [DataMember]
        [PropertyClassification(4, "Create Assignment", "Assignment")]
        public bool ShouldCreateAssignment
        {
            get { return shouldCreateAssignment; }
            set { shouldCreateAssignment = value; }
        }

        /// <summary>
        /// Email addresses of the users the state's assignment goes to.
        /// </summary>
        [DataMember]
        [PropertyClassification(5, "Assign To Accounts", "Assignment")]
        public string[] AccountIds
        {
            get { return accountIds; }
            set { accountIds = value; }
        }

        /// <summary>
        /// Names of the groups the state's assignment goes to.
        /// </summary>
        [DataMember]
        [PropertyClassification(6, "Assign To Groups", "Assignment")]
        public string[] GroupIds
        {
            get { return groupIds; }
            set { groupIds = value; }
        }

        public ExpectedFolderState()
        {
        }

        /// <summary>
        /// The steps (flow registrations and shared action and transition flows) of the owning
        /// folder that are valid in this state.
        /// </summary>
        public IEnumerable<AbstractFolderEntity> GetSteps()
        {
            if (string.IsNullOrEmpty(this.EntityFolderID))
            {
                return new AbstractFolderEntity[0];
            }
            return FolderStateHelper.GetStateSteps(this.EntityFolderID, this.StateName);
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", StateName, Order);
        }
    }
}
