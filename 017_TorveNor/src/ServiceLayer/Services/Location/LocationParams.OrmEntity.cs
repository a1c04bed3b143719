/*
 * Form object behind the Add Location and Edit location dialogs. It carries a location's schedule
 * and its single address as one flat set of properties, so one editor can show both.
 * LocationHelper and SaveLocation copy it into a Location and an Address before anything is saved.
 * FolderID ties an edit back to the folder being changed and AddressId ties it to the address
 * record. SetWorkingHoursIndividually is the form's view of the hours mode, the negation of
 * Location.IsBusinessTimeCommon.
 */
using TorveNor.Data.ORMapper;
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage.Metadata;
using TorveNor.Design.Properties;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Location
{
        /// <summary>
        /// Marked with ORM and data-contract attributes; the writable editor uses a single section
        /// color and no default renderer for the class as a whole.
        /// </summary>
        [ORMEntity()]
        [DataContract]
        [DefaultRenderType(RenderType.None)]
        [Writable(sectionColors = new string[] { "#eee" })]
        public class LocationParams
        {
            #region entity fields
            // The private fields in this region carry the ORM and column attributes, while the
            // public auto-properties further down hold the values the helpers read and write.
            [ORMPrimaryKeyField]
            [PropertyHidden()]
            [WritableValue()]
            private string folderId;
            [ORMFieldMapping("location_name")]
            [PropertyClassification(new string[] { "CreateableOnly" })]
            [WritableValue()]
            [DefaultRenderType(RenderType.TextBoxRenderer)]
            [PropertyDescription("This sets the display name of the external AD system, this is not the display name of the object in Decisions")]
            private string locationName;
            string alternateTimezone;
            [ORMField]
            private bool isWorkingMonday;
            [ORMField]
            private bool isWorkingTuesday;
            [ORMField]
            private bool isWorkingWednesday;
            [ORMField]
            private bool isWorkingThursday;
            private bool isWorkingFriday;
            private bool isWorkingSaturday;
            private bool isWorkingSunday;
            private bool setWorkingHoursIndividually;
            private bool isDefault;
            private DateTime commonStartTime;
            private DateTime commonEndTime;

            private DateTime startTimeMonday;
            private DateTime startTimeTuesday;
            private DateTime startTimeWednesday;
            private DateTime startTimeThursday;
            private DateTime startTimeFriday;
            private DateTime startTimeSaturday;
            private DateTime startTimeSunday;

            private DateTime endTimeMonday;
            private DateTime endTimeTuesday;
            private DateTime endTimeWednesday;
            private DateTime endTimeThursday;
            private DateTime endTimeFriday;
            private DateTime endTimeSaturday;
            private DateTime endTimeSunday;

            private string addressLine1;
            private string addressLine2;
            private string city;
            private string state;
            private string country;
            private string postalCode;
            private string typeOfAddress;
            #endregion

            #region external data
            private string timezone;
            #endregion
            // Key of the location folder being edited; null in a new LocationParams, where
            // SaveLocation takes the ID returned by Create instead.
            [DataMember()]
            [PropertyClassification(new string[] { "IsExtensibleFolderEntityProperty" })]
            [WritableValue()]
            public string FolderID { get; set; }
            // Hidden in the editor; LocationHelper does not copy it.
            [DataMember()]
            [PropertyHidden()]
            public string ActiveDirectoryLocationID { get; set; }
            // Becomes Location.LocationName and, on edit, also the folder's display name.
            [DataMember()]
            [WritableValue()]
            public string LocationName { get; set; }
            // Hidden alternate time zone; LocationHelper copies only Timezone.
            [DataMember()]
            [PropertyHidden()]
            [WritableValue()]
            public string AlternateTimezone { get; set; }
            [DataMember()]
            [WritableValue()]
            public bool IsWorkingMonday { get; set; }
            [DataMember()]
            [WritableValue()]
            public bool IsWorkingTuesday { get; set; }
            [DataMember()]
            [WritableValue()]
            public bool IsWorkingWednesday { get; set; }
            [DataMember()]
            [WritableValue()]
            public bool IsWorkingThursday { get; set; }
            [DataMember()]
            [WritableValue()]
            public bool IsWorkingFriday { get; set; }
            [DataMember()]
            [WritableValue()]
            public bool IsWorkingSaturday { get; set; }
            [DataMember()]
            [WritableValue()]
            public bool IsWorkingSunday { get; set; }
            // Copied straight to Location.IsDefault, so the form itself can mark a location as
            // default.
            [DataMember()]
            [WritableValue()]
            public bool IsDefault { get; set; }
            // Hidden in the editor. True means each day uses its own start and end time; false
            // means CommonStartTime and CommonEndTime apply to all worked days.
            [PropertyHidden()]
            [DataMember()]
            [WritableValue()]
            public bool SetWorkingHoursIndividually { get; set; }

            // Per-day times, of which only the time of day matters; they are shown only when
            // SetWorkingHoursIndividually is true.
            [DataMember()]
            [WritableValue()]
            public DateTime StartTimeMonday { get; set; }

            [DataMember()]
            [WritableValue()]
            public DateTime StartTimeTuesday { get; set; }

            [DataMember()]
            [WritableValue()]
            public DateTime StartTimeWednesday { get; set; }

            [DataMember()]
            [WritableValue()]
            public DateTime StartTimeThursday { get; set; }

            [DataMember()]
            [WritableValue()]
            public DateTime StartTimeFriday { get; set; }

            [DataMember()]
            [WritableValue()]
            public DateTime StartTimeSaturday { get; set; }

            [DataMember()]
            [WritableValue()]
            public DateTime StartTimeSunday { get; set; }

            [DataMember()]
            [WritableValue()]
            public DateTime EndTimeMonday { get; set; }

            [DataMember()]
            [WritableValue()]
            public DateTime EndTimeTuesday { get; set; }

            [DataMember()]
            [WritableValue()]
            public DateTime EndTimeWednesday { get; set; }

            [DataMember()]
            [WritableValue()]
            public DateTime EndTimeThursday { get; set; }

            [DataMember()]
            [WritableValue()]
            public DateTime EndTimeFriday { get; set; }

            [DataMember()]
            [WritableValue()]
            public DateTime EndTimeSaturday { get; set; }

            [DataMember()]
            [WritableValue()]
            public DateTime EndTimeSunday { get; set; }

            // Shared hours, used when SetWorkingHoursIndividually is false.
            [DataMember()]
            [WritableValue()]
            public DateTime CommonStartTime { get; set; }

            [DataMember()]
            [WritableValue()]
            public DateTime CommonEndTime { get; set; }

            // Starts as a fresh GUID string so even a new form has an address key;
            // PopulateLocationParamsWithAddress overwrites it with the stored address's ID.
            // SaveLocation builds its Address without it.
            [ORMPrimaryKeyField]
            [PropertyHidden()]
            [WritableValue()]
            public string AddressId { get; set; } = Guid.NewGuid().ToString();

            // Address text fields, copied one-to-one to Organization.Address by LocationHelper and
            // SaveLocation.
            [DataMember()]
            [WritableValue()]
            [DefaultRenderType(RenderType.TextBoxRenderer)]

            public string AddressLine1 { get; set; }

            [DataMember()]
            [WritableValue()]
            [DefaultRenderType(RenderType.TextBoxRenderer)]
            public string AddressLine2 { get; set; }

            [DataMember()]
            [WritableValue()]
            [DefaultRenderType(RenderType.TextBoxRenderer)]
            public string City { get; set; }

            [DataMember()]
            [WritableValue()]
            [DefaultRenderType(RenderType.TextBoxRenderer)]
            public string State { get; set; }

            [DataMember()]
            [WritableValue()]
            [DefaultRenderType(RenderType.TextBoxRenderer)]
            public string Country { get; set; }

            [DataMember()]
            [WritableValue()]
            [DefaultRenderType(RenderType.TextBoxRenderer)]
            public string PostalCode { get; set; }

            [DataMember()]
            [WritableValue()]
            [DefaultRenderType(RenderType.TextBoxRenderer)]
            public string TypeOfAddress { get; set; }

            // Hidden in the editor, so a location created from the Add form keeps the null default
            // unless the form is pre-filled.
            [PropertyHidden()]
            [DataMember()]
            [WritableValue()]
            public string Timezone { get; set; }
        }
}
