/*
 * Defines the contact priority folder entity, stored in the "contact_priority" table with a name,
 * description, numeric order and a color string. It also defines the behavior of the folder
 * restricted to these entities. The folder behavior admits only ContactPriority objects and
 * appends a primary "Create Contact Priority" add action to whatever actions its base class
 * proposes. Each priority offers a single edit action to any caller, and its order and color are
 * plain values with no links to other entities.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation.Rules;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Organization
{
    [ORMEntity("contact_priority")]
    [DataContract]
    [Writable]
    [Exportable]
    [CategoryClassification(0, new string[] { "Priority Info" })]
    [RestrictEntityFolder("CONTACT TYPE PRIORITIES FOLDER")]
    public class ContactPriority : AbstractFolderEntity
    {
        /// <summary>
        /// Primary Key
        /// </summary>
        [ORMPrimaryKeyField]
        [WritableValue]
        private string id;

        [PropertyHidden]
        [DataMember]
        public string ID
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        [PropertyClassification(0, "Name", new string[] { "Priority Info" })]
        [RequiredProperty("Name is required field")]
        [DataMember]
        public override string EntityName { get => base.EntityName; set => base.EntityName = value; }

        [PropertyClassification(1, "Description", new string[] { "Priority Info" })]
        [RichTextInputEditor]
        [DataMember]
        public override string EntityDescription { get => base.EntityDescription; set => base.EntityDescription = value; }

        // An int field, so a newly built priority starts at 0 until a value is set.
        [WritableValue]
        [ORMField]
        private int priorityOrder;
        // Required and checked by a rule given -1 as its bound, paired with a message saying the
        // order cannot be less than 0.
        [PropertyClassification(2, "Order", new string[] { "Priority Info" })]
        [RequiredProperty("Order is required field")]
        [NumberAboveRule(-1, "Order cannot be less than 0")]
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

        // Kept as free text; no format is checked here.
        [ORMField]
        [WritableValue]
        private string color;
        [PropertyClassification(3, "Color", new string[] { "Priority Info" })]
        [DataMember]
        public string Color
        {
            get
            {
                return this.color;
            }
            set
            {
                this.color = value;
            }
        }

        public override TorveNor.ServiceLayer.Actions.BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {

            // Built without reference to the user context or requested types, so the edit action
            // is always the only one returned.
            List<TorveNor.ServiceLayer.Actions.BaseActionType> actions = new List<TorveNor.ServiceLayer.Actions.BaseActionType>() {
                    new EditEntityAction(typeof(ContactPriority), "Edit", "Edits a Contact Priority") };

            return actions.ToArray();
        }
    }

    public class ContactPrioritiesFolderBehavior : SystemFolderBehavior
    {
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            return folderEntity is ContactPriority;
        }

        public override BaseActionType[] GetFolderActions(TorveNor.ServiceLayer.Services.Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // The base actions come first, or an empty list when the base returns null, and the
            // collection initializer then appends the add action. This behavior uses
            // AddEntityAction directly instead of an edit form with a save callback.
            return new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0])
           {
                new AddEntityAction(typeof(ContactPriority), "Create Contact Priority", "Creates Contact Priority","Contact Priority")
                { DisplayType = ActionDisplayType.Primary }
            }.ToArray();

        }
    }
}
