/*
 * A location record stored as extension data on a folder, holding a name, a timezone, a working
 * flag and start and end times for each weekday, a shared start and end time, and a default flag.
 * Its fields are persisted through the ORM, its properties are exposed as data members, and its
 * fields are carried through the writable export stream. BeforeSave runs before persistence and
 * keeps the default flag consistent across locations through LocationService. Save and Read carry
 * the location's address alongside the writable fields, using AddressService and a fixed tag.
 */
using System;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Organization;

namespace TorveNor.ServiceLayer.Services.Location
{
    /// <summary>
    /// ExtensionForType names Folder as the extended type. This matches BeforeSave, which saves
    /// another location through SaveFolderWithData using that location's EntityId.
    /// </summary>
    [ORMEntity, DataContract]
    [ExtensionForType(typeof(TorveNor.ServiceLayer.Services.Folder.Folder))]
    [Writable]
    [Exportable]
    public class Location : AbstractEntityExtensionData, IWritable
    {
        #region private properties

        /// <summary>
        /// Fields marked ORMField are persisted and fields marked WritableValue go into the export
        /// stream. Callers reach the same values through the DataMember properties below.
        /// </summary>
        [ORMField, WritableValue]
        private string _locationName = null;
        [ORMField, WritableValue]
        private string _timezone = null;

        // Business Hours
        [ORMField, WritableValue]
        private bool _isWorkingMonday = false;
        /// <summary>
        /// Each weekday follows the same pattern: it defaults to non-working, with a start of 09:00
        /// and an end of 17:00 on 1 January 2000.
        /// </summary>
        [ORMField, WritableValue]
        private DateTime _startTimeMonday = new DateTime(2000, 1, 1, 9, 0, 0);
        [ORMField, WritableValue]
        private DateTime _endTimeMonday = new DateTime(2000, 1, 1, 17, 0, 0);
        [ORMField, WritableValue]
        private bool _isWorkingTuesday = false;
        [ORMField, WritableValue]
        private DateTime _startTimeTuesday = new DateTime(2000, 1, 1, 9, 0, 0);
        [ORMField, WritableValue]
        private DateTime _endTimeTuesday = new DateTime(2000, 1, 1, 17, 0, 0);
        [ORMField, WritableValue]
        private bool _isWorkingWednesday = false;
        [ORMField, WritableValue]
        private DateTime _startTimeWednesday = new DateTime(2000, 1, 1, 9, 0, 0);
        [ORMField, WritableValue]
        private DateTime _endTimeWednesday = new DateTime(2000, 1, 1, 17, 0, 0);
        [ORMField, WritableValue]
        private bool _isWorkingThursday = false;
        [ORMField, WritableValue]
        private DateTime _startTimeThursday = new DateTime(2000, 1, 1, 9, 0, 0);
        [ORMField, WritableValue]
        private DateTime _endTimeThursday = new DateTime(2000, 1, 1, 17, 0, 0);
        [ORMField, WritableValue]
        private bool _isWorkingFriday = false;
        [ORMField, WritableValue]
        private DateTime _startTimeFriday = new DateTime(2000, 1, 1, 9, 0, 0);
        [ORMField, WritableValue]
        private DateTime _endTimeFriday = new DateTime(2000, 1, 1, 17, 0, 0);
        [ORMField, WritableValue]
        private bool _isWorkingSaturday = false;
        [ORMField, WritableValue]
        private DateTime _startTimeSaturday = new DateTime(2000, 1, 1, 9, 0, 0);
        [ORMField, WritableValue]
        private DateTime _endTimeSaturday = new DateTime(2000, 1, 1, 17, 0, 0);
        [ORMField, WritableValue]
        private bool _isWorkingSunday = false;
        [ORMField, WritableValue]
        private DateTime _startTimeSunday = new DateTime(2000, 1, 1, 9, 0, 0);
        [ORMField, WritableValue]
        private DateTime _endTimeSunday = new DateTime(2000, 1, 1, 17, 0, 0);
        /// <summary>
        /// The shared start and end times are stored alongside the seven per-day pairs with the
        /// same 09:00 to 17:00 defaults. Nothing in this class picks one set over the other.
        /// </summary>
        [ORMField, WritableValue]
        private bool _isBusinessTimeCommon = false;
        [ORMField, WritableValue]
        private DateTime _commonStartTime = new DateTime(2000, 1, 1, 9, 0, 0);
        [ORMField, WritableValue]
        private DateTime _commonEndTime = new DateTime(2000, 1, 1, 17, 0, 0);

