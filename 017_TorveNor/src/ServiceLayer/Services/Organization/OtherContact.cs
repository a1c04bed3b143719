/*
 * Holds one "other" contact entry for an owner: a type ID pointing at an OtherContactType record,
 * an account string and a password, with attributes that drive persistence, serialization and the
 * property editor. Assigning OtherContactTypeId immediately looks up the type through the ORM and
 * updates RequiresPassword, which raises PropertyChanged for both RequiresPassword and Password so
 * the editor can show or hide the password field. The type's display name is resolved through
 * OtherContactTypeService on first read and then cached. The Edit and Delete actions route through
 * OtherContactService and then broadcast a ContactInfoChangedEventID client event carrying the
 * contact's ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Organization
{
    [DataContract]
    [ORMEntity]
    [Writable]
    [CategoryClassification(0, "Other Contact Information")]
    [CategoryClassification(1, "Contact Information")]
    [ValidationRules]
    [Exportable]
    public class OtherContact : AbstractContactEntity, IPlatformEntity
    {
        public OtherContact() { }

        [ORMPrimaryKeyField]
        [WritableValue]
        private string otherContactId;
        [DataMember]
        [PropertyHidden(false)]
        public string OtherContactId { get { return otherContactId; } set { otherContactId = value; } }

        [ORMField(typeof(KeyFieldConverter))]
        [WritableValue]
        private string otherContactTypeId;
        /// <summary>
        /// The setter calls SetRequiresPassword on every assignment, including assignment of the
        /// same ID, so each set costs one ORM fetch of the type.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Other Contact Information" }, "Other Contact Type", 0)]
        [RequiredProperty("Other Contact Type is required")]
        [EntityPickerEditor("TorveNor.ServiceLayer.Services.Organization.OtherContactType", null, "OTHER CONTACT TYPE FOLDER", "Other Contact Type", true, false, true, PickerActions.Default)]
        public string OtherContactTypeId { get { return otherContactTypeId; } set { otherContactTypeId = value; this.SetRequiresPassword(); } }

        /// <summary>
        /// Cache for the type's display name, filled lazily by the getter below.
        /// </summary>
        private string otherContactTypeName;
        [DataMember]
        [PropertyHidden(false)]
        [ExcludeInDescription]
        public string OtherContactTypeName { get {
            // A null or empty cache triggers a lookup; when the type cannot be found the lookup
            // returns null, so the cache stays empty and every later read queries again.
            if(string.IsNullOrEmpty(otherContactTypeName))
            {
                otherContactTypeName = this.GetOtherContactTypeName(this.OtherContactTypeId);
            }
            return otherContactTypeName;
        } set { otherContactTypeName = value; } }


        [ORMField()]
        [WritableValue]
        private string account;
        [DataMember]
        [PropertyClassification(new string[] { "Other Contact Information" }, "Account", 1)]
        [RequiredProperty("Account is required")]
        public string Account { get { return account; } set { account = value; } }

        /// <summary>
        /// Column that holds the password as written, with no converter.
        /// </summary>
        [WritableValue]
        [ORMField()]
        private string password;

        /// <summary>
        /// Same secret stored through EncryptedConverter; the Password property reads and writes
        /// this field.
        /// </summary>
        [WritableValue]
        [ORMField(typeof(EncryptedConverter))]
        private string encryptedPassword;

        [DataMember]
        [PropertyClassification(new string[] { "Other Contact Information" }, "Password", 2)]
        [PropertyHiddenByValue("RequiresPassword", false, true)]
        [PasswordText()]
        public string Password { get {
            // Falls back to the plain column only when the converted one is null, and copies it
            // across. For example, with password "abc" and encryptedPassword null, the first read
            // sets encryptedPassword to "abc" and returns it.
            if(encryptedPassword == null)
            {
                encryptedPassword = password;
            }
            return encryptedPassword;
        } set { encryptedPassword = value; } }

        /// <summary>
        /// Used only when the type ID is empty or names no existing type.
        /// </summary>
        private bool requiresPassword = false;

        [PropertyHidden(false)]
        public bool RequiresPassword
        {
            get
            {
                // Each read queries OtherContactTypeService under a SystemUserContext, so a stored
                // type's flag always overrides the local field.
                if (!String.IsNullOrEmpty(this.OtherContactTypeId))
                {
                    OtherContactType type = OtherContactTypeService.Instance.GetByID(new SystemUserContext(), this.OtherContactTypeId);
                    if (type != null)
                    {
                        return type.RequiresPassword;
                    }
                }
                
                return requiresPassword;
            }
            set
            {
                this.requiresPassword = value;
                // Password is raised as well because its PropertyHiddenByValue rule depends on
                // RequiresPassword.
                this.OnPropertyChanged("RequiresPassword");
                this.OnPropertyChanged("Password");
            }
        }

        /// <summary>
        /// Goes straight to the ORM rather than the service; an empty ID or a missing type both
        /// yield false.
        /// </summary>
        private void SetRequiresPassword()
        {
            ORM<OtherContactType> orm = new ORM<OtherContactType>();
            if(String.IsNullOrEmpty(this.otherContactTypeId))
            {
                this.RequiresPassword = false;
                return;
            }
            var contactType = orm.Fetch(this.otherContactTypeId);

            if(contactType != null)
            {
                this.RequiresPassword = contactType.RequiresPassword;
                return;
            } 

            this.RequiresPassword = false;
        }

        /// <summary>
        /// Returns the type's EntityName, or null for a null or empty ID or an unknown type.
        /// </summary>
        private string GetOtherContactTypeName(string otherContactTypeID)
        {
            if(!string.IsNullOrEmpty(otherContactTypeID))
            {
                OtherContactType contactType = OtherContactTypeService.Instance.GetByID(new SystemUserContext(), otherContactTypeID);
                if(contactType != null)
                {
                    return contactType.EntityName;
                }
            }
            return null;
        }

        /// <summary>
        /// The getter always returns Other, and the setter discards assigned values.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public override ContactInfoType ContactInfoType { get {  return ContactInfoType.Other; } set { } }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises only when a handler is attached; RequiresPassword is the only caller shown.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if(this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        #region IPlatformEntity implementation
        public string GetEntityShortName()
        {
            return StringUtils.SplitCamelCaseString(this.GetType().Name, false);
        }

        public string GetEntityDescription()
        {
            return "Other Contact";
        }

        /// <summary>
        /// Builds an Edit action that saves through UpdateOtherContact, labels its OK button SAVE
        /// and leaves the cancel label null, plus a Delete action that asks for yes/no confirmation
        /// before calling DeleteOtherContact.
        /// </summary>
        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            var actions = new List<BaseActionType>
            {
                new EditObjectAction(typeof (OtherContact), "Edit", "Edits the other contact", null, "Edit Other Contact",this, UpdateOtherContact)
                {
                      OkActionName = "SAVE",
                      CancelActionName = null
                },
                new YesNoAction("Delete", "Deletes a other contact", new InvokeServiceMethod(DeleteOtherContact), "Delete Other Contact",
                "Are you sure you want to delete this?")
            };


            return actions.ToArray();
        }
        #endregion

        #region Action delegates

        /// <summary>
        /// Passes a null owner to the service, so an existing row is overwritten by the edited
        /// object; the client event is sent after the save returns.
        /// </summary>
        private void UpdateOtherContact(AbstractUserContext userContext, object editObj)
        {
            OtherContact otherContact = (OtherContact)editObj;
            OtherContactService.Instance.UpdateOtherContact(userContext, otherContact, null);
            ClientEventsService.SendEvent("ContactInfoChangedEventID", new OtherContactChangedEvent() { OtherContactID = otherContact.OtherContactId });
        }

        /// <summary>
        /// The contact is re-read by ID before deletion; if no row matches, the service's null
        /// check throws before any event is sent.
        /// </summary>
        private void DeleteOtherContact(AbstractUserContext userContext, string id)
        {
            OtherContact contact = OtherContactService.Instance.GetByID(userContext, id);
            OtherContactService.Instance.DeleteOtherContact(userContext, contact);
            ClientEventsService.SendEvent("ContactInfoChangedEventID", new OtherContactChangedEvent() { OtherContactID = contact.OtherContactId });
        }

        public override string ToString()
        {
            // Lists and pickers show the account string, or an empty string when it is null.
            return Account ?? "";
        }
        #endregion
    }
}
