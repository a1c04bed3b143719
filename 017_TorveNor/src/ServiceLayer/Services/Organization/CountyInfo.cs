/*
 * Defines the county folder entity, which besides its ID, name, code and description holds
 * key-contained links to a StateInfo and a CountryInfo. Editors see these links as the StateName
 * and CountryName strings. Reading one returns the linked entity's name. Writing one looks the
 * name up in the entity cache and links the first match. Dropdown options come from StatesList and
 * CountriesList, read fresh from the caches on each access. The folder behavior admits only
 * CountyInfo objects and adds a create form whose callback saves through CountyInfoService.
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
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Organization
{
    [DataContract]
    [ORMEntity]
    [Writable]
    [ValidationRules]
    [Exportable]
    public class CountyInfo : AbstractFolderEntity
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        private string countyID;
        [PropertyHidden(false)]
        [DataMember]
        public string CountyID
        {
            get => countyID;
            set => countyID = value;
        }

        [PropertyClassification(new[] { "County Info" }, "Name", 0)]
        [RequiredProperty("Name field cannot be empty")]
        [DataMember]
        public override string EntityName { get => base.EntityName; set => base.EntityName = value; }

        [ORMField]
        [WritableValue]
        private string countyCode;

        [PropertyClassification(new[] { "County Info" }, "Code", 1)]
        [DataMember]
        public string CountyCode
        {
            get => countyCode;
            set => countyCode = value;
        }

        [PropertyClassification(new[] { "County Info" }, "Description", 2)]
        [RichTextInputEditor]
        [DataMember]
        public override string EntityDescription { get => base.EntityDescription; set => base.EntityDescription = value; }

        /// <summary>
        /// Holds the linked state under the "state_id" key; the StateInfo property reads and
        /// replaces the linked object through Value.
        /// </summary>
        private ORMRelationship<StateInfo> stateInfo = new ORMRelationship<StateInfo>("state_id", ORMRelationshipType.KeyContained, false);

        /// <summary>
        /// Same arrangement for the country, keyed by "country_id".
        /// </summary>
        private ORMRelationship<CountryInfo> countryInfo = new ORMRelationship<CountryInfo>("country_id", ORMRelationshipType.KeyContained, false);

        /// <summary>
        /// Hidden from the editor and from descriptions; the link is edited through StateName
        /// instead.
        /// </summary>
        [PropertyHidden]
        [ExcludeInDescription]
        [DataMember]
        public StateInfo StateInfo
        {
            get => this.stateInfo.Value;
            set => this.stateInfo.Value = value;
        }

        [PropertyHidden]
        [ExcludeInDescription]
        [DataMember]
        public CountryInfo CountryInfo
        {
            get => this.countryInfo.Value;
            set => this.countryInfo.Value = value;
        }

        /// <summary>
        /// Offered through a dropdown built from StatesList. Writing sets the link only when the
        /// name matches a cached StateInfo exactly.
        /// </summary>
        [PropertyClassification(new[] { "County Info" }, "State", 3)]
        [SelectStringEditor("StatesList", SelectStringEditorType.DropdownList, true)]
        [DataMember]
        public string StateName 
        {
            get 
            {
                return GetStateName();
            }
            set
            {
                SetStateInfo(value);
            }
        }

        /// <summary>
        /// Works like StateName, against the country cache and CountriesList.
        /// </summary>
        [PropertyClassification(new[] { "County Info" }, "Country", 4)]
        [SelectStringEditor("CountriesList", SelectStringEditorType.DropdownList, true)]
        [DataMember]
        public string CountryName 
        {
            get 
            {
                return GetCountryName();
            }
            set
            {
                SetCountryInfo(value);
            }
        }

        [PropertyHidden]
        [ExcludeInDescription]
        public string[] StatesList
        {
            get
            {
                // Each read projects names from the current cache. If two cached states share a
                // name, it appears twice here, and on write the first in cache order is the one
                // linked.
                return EntityCache<StateInfo>.GetCache().AllEntities.Select(c => c.EntityName).ToArray();
            }
        }

        [PropertyHidden]
        [ExcludeInDescription]
        public string[] CountriesList
        {
            get
            {
                return EntityCache<CountryInfo>.GetCache().AllEntities.Select(c => c.EntityName).ToArray();
            }
        }

        private string GetStateName()
        {
            // Returns null when no state is linked; otherwise the linked entity's current name.
            if (this.StateInfo != null)
                return this.StateInfo.EntityName;
            return null;
        }
        private void SetStateInfo(string name)
        {
            if (string.IsNullOrEmpty(name))
                this.StateInfo = null;
            // The lookup is an exact, case-sensitive string comparison against cached names, and a
            // name with no match leaves StateInfo null. For example, "Texas " with a trailing
            // space finds no "Texas" entry and clears the link.
            this.StateInfo = EntityCache<StateInfo>.GetCache().AllEntities.FirstOrDefault(c => c.EntityName == name);
        }

        private string GetCountryName()
        {
            if (this.CountryInfo != null)
                return this.CountryInfo.EntityName;
            return null;
        }
        private void SetCountryInfo(string name)
        {
            if (string.IsNullOrEmpty(name))
                this.CountryInfo = null;
            // Same exact-name lookup against the CountryInfo cache; an unmatched name leaves
            // CountryInfo null.
            this.CountryInfo = EntityCache<CountryInfo>.GetCache().AllEntities.FirstOrDefault(c => c.EntityName == name);
        }
       
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {

            // Every caller receives this one edit action, regardless of user or requested types.
            List<BaseActionType> actions = new List<BaseActionType>() {
                    new EditEntityAction(typeof(CountyInfo), "Edit", "Edits a County Info") };

            return actions.ToArray();
        }
    }

    public class CountyInfoFolderBehavior : SystemFolderBehavior
    {
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            return folderEntity is CountyInfo;
        }

        public override BaseActionType[] GetFolderActions(TorveNor.ServiceLayer.Services.Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // A null result from the base behavior becomes an empty list before the create action
            // is appended.
            List<BaseActionType> proposed = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]);

            // Added for every caller. The prototype CountyInfo is bound to this folder, and
            // AddCountyInfo receives the edited object on save.
            proposed.Add(new EditObjectAction(typeof(CountyInfo), "Create County Info", "Creates County Info", null, "County Info", new CountyInfo { EntityFolderID = folder.FolderID }, AddCountyInfo) {
                DisplayType = ActionDisplayType.Primary,
                OkActionName = "SAVE",
                CancelActionName= null
            });

            return proposed.ToArray();

        }
        private void AddCountyInfo(AbstractUserContext usercontext, object obj)
        {
            // A null object is skipped by the check below. An object of any other type makes this
            // cast throw InvalidCastException.
            CountyInfo countyInfo = (CountyInfo)obj;
            if (countyInfo != null)
            {
                CountyInfoService.Instance.Save(usercontext, countyInfo);
            }

        }
    }
}
