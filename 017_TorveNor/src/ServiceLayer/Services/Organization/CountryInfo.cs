/*
 * Defines the country folder entity, with an ID, a required name, a code and a rich-text
 * description. It also defines the folder behavior for these entities. That behavior admits only
 * CountryInfo objects. When the current account has add rights on the folder, it offers a create
 * form seeded with a CountryInfo bound to that folder, and the form's callback saves through
 * CountryInfoService. Country names from the cache feed the dropdowns in ContactInfoSettings and
 * CountyInfo, which store or match them by name.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Organization
{
    [DataContract]
    [ORMEntity]
    [Writable]
    [ValidationRules]
    [Exportable]
    public class CountryInfo : AbstractFolderEntity
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        private string countryID;
        [PropertyHidden(false)]
        [DataMember]
        public string CountryID
        {
            get => countryID;
            set => countryID = value;
        }

        [PropertyClassification(new[] { "Country Info" }, "Name", 0)]
        [RequiredProperty("Name field cannot be empty")]
        [DataMember]
        public override string EntityName { get => base.EntityName; set => base.EntityName = value; }

        [ORMField]
        [WritableValue]
        private string countryCode;

        /// <summary>
        /// Stored as free text with no validation attribute, so the code is neither required nor
        /// checked for format.
        /// </summary>
        [PropertyClassification(new[] { "Country Info" }, "Code", 1)]
        [DataMember]
        public string CountryCode
        {
            get => countryCode;
            set => countryCode = value;
        }

        [PropertyClassification(new[] { "Country Info" }, "Description", 2)]
        [RichTextInputEditor]
        [DataMember]
        public override string EntityDescription { get => base.EntityDescription; set => base.EntityDescription = value; }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {

            // The same single edit action is returned whatever the user or requested types.
            List<BaseActionType> actions = new List<BaseActionType>() {
                    new EditEntityAction(typeof(CountryInfo), "Edit", "Edits a Country Info") };

            return actions.ToArray();
        }
    }

    public class CountryInfoFolderBehavior : SystemFolderBehavior
    {
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            return folderEntity is CountryInfo;
        }

        public override BaseActionType[] GetFolderActions(TorveNor.ServiceLayer.Services.Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> proposed = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]);

            // The permission is evaluated under a SystemUserContext for the account taken from
            // UserContextHolder.GetCurrent(), not from a parameter. The create action is added
            // only when every CanAdd bit is set; otherwise only the base actions are returned.
            if ((FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID, UserContextHolder.GetCurrent().GetAccount().AccountID) & FolderPermission.CanAdd)
                == FolderPermission.CanAdd)
            {
                proposed.Add(new EditObjectAction(typeof(CountryInfo), "Create Country Info", "Creates Country Info", null, "Country Info", new CountryInfo { EntityFolderID = folder.FolderID }, AddCountryInfo) {
                    DisplayType = ActionDisplayType.Primary,
                    OkActionName = "SAVE",
                    CancelActionName = null
                });
            }
            return proposed.ToArray();

        }

        private void AddCountryInfo(AbstractUserContext usercontext, object obj)
        {
            // A null object is skipped by the check below. An object of any other type makes this
            // cast throw InvalidCastException.
            CountryInfo countryInfo = (CountryInfo)obj;
            if (countryInfo != null)
            {
                CountryInfoService.Instance.Save(usercontext, countryInfo);
            }

        }
    }
}
