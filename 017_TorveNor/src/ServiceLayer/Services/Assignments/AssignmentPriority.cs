/*
 * Defines a storable priority record that assignments can refer to, keyed by its name and ranked
 * by an integer order that the priority operations in AssignmentService keep unique.
 */
namespace TorveNor.ServiceLayer.Services.Assignments
{
    using Data.ORMapper;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using ServiceLayer.Actions;
    using ServiceLayer.Utilities;
    using System.Runtime.Serialization;

    /// <summary>
    /// A named priority an assignment can carry; its name is its id, and PriorityOrder ranks it
    /// (0 is the most urgent).
    /// </summary>
    [Writable]
    [DataContract]
    public class AssignmentPriority : AbstractEntity
    {
        [WritableValue]
        [ORMPrimaryKeyField]
        private string priorityId;

        [WritableValue]
        [ORMField]
        private int priorityOrder;

        public AssignmentPriority()
        {
        }

        /// <summary>
        /// Uses the name both as the primary key and as EntityName, so lookups by key or by
        /// entity_name find the same record.
        /// </summary>
        public AssignmentPriority(string name, int order)
        {
            this.priorityId = name;
            this.EntityName = name;
            this.priorityOrder = order;
        }

        [DataMember]
        public int PriorityOrder
        {
            get
            {
                return this.priorityOrder;
            }

            set
            {
                this.priorityOrder = value;
            }
        }

        /// <summary>
        /// Priorities offer no entity actions, so the array is always empty whatever types are
        /// asked for.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[0];
        }
    }
}
