/*
 * Wraps a HubSpot contact as a typed object whose email, first name, last name and company fields
 * mirror entries in the property store inherited from HubSpotDataType. The row constructor takes
 * the id from the "vid" column and records it under "id", then copies any of the four default
 * values found in the store through the public setters. Each setter calls the SetProperty
 * override, which writes the base store before updating the field, so a getter returns the last
 * value the store received under that name.
 */
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using System.Runtime.Serialization;

namespace Decisions.HubSpot.DataTypes
{
    [DataContract]
    public class Contact: HubSpotDataType
    {
        /// <summary>
        /// HubSpotSteps starts from these names in its list, by-id and recent contact queries;
        /// caller extras are unioned in, so passing {"email", "phone"} adds only "phone".
        /// </summary>
        public static string[] DefaultProperties = new string[] {  "email",
                                                                    "firstname", "lastname", "company"};
        /// <summary>
        /// Returned through GetReadOnlyProperties; it includes "id", which the row constructor
        /// itself sets, along with HubSpot analytics, social and timestamp names.
        /// </summary>
        static string[] ReadOnlyProperties = new string[] {
                                                            "hs_analytics_first_timestamp", "lastmodifieddate", "num_unique_conversion_events",
                                                            "hs_analytics_revenue", "createdate", "hs_social_num_broadcast_clicks", "hs_social_google_plus_clicks",
                                                            "hs_analytics_num_visits", "hs_analytics_average_page_views", "hs_social_linkedin_clicks",
                                                            "hs_social_facebook_clicks", "hs_analytics_source", "hubspot_owner_assigneddate",
                                                            "num_conversion_events", "id", "hs_analytics_num_page_views", "hs_analytics_num_event_completions",
                                                            "hs_social_twitter_clicks", "hs_analytics_source_data_2", "hs_lifecyclestage_lead_date",
                                                            "hs_analytics_source_data_1"
                                                          };

        public Contact()
        {
        }

        /// <summary>
        /// Creates one of these class from a data row
        /// </summary>
        /// <param name="eachRecord"></param>
        public Contact(DynamicDataRow eachRecord)
            : base(eachRecord)
        {
            // The "vid" column supplies the id that UpdateContact later puts into the profile
            // path.
            this.ID = GetIntValueOrNull(eachRecord, "vid");
            
            SetProperty("id", this.ID);
            // Unlike Company, these copies go through the setters, so each found value is written
            // back into the store as its text form and then mirrored into the field.
            if (GetPropertyByName("email") != null) this.Email = GetPropertyByName("email").TextValue;
            if (GetPropertyByName("firstname") != null) this.FirstName = GetPropertyByName("firstname").TextValue;
            if (GetPropertyByName("lastname") != null) this.LastName = GetPropertyByName("lastname").TextValue;
            if (GetPropertyByName("company") != null) this.Company = GetPropertyByName("company").TextValue;
        }

        [DataMember]
        public int ID { get; set; }

        private string _email;
        [DataMember]
        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                SetProperty("email", value);
            }
        }
        private string _firstname;
        [DataMember]
        public string FirstName
        {
            get
            {
                return _firstname;
            }
            set
            {
                SetProperty("firstname", value);
            }
        }
        private string _lastname;
        [DataMember]
        public string LastName
        {
            get
            {
                return _lastname;
            }
            set
            {
                SetProperty("lastname", value);
            }
        }
        private string _company;
        [DataMember]
        public string Company
        {
            get
            {
                return _company;
            }
            set
            {
                SetProperty("company", value);
            }
        }

        protected override string[] GetReadOnlyProperties()
        {
            return ReadOnlyProperties;
        }

        public override void SetProperty(string propertyName, object value)
        {
            // The store is written first; only the four listed names are mirrored, so any other
            // name, including "id", changes the store alone.
            base.SetProperty(propertyName, value);
            switch (propertyName)
            {
                case "email":
                    // A null value leaves the typed field null, matching the base store.
                    this._email = value?.ToString();
                    break;
                case "firstname":
                    this._firstname = value?.ToString();
                    break;
                case "lastname":
                    this._lastname = value?.ToString();
                    break;
                case "company":
                    this._company = value?.ToString();
                    break;
                default:
                    break;
            }
        }


    }
}