        /// <summary>
        /// The column name is given explicitly here, unlike the other fields. BeforeSave reads and
        /// rewrites this flag on other locations, not only on this one.
        /// </summary>
        [ORMField("is_default"), WritableValue]
        private bool _isDefault = false;

        #endregion

        /// <summary>
        /// Save writes the address under this key and Read checks for the same key. Changing it
        /// breaks reading of streams written with the old value.
        /// </summary>
        internal const string ADDRESS_TAG = "location_address_tag";

        /// <summary>
        /// All state comes from the field initializers, so a new location is a non-default,
        /// non-working, unnamed one.
        /// </summary>
        public Location()
        {
            
        }

        [DataMember]
        public string LocationName
        {
            get
            {
                return this._locationName;
            }
            set
            {
                this._locationName = value;
            }
        }

        [DataMember]
        public string Timezone
        {
            get
            {
                return this._timezone;
            }
            set
            {
                this._timezone = value;
            }
        }

        #region Working Times

        /// <summary>
        /// These accessors pass values straight through. Nothing checks that a start time comes
        /// before its end time, or that times are set only on working days.
        /// </summary>
        [DataMember]
        public bool IsWorkingMonday
        {
            get
            {
                return _isWorkingMonday;
            }
            set
            {
                _isWorkingMonday = value;
            }
        }
        [DataMember]
        public DateTime StartTimeMonday
        {
            get
            {
                return _startTimeMonday;
            }
            set
            {
                _startTimeMonday = value;
            }
        }
        [DataMember]
        public DateTime EndTimeMonday
        {
            get
            {
                return _endTimeMonday;
            }
            set
            {
                _endTimeMonday = value;
            }
        }

        [DataMember]
        public bool IsWorkingTuesday
        {
            get
            {
                return _isWorkingTuesday;
            }
            set
            {
                _isWorkingTuesday = value;
            }
        }
        [DataMember]
        public DateTime StartTimeTuesday
        {
            get
            {
                return _startTimeTuesday;
            }
            set
            {
                _startTimeTuesday = value;
            }
        }
        [DataMember]
        public DateTime EndTimeTuesday
        {
            get
            {
                return _endTimeTuesday;
            }
            set
            {
                _endTimeTuesday = value;
            }
        }

        [DataMember]
        public bool IsWorkingWednesday
        {
            get
            {
                return _isWorkingWednesday;
            }
            set
            {
                _isWorkingWednesday = value;
            }
        }
        [DataMember]
        public DateTime StartTimeWednesday
        {
            get
            {
                return _startTimeWednesday;
            }
            set
            {
                _startTimeWednesday = value;
            }
        }
        [DataMember]
        public DateTime EndTimeWednesday
        {
            get
            {
                return _endTimeWednesday;
            }
            set
            {
                _endTimeWednesday = value;
            }
        }

        [DataMember]
        public bool IsWorkingThursday
        {
            get
            {
                return _isWorkingThursday;
            }
            set
            {
                _isWorkingThursday = value;
            }
        }
        [DataMember]
        public DateTime StartTimeThursday
        {
            get
            {
                return _startTimeThursday;
            }
            set
            {
                _startTimeThursday = value;
            }
        }
        [DataMember]
        public DateTime EndTimeThursday
        {
            get
            {
                return _endTimeThursday;
            }
            set
            {
                _endTimeThursday = value;
            }
        }

        [DataMember]
        public bool IsWorkingFriday
        {
            get
            {
                return _isWorkingFriday;
            }
            set
            {
                _isWorkingFriday = value;
            }
        }
        [DataMember]
        public DateTime StartTimeFriday
        {
            get
            {
                return _startTimeFriday;
            }
            set
            {
                _startTimeFriday = value;
            }
        }
        [DataMember]
        public DateTime EndTimeFriday
        {
            get
            {
                return _endTimeFriday;
            }
            set
            {
                _endTimeFriday = value;
            }
        }

