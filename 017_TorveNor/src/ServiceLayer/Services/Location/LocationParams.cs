/*
 * Holds one location's editable settings: address fields, a time zone picked from the machine's
 * installed zones, a default flag and a weekly business-hours schedule, grouped for a property
 * editor by the category and classification attributes. The schedule has two modes. When
 * SetWorkingHoursIndividually is false, one CommonStartTime/CommonEndTime pair covers every
 * working day; when it is true, each working day uses its own start and end pair. The hidden
 * EnableXWorkingHours properties combine a day's IsWorking flag with that mode flag, and setters
 * raise PropertyChanged under those derived names so listeners can re-read them.
 * GetValidationIssues, the IValidationSource member, checks only the time pairs that the current
 * mode and work-day flags make active.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using System;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.Organization;
using System.ComponentModel;
using System.Collections.Generic;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Location
{
    /// <summary>
    /// Category paths indexed 0 through 10 build the editor's tree: a Location Information group,
    /// and a Business Hours group whose Work Hours branch holds one sub-category per weekday. The
    /// string arrays in the PropertyClassification attributes below repeat these same paths, so
    /// renaming a category means changing both places.
    /// </summary>
    [CategoryClassificationAttribute(0, "Location Information")]
    [CategoryClassificationAttribute(1, "Business Hours")]
    [CategoryClassificationAttribute(2, "Business Hours", "Work Days")]
    [CategoryClassificationAttribute(3, "Business Hours", "Work Hours")]
    [CategoryClassificationAttribute(4, "Business Hours", "Work Hours", "Monday")]
    [CategoryClassificationAttribute(5, "Business Hours", "Work Hours", "Tuesday")]
    [CategoryClassificationAttribute(6, "Business Hours", "Work Hours", "Wednesday")]
    [CategoryClassificationAttribute(7, "Business Hours", "Work Hours", "Thursday")]
    [CategoryClassificationAttribute(8, "Business Hours", "Work Hours", "Friday")]
    [CategoryClassificationAttribute(9, "Business Hours", "Work Hours", "Saturday")]
    [CategoryClassificationAttribute(10, "Business Hours", "Work Hours", "Sunday")]
    [ValidationRules()]
    public class LocationParams : INotifyPropertyChanged, IValidationSource
    {
        /// <summary>
        /// Backs LocationName, the only Location Information property whose setter raises
        /// PropertyChanged.
        /// </summary>
        string _locationName;
        string addressLine1;
        string addressLine2;
        string city;
        string state;
        string country;
        string postalCode;
        /// <summary>
        /// Holds the AddressType value that is numerically zero until something assigns it.
        /// </summary>
        AddressType typeOfAddress;
        int _coordinate;
        /// <summary>
        /// Captured once when the object is constructed, so a new instance starts on the local
        /// zone's display name, the same kind of string that TimeZones lists.
        /// </summary>
        string _timezone = TimeZoneInfo.Local.DisplayName;
        /// <summary>
        /// All seven work-day flags start false, so a fresh instance has no working days and
        /// GetValidationIssues finds nothing to check in either mode.
        /// </summary>
        bool _isWorkingMonday;
        bool _isWorkingTuesday;
        bool _isWorkingWednesday;
        bool _isWorkingThursday;
        bool _isWorkingFriday;
        bool _isWorkingSaturday;
        bool _isWorkingSunday;
        /// <summary>
        /// Each day's start and end default to 09:00 and 17:00 on a fixed date of 1 January 2000.
        /// Only the hour and minute matter to validation, so the date part just gives each DateTime
        /// a value.
        /// </summary>
        DateTime _startTimeMonday = new DateTime(2000, 1, 1, 9, 0, 0);
        DateTime _endTimeMonday = new DateTime(2000, 1, 1, 17, 0, 0);
        DateTime _startTimeTuesday = new DateTime(2000, 1, 1, 9, 0, 0);
        DateTime _endTimeTuesday = new DateTime(2000, 1, 1, 17, 0, 0);
        DateTime _startTimeWednesday = new DateTime(2000, 1, 1, 9, 0, 0);
        DateTime _endTimeWednesday = new DateTime(2000, 1, 1, 17, 0, 0);
        DateTime _startTimeThursday = new DateTime(2000, 1, 1, 9, 0, 0);
        DateTime _endTimeThursday = new DateTime(2000, 1, 1, 17, 0, 0);
        DateTime _startTimeFriday = new DateTime(2000, 1, 1, 9, 0, 0);
        DateTime _endTimeFriday = new DateTime(2000, 1, 1, 17, 0, 0);
        DateTime _startTimeSaturday = new DateTime(2000, 1, 1, 9, 0, 0);
        DateTime _endTimeSaturday = new DateTime(2000, 1, 1, 17, 0, 0);
        DateTime _startTimeSunday = new DateTime(2000, 1, 1, 9, 0, 0);
        DateTime _endTimeSunday = new DateTime(2000, 1, 1, 17, 0, 0);
        /// <summary>
        /// Shared pair used for every working day while SetWorkingHoursIndividually is false; it
        /// has the same 09:00 to 17:00 defaults as the per-day fields.
        /// </summary>
        DateTime _commonStartTime = new DateTime(2000, 1, 1, 9, 0, 0);
        DateTime _commonEndTime = new DateTime(2000, 1, 1, 17, 0, 0);
        /// <summary>
        /// Starts false, so the shared pair is the active schedule by default and every
        /// EnableXWorkingHours property reads false.
        /// </summary>
        bool _setWorkingHoursIndividually;
        bool _isDefault;
        /// <summary>
        /// Hidden from the editor and, unlike the address fields below, not marked DataMember.
        /// </summary>
        [PropertyHidden()]
        public string FolderID
        {
            get;
            set;
        }
        [PropertyHidden()]
        public string AddressId
        {
            get;
            set;
        }
        /// <summary>
        /// RequiredProperty supplies the message text for a missing name. GetValidationIssues does
        /// not check this field, so the required rule lives only in the attribute. The setter
        /// raises PropertyChanged so a bound editor sees the new name.
        /// </summary>
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Location Information"}, "Location Name", 0)]
        [RequiredProperty("Location Name is Required Field")]
        public string LocationName
        {
            get
            {
                return _locationName;
            }
            set
            {
                _locationName = value;
                OnPropertyChanged("LocationName");
            }
        }
        /// <summary>
        /// Stored as given; the setter raises no PropertyChanged, so listeners see a change only
        /// when they read the value again. The other address lines, City, State, Country and
        /// PostalCode work the same way.
        /// </summary>
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Location Information"}, "Address Line 1", 1)]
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
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Location Information"}, "Address Line 2", 2)]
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
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Location Information"}, "City", 3)]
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
        /// <summary>
        /// Serialized but hidden from the editor. Its classification gives no display name, only
        /// order slot 4, which falls between City and State.
        /// </summary>
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Location Information"}, 4)]
        [PropertyHidden()]
        public int Coordinate
        {
            get
            {
                return _coordinate;
            }
            set
            {
                _coordinate = value;
            }
        }
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Location Information"}, "State", 5)]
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
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Location Information"}, "Country", 6)]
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
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Location Information"}, "Postal Code", 7)]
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
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Location Information"}, "Type of Address", 9)]
        public TorveNor.ServiceLayer.Services.Organization.AddressType TypeOfAddress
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
        /// <summary>
        /// The "TimeZones" string handed to SelectStringEditorAttribute matches the string-array
        /// property below, which supplies the drop-down's choices. The setter stores any string it
        /// is given, with no check here that the value is in that list.
        /// </summary>
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Location Information"}, 10)]
        [SelectStringEditorAttribute("TimeZones", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public string Timezone
        {
            get
            {
                return _timezone;
            }
            set
            {
                _timezone = value;
            }
        }
        /// <summary>
        /// Shown in the editor under Location Information but, unlike most properties in that
        /// group, not marked DataMember.
        /// </summary>
        [PropertyClassification(new string[]
        {
            "Location Information"}, "Is Default", 11)]
        public bool IsDefault
        {
            get
            {
                return _isDefault;
            }
            set
            {
                _isDefault = value;
            }
        }
        /// <summary>
        /// Rebuilt on every read from TimeZoneInfo.GetSystemTimeZones, so it lists the zones
        /// installed on the running machine, in the order that call returns them. Each read
        /// allocates a new array, and an empty system list gives an empty array.
        /// </summary>
        [PropertyHidden(true)]
        public string[] TimeZones
        {
            get
            {
                List<string> names = new List<string>();
                foreach (TimeZoneInfo info in TimeZoneInfo.GetSystemTimeZones())
                {
                    names.Add(info.DisplayName);
                }
                return names.ToArray();
            }
        }
        /// <summary>
        /// Toggling a work day changes EnableMondayWorkingHours, so the setter raises that derived
        /// name. The Monday open and close editors name it in their PropertyHiddenByValue
        /// attributes.
        /// </summary>
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Business Hours",
            "Work Days"}, "Monday", 0)]
        public bool IsWorkingMonday
        {
            get
            {
                return _isWorkingMonday;
            }
            set
            {
                _isWorkingMonday = value;
                OnPropertyChanged("EnableMondayWorkingHours");
            }
        }
        /// <summary>
        /// Raises its own name and then EndTimeMonday, so a listener re-reads both ends of the pair
        /// that GetValidationIssues compares against each other.
        /// </summary>
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Business Hours",
            "Work Hours",
            "Monday"}, "Open Time", 0)]
        [PropertyHiddenByValue("EnableMondayWorkingHours", false, true)]
        [TimePickerEditor()]
        public DateTime StartTimeMonday
        {
            get
            {
                return _startTimeMonday;
            }
            set
            {
                _startTimeMonday = value;
                OnPropertyChanged("StartTimeMonday");
                OnPropertyChanged("EndTimeMonday");
            }
        }
        /// <summary>
        /// Mirrors StartTimeMonday: it raises its own name first, then the partner's, so either
        /// edit refreshes both Monday times.
        /// </summary>
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Business Hours",
            "Work Hours",
            "Monday"}, "Close Time", 1)]
        [PropertyHiddenByValue("EnableMondayWorkingHours", false, true)]
        [TimePickerEditor()]
        public DateTime EndTimeMonday
        {
            get
            {
                return _endTimeMonday;
            }
            set
            {
                _endTimeMonday = value;
                OnPropertyChanged("EndTimeMonday");
                OnPropertyChanged("StartTimeMonday");
            }
        }
        /// <summary>
        /// Read-only and derived: true only when Monday is a work day and hours are set per day.
        /// For example, IsWorkingMonday true with SetWorkingHoursIndividually false gives false,
        /// because the shared pair applies then. Both setters it depends on raise this name.
        /// </summary>
        [PropertyHidden()]
        public bool EnableMondayWorkingHours
        {
            get
            {
                return IsWorkingMonday && SetWorkingHoursIndividually;
            }
        }
        /// <summary>
        /// Same pattern as Monday: the setter announces EnableTuesdayWorkingHours because that
        /// getter reads this flag.
        /// </summary>
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Business Hours",
            "Work Days"}, "Tuesday", 1)]
        public bool IsWorkingTuesday
        {
            get
            {
                return _isWorkingTuesday;
            }
            set
            {
                _isWorkingTuesday = value;
                OnPropertyChanged("EnableTuesdayWorkingHours");
            }
        }
        /// <summary>
        /// Tuesday's pair uses order numbers 2 and 3 within Work Hours, continuing Monday's 0 and
        /// 1. Each setter raises both Tuesday names.
        /// </summary>
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Business Hours",
            "Work Hours",
            "Tuesday"}, "Open Time", 2)]
        [PropertyHiddenByValue("EnableTuesdayWorkingHours", false, true)]
        [TimePickerEditor()]
        public DateTime StartTimeTuesday
        {
            get
            {
                return _startTimeTuesday;
            }
            set
            {
                _startTimeTuesday = value;
                OnPropertyChanged("StartTimeTuesday");
                OnPropertyChanged("EndTimeTuesday");
            }
        }
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Business Hours",
            "Work Hours",
            "Tuesday"}, "Close Time", 3)]
        [PropertyHiddenByValue("EnableTuesdayWorkingHours", false, true)]
        [TimePickerEditor()]
        public DateTime EndTimeTuesday
        {
            get
            {
                return _endTimeTuesday;
            }
            set
            {
                _endTimeTuesday = value;
                OnPropertyChanged("EndTimeTuesday");
                OnPropertyChanged("StartTimeTuesday");
            }
        }
        /// <summary>
        /// True only for a Tuesday work day in per-day mode; the string in the Tuesday
        /// PropertyHiddenByValue attributes must match this property name exactly.
        /// </summary>
        [PropertyHidden()]
        public bool EnableTuesdayWorkingHours
        {
            get
            {
                return IsWorkingTuesday && SetWorkingHoursIndividually;
            }
        }
        /// <summary>
        /// Raises EnableWednesdayWorkingHours so the derived flag for Wednesday's time editors is
        /// announced when the work day is toggled.
        /// </summary>
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Business Hours",
            "Work Days"}, "Wednesday", 2)]
        public bool IsWorkingWednesday
        {
            get
            {
                return _isWorkingWednesday;
            }
            set
            {
                _isWorkingWednesday = value;
                OnPropertyChanged("EnableWednesdayWorkingHours");
            }
        }
        /// <summary>
        /// Editing either Wednesday time raises both Wednesday names, in the same order as the
        /// Monday pair.
        /// </summary>
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Business Hours",
            "Work Hours",
            "Wednesday"}, "Open Time", 4)]
        [PropertyHiddenByValue("EnableWednesdayWorkingHours", false, true)]
        [TimePickerEditor()]
        public DateTime StartTimeWednesday
        {
            get
            {
                return _startTimeWednesday;
            }
            set
            {
                _startTimeWednesday = value;
                OnPropertyChanged("StartTimeWednesday");
                OnPropertyChanged("EndTimeWednesday");
            }
        }
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Business Hours",
            "Work Hours",
            "Wednesday"}, "Close Time", 5)]
        [PropertyHiddenByValue("EnableWednesdayWorkingHours", false, true)]
        [TimePickerEditor()]
        public DateTime EndTimeWednesday
        {
            get
            {
                return _endTimeWednesday;
            }
            set
            {
                _endTimeWednesday = value;
                OnPropertyChanged("EndTimeWednesday");
                OnPropertyChanged("StartTimeWednesday");
            }
        }
        /// <summary>
        /// Combines IsWorkingWednesday with the per-day mode flag; both of those setters raise this
        /// name.
        /// </summary>
        [PropertyHidden()]
        public bool EnableWednesdayWorkingHours
        {
            get
            {
                return IsWorkingWednesday && SetWorkingHoursIndividually;
            }
        }
        /// <summary>
        /// Announces EnableThursdayWorkingHours, the value that depends on this flag.
        /// </summary>
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Business Hours",
            "Work Days"}, "Thursday", 3)]
        public bool IsWorkingThursday
        {
            get
            {
                return _isWorkingThursday;
            }
            set
            {
                _isWorkingThursday = value;
                OnPropertyChanged("EnableThursdayWorkingHours");
            }
        }
        /// <summary>
        /// Thursday's open and close setters each raise both Thursday names so the pair is re-read
        /// together.
        /// </summary>
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Business Hours",
            "Work Hours",
            "Thursday"}, "Open Time", 6)]
        [PropertyHiddenByValue("EnableThursdayWorkingHours", false, true)]
        [TimePickerEditor()]
        public DateTime StartTimeThursday
        {
            get
            {
                return _startTimeThursday;
            }
            set
            {
                _startTimeThursday = value;
                OnPropertyChanged("StartTimeThursday");
                OnPropertyChanged("EndTimeThursday");
            }
        }
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Business Hours",
            "Work Hours",
            "Thursday"}, "Close Time", 7)]
        [PropertyHiddenByValue("EnableThursdayWorkingHours", false, true)]
        [TimePickerEditor()]
        public DateTime EndTimeThursday
        {
            get
            {
                return _endTimeThursday;
            }
            set
            {
                _endTimeThursday = value;
                OnPropertyChanged("EndTimeThursday");
                OnPropertyChanged("StartTimeThursday");
            }
        }
        /// <summary>
        /// False whenever the shared pair is in use, whatever IsWorkingThursday holds.
        /// </summary>
        [PropertyHidden()]
        public bool EnableThursdayWorkingHours
        {
            get
            {
                return IsWorkingThursday && SetWorkingHoursIndividually;
            }
        }
        /// <summary>
        /// Announces EnableFridayWorkingHours when Friday is switched on or off.
        /// </summary>
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Business Hours",
            "Work Days"}, "Friday", 4)]
        public bool IsWorkingFriday
        {
            get
            {
                return _isWorkingFriday;
            }
            set
            {
                _isWorkingFriday = value;
                OnPropertyChanged("EnableFridayWorkingHours");
            }
        }
        /// <summary>
        /// Friday's pair occupies order slots 8 and 9; each setter raises both Friday names.
        /// </summary>
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Business Hours",
            "Work Hours",
            "Friday"}, "Open Time", 8)]
        [PropertyHiddenByValue("EnableFridayWorkingHours", false, true)]
        [TimePickerEditor()]
        public DateTime StartTimeFriday
        {
            get
            {
                return _startTimeFriday;
            }
            set
            {
                _startTimeFriday = value;
                OnPropertyChanged("StartTimeFriday");
                OnPropertyChanged("EndTimeFriday");
            }
        }
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Business Hours",
            "Work Hours",
            "Friday"}, "Close Time", 9)]
        [PropertyHiddenByValue("EnableFridayWorkingHours", false, true)]
        [TimePickerEditor()]
        public DateTime EndTimeFriday
        {
            get
            {
                return _endTimeFriday;
            }
            set
            {
                _endTimeFriday = value;
                OnPropertyChanged("EndTimeFriday");
                OnPropertyChanged("StartTimeFriday");
            }
        }
        /// <summary>
        /// True only with Friday working and per-day hours on.
        /// </summary>
        [PropertyHidden()]
        public bool EnableFridayWorkingHours
        {
            get
            {
                return IsWorkingFriday && SetWorkingHoursIndividually;
            }
        }
        /// <summary>
        /// Announces EnableSaturdayWorkingHours, which reads this flag.
        /// </summary>
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Business Hours",
            "Work Days"}, "Saturday", 5)]
        public bool IsWorkingSaturday
        {
            get
            {
                return _isWorkingSaturday;
            }
            set
            {
                _isWorkingSaturday = value;
                OnPropertyChanged("EnableSaturdayWorkingHours");
            }
        }
        /// <summary>
        /// Saturday's open and close setters raise both Saturday names.
        /// </summary>
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Business Hours",
            "Work Hours",
            "Saturday"}, "Open Time", 10)]
        [PropertyHiddenByValue("EnableSaturdayWorkingHours", false, true)]
        [TimePickerEditor()]
        public DateTime StartTimeSaturday
        {
            get
            {
                return _startTimeSaturday;
            }
            set
            {
                _startTimeSaturday = value;
                OnPropertyChanged("StartTimeSaturday");
                OnPropertyChanged("EndTimeSaturday");
            }
        }
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Business Hours",
            "Work Hours",
            "Saturday"}, "Close Time", 11)]
        [PropertyHiddenByValue("EnableSaturdayWorkingHours", false, true)]
        [TimePickerEditor()]
        public DateTime EndTimeSaturday
        {
            get
            {
                return _endTimeSaturday;
            }
            set
            {
                _endTimeSaturday = value;
                OnPropertyChanged("EndTimeSaturday");
                OnPropertyChanged("StartTimeSaturday");
            }
        }
        /// <summary>
        /// True only for a Saturday work day in per-day mode.
        /// </summary>
        [PropertyHidden()]
        public bool EnableSaturdayWorkingHours
        {
            get
            {
                return IsWorkingSaturday && SetWorkingHoursIndividually;
            }
        }
        /// <summary>
        /// Announces EnableSundayWorkingHours, which reads this flag.
        /// </summary>
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Business Hours",
            "Work Days"}, "Sunday", 6)]
        public bool IsWorkingSunday
        {
            get
            {
                return _isWorkingSunday;
            }
            set
            {
                _isWorkingSunday = value;
                OnPropertyChanged("EnableSundayWorkingHours");
            }
        }
        /// <summary>
        /// Sunday's pair takes slots 12 and 13, the last per-day slots before
        /// SetWorkingHoursIndividually at 14.
        /// </summary>
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Business Hours",
            "Work Hours",
            "Sunday"}, "Open Time", 12)]
        [PropertyHiddenByValue("EnableSundayWorkingHours", false, true)]
        [TimePickerEditor()]
        public DateTime StartTimeSunday
        {
            get
            {
                return _startTimeSunday;
            }
            set
            {
                _startTimeSunday = value;
                OnPropertyChanged("StartTimeSunday");
                OnPropertyChanged("EndTimeSunday");
            }
        }
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Business Hours",
            "Work Hours",
            "Sunday"}, "Close Time", 13)]
        [PropertyHiddenByValue("EnableSundayWorkingHours", false, true)]
        [TimePickerEditor()]
        public DateTime EndTimeSunday
        {
            get
            {
                return _endTimeSunday;
            }
            set
            {
                _endTimeSunday = value;
                OnPropertyChanged("EndTimeSunday");
                OnPropertyChanged("StartTimeSunday");
            }
        }
        /// <summary>
        /// True only for a Sunday work day in per-day mode.
        /// </summary>
        [PropertyHidden()]
        public bool EnableSundayWorkingHours
        {
            get
            {
                return IsWorkingSunday && SetWorkingHoursIndividually;
            }
        }
        /// <summary>
        /// Its PropertyHiddenByValue rule names SetWorkingHoursIndividually directly rather than an
        /// Enable property, because the shared pair depends only on the mode flag and not on any
        /// one day. Its slots 1 and 2 overlap the Monday numbering but sit in the parent Work Hours
        /// category.
        /// </summary>
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Business Hours",
            "Work Hours"}, "Open Time", 1)]
        [TimePickerEditor()]
        [PropertyHiddenByValue("SetWorkingHoursIndividually", false, false)]
        public DateTime CommonStartTime
        {
            get
            {
                return _commonStartTime;
            }
            // Raises both shared-pair names so a listener re-reads the start and end together, as
            // validation compares them.
            set
            {
                _commonStartTime = value;
                OnPropertyChanged("CommonStartTime");
                OnPropertyChanged("CommonEndTime");
            }
        }
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Business Hours",
            "Work Hours"}, "Close Time", 2)]
        [TimePickerEditor()]
        [PropertyHiddenByValue("SetWorkingHoursIndividually", false, false)]
        public DateTime CommonEndTime
        {
            get
            {
                return _commonEndTime;
            }
            // Mirrors CommonStartTime: its own name first, then the partner's.
            set
            {
                _commonEndTime = value;
                OnPropertyChanged("CommonEndTime");
                OnPropertyChanged("CommonStartTime");
            }
        }
        /// <summary>
        /// Every EnableXWorkingHours getter reads this flag, so the setter raises all seven derived
        /// names, Sunday back to Monday, after its own. A day left off this list would not be
        /// announced as changed when the mode flips.
        /// </summary>
        [DataMember()]
        [PropertyClassification(new string[]
        {
            "Business Hours",
            "Work Hours"}, "Setup Times Individually", 14)]
        public bool SetWorkingHoursIndividually
        {
            get
            {
                return _setWorkingHoursIndividually;
            }
            set
            {
                _setWorkingHoursIndividually = value;
                OnPropertyChanged("SetWorkingHoursIndividually");
                OnPropertyChanged("EnableSundayWorkingHours");
                OnPropertyChanged("EnableSaturdayWorkingHours");
                OnPropertyChanged("EnableFridayWorkingHours");
                OnPropertyChanged("EnableThursdayWorkingHours");
                OnPropertyChanged("EnableWednesdayWorkingHours");
                OnPropertyChanged("EnableTuesdayWorkingHours");
                OnPropertyChanged("EnableMondayWorkingHours");
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when there is at least one subscriber. The name passed is
        /// not checked against real properties, so a misspelled name is sent as-is.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Builds the issue list for the schedule the current mode makes active and returns it as
        /// an array, empty rather than null when nothing is wrong. Per-day mode checks each working
        /// day's own pair. Shared mode checks the common pair once, and only if at least one day is
        /// marked working.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // In per-day mode the shared pair is never checked, even if it is inverted, because it
            // is not the active schedule.
            if (SetWorkingHoursIndividually)
            {
                if (IsWorkingMonday)
                {
                    // Building TimeSpans from Hour and Minute drops seconds and the date, so
                    // 09:00:45 and 09:00:10 compare equal.
                    TimeSpan openTimeMonday = new TimeSpan(StartTimeMonday.Hour, StartTimeMonday.Minute, 0);
                    TimeSpan closeTimeMonday = new TimeSpan(EndTimeMonday.Hour, EndTimeMonday.Minute, 0);
                    // The two tests are the same condition seen from each side, so an inverted
                    // pair raises both issues together. Start 17:00 and end 09:00 gives 17:00 >
                    // 09:00, which adds a Fatal issue keyed to StartTimeMonday and another keyed
                    // to EndTimeMonday. Equal times compare as 0 and raise nothing, so a
                    // zero-length day passes.
                    if (openTimeMonday.CompareTo(closeTimeMonday) > 0) issues.Add(new ValidationIssue(this, "OpenTime cannot be greater than CloseTime", "OpenTime cannot be greater than CloseTime", BreakLevel.Fatal, "StartTimeMonday"));
                    if (closeTimeMonday.CompareTo(openTimeMonday) < 0) issues.Add(new ValidationIssue(this, "CloseTime cannot be less than OpenTime", "CloseTime cannot be less than OpenTime", BreakLevel.Fatal, "EndTimeMonday"));
                }
                // Tuesday through Sunday repeat Monday's check with their own properties and
                // property names. A day not marked working is skipped even if its pair is
                // inverted.
                if (IsWorkingTuesday)
                {
                    TimeSpan openTimeTuesday = new TimeSpan(StartTimeTuesday.Hour, StartTimeTuesday.Minute, 0);
                    TimeSpan closeTimeTuesday = new TimeSpan(EndTimeTuesday.Hour, EndTimeTuesday.Minute, 0);
                    if (openTimeTuesday.CompareTo(closeTimeTuesday) > 0) issues.Add(new ValidationIssue(this, "OpenTime cannot be greater than CloseTime", "OpenTime cannot be greater than CloseTime", BreakLevel.Fatal, "StartTimeTuesday"));
                    if (closeTimeTuesday.CompareTo(openTimeTuesday) < 0) issues.Add(new ValidationIssue(this, "CloseTime cannot be less than OpenTime", "CloseTime cannot be less than OpenTime", BreakLevel.Fatal, "EndTimeTuesday"));
                }
                if (IsWorkingWednesday)
                {
                    TimeSpan openTimeWednesday = new TimeSpan(StartTimeWednesday.Hour, StartTimeWednesday.Minute, 0);
                    TimeSpan closeTimeWednesday = new TimeSpan(EndTimeWednesday.Hour, EndTimeWednesday.Minute, 0);
                    if (openTimeWednesday.CompareTo(closeTimeWednesday) > 0) issues.Add(new ValidationIssue(this, "OpenTime cannot be greater than CloseTime", "OpenTime cannot be greater than CloseTime", BreakLevel.Fatal, "StartTimeWednesday"));
                    if (closeTimeWednesday.CompareTo(openTimeWednesday) < 0) issues.Add(new ValidationIssue(this, "CloseTime cannot be less than OpenTime", "CloseTime cannot be less than OpenTime", BreakLevel.Fatal, "EndTimeWednesday"));
                }
                if (IsWorkingThursday)
                {
                    TimeSpan openTimeThursday = new TimeSpan(StartTimeThursday.Hour, StartTimeThursday.Minute, 0);
                    TimeSpan closeTimeThursday = new TimeSpan(EndTimeThursday.Hour, EndTimeThursday.Minute, 0);
                    if (openTimeThursday.CompareTo(closeTimeThursday) > 0) issues.Add(new ValidationIssue(this, "OpenTime cannot be greater than CloseTime", "OpenTime cannot be greater than CloseTime", BreakLevel.Fatal, "StartTimeThursday"));
                    if (closeTimeThursday.CompareTo(openTimeThursday) < 0) issues.Add(new ValidationIssue(this, "CloseTime cannot be less than OpenTime", "CloseTime cannot be less than OpenTime", BreakLevel.Fatal, "EndTimeThursday"));
                }
                if (IsWorkingFriday)
                {
                    TimeSpan openTimeFriday = new TimeSpan(StartTimeFriday.Hour, StartTimeFriday.Minute, 0);
                    TimeSpan closeTimeFriday = new TimeSpan(EndTimeFriday.Hour, EndTimeFriday.Minute, 0);
                    if (openTimeFriday.CompareTo(closeTimeFriday) > 0) issues.Add(new ValidationIssue(this, "OpenTime cannot be greater than CloseTime", "OpenTime cannot be greater than CloseTime", BreakLevel.Fatal, "StartTimeFriday"));
                    if (closeTimeFriday.CompareTo(openTimeFriday) < 0) issues.Add(new ValidationIssue(this, "CloseTime cannot be less than OpenTime", "CloseTime cannot be less than OpenTime", BreakLevel.Fatal, "EndTimeFriday"));
                }
                if (IsWorkingSaturday)
                {
                    TimeSpan openTimeSaturday = new TimeSpan(StartTimeSaturday.Hour, StartTimeSaturday.Minute, 0);
                    TimeSpan closeTimeSaturday = new TimeSpan(EndTimeSaturday.Hour, EndTimeSaturday.Minute, 0);
                    if (openTimeSaturday.CompareTo(closeTimeSaturday) > 0) issues.Add(new ValidationIssue(this, "OpenTime cannot be greater than CloseTime", "OpenTime cannot be greater than CloseTime", BreakLevel.Fatal, "StartTimeSaturday"));
                    if (closeTimeSaturday.CompareTo(openTimeSaturday) < 0) issues.Add(new ValidationIssue(this, "CloseTime cannot be less than OpenTime", "CloseTime cannot be less than OpenTime", BreakLevel.Fatal, "EndTimeSaturday"));
                }
                if (IsWorkingSunday)
                {
                    TimeSpan openTimeSunday = new TimeSpan(StartTimeSunday.Hour, StartTimeSunday.Minute, 0);
                    TimeSpan closeTimeSunday = new TimeSpan(EndTimeSunday.Hour, EndTimeSunday.Minute, 0);
                    if (openTimeSunday.CompareTo(closeTimeSunday) > 0) issues.Add(new ValidationIssue(this, "OpenTime cannot be greater than CloseTime", "OpenTime cannot be greater than CloseTime", BreakLevel.Fatal, "StartTimeSunday"));
                    if (closeTimeSunday.CompareTo(openTimeSunday) < 0) issues.Add(new ValidationIssue(this, "CloseTime cannot be less than OpenTime", "CloseTime cannot be less than OpenTime", BreakLevel.Fatal, "EndTimeSunday"));
                }
            }
            else if (IsWorkingMonday || IsWorkingTuesday || IsWorkingWednesday || IsWorkingThursday || IsWorkingFriday || IsWorkingSaturday || IsWorkingSunday)
            {
                // Reached only in shared mode with at least one working day. The check runs once
                // for the whole week: common times of 18:30 and 08:00 give the same two Fatal
                // issues, keyed to CommonStartTime and CommonEndTime.
                TimeSpan openTimeAll = new TimeSpan(CommonStartTime.Hour, CommonStartTime.Minute, 0);
                TimeSpan closeTimeAll = new TimeSpan(CommonEndTime.Hour, CommonEndTime.Minute, 0);
                if (openTimeAll.CompareTo(closeTimeAll) > 0) issues.Add(new ValidationIssue(this, "OpenTime cannot be greater than CloseTime", "OpenTime cannot be greater than CloseTime", BreakLevel.Fatal, "CommonStartTime"));
                if (closeTimeAll.CompareTo(openTimeAll) < 0) issues.Add(new ValidationIssue(this, "CloseTime cannot be less than OpenTime", "CloseTime cannot be less than OpenTime", BreakLevel.Fatal, "CommonEndTime"));
            }
            // An empty list gives an empty array, as happens in shared mode with no working days.
            return issues.ToArray();
        }

        /// <summary>
        /// Carries DataMember yet is hidden from the editor.
        /// </summary>
        [DataMember()]
        [PropertyHidden()]
        public string ActiveDirectoryLocationID { get; set; }

        /// <summary>
        /// Also serialized and hidden. Unlike Timezone, it has no drop-down of system zones
        /// attached.
        /// </summary>
        [DataMember()]
        [PropertyHidden()]
        [WritableValue()]
        public string AlternateTimezone { get; set; }
    }
}
