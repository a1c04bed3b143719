/*
 * Defines the address contact record that is stored in the "address" table, and a holder for
 * address lookup lists. Each address keeps its typed city, county, state and country text next to
 * separate lookup IDs, which AddressService.AddAddressCheckAutoAdd fills in by name. Most setters
 * only store the value; IsPrimary also pulls in a contact priority, and the coordinates turn NaN
 * into 0. The Edit and Delete actions send their work through AddressService and then raise the
 * "ContactInfoChangedEventID" client event. AddressDetailOwner carries the sorted country, state,
 * city and county lists that AddressService.GetAddressDetailLists builds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Utilities.Data;

namespace TorveNor.ServiceLayer.Services.Organization
{
    /// <summary>
    /// The ORM maps the attributed fields, not the properties, and the OldName on the entity
    /// attribute carries the table's earlier name; the two CategoryClassification attributes give
    /// the property groups their indexes.
    /// </summary>
    [DataContract]
    [ORMEntity("address", OldName = "entity_address")]
    [Writable]
    [CategoryClassification(0, new string[] { "Address Information" })]
    [CategoryClassification(1, new string[] { "Contact Information" })]
    [Exportable]
    public class Address : AbstractContactEntity, IPlatformEntity, IMergable
    {
        #region Fields
        
        // The primary key. FetchAddress and AddressService.UpdateAddress look the record up by
        // this value, and GetByID throws when it is null.
        [ORMPrimaryKeyField]
        [WritableValue]
        string addressID;
        
        [ORMField]
        [WritableValue]
        string addressLine1;
        
        [ORMField]
        [WritableValue]
        string addressLine2;
        
        [ORMField]
        [WritableValue]
        string addressLine3;
        
        [ORMField]
        [WritableValue]
        string city;
        
        // Holds the ID of the matching CityInfo record, not the city text, and is stored through
        // KeyFieldConverter; the county, state and country ID fields below follow the same
        // pattern.
        [ORMField(typeof(KeyFieldConverter))]
        [WritableValue]
        string cityInfoID;
        
        [ORMField]
        [WritableValue]
        string county;
        
        [ORMField(typeof(KeyFieldConverter))]
        [WritableValue]
        string countyInfoID;

        [ORMField]
        [WritableValue]
        string state;
        
        [ORMField(typeof(KeyFieldConverter))]
        [WritableValue]
        string stateInfoID;

        [ORMField]
        [WritableValue]
        string country;
        
        [ORMField(typeof(KeyFieldConverter))]
        [WritableValue]
        string countryInfoID;

        [ORMField]
        [WritableValue]
        string postalCode;

        [ORMField]
        [WritableValue]
        string timeZone;
        
        // Stored in the "is_primary" column; it is written straight to the field, so loading it
        // does not run the IsPrimary setter's priority lookup.
        [ORMField("is_primary")]
        [WritableValue]
        bool isPrimary;
        
        // Stored through EnumFieldConverter rather than as a plain column value.
        [ORMField(typeof(EnumFieldConverter))]
        [WritableValue]
        AddressType typeOfAddress;
        
        [ORMField()]
        [WritableValue]
        double latitude;
        
        [ORMField]
        [WritableValue]
        double longitude;

        #endregion

        #region Constructors
	
        public Address()
        {
        }

        #endregion

        #region Properties

        [DataMember]
        [PropertyHidden(false)]
        public string AddressId
        {
            get
            {
                return addressID;
            }
            set
            {
                addressID = value;
            }
        }
        [DataMember]
        [PropertyClassification(new string[] { "Address Information" }, "Street Line 1", 0)]
        [RequiredProperty("Street Line1 is required")]
        public string AddressLine1
        {
            get
            {
                return addressLine1;
            }
            set
            {
                addressLine1 = value;
            }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Address Information" }, "Street Line 2", 1)]
        public string AddressLine2
        {
            get
            {
                return addressLine2;
            }
            set
            {
                addressLine2 = value;
            }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Address Information" }, "Street Line 3", 2)]
        public string AddressLine3
        {
            get
            {
                return addressLine3;
            }
            set
            {
                addressLine3 = value;
            }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Address Information" }, "City", 3)]
        public string City
        {
            get
            {
                return city;
            }
            set
            {
                city = value;
            }
        }

        [DataMember]
        [PropertyHidden(false)]
        [ExcludeInDescription]
        public string CityInfoID
        {
            get
            {
                return cityInfoID;
            }
            set
            {
                cityInfoID = value;
            }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Address Information" }, "County", 4)]
        public string County
        {
            get
            {
                return county;
            }
            set
            {
                county = value;
            }
        }

        [DataMember]
        [PropertyHidden(false)]
        [ExcludeInDescription]
        public string CountyInfoID
        {
            get
            {
                return countyInfoID;
            }
            set
            {
                countyInfoID = value;
            }
        }

        [DataMember]
        [PropertyClassification( new string[] { "Address Information" }, "State", 5)]
        public string State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
            }
        }

        [DataMember]
        [PropertyHidden(false)]
        [ExcludeInDescription]
        public string StateInfoID
        {
            get
            {
                return stateInfoID;
            }
            set
            {
                stateInfoID = value;
            }
        }

        [DataMember]
        [PropertyClassification( new string[] { "Address Information" }, "Country", 6)]
        public string Country
        {
            get
            {
                return country;
            }
            set
            {
                country = value;
            }
        }

        [DataMember]
        [PropertyHidden(false)]
        [ExcludeInDescription]
        public string CountryInfoID
        {
            get
            {
                return countryInfoID;
            }
            set
            {
                countryInfoID = value;
            }
        }

        [DataMember]
        [PropertyClassification( new string[] { "Address Information" }, "Postal Code", 7)]
        public string PostalCode
        {
            get
            {
                return postalCode;
            }
            set
            {
                postalCode = value;
            }
        }

        [DataMember]
		[PropertyClassification( new string[] { "Address Information" }, "Time Zone", 8)]
        [TimezonePicker]
        public string TimeZone
        {
            get { return timeZone; }
            set { timeZone = value; }
        }

        [DataMember]
        [PropertyClassification( new string[] { "Address Information" }, "Preferred Address", 9)]
        public bool IsPrimary
        {
            get
            {
                return isPrimary;
            }
            // The order matters here: the field is set first because SetHighestContactPriority
            // reads IsPrimary to decide whether to act.
            set
            {
                isPrimary = value;
                SetHighestContactPriority();
            }
        }

        [DataMember]
        [PropertyClassification( new string[] { "Address Information" }, "Type of Address", 10)]
        public AddressType TypeOfAddress
        {
            get
            {
                return typeOfAddress;
            }
            set
            {
                typeOfAddress = value;
            }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Address Information" }, "Latitude", 11)]
        public double Latitude
        {
            get
            {
                return latitude;
            }
            // NaN is stored as 0, so the stored coordinate is always a number; for example,
            // setting double.NaN leaves Latitude at 0.0.
            set
            {
                if (double.IsNaN(value))
                {
                    latitude = 0;
                }
                else
                {
                    latitude = value;
                }
            }
        }
        
        [DataMember]
        [PropertyClassification( new string[] { "Address Information" }, "Longitude", 12)]
        public double Longitude 
        {
            get
            {
                return longitude;
            }
            // Same NaN-to-0 rule as Latitude.
            set
            {
                if (double.IsNaN(value))
                {
                    longitude = 0;
                }
                else
                {
                    longitude = value;
                }
            }
        }
        #endregion

        #region Methods

        public override void BeforeSave()
        {
            base.BeforeSave();
        }

		// Returns only the first street line, which can be null when it was never set.
		public override string ToString()
		{
			return AddressLine1;
		}

		public string GetString()
		{
			return string.Format("{0}{1}{2}", this.AddressLine1, Environment.NewLine, this.AddressLine2);
		}
        
        // Starts from the base class issues and adds one Fatal issue per field that is too long,
        // named by its property. Null or empty values are skipped, and each limit is inclusive: a
        // 20-character postal code passes, while 21 characters adds a "PostalCode" issue, and
        // street lines and city may each hold up to 254 characters.
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetValidationIssues());
            if (!string.IsNullOrEmpty(this.PostalCode) && this.PostalCode.Length > 20)
            {
                issues.Add(new ValidationIssue(this, "Length is limited to 20 characters", "Length is limited to 20 characters", BreakLevel.Fatal, "PostalCode"));
            }
            if (!string.IsNullOrEmpty(this.City) && this.City.Length > 254)
            {
                issues.Add(new ValidationIssue(this, "Length is limited to 254 characters", "Length is limited to 254 characters", BreakLevel.Fatal, "City"));
            }
            if (!string.IsNullOrEmpty(this.AddressLine1) && this.AddressLine1.Length > 254)
            {
                issues.Add(new ValidationIssue(this, "Length is limited to 254 characters", "Length is limited to 254 characters", BreakLevel.Fatal, "AddressLine1"));
            }
            if (!string.IsNullOrEmpty(this.AddressLine2) && this.AddressLine2.Length > 254)
            {
                issues.Add(new ValidationIssue(this, "Length is limited to 254 characters", "Length is limited to 254 characters", BreakLevel.Fatal, "AddressLine2"));
            }
            if (!string.IsNullOrEmpty(this.AddressLine3) && this.AddressLine3.Length > 254)
            {
                issues.Add(new ValidationIssue(this, "Length is limited to 254 characters", "Length is limited to 254 characters", BreakLevel.Fatal, "AddressLine3"));
            }

            return issues.ToArray();
        }
        
        // The getter always returns Address and the setter throws away any value, so a value
        // assigned by a caller or by deserialization never changes the type.
        [DataMember]
        [PropertyHidden]
        public override ContactInfoType ContactInfoType
        {
          get { return ContactInfoType.Address; }
          set { }
        }
        #region Contactinfo obsolete methods

		// Built from the runtime type name, so a subclass reports its own name rather than
		// "Address".
		public string GetEntityShortName()
		{
            return StringUtils.SplitCamelCaseString(this.GetType().Name, false);
		}

        public string GetEntityDescription()
        {
            return null;
        }

        // Returns the same two actions whatever the context and types passed in. Edit loads a
        // fresh copy through FetchAddress and saves it through UpdateAddress, with a "SAVE" button
        // and no cancel name. Delete asks the yes/no question and then calls DeleteAddress with
        // the ID.
        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new List< BaseActionType>()
            {
                new EditObjectAction(typeof(Address),
                    "Edit",
                    "Edits an address",
                    null,
                    "Edit Address",
                    FetchAddress,
                    UpdateAddress)
                {OkActionName = "SAVE", CancelActionName = null},
                new YesNoAction("Delete",
                    "Deletes an address",
                    DeleteAddress, 
                    "Delete Address",
                    "Are you sure you want to delete this?"),
            }.ToArray();
        }

        #endregion

		#endregion
        #region Private Methods

	    // Reloads this address by its own ID under a new SystemUserContext, not the caller's
	    // context.
	    private Address FetchAddress()
		{
            return AddressService.Instance.GetByID(new SystemUserContext(), this.AddressId);
		}

		// The cast throws InvalidCastException if the edited data is not an Address. The service
		// is given no owner ID, so if no stored record matches the ID it adds the address with a
		// null owner. The client event is sent only after the service call returns without
		// throwing.
		private void UpdateAddress(AbstractUserContext userContext, object addressData)
		{
		    var address = (Address) addressData;
			AddressService.Instance.UpdateAddress(userContext, address, null);
            ClientEventsService.SendEvent("ContactInfoChangedEventID", new AddressChangedEvent
            {
                AddressID = address.AddressId,
            });
		}

        // Loads under the caller's context and throws EntityNotFoundException when nothing matches
        // the ID. Otherwise it deletes the address and sends the same client event as an edit.
        private void DeleteAddress(AbstractUserContext userContext, string id)
        {
            var address = AddressService.Instance.GetByID(userContext, id);
            if (address == null)
            {
                throw new EntityNotFoundException($"Address with ID - {id} was not found");
            }

            AddressService.Instance.DeleteAddress(userContext, address);
            ClientEventsService.SendEvent("ContactInfoChangedEventID", new AddressChangedEvent
            {
                AddressID = address.AddressId,
            });
        }

        // Only setting the flag to true changes anything: ContactPriorityID is replaced by the
        // highest priority ID that the service returns. Setting false leaves the current priority
        // in place.
        private void SetHighestContactPriority()
        {
            if (IsPrimary)
            {
                ContactPriorityID = ContactPriorityService.Instance.GetHighestContactPriorityID(new SystemUserContext());
            }
        }
        #endregion

	}

    /// <summary>
    /// A data contract that carries the four lookup lists to clients.
    /// </summary>
    [DataContract]
    [Writable]
    public class AddressDetailOwner
    {
        [DataMember]
        [WritableValue]
        public CountryInfo[] CountryInfos { get; set; }
        [DataMember]
        [WritableValue]
        public StateInfo[] StateInfos { get; set; }
        [DataMember]
        [WritableValue]
        public CityInfo[] CityInfos { get; set; }
        [DataMember]
        [WritableValue]
        public CountyInfo[] CountyInfos { get; set; }
    }
}