        [DataMember]
        public bool IsWorkingSaturday
        {
            get
            {
                return _isWorkingSaturday;
            }
            set
            {
                _isWorkingSaturday = value;
            }
        }
        [DataMember]
        public DateTime StartTimeSaturday
        {
            get
            {
                return _startTimeSaturday;
            }
            set
            {
                _startTimeSaturday = value;
            }
        }
        [DataMember]
        public DateTime EndTimeSaturday
        {
            get
            {
                return _endTimeSaturday;
            }
            set
            {
                _endTimeSaturday = value;
            }
        }

        [DataMember]
        public bool IsWorkingSunday
        {
            get
            {
                return _isWorkingSunday;
            }
            set
            {
                _isWorkingSunday = value;
            }
        }
        [DataMember]
        public DateTime StartTimeSunday
        {
            get
            {
                return _startTimeSunday;
            }
            set
            {
                _startTimeSunday = value;
            }
        }
        [DataMember]
        public DateTime EndTimeSunday
        {
            get
            {
                return _endTimeSunday;
            }
            set
            {
                _endTimeSunday = value;
            }
        }

        [DataMember]
        public bool IsBusinessTimeCommon
        {
            get
            {
                return _isBusinessTimeCommon;
            }
            set
            {
                _isBusinessTimeCommon = value;
            }
        }
        [DataMember]
        public DateTime CommonStartTime
        {
            get
            {
                return _commonStartTime;
            }
            set
            {
                _commonStartTime = value;
            }
        }
        [DataMember]
        public DateTime CommonEndTime
        {
            get
            {
                return _commonEndTime;
            }
            set
            {
                _commonEndTime = value;
            }
        }

        #endregion

        [DataMember]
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
        /// Always false for locations, overriding the base entity's value.
        /// </summary>
        public override bool IsUserSettable
        {
            get
            {
                return false;
            }
        }

        #region Save and Read

        /// <summary>
        /// Runs the base hook first, then adjusts default flags through LocationService before this
        /// entity is written. It may therefore save a second location as a side effect.
        /// </summary>
        public override void BeforeSave()
        {
            base.BeforeSave();

            // Uses the current user context, so the lookup is scoped to whatever that context can
            // see. The result can be this same location if it is already stored as the default.
            Location currentDefaultLocataion = LocationService.Instance.GetDefaultLocation(UserContextHolder.GetCurrent());

            // A null result means no default exists yet. In that case this location is forced to
            // be the default even if the caller left IsDefault false, so the first saved location
            // becomes the default.
            if (currentDefaultLocataion != null)
            {
                // remove previous default
                if (this.IsDefault && currentDefaultLocataion.EntityId != EntityId)
                {
                    currentDefaultLocataion.IsDefault = false;
                    // The old default is written with its flag cleared before this entity is
                    // persisted. The two saves are separate calls.
                    LocationService.Instance.SaveFolderWithData(UserContextHolder.GetCurrent(), currentDefaultLocataion.EntityId, currentDefaultLocataion);
                }
            }
            else
            {
                // if no default set this one as default
                this.IsDefault = true;
            }

        }

        /// <summary>
        /// Restores the address written by Save. It does nothing when the tag is absent, so streams
        /// without an address leave the stored address untouched.
        /// </summary>
        public void Read(ReadStream stream)
        {
            if (stream.ContainsValue(ADDRESS_TAG))
            {
                // The bytes under the tag are deserialized back into an Address. They are then
                // handed to AddressService keyed by this location's EntityId, which must already
                // be set when Read is called.
                Address address = WritableHelper.Read<Address>(stream.GetValue<byte[]>(ADDRESS_TAG));
                AddressService.Instance.UpdateAddress(UserContextHolder.GetCurrent(), address, this.EntityId);
            }
        }

        /// <summary>
        /// Exports only the first address owned by this location. Any further addresses are not
        /// written. When the owner has no addresses, or the service returns null, the tag is
        /// omitted and Read later skips the address.
        /// </summary>
        public void Save(WriteStream stream)
        {
            Address[] addressList = AddressService.Instance.GetAllAddressesForOwner(UserContextHolder.GetCurrent(), this.EntityId);

            if (addressList != null && addressList.Length > 0)
            {
                stream.Add(ADDRESS_TAG, WritableHelper.Write(addressList[0]));
            }
        }

        #endregion
    }
}
