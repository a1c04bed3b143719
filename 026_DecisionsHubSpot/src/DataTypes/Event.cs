/*
 * Models a HubSpot timeline event whose email and event type id are mirrored from the inherited
 * property store into fields by the SetProperty override. The row constructor reads a string id
 * from the "id" column and copies a stored email through its setter; GetJson returns an empty
 * string for every event.
 */
using System.Linq;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using System.Runtime.Serialization;

namespace Decisions.HubSpot.DataTypes
{
    [DataContract]
    public class Event: HubSpotDataType
    {
        public static string[] DefaultProperties = new string[] { "email" };
        static string[] ReadOnlyProperties = new string[] {"id", "eventTypeId", "objectId"};

        public Event()
        {

        }

        /// <summary>
        /// Creates one of these class from a data row
        /// </summary>
        /// <param name="eachRecord"></param>
        public Event(DynamicDataRow eachRecord): base(eachRecord)
        {
            // The id stays a string and, unlike Company and Contact, is kept only in the ID
            // property, not written into the store under "id".
            this.ID = GetStringValueOrNull(eachRecord, "id");

            // Going through the setter writes the email text back into the store before it reaches
            // the field.
            if (GetPropertyByName("email") != null) this.Email = GetPropertyByName("email").TextValue;
        }

        [DataMember]
        public string ID { get; set; }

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

        private string _eventTypeId;
        [DataMember]
        public string EventTypeId
        {
            get
            {
                return _eventTypeId;
            }
            set
            {
                // The switch below mirrors "eventTypeId" into its field as well as the base store.
                SetProperty("eventTypeId", value);
            }
        }

        protected override string[] GetReadOnlyProperties()
        {
            return ReadOnlyProperties;
        }

        public override void SetProperty(string propertyName, object value)
        {
            base.SetProperty(propertyName, value);
            switch (propertyName)
            {
                case "email":
                    // Only "email" and "eventTypeId" are mirrored into fields; other names change the base store
                    // alone.
                    this._email = value == null ? null : value.ToString();
                    break;
                case "eventTypeId":
                    this._eventTypeId = value == null ? null : value.ToString();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Overridden to return an empty string, so whatever the properties hold, no JSON body is
        /// produced from an event.
        /// </summary>
        public override string GetJson()
        {
            return string.Empty;
        }
    }
}
