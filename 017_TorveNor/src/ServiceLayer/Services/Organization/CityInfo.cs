/*
 * Stores a city record inside a folder, with a name, a code, a rich-text description and optional
 * links to a county, a state and a country. The links are held as ORM relationships and shown to
 * editors as plain names. Each name getter reads EntityName from the linked entity, and each
 * setter links the first entity with that exact name in the matching EntityCache. The list
 * properties fill the dropdowns from those same caches, so every name offered is one the setter
 * can match. The only action offered is an edit.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Organization
{
	[DataContract]
	[Writable]
	[ORMEntity]
	[ValidationRules]
	[Exportable]
	public class CityInfo : AbstractFolderEntity
	{
		/// <summary>
		/// Primary key of the city record.
		/// </summary>
		[ORMPrimaryKeyField]
		[WritableValue]
		string cityID;
		[DataMember]
		[PropertyHidden(false)]
		public string CityID
		{
			get => this.cityID;
			set => this.cityID = value;
		}

		[DataMember]
		[PropertyClassification(new string[] { "City Info" }, "Name", 0)]
		[RequiredProperty("Name field cannot be empty")]
		public override string EntityName
		{
			get => base.EntityName;
			set => base.EntityName = value;
		}

		[ORMField]
		[WritableValue]
		string cityCode;
		[DataMember]
		[PropertyClassification(new string[] { "City Info" }, "Code", 1)]
		public string CityCode
		{
			get => this.cityCode;
			set => this.cityCode = value;
		}

		[DataMember]
		[PropertyClassification(new string[] { "City Info" }, "Description", 2)]
		[RichTextInputEditor]
		public override string EntityDescription
		{
			get => base.EntityDescription;
			set => base.EntityDescription = value;
		}

		/// <summary>
		/// Editors reach this link only through CountyName, which sets it by looking up a name.
		/// </summary>
		ORMRelationship<CountyInfo> countyInfo = new ORMRelationship<CountyInfo>("county_info", ORMRelationshipType.KeyContained, false);

		[DataMember]
		[PropertyHidden]
		[ExcludeInDescription]
		public CountyInfo CountyInfo
		{
			get => this.countyInfo.Value;
			set => this.countyInfo.Value = value;
		}

		ORMRelationship<StateInfo> stateInfo = new ORMRelationship<StateInfo>("state_id", ORMRelationshipType.KeyContained, false);

		[DataMember]
		[PropertyHidden]
		[ExcludeInDescription]
		public StateInfo StateInfo
		{
			get => this.stateInfo.Value;
			set => this.stateInfo.Value = value;
		}

		ORMRelationship<CountryInfo> countryInfo = new ORMRelationship<CountryInfo>("country_id", ORMRelationshipType.KeyContained, false);

		[DataMember]
		[PropertyHidden]
		[ExcludeInDescription]
		public CountryInfo CountryInfo
		{
			get => this.countryInfo.Value;
			set => this.countryInfo.Value = value;
		}

		[DataMember]
		[PropertyClassification(new string[] { "City Info" }, "County", 3)]
		[SelectStringEditor("CountiesList", SelectStringEditorType.DropdownList, true)]
		public string CountyName
		{
			get => GetCountyName();
			set => SetCountyInfo(value);
		}

		[DataMember]
		[PropertyClassification(new string[] { "City Info" }, "State", 4)]
		[SelectStringEditor("StatesList", SelectStringEditorType.DropdownList, true)]
		public string StateName
		{
			get => GetStateName();
			set => SetStateInfo(value);
		}

		[DataMember]
		[PropertyClassification(new string[] { "City Info" }, "Country", 5)]
		[SelectStringEditor("CountriesList", SelectStringEditorType.DropdownList, true)]
		public string CountryName
		{
			get => GetCountryName();
			set => SetCountryInfo(value);
		}

		[ExcludeInDescription]
		[PropertyHidden]
		public string[] CountiesList
		{
			// Lists the name of every cached county, in cache order, for the County dropdown.
			get => EntityCache<CountyInfo>.GetCache().AllEntities.Select(c => c.EntityName).ToArray();
		}

		[ExcludeInDescription]
		[PropertyHidden]
		public string[] StatesList
		{
			get => EntityCache<StateInfo>.GetCache().AllEntities.Select(c => c.EntityName).ToArray();
		}

		[ExcludeInDescription]
		[PropertyHidden]
		public string[] CountriesList
		{
			get => EntityCache<CountryInfo>.GetCache().AllEntities.Select(c => c.EntityName).ToArray();
		}

		string GetCountyName()
		{
			if (this.CountyInfo != null)
			{
				return this.CountyInfo.EntityName;
			}
			return null;
		}
		void SetCountyInfo(string name)
		{
			// Whatever the branch above does, the final assignment always wins: the first cached
			// county whose name equals the argument exactly (ordinal, case-sensitive) is linked,
			// and a name with no match sets the link to null. If two counties are both named
			// "Marion", the one earlier in the cache is chosen.
			if (string.IsNullOrEmpty(name))
			{
				this.CountyInfo = null;
			}
			this.CountyInfo = EntityCache<CountyInfo>.GetCache().AllEntities.FirstOrDefault(c => c.EntityName == name);
		}

		string GetStateName()
		{
			if (this.StateInfo != null)
			{
				return this.StateInfo.EntityName;
			}
			return null;
		}
		void SetStateInfo(string name)
		{
			// Matches names against the StateInfo cache in the same way as SetCountyInfo.
			if (string.IsNullOrEmpty(name))
			{
				this.StateInfo = null;
			}
			this.StateInfo = EntityCache<StateInfo>.GetCache().AllEntities.FirstOrDefault(c => c.EntityName == name);
		}

		string GetCountryName()
		{
			if (this.CountryInfo != null)
			{
				return this.CountryInfo.EntityName;
			}
			return null;
		}
		void SetCountryInfo(string name)
		{
			// Matches names against the CountryInfo cache in the same way as SetCountyInfo.
			if (string.IsNullOrEmpty(name))
			{
				this.CountryInfo = null;
			}
			this.CountryInfo = EntityCache<CountryInfo>.GetCache().AllEntities.FirstOrDefault(c => c.EntityName == name);
		}

		/// <summary>
		/// Ignores userContext and types, and always returns a single Edit action.
		/// </summary>
		public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
		{
			var items = new List<BaseActionType>
			{
				new EditEntityAction(typeof(CityInfo), "Edit", "Edits a City Info"),
			};
			return items.ToArray();
		}
	}
}
