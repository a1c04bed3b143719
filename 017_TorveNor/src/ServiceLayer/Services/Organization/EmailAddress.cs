/*
 * Represents one email address of a contact owner as an ORM-mapped, serializable, exportable
 * entity stored in the email_address table. Besides holding the ID, the address text and the
 * primary flag, it checks the address against a pattern and takes the top contact priority when
 * marked primary. It also offers Edit and Delete actions. Their callbacks call EmailAddressService
 * and then raise a ContactInfoChangedEventID client event.
 */
using TorveNor.Data.ORMapper;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Utilities;
using System.Dynamic;
using System.Data.SqlTypes;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Organization
{
    [DataContract]
    
    [ORMEntity("email_address", OldName="entity_email_address")]
    [Writable]

    [CategoryClassification((int) OrganizationSettingsCategories.EmailAddressInformation, new string[] { "Email Address Information" })]
    [CategoryClassification((int)OrganizationSettingsCategories.ContactInformation, new string[] { "Contact Information" })]
    [Exportable]
    public class EmailAddress : AbstractContactEntity, IPlatformEntity
    {
        // Primary key. When it is null or empty, EmailAddressService.UpdateEmailAddress treats the
        // object as new and adds it rather than saving over an existing row.
        [ORMPrimaryKeyField]
        [WritableValue]
        string emailID;

        [ORMField("email_address")]
        [WritableValue]
        string emailAddress;

        [ORMField("is_primary")]
        [WritableValue]
        bool isPrimary;

        public EmailAddress()
        {
        }

        [DataMember]
        [PropertyHidden(false)]
        public string EmailId
        {
            get { return emailID; }
            set { emailID = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Email Address Information" }, "Email Address", 0)]
        [RequiredProperty("Email Address is required")]
        public string Address
        {
            get { return emailAddress; }
            set { emailAddress = value; }
        }
        
        [DataMember]
        [PropertyClassification(new string[] { "Email Address Information" }, "Preferred Email Address", 2)]
        public bool IsPrimary
        {
            get
            {
                return isPrimary;
            }
            // The field is assigned before SetHighestContactPriority runs because that method
            // reads IsPrimary. Setting false leaves ContactPriorityID as it was.
            set
            {
                isPrimary = value;
                SetHighestContactPriority();
            }
        }

        // Adds a Fatal issue on Address to the base issues when a non-empty address fails the
        // pattern. Null or empty addresses, the guest account constant and the literal SYSTEM are
        // never reported here.
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetValidationIssues());

            string emailRegex = @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$";
            
            if (!string.IsNullOrEmpty(this.Address) && this.Address != Constants.GUEST_ACCOUNT_EMAIL && this.Address != "SYSTEM" && !Regex.IsMatch(this.Address, emailRegex))
            {
                issues.Add(new ValidationIssue(this, "Email is not valid!", "Email is not valid!", BreakLevel.Fatal, "Address"));
            }
            return issues.ToArray();
        }

        public override string ToString()
        {
            return Address;
        }

        #region IEntityActionProviderStatic Members

        public string GetEntityShortName()
        {
            return StringUtils.SplitCamelCaseString(GetType().Name, false);
        }

        public string GetEntityDescription()
        {
            return null;
        }

        // Ignores both arguments and always returns the same two actions, bound to this instance's
        // private callbacks.
        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new List<BaseActionType>
            {
                (new EditObjectAction(typeof(EmailAddress), "Edit", "Edits an email address", null, "Edit Email Address", FetchEmailAddress, UpdateEmailAddress)
                {
                    OkActionName = "SAVE",
                    CancelActionName = null
                }),
                (
                    new YesNoAction("Delete", "Deletes an email address", DeleteEmailAddress, "Delete Email Address", "Are you sure you want to delete this?")
                )
            }.ToArray();
        }


        // Reloads the stored record by this object's EmailId under a SystemUserContext, not the
        // caller's context.
        private EmailAddress FetchEmailAddress()
        {
            return EmailAddressService.Instance.GetByID(new SystemUserContext(), EmailId);
        }

        // Passes a null owner. A record whose EmailId is empty or not found therefore reaches
        // AddEmailAddress's owner check and throws LoggedException before any event is sent.
        private void UpdateEmailAddress(AbstractUserContext userContext, object emailAddressData)
        {
            EmailAddress eMailAddress = (EmailAddress)emailAddressData;
            EmailAddressService.Instance.UpdateEmailAddress(userContext, eMailAddress, null);
            
            //Inform client
            EmailAddressChangedEvent evArgs = new EmailAddressChangedEvent()
            {
                EmailAddressID = eMailAddress.EmailId
            };
            ClientEventsService.SendEvent("ContactInfoChangedEventID", evArgs);
        }

        // If the ID finds no record, GetByID returns null and DeleteEmailAddress throws
        // ArgumentNullException, so no event is sent. Update and delete raise the same
        // ContactInfoChangedEventID event.
        private void DeleteEmailAddress(AbstractUserContext userContext, string id)
        {
            EmailAddress eMailAddress = EmailAddressService.Instance.GetByID(userContext, id);
            EmailAddressService.Instance.DeleteEmailAddress(userContext, eMailAddress);
            // Inform client the list of contacts has changed.
            EmailAddressChangedEvent emailAddressChangeEvent = new EmailAddressChangedEvent()
            {
                EmailAddressID = eMailAddress.EmailId
            };
            ClientEventsService.SendEvent("ContactInfoChangedEventID", emailAddressChangeEvent);
        }

        // The priority lookup runs under a SystemUserContext because the property setter has no
        // caller context to pass along.
        private void SetHighestContactPriority()
        {
            if (this.IsPrimary)
            {
                this.ContactPriorityID = ContactPriorityService.Instance.GetHighestContactPriorityID(new SystemUserContext());
            }
        }
        #endregion

        // The setter discards its value, so reading always yields ContactInfoType.EmailAddress
        // whatever was assigned.
        [DataMember]
        [PropertyHidden]
        public override ContactInfoType ContactInfoType
        {
            get
            {
                return ContactInfoType.EmailAddress;
            }
            set
            {

            }
        }

    }
}
