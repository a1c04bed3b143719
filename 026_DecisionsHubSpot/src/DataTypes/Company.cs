/*
 * Wraps a HubSpot company record as a typed object whose name, address, city, state and zip fields
 * mirror entries in the property store inherited from HubSpotDataType. The row constructor reads
 * the id from the "companyId" column, then copies any of those five values already in the store
 * into the fields. Every setter routes through the SetProperty override, which writes the base
 * store first and then updates the matching field.
 */
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using System.Runtime.Serialization;

namespace Decisions.HubSpot.DataTypes 
{
    [DataContract]
    public class Company: HubSpotDataType 
    {

        /// <summary>
        /// HubSpotSteps starts its requested property list from this array and unions in caller
        /// extras, so extras {"phone", "city"} yield name, address, city, state, zip, phone with no
        /// duplicate.
        /// </summary>
        public static string[] DefaultProperties = new string[] { "name", "address", "city", "state", "zip"};
        /// <summary>
        /// Handed to the base class through GetReadOnlyProperties; the "id" written by the row
        /// constructor is one of these names.
        /// </summary>
        static string[] ReadOnlyProperties = new string[] { "lastmodifieddate", "hs_lastmodifieddate", "id"};

        public Company()
        {
            
        }
        /// <summary>
        /// Creates one of these class from a data row
        /// </summary>
        /// <param name="eachRecord"></param>
        public Company(DynamicDataRow eachRecord)
            : base(eachRecord)
        {
            this.ID = GetIntValueOrNull(eachRecord, "companyId");
            // Also stores the id under "id", so it sits in the property store beside the other
            // values.
            SetProperty("id", this.ID);
            // Assigns the fields directly rather than through the setters, so the store values
            // read here are not written back.
            if (GetPropertyByName("name") != null) this._name = GetPropertyByName("name").TextValue;
            if (GetPropertyByName("address") != null) this._address = GetPropertyByName("address").TextValue;
            if (GetPropertyByName("city") != null) this._city = GetPropertyByName("city").TextValue;
            if (GetPropertyByName("state") != null) this._state = GetPropertyByName("state").TextValue;
            if (GetPropertyByName("zip") != null) this._zip = GetPropertyByName("zip").TextValue;
        }

        [DataMember]
        public int ID { get; set; }

        private string _name;
        [DataMember]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                SetProperty("name", value);
            }
        }
        private string _address;
        [DataMember]
        public string Address
        {
            get
            {
                return _address;
            }
            set
            {
                SetProperty("address", value);
            }
        }
        private string _city;
        [DataMember]
        public string City
        {
            get
            {
                return _city;
            }
            set
            {
                SetProperty("city", value);
            }
        }
        private string _state;
        [DataMember]
        public string State
        {
            get
            {
                return _state;
            }
            set
            {
                SetProperty("state", value);
            }
        }
        private string _zip;
        [DataMember]
        public string Zip
        {
            get
            {
                return _zip;
            }
            set
            {
                SetProperty("zip", value);
            }
        }

        protected override string PropertyIndicator()
        {
            return "name";
        }

        protected override string[] GetReadOnlyProperties()
        {
            return ReadOnlyProperties;
        }

        public override void SetProperty(string propertyName, object value)
        {
            // The base store is updated before the switch, so a field set here always matches what
            // the store was just given; names outside the five listed change only the store.
            base.SetProperty(propertyName, value);
            switch (propertyName)
            {
                case "name":
                    // A null value clears the typed field, matching the base store.
                    this._name = value?.ToString();
                    break;
                case "address":
                    this._address = value?.ToString();
                    break;
                case "city":
                    this._city = value?.ToString();
                    break;
                case "state":
                    this._state = value?.ToString();
                    break;
                case "zip":
                    this._zip = value?.ToString();
                    break;
                default:
                    break;
            }
        }
    }
}
