/*
 * Carries portal setup values as a DataContract: culture and language, account name, number, date
 * and time formats, editor auto-submit options, theme and timestamps, retry and notification
 * timeouts, error detail, slogan, logo and browser page name. Every property is a plain get and
 * set over its own private field, with no defaults, checks or change events. Only the properties
 * carry DataMember, so the serialized names come from the property names and the field names play
 * no part.
 */
using System;
using System.Runtime.Serialization;
namespace TorveNor.ServiceLayer.Services.Portal
{
    [DataContract]
    public class BasicPortalSetupInfo
    {
        /// <summary>
        /// Until a setter runs, each field holds its type default: null for the strings and the
        /// logo, false for the flags, 0 for the counts, TimeSpan.Zero for the timeouts and the zero
        /// value of each format enum.
        /// </summary>
        private string currentCulture;
        private string languageName;
        private string accountName;
        /// <summary>
        /// This flag and the two number settings below are stored independently, and no setter
        /// checks or changes another property.
        /// </summary>
        private bool defineNumberFormat;
        private string numberGroupSeparator;
        private int numberOfDecimalDigits;
        private TimeFormats timeFormat;
        private DateFormats dateFormat;
        private bool autoSubmitEditorValue;
        private bool autoSubmitEditorOnFirstType;
        private bool autoSubmitEditorOnClear;
        private int autoSubmitInterval;
        private string themeName;
        private string themeTimestamp;
        private string accountTimeStamp;
        private string portalSettingsTimeStamp;
        private bool allowAutoAdd;
        private bool showContactOrder;
        private TimeSpan methodRetryDialogTimeout;
        private int methodRetryDialogAttemptToShowError;
        private TimeSpan notificationTimeout;
        private TimeSpan notificationItemsTimeout;
        private bool showDeveloperLevelErrors;
        private string slogan;
        private byte[] logo;
        /// <summary>
        /// Only this field uses the underscore prefix; its serialized name still comes from the
        /// BrowserWebPageName property.
        /// </summary>
        private string _browserWebPageName;

        /// <summary>
        /// The DataMember name is taken from the property, so renaming any property here changes
        /// its serialized name and breaks reading of data written under the old name.
        /// </summary>
        [DataMember]
        public string CurrentCulture
        {
            get { return this.currentCulture; }
            set { this.currentCulture = value; }
        }

        [DataMember]
        public string LanguageName
        {
            get { return this.languageName; }
            set { this.languageName = value; }
        }

        [DataMember]
        public string AccountName
        {
            get { return this.accountName; }
            set { this.accountName = value; }
        }

        [DataMember]
        public bool DefineNumberFormat
        {
            get { return this.defineNumberFormat; }
            set { this.defineNumberFormat = value; }
        }
        [DataMember]
        public string NumberGroupSeparator
        {
            // The separator is a free string, so it may be null, empty or longer than one
            // character.
            get { return this.numberGroupSeparator; }
            set { this.numberGroupSeparator = value; }
        }
        [DataMember]
        public int NumberOfDecimalDigits
        {
            // Stored as given, with no range check, so negative values are kept too.
            get { return this.numberOfDecimalDigits; }
            set { this.numberOfDecimalDigits = value; }
        }

        [DataMember]
        public string ThemeName
        {
            get { return this.themeName; }
            set { this.themeName = value; }
        }
        [DataMember]
        public string ThemeTimestamp
        {
            // The timestamps are plain strings; nothing in this class parses or compares them.
            get { return this.themeTimestamp; }
            set { this.themeTimestamp = value; }
        }
        [DataMember]
        public string AccountTimeStamp
        {
            get { return this.accountTimeStamp; }
            set { this.accountTimeStamp = value; }
        }
        [DataMember]
        public string PortalSettingsTimeStamp
        {
            get { return this.portalSettingsTimeStamp; }
            set { this.portalSettingsTimeStamp = value; }
        }

        [DataMember]
        public TimeFormats TimeFormat
        {
            // By default, the DataContract serializer writes enum values by member name, so
            // renaming a TimeFormats or DateFormats member changes the stored form.
            get { return this.timeFormat; }
            set { this.timeFormat = value; }
        }
        [DataMember]
        public DateFormats DateFormat
        {
            get { return this.dateFormat; }
            set { this.dateFormat = value; }
        }

        [DataMember]
        public bool AutoSubmitEditorValue
        {
            get { return this.autoSubmitEditorValue; }
            set { this.autoSubmitEditorValue = value; }
        }
        [DataMember]
        public bool AutoSubmitEditorOnFirstType
        {
            get { return this.autoSubmitEditorOnFirstType; }
            set { this.autoSubmitEditorOnFirstType = value; }
        }
        [DataMember]
        public bool AutoSubmitEditorOnClear
        {
            get { return this.autoSubmitEditorOnClear; }
            set { this.autoSubmitEditorOnClear = value; }
        }
        [DataMember]
        public int AutoSubmitInterval
        {
            // The interval has no unit given here and no range check, so zero and negative values
            // are kept as set.
            get { return this.autoSubmitInterval; }
            set { this.autoSubmitInterval = value; }
        }
        [DataMember]
        public bool AllowAutoAdd
        {
            get { return this.allowAutoAdd; }
            set { this.allowAutoAdd = value; }
        }

        [DataMember]
        public bool ShowContactOrder
        {
            get { return this.showContactOrder; }
            set { this.showContactOrder = value; }
        }

        [DataMember]
        public TimeSpan MethodRetryDialogTimeout
        {
            // No timeout is checked, so TimeSpan.Zero and negative spans are stored as set.
            get { return this.methodRetryDialogTimeout; }
            set { this.methodRetryDialogTimeout = value; }
        }

        [DataMember]
        public int MethodRetryDialogAttemptToShowError
        {
            get { return this.methodRetryDialogAttemptToShowError; }
            // A plain count with no range check.
            set { this.methodRetryDialogAttemptToShowError = value; }
        }

        [DataMember]
        public bool ShowDeveloperLevelErrors
        {
            get { return this.showDeveloperLevelErrors; }
            set { this.showDeveloperLevelErrors = value; }
        }

        [DataMember]
        public TimeSpan NotificationTimeout
        {
            get { return this.notificationTimeout; }
            set { this.notificationTimeout = value; }
        }
        [DataMember]
        public TimeSpan NotificationItemsTimeout
        {
            get { return this.notificationItemsTimeout; }
            set { this.notificationItemsTimeout = value; }
        }

        [DataMember]
        public string Slogan
        {
            get { return this.slogan; }
            set { this.slogan = value; }
        }
        [DataMember]
        public byte[] Logo
        {
            // The getter returns the same array the setter received, so changing its bytes through
            // one reference is seen through every other.
            get { return this.logo; }
            set { this.logo = value; }
        }

        [DataMember]
        public string BrowserWebPageName
        {
            get { return _browserWebPageName; }
            set { _browserWebPageName = value; }
        }
    }
}
