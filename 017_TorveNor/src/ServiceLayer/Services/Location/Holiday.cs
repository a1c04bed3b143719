/*
 * Defines a holiday entry kept in a folder and persisted through the ORM, carrying a key, a date
 * and the inherited name and description. The key and date live in private fields marked as ORM
 * and writable values, while the public properties expose them to data contract serialization and
 * the property editor. GetActions looks up the current account's effective permission on the
 * entity's folder and offers a single edit action only when that permission includes administrate
 * or edit rights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;
using System.Runtime.Serialization;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Actions.Common;

namespace TorveNor.ServiceLayer.Services.Location
{
    /// <summary>
    /// Configuration storage object for Holiday entity
    /// </summary>
    [ORMEntity()]
    [DataContract]
    [ValidationRules]
    [CategoryClassification(0, new string[] { "Holiday Information" })]
    [Exportable]
    [Writable]
    
    public class Holiday : AbstractFolderEntity
    {
        /// <summary>
        /// Holiday identifier
        /// </summary>
        [ORMPrimaryKeyField]
        [WritableValue]
        private String _holidayId;
        // Wraps the ORM primary key field and is hidden from the property editor, so users never
        // edit the key directly.
        [DataMember]
        [PropertyHidden]
        public String HolidayId
        {
            get { return _holidayId; }
            set { _holidayId = value; }
        }

        /// <summary>
        /// Holiday name
        /// </summary>
        [DataMember]
        [RequiredProperty("Entity Name is compulsory field")]
        [PropertyClassification(new string[] { "Holiday Information" }, "EntityName", 0)]
        public override string EntityName { get => base.EntityName; set => base.EntityName = value; }


        /// <summary>
        /// Holiday description
        /// </summary>
        [DataMember]
        [RichTextInputEditor]
        [PropertyClassification(new string[] { "Holiday Information" }, "EntityDescription", 1)]
        public override string EntityDescription { get => base.EntityDescription; set => base.EntityDescription = value; }



        // Shown third in the "Holiday Information" category, after name (order 0) and description
        // (order 1).
        [DataMember]
        [PropertyClassification(new string[] { "Holiday Information" }, "HolidayDate", 2)]
        public DateTime HolidayDate
        {
            get { return this._holidayDate; }
            set { _holidayDate = value; }
        }

        // Starts at DateUtilities.Now() when the object is constructed, so a new holiday defaults
        // to the current date and time.
        [ORMField]
        [WritableValue]
        private DateTime _holidayDate = DateUtilities.Now();


        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            Account account = userContext.GetAccount();
            // Stays None when the entity has no folder, so both flags below are false and no
            // action is offered.
            FolderPermission folderPermission = FolderPermission.None;
            if(this.EntityFolderID != null && !string.IsNullOrEmpty(this.EntityFolderID)) 
            {
                // The lookup runs under a new SystemUserContext, but the permission returned is
                // the one for the caller's account ID.
                folderPermission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), this.EntityFolderID, account.AccountID);
            }

            // Bitmask tests that are true only when every bit of the flag is set; for example, a
            // permission holding only CanEdit gives isCountryAdmin false and canWrite true, which
            // still yields the edit action.
            bool isCountryAdmin = (FolderPermission.CanAdministrate == (FolderPermission.CanAdministrate & folderPermission));
            bool canWrite = (FolderPermission.CanEdit == (FolderPermission.CanEdit & folderPermission));

                if (isCountryAdmin || canWrite)
                {
                    actions.Add(new EditEntityAction(typeof(Holiday), "Edit Holiday", "Edits a Holiday"));
                }
                
                // Returns an empty array, never null, when neither flag holds.
                return actions.ToArray();
        }
    }
}
