/*
 * Defines a folder entity holding a contact order preference: a required name, a numeric order and
 * a rich-text description. It also defines the behavior for the folder restricted to these
 * entities. That behavior admits only ContactOrderPreference objects and adds a create form whose
 * starting object is already bound to the folder. When the form is saved, its callback hands the
 * object to ContactOrderPreferenceService for storage. Each preference offers one edit action.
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
    [ORMEntity]
    [RestrictEntityFolder("CONTACT ORDER PREFERENCES FOLDER")]
    [ValidationRules]
    [Writable]
    [DataContract]
    [Exportable]
    public class ContactOrderPreference : AbstractFolderEntity
    {
        /// <summary>
        /// Primary key; hidden from the property editor by the attribute on its property.
        /// </summary>
        [ORMPrimaryKeyField]
        [WritableValue]
        private string contactOrderPreferenceID;

        [PropertyHidden]
        [DataMember]
        public string ContactOrderPreferenceID
        {
            get
            {
                return this.contactOrderPreferenceID;
            }
            set
            {
                this.contactOrderPreferenceID = value;
            }
        }

        [PropertyClassification(0, "Name", new string[] { "Preference Order Info" })]
        [RequiredProperty("Name is required field")]
        [DataMember]
        public override string EntityName { get => base.EntityName; set => base.EntityName = value; }

        [ORMField]
        [WritableValue]
        private int preferenceOrder;
        /// <summary>
        /// This validation rule takes 0 as its bound, whereas ContactPriority's order uses -1 with
        /// a message saying it cannot be less than 0.
        /// </summary>
        [PropertyClassification(1, "Preference Order", new string[] { "Preference Order Info" })]
        [NumberAboveRule(0)]
        [DataMember]
        public int PreferenceOrder
        {
            get
            {
                return this.preferenceOrder;
            }
            set
            {
                this.preferenceOrder = value;
            }
        }

        [PropertyClassification(2, "Description", new string[] { "Preference Order Info" })]
        [RichTextInputEditor]
        [DataMember]
        public override string EntityDescription { get => base.EntityDescription; set => base.EntityDescription = value; }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            
            // Built without consulting the user context or the requested action types, so every
            // caller gets the same single edit action.
            List<BaseActionType> actions = new List<BaseActionType>()
            {
                 new EditEntityAction(typeof(ContactOrderPreference), "Edit", "Edits a Contact Order Preference")
            };
            
            return actions.ToArray();
        }
    }

    public class ContactOrderPreferencesFolderBehavior : SystemFolderBehavior
    {
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            return folderEntity is ContactOrderPreference;
        }

        public override BaseActionType[] GetFolderActions(TorveNor.ServiceLayer.Services.Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // A null result from the base behavior becomes an empty list, so the create action
            // below is always appended after whatever the base proposes.
            List<BaseActionType> proposed = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]);

            // The prototype's EntityFolderID is set to this folder, so a saved preference belongs
            // to it. AddContactOrderPreference is the callback run with the edited object.
            proposed.Add(new EditObjectAction(typeof(ContactOrderPreference), "Create Contact Order Preference", "Creates Contact Order Preference", null, "Contact Order Preference", new ContactOrderPreference { EntityFolderID = folder.FolderID }, AddContactOrderPreference)
            {
                // Only a SAVE button is named; CancelActionName is set to null.
                OkActionName = "SAVE",
                CancelActionName = null
            });

            return proposed.ToArray();

        }
        private void AddContactOrderPreference(AbstractUserContext usercontext, object obj)
        {
            // A null object passes the cast and is skipped by the check below. An object of any
            // other type makes the cast throw InvalidCastException.
            ContactOrderPreference contactOrderPreference = (ContactOrderPreference)obj;
            if (contactOrderPreference != null)
            {
                ContactOrderPreferenceService.Instance.Save(usercontext, contactOrderPreference);
            }

        }
    }
}
