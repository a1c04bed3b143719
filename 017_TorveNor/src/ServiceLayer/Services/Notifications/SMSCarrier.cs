/*
 * Stores an SMS carrier as a folder entity in the sms_carrier table, holding a display name and an
 * email suffix, and offers an edit action only to accounts that can administrate the carrier's
 * folder.
 */
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    [RestrictEntityFolder("SMS CARRIERS FOLDER")]
    [DataContract]
    [ORMEntity(tableName: "sms_carrier", OldName = "entity_smscarrier")]
    [Exportable]
    [Writable]
    public class SMSCarrier : AbstractFolderEntity
    {
        /// <summary>
        /// Primary key; the name-and-suffix constructor leaves it unset.
        /// </summary>
        [WritableValue]
        [ORMPrimaryKeyField]
        string? carrierID;

        /// <summary>
        /// Stored as a plain field alongside the name; the EmailSuffix property marks it required
        /// in the editor.
        /// </summary>
        [WritableValue]
        [ORMField]
        string? emailSuffix;

        public SMSCarrier()
        {
        }

        public SMSCarrier(string name, string emailSuffix) : base()
        {
            EntityName = name;
            this.emailSuffix = emailSuffix;
        }

        [PropertyHidden]
        [DataMember]
        public string? CarrierId
        {
            get { return carrierID; }
            set { carrierID = value; }
        }

        /// <summary>
        /// Overridden only to attach the required-field and classification attributes; the value
        /// itself stays in the base class.
        /// </summary>
        [PropertyClassification(new string[] { "Carrier Information" }, "Name", 0)]
        [RequiredProperty("Name is required")]
        public override string? EntityName
        {
            get
            {
                return base.EntityName;
            }
            set
            {
                base.EntityName = value;
            }
        }

        /// <summary>
        /// Hidden from the property editor; reads and writes pass straight through to the base
        /// class.
        /// </summary>
        [PropertyHidden]
        public override string? EntityDescription
        {
            get
            {
                return base.EntityDescription;
            }
            set
            {
                base.EntityDescription = value;
            }
        }

        [PropertyClassification(new string[] { "Carrier Information" }, "Email Suffix", 1)]
        [RequiredProperty("Email suffix is required")]
        public string? EmailSuffix
        {
            get { return emailSuffix; }
            set { emailSuffix = value; }
        }

        /// <summary>
        /// An empty folder ID or missing CanAdministrate permission yields an empty array;
        /// otherwise the single action returned is an edit of the SMSCarrier type.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            if (!string.IsNullOrEmpty(EntityFolderID) && FolderPermissionHelper.VerifyAccountPermission(EntityFolderID!,
                userContext.GetAccount(), Folder.FolderPermission.CanAdministrate))
            {
                return new BaseActionType[]
                {
                    new Actions.Common.EditEntityAction(typeof(SMSCarrier), "Edit", "Edits a SMS Carrier")
                };
            }
            else
            {
                return new BaseActionType[0];
            }
        }
    }
}
