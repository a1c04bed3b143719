/*
 * Holds portal setup values (culture, language, account name, number, date and time formats,
 * editor auto-submit options, theme and change stamps, notification timeouts, branding) as a
 * serializable data contract. Each value sits in a private field behind a get/set pair that stores
 * and returns it unchanged, with no validation or conversion. The class is marked [DataContract]
 * and each public property [DataMember], so a DataContractSerializer reads and writes the values
 * through these properties rather than through the private fields.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Form;
using TorveNor.Security;
using TorveNor.ServiceLayer.Portal.Utilities;
using TorveNor.ServiceLayer.Services.Contact;
using TorveNor.ServiceLayer.Services.Contact.Notifications;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Accounts;
using System.IO.Compression;

namespace TorveNor.ServiceLayer.Services.Portal
{
    [DataContract]
    public class BasicPortalSetupInfo
    {
        /// <summary>
        /// No field is assigned here, so each starts at its type default: null strings and array, 0
        /// ints, false bools, TimeSpan.Zero and the enums' zero value. Deserialization runs no
        /// constructor or initializer, so a member missing from the payload also keeps that
        /// default.
        /// </summary>
        private string currentCulture;
        private string languageName;
        private string accountName;
        /// <summary>
        /// Nothing in this class links this flag to the separator and digit count below; both are
        /// stored and serialized whatever the flag holds.
        /// </summary>
        private bool defineNumberFormat;
        private string numberGroupSeparator;

        /// <summary>
        /// Any int is accepted, including zero and negative values; no range is enforced on set.
        /// </summary>
        private int numberOfDecimalDigits;
        private TimeFormats timeFormat;
        private DateFormats dateFormat;
        private bool autoSubmitEditorValue;
        private bool autoSubmitEditorOnFirstType;
        private bool autoSubmitEditorOnClear;
        private int autoSubmitInterval;
        private string themeName;
        /// <summary>
        /// The three stamps are opaque strings; this class neither parses nor compares them, and
        /// null or empty values pass through as given.
        /// </summary>
        private string themeTimestamp;
        private string accountTimeStamp;
        private string portalSettingsTimeStamp;
        private bool allowAutoAdd;
        private bool showContactOrder;
        /// <summary>
        /// Both timeouts default to TimeSpan.Zero when never set, and negative spans are stored
        /// unchanged.
        /// </summary>
        private TimeSpan notificationTimeout;
        private TimeSpan notificationItemsTimeout;
        private bool showDeveloperLevelErrors;
        private string slogan;
        /// <summary>
        /// The getter returns this same array reference, so a caller that changes its bytes changes
        /// the stored logo too; DataContractSerializer writes a byte array as Base64 text.
        /// </summary>
        private byte[] logo;
        private string _browserWebPageName;

        /// <summary>
        /// No Name is given, so the property name is the serialized element name; renaming any
        /// [DataMember] property changes the contract that existing clients send and expect.
        /// </summary>
        [DataMember]
        public string CurrentCulture
        {
            get
            {
                return this.currentCulture;
            }
            set
            {
                this.currentCulture = value;
            }
        }

        [DataMember]
        public string LanguageName
        {
            get
            {
                return this.languageName;
            }
            set
            {
                this.languageName = value;
            }
        }

        [DataMember]
        public string AccountName
        {
            get
            {
                return this.accountName;
            }
            set
            {
                this.accountName = value;
            }
        }

        [DataMember]
        public bool DefineNumberFormat
        {
            get
            {
                return this.defineNumberFormat;
            }
            set
            {
                this.defineNumberFormat = value;
            }
        }

        [DataMember]
        public string NumberGroupSeparator
        {
            get
            {
                return this.numberGroupSeparator;
            }
            set
            {
                this.numberGroupSeparator = value;
            }
        }

        [DataMember]
        public int NumberOfDecimalDigits
        {
            get
            {
                return this.numberOfDecimalDigits;
            }
            set
            {
                this.numberOfDecimalDigits = value;
            }
        }

        [DataMember]
        public string ThemeName
        {
            get
            {
                return this.themeName;
            }
            set
            {
                this.themeName = value;
            }
        }

        [DataMember]
        public string ThemeTimestamp
        {
            get
            {
                return this.themeTimestamp;
            }
            set
            {
                this.themeTimestamp = value;
            }
        }

        [DataMember]
        public string AccountTimeStamp
        {
            get
            {
                return this.accountTimeStamp;
            }
            set
            {
                this.accountTimeStamp = value;
            }
        }

        [DataMember]
        public string PortalSettingsTimeStamp
        {
            get
            {
                return this.portalSettingsTimeStamp;
            }
            set
            {
                this.portalSettingsTimeStamp = value;
            }
        }

        
        [DataMember]
        public TimeFormats TimeFormat
        {
            get
            {
                return this.timeFormat;
            }
            set
            {
                this.timeFormat = value;
            }
        }

        [DataMember]
        public DateFormats DateFormat
        {
            get
            {
                return this.dateFormat;
            }
            set
            {
                this.dateFormat = value;
            }
        }

        [DataMember]
        public bool AutoSubmitEditorValue
        {
            get
            {
                return this.autoSubmitEditorValue;
            }
            set
            {
                this.autoSubmitEditorValue = value;
            }
        }

        [DataMember]
        public bool AutoSubmitEditorOnFirstType
        {
            get
            {
                return this.autoSubmitEditorOnFirstType;
            }
            set
            {
                this.autoSubmitEditorOnFirstType = value;
            }
        }

        [DataMember]
        public bool AutoSubmitEditorOnClear
        {
            get
            {
                return this.autoSubmitEditorOnClear;
            }
            set
            {
                this.autoSubmitEditorOnClear = value;
            }
        }

        /// <summary>
        /// Stored as a plain int with no unit, bound or check applied here.
        /// </summary>
        [DataMember]
        public int AutoSubmitInterval
        {
            get
            {
                return this.autoSubmitInterval;
            }
            set
            {
                this.autoSubmitInterval = value;
            }
        }

        [DataMember]
        public bool AllowAutoAdd
        {
            get
            {
                return this.allowAutoAdd;
            }
            set
            {
                this.allowAutoAdd = value;
            }
        }

        [DataMember]
        public bool ShowContactOrder
        {
            get
            {
                return this.showContactOrder;
            }
            set
            {
                this.showContactOrder = value;
            }
        }

        [DataMember]
        public bool ShowDeveloperLevelErrors
        {
            get
            {
                return this.showDeveloperLevelErrors;
            }
            set
            {
                this.showDeveloperLevelErrors = value;
            }
        }

        [DataMember]
        public TimeSpan NotificationTimeout
        {
            get
            {
                return this.notificationTimeout;
            }
            set
            {
                this.notificationTimeout = value;
            }
        }

        [DataMember]
        public TimeSpan NotificationItemsTimeout
        {
            get
            {
                return this.notificationItemsTimeout;
            }
            set
            {
                this.notificationItemsTimeout = value;
            }
        }

        [DataMember]
        public string Slogan
        {
            get
            {
                return this.slogan;
            }
            set
            {
                this.slogan = value;
            }
        }

        /// <summary>
        /// May be null or empty; no size limit is applied before serialization.
        /// </summary>
        [DataMember]
        public byte[] Logo
        {
            get
            {
                return this.logo;
            }
            set
            {
                this.logo = value;
            }
        }

        [DataMember]
        public string BrowserWebPageName
        {
            get
            {
                return _browserWebPageName;
            }
            set
            {
                _browserWebPageName = value;
            }
        }

    }

}
