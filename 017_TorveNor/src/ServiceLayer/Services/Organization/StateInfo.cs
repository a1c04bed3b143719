/*
 * Persistent, exportable entity for a state or province that belongs to a folder and links to one
 * country. The country is stored through a key-contained relationship on country_id, but it is
 * edited by name. CountryName reads and writes that relationship, and CountriesList supplies every
 * cached country name for its dropdown editor. GetActions offers only an edit action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.Organization
{
    [DataContract]
    [ORMEntity()]
    [Writable]
    [ValidationRules]
    [Exportable]
    public class StateInfo: AbstractFolderEntity
    {
        #region Properties And Fields
        /// <summary>
        /// Primary key for the ORM, hidden from the property editor but still serialized.
        /// </summary>
        [ORMPrimaryKeyField]
        [WritableValue]
        private string stateID;
        /// <summary>
        /// The related CountryInfo is resolved through the country_id key held on this entity.
        /// </summary>
        private ORMRelationship<CountryInfo> countryInfo = new ORMRelationship<CountryInfo>("country_id", ORMRelationshipType.KeyContained, false);

        [DataMember]
        [PropertyHidden]
        public string StateID
        {
            get { return this.stateID; }
            set { this.stateID = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "State Info" }, "Name", 0)]
        [RequiredProperty("Name field cannot be empty")]
        public override string EntityName
        {
            get { return base.EntityName; }
            set { base.EntityName = value; }
        }

        [ORMField]
        [WritableValue]
        private string stateCode;
        [DataMember]
        [PropertyClassification(new string[] { "State Info" }, "Code", 1)]
        public string StateCode
        {
            get { return this.stateCode; }
            set { this.stateCode = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "State Info" }, "Description", 2)]
        [RichTextInputEditor()]
        public override string EntityDescription
        {
            get { return base.EntityDescription; }
            set { base.EntityDescription = value; }
        }

        [DataMember]
        [PropertyHidden]
        [ExcludeInDescription()]
        public CountryInfo CountryInfo
        {
            get { return this.countryInfo.Value; }
            set { this.countryInfo.Value = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "State Info" }, "Country", 3)]
        [SelectStringEditor("CountriesList", SelectStringEditorType.DropdownList, true)]
        public string CountryName
        {
            get { return this.GetCountryName(); }
            set { this.SetCountryInfo(value); }
        }

        [ExcludeInDescription()]
        [PropertyHidden()]
        public string[] CountriesList
        {
            get
            {
                // Names come from the in-memory CountryInfo cache in cache order, and duplicate
                // names are not removed.
                return EntityCache<CountryInfo>.GetCache().AllEntities
                    .Select(c => c.EntityName)
                    .ToArray();
            }
        }
        #endregion

        #region Methods

        private string GetCountryName()
        {
            if (this.CountryInfo != null)
            {
                return this.CountryInfo.EntityName;
            }
            return null;
        }
        
        /// <summary>
        /// The match is an exact, case-sensitive comparison on EntityName, and the first cached
        /// country with that name wins. A name that matches no country leaves CountryInfo null.
        /// </summary>
        private void SetCountryInfo( string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                this.CountryInfo = null;
            }
            this.CountryInfo = EntityCache<CountryInfo>.GetCache().AllEntities
                .FirstOrDefault(c => c.EntityName == name);
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // The same edit action is returned whatever the user context or requested action
            // types.
            List<BaseActionType> actions = new List<BaseActionType>()
                { new EditEntityAction(typeof(StateInfo),"Edit","Edits a State Info") };

            return actions.ToArray();
        } 
        #endregion
    }
}
