/*
 * Holds a location's settings as extension data on a folder: name, time zone, default flag, which
 * weekdays are worked, and the working hours. The hours are either one common start/end pair or a
 * pair per weekday, chosen by IsBusinessTimeCommon. Fields carry the ORM mapping and
 * writable-section attributes, while the public properties carry the DataMember contract, so each
 * value is one field behind a thin accessor. On export, DataExport hands the object to
 * LocationService.Create to make a new location folder, and GetFolderType reports such folders as
 * LOCATION.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage.Documentation;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Location.Data
{
    /// <summary>
    /// Four writable sections are declared for the editor; only LOCATION_MAIN is named by the
    /// WritableValue attributes in this class, each with an order number.
    /// </summary>
    [WritableSection("LOCATION_MAIN", "Information", "#eeeeee")]
    [WritableSection("LOCATION_WORK_WEEK", "Work Week", "#FFC500", "#F874B9", "#B24AA9", "#846199")]
    [WritableSection("LOCATION_WORK_HOURS", "Work Hours", "#d3d83a")]
    [WritableSection("LOCATION_ADDRESS", "Address", "#45bfd1")]
    [ORMEntity()]
    [DataContract]
    [Writable(strictMode: true)]
    [Documentable()]
    [Exportable]
    public class Location : IExtensibleEntityExportPubSub, ICallFolder
    {
        /// <summary>
        /// Starts false; FromFolder reads true only when the stored value is exactly true, so a
        /// null here would also read as false.
        /// </summary>
        private bool? fromFolder = false;
        public bool FromFolder
        {
            get
            {
                return fromFolder == true;
            }
            set
            {
                fromFolder = value;
            }
        }
        #region entity fields
        /// <summary>
        /// Key of the location and its ORM primary key; placed at order 0 of LOCATION_MAIN here,
        /// while the EntityId property declares order 99.
        /// </summary>
        [ORMPrimaryKeyField]
        [PropertyClassification(new string[] { "Key" })]
        [PropertyHidden()]
        [WritableValue("LOCATION_MAIN", 0)]
        private string entityId;
        /// <summary>
        /// Marks the default location: GetDefaultLocation queries the is_default column, and
        /// DeleteLocation refuses to delete a location with this set.
        /// </summary>
        [PropertyClassification(new string[] { "IsExtensibleFolderEntityProperty" })]
        private bool isDefault;
        /// <summary>
        /// Mapped to column location_name, which GetLocationByName filters on; classified
        /// CreateableOnly.
        /// </summary>
        [ORMFieldMapping("location_name")]
        [PropertyClassification(new string[] { "CreateableOnly" })]
        [WritableValue("LOCATION_MAIN", 1)]
        private string locationName;
        /// <summary>
        /// Classified ReadOnly; LocationService.Initialize fills it with the server's standard time
        /// zone name for the seeded location.
        /// </summary>
        [ORMFieldMapping("timezone")]
        [PropertyClassification(new string[] { "ReadOnly" })]
        [WritableValue("LOCATION_MAIN", 2)]
        string timezone;
        /// <summary>
        /// Weekday flags; BuildLocationDescription writes a line only for the days whose flag is
        /// set.
        /// </summary>
        [ORMField]
        [PropertyClassification(new string[] { "IsExtensibleFolderEntityProperty" })]
        private bool isWorkingMonday;
        [ORMField]
        [PropertyClassification(new string[] { "IsExtensibleFolderEntityProperty" })]
        private bool isWorkingTuesday;
        [ORMField]
        [PropertyClassification(new string[] { "IsExtensibleFolderEntityProperty" })]
        private bool isWorkingWednesday;
        [ORMField]
        [PropertyClassification(new string[] { "IsExtensibleFolderEntityProperty" })]
        private bool isWorkingThursday;
        [PropertyClassification(new string[] { "IsExtensibleFolderEntityProperty" })]
        private bool isWorkingFriday;
        [PropertyClassification(new string[] { "IsExtensibleFolderEntityProperty" })]
        private bool isWorkingSaturday;
        [PropertyClassification(new string[] { "IsExtensibleFolderEntityProperty" })]
        private bool isWorkingSunday;
        /// <summary>
        /// When true, CommonStartTime and CommonEndTime apply to every worked day and
        /// BuildLocationDescription ignores the per-day times. LocationHelper stores it as the
        /// negation of LocationParams.SetWorkingHoursIndividually.
        /// </summary>
        [PropertyClassification(new string[] { "IsExtensibleFolderEntityProperty" })]
        private bool isBusinessTimeCommon;
        /// <summary>
        /// Only the time of day in these DateTime values is used; the seeded defaults put them on 1
        /// January of year 1, at 09:00 and 17:00.
        /// </summary>
        [PropertyClassification(new string[] { "IsExtensibleFolderEntityProperty" })]
        private System.DateTime commonStartTime;
        [PropertyClassification(new string[] { "IsExtensibleFolderEntityProperty" })]
        private System.DateTime commonEndTime;
        /// <summary>
        /// Per-day start times, read only when isBusinessTimeCommon is false.
        /// </summary>
        [PropertyClassification(new string[] { "IsExtensibleFolderEntityProperty" })]
        private System.DateTime startTimeMonday;
        [PropertyClassification(new string[] { "IsExtensibleFolderEntityProperty" })]
        private System.DateTime startTimeTuesday;
        [PropertyClassification(new string[] { "IsExtensibleFolderEntityProperty" })]
        private System.DateTime startTimeWednesday;
        [PropertyClassification(new string[] { "IsExtensibleFolderEntityProperty" })]
        private System.DateTime startTimeThursday;
        [PropertyClassification(new string[] { "IsExtensibleFolderEntityProperty" })]
        private System.DateTime startTimeFriday;
        [PropertyClassification(new string[] { "IsExtensibleFolderEntityProperty" })]
        private System.DateTime startTimeSaturday;
        [PropertyClassification(new string[] { "IsExtensibleFolderEntityProperty" })]
        private System.DateTime startTimeSunday;
        /// <summary>
        /// Per-day end times, each paired with the start time of the same day.
        /// </summary>
        [PropertyClassification(new string[] { "IsExtensibleFolderEntityProperty" })]
        private System.DateTime endTimeMonday;
        [PropertyClassification(new string[] { "IsExtensibleFolderEntityProperty" })]
        private System.DateTime endTimeTuesday;
        [PropertyClassification(new string[] { "IsExtensibleFolderEntityProperty" })]
        private System.DateTime endTimeWednesday;
        [PropertyClassification(new string[] { "IsExtensibleFolderEntityProperty" })]
        private System.DateTime endTimeThursday;
        [PropertyClassification(new string[] { "IsExtensibleFolderEntityProperty" })]
        private System.DateTime endTimeFriday;
        [PropertyClassification(new string[] { "IsExtensibleFolderEntityProperty" })]
        private System.DateTime endTimeSaturday;
        [PropertyClassification(new string[] { "IsExtensibleFolderEntityProperty" })]
        private System.DateTime endTimeSunday;
        #endregion


        [DataMember()]
        [WritableValue("LOCATION_MAIN", 99)]
        public string EntityId { get => entityId; set => entityId = value; }
        [DataMember()]
        public bool IsWorkingMonday { get => isWorkingMonday; set => isWorkingMonday = value; }
        [DataMember()]
        public bool IsWorkingTuesday { get => isWorkingTuesday; set => isWorkingTuesday = value; }
        [DataMember()]
        public bool IsWorkingWednesday { get => isWorkingWednesday; set => isWorkingWednesday = value; }
        [DataMember()]
        public bool IsWorkingThursday { get => isWorkingThursday; set => isWorkingThursday = value; }
        [DataMember()]
        public bool IsWorkingFriday { get => isWorkingFriday; set => isWorkingFriday = value; }
        [DataMember()]
        public bool IsWorkingSaturday { get => isWorkingSaturday; set => isWorkingSaturday = value; }
        [DataMember()]
        public bool IsWorkingSunday { get => isWorkingSunday; set => isWorkingSunday = value; }
        [DataMember()]
        public string LocationName { get => locationName; set => locationName = value; }
        [DataMember]
        public bool IsBusinessTimeCommon { get => isBusinessTimeCommon; set => isBusinessTimeCommon = value; }
        [DataMember()]
        public System.DateTime CommonStartTime { get => commonStartTime; set => commonStartTime = value; }
        [DataMember()]
        public System.DateTime CommonEndTime { get => commonEndTime; set => commonEndTime = value; }
        [DataMember()]
        public System.DateTime StartTimeMonday { get => startTimeMonday; set => startTimeMonday = value; }
        [DataMember()]
        public System.DateTime StartTimeTuesday { get => startTimeTuesday; set => startTimeTuesday = value; }
        [DataMember()]
        public System.DateTime StartTimeWednesday { get => startTimeWednesday; set => startTimeWednesday = value; }
        [DataMember()]
        public System.DateTime StartTimeThursday { get => startTimeThursday; set => startTimeThursday = value; }
        [DataMember()]
        public System.DateTime StartTimeFriday { get => startTimeFriday; set => startTimeFriday = value; }
        [DataMember()]
        public System.DateTime StartTimeSaturday { get => startTimeSaturday; set => startTimeSaturday = value; }
        [DataMember()]
        public System.DateTime StartTimeSunday { get => startTimeSunday; set => startTimeSunday = value; }
        [DataMember()]
        public System.DateTime EndTimeMonday { get => endTimeMonday; set => endTimeMonday = value; }
        [DataMember()]
        public System.DateTime EndTimeTuesday { get => endTimeTuesday; set => endTimeTuesday = value; }
        [DataMember()]
        public System.DateTime EndTimeWednesday { get => endTimeWednesday; set => endTimeWednesday = value; }
        [DataMember()]
        public System.DateTime EndTimeThursday { get => endTimeThursday; set => endTimeThursday = value; }
        [DataMember()]
        public System.DateTime EndTimeFriday { get => endTimeFriday; set => endTimeFriday = value; }
        [DataMember()]
        public System.DateTime EndTimeSaturday { get => endTimeSaturday; set => endTimeSaturday = value; }
        [DataMember()]
        public System.DateTime EndTimeSunday { get => endTimeSunday; set => endTimeSunday = value; }
        [DataMember()]
        public bool IsDefault { get => isDefault; set => isDefault = value; }
        /// <summary>
        /// Hidden from the property grid; it is still serialized and copied by LocationHelper.
        /// </summary>
        [DataMember()]
        [PropertyHidden()]
        public string Timezone { get => timezone; set => timezone = value; }


        /// <summary>
        /// Tells the exporter to treat this object as an extensible folder entity.
        /// </summary>
        int IExportAsFolder.FolderExportType => (Int32)ExportType.ExtensibleFolderEntity;

        /// <summary>
        /// Builds a new one-entry dictionary on each call, mapping a single name to a fixed version
        /// string.
        /// </summary>
        public Dictionary<string, string> GetLatestVersions()
        {
            Dictionary<string, string> versions = new Dictionary<string, string>();
            versions.Add("JaltaTec", "8.0.0.0");
            return versions;
        }

        /// <summary>
        /// Export hook. It creates a fresh location folder under LOCATIONS_SYSTEM_FOLDER, named
        /// entityName, with this object as its data. It then passes the new folder ID back through
        /// folderID and reports Created; no lookup for an existing location is made first.
        /// </summary>
        ExportResult IExtensibleEntityExportPubSub.DataExport(AbstractUserContext uc, string parentFolderID, string entityName, out string folderID)
        {
            LocationService service = (LocationService)LocationService.Instance;
            folderID = "LOCATIONS_SYSTEM_FOLDER";
            string s = service.Create(uc, entityName, null, "LOCATIONS_SYSTEM_FOLDER", this);
            folderID = s;
            return ExportResult.Created;
        }
        /// <summary>
        /// Identifies folders carrying this data as location folders.
        /// </summary>
        public FolderType GetFolderType()
        {
            return FolderType.LOCATION;
        }
    }

}
