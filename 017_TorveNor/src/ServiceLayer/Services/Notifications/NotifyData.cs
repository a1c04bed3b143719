/*
 * Holds the settings edited when defining a notification: its type, enabled flag, recipient kind,
 * delivery modes, excluded accounts and optional processing and sending flows, grouped by category
 * attributes for a property editor. Most setters raise PropertyChanged so the editor can refresh.
 * Reading NotifyToList discovers the available recipient types. Choosing one through NotifyToType
 * creates an instance of that type by reflection and registers it in the composite context
 * provider under the "Notify To" key, so its own properties can be edited alongside these.
 * GetValidationIssues reports each required value that is still missing as a fatal issue.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;


namespace TorveNor.ServiceLayer.Services.Notifications
{
    [CategoryClassification(0, new string[] { "Notification Information" })]
    [CategoryClassification(1, new string[] { "Notification Flows" })]
    public class NotifyData : INotifyPropertyChanged, IValidationSource
    {
        // Key under which the chosen recipient object is registered in the context provider.
        public const string STR_NotifyTo = "Notify To";
        string folderID;
        // Maps a recipient type's short name to its full name; GetNotifyToList fills it and
        // CreateNotifyTo reads it.
        Dictionary<string, string> notifyTos = new Dictionary<string, string>();

        string notificationTypeName;
        // Do-not-notify entries, stored as one pipe-separated string; see DoNotNotify.
        string donotNotify;
        string notifyToType;
        string[] notifyToList;
        String[] notificationModes;
        bool isEnabled = true;
        public NotifyData(string folderID)
        {
            this.folderID = folderID;
        }

        // Provider must be set before NotifyToType is assigned, because CreateNotifyTo registers
        // the recipient object in it; the one-argument constructor leaves it unset.
        public NotifyData(string folderID, CompositeContextProvider provider) :this(folderID)
        {
            Provider = provider;
        }

        [PropertyHidden(false)]
        public string FolderID
        {
            get { return folderID; }
            set { folderID = value; }
        }

        [PropertyClassification(new string[] { "Notification Information" }, "Notification Type", 0)]
        [TypeEntityEditor(typeof(NotificationType))]
        public string NotificationTypeName
        {
            get { return notificationTypeName; }
            set
            {
                notificationTypeName = value;
                OnPropertyChanged("NotificationTypeName");
            }
        }

        [PropertyClassification(new string[] { "Notification Information" }, "Is Enabled", 1)]
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                isEnabled = value;
            }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Notification Processing" }, "Do Not Notify List", 3)]
        [SelectAccountsEditor]
        public string[] DoNotNotify
        {
            // Splits the stored string back into entries; returns null when nothing is stored,
            // never an empty array.
            get
            {
                if (!string.IsNullOrEmpty(donotNotify))
                    return donotNotify.Split('|');
                else
                    return null;
            }
            set
            {
                // Joins the entries with pipes: for ["a","b"] it builds "|a", then "|a|b", and the
                // trim leaves "a|b". A null or empty array stores an empty string, which the
                // getter reports as null.
                donotNotify = string.Empty;
                if (value != null && value.Length > 0)
                {
                    foreach (string val in value)
                    {
                        donotNotify = donotNotify + "|" + val;
                    }
                    donotNotify = donotNotify.Trim('|');
                }
            }
        }

        [SelectStringEditor("NotifyToList", SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(new string[] { "Notification Information" }, "Notification To Type", 2)]
        public string NotifyToType
        {
            get
            {
                return notifyToType;
            }
            set
            {
                // CreateNotifyTo stores the value; a null value leaves the previous type and
                // recipient in place, but the change event is still raised.
                CreateNotifyTo(value);
                OnPropertyChanged("NotifyToType");
            }
        }

        [PropertyHidden(true)]
        public string[] NotifyToList {
            get
            {
                // Rebuilds the list on every read, so newly found recipient types appear; the next
                // read overwrites any value given to the setter.
                GetNotifyToList();
                return notifyToList;
            }
            set
            {
                notifyToList = value;
            }
        }

        void GetNotifyToList()
        {
            // Keys by short type name; a name already present keeps its first full name, so
            // repeated reads add only new types.
            foreach (Type type in TypeUtilities.FindAllPublicTypes(typeof(NotifyTo)))
            {
                if (!notifyTos.ContainsKey(type.Name))
                    notifyTos.Add(type.Name, type.FullName);
            }
            List<string> NotifyToNames = new List<string>(notifyTos.Keys);
            notifyToList = NotifyToNames.ToArray();
        }
        protected NotifyTo NotifyTo { get; set; }

        protected CompositeContextProvider Provider { get; set; }

        [PropertyHidden()]
        public string[] NotificationModeList
        {
            get {
                // Offers the four delivery modes by name, sorted, as the choices for
                // NotificationModes.
                var notificationModes = new List<string>() { NotificationMode.Email.ToString(), NotificationMode.Sms.ToString(), NotificationMode.PopUp.ToString(), NotificationMode.Flow.ToString() };
                notificationModes.Sort();
                return notificationModes.ToArray();
            }
        }
        [PropertyClassification(new string[] { "Notification Information" }, "Notification Modes", 3)]
        [StringList("NotificationModeList")]
        public String[] NotificationModes
        {
            get
            {
                return notificationModes;
            }
            set
            {
                notificationModes = value;
                OnPropertyChanged("NotificationModes");
            }
        }

        string flowID;
        [PropertyClassification(new string[] { "Notification Flows" }, "Sending Flow", 4)]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow }, typeof(SendNotificationFlowBehavior))]
        public string FlowID
        {
            get
            {
                return flowID;
            }
            set
            {
                flowID = value;
                OnPropertyChanged("FlowID");
            }
        }

        bool processNotification;
        [PropertyClassification(new string[] { "Notification Flows" }, "Pre-Process Notification", 0)]
        public bool ProcessNotification
        {
            get
            {
                return processNotification;
            }
            set
            {
                processNotification = value;
                OnPropertyChanged("ProcessNotification");
            }
        }
        string processingFlowID;
        [PropertyHiddenByValue("ProcessNotification", true, false)]
        [PropertyClassification(new string[] { "Notification Processing" }, "Pre-Processing Flow", 1)]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow }, typeof(NotificationFlowBehavior))]
        public string ProcessingFlowID
        {
            get
            {
                return processingFlowID;
            }
            set
            {
                processingFlowID = value;
                OnPropertyChanged("ProcessingFlowID");
            }
        }

        // Exposes the composite provider, which also holds the recipient object under STR_NotifyTo
        // once a type has been chosen.
        public IContextProvider GetContextProvider()
        {
            return Provider;
        }

        void CreateNotifyTo(string type)
        {
            if (type != null)
            {
                notifyToType = type;
                // Looks up the full name recorded by GetNotifyToList; a name not yet recorded
                // makes the indexer throw, so NotifyToList must be read first.
                string NotifyToType = notifyTos[type];
                this.NotifyTo = (NotifyTo)Activator.CreateInstance(TypeUtilities.FindTypeByFullName(NotifyToType, true));
                // Removes any earlier recipient registration first, so the key holds only the
                // newly created object.
                if (Provider.ProviderExists(STR_NotifyTo))
                {
                    Provider.RemoveProvider(STR_NotifyTo);
                }
                Provider.AddProvider(STR_NotifyTo, new ReflectionContextProvider(NotifyTo));
            }
        }
        protected void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (string.IsNullOrEmpty(NotificationTypeName))
                issues.Add(new ValidationIssue(this, "Select any Notification Type", null, BreakLevel.Fatal, "NotificationTypeName"));
            if (string.IsNullOrEmpty(NotifyToType))
                issues.Add(new ValidationIssue(this, "Select any Notify To", null, BreakLevel.Fatal, "NotifyToType"));
            // A null mode array and an empty one get the same fatal issue.
            if (NotificationModes == null)
                issues.Add(new ValidationIssue(this, "Select any Notification Mode", null, BreakLevel.Fatal, "NotificationModes"));
            else if (NotificationModes.Length == 0)
                issues.Add(new ValidationIssue(this, "Select any Notification Mode", null, BreakLevel.Fatal, "NotificationModes"));
            // The processing flow is required only when pre-processing is turned on.
            if (ProcessNotification && string.IsNullOrEmpty(ProcessingFlowID))
                issues.Add(new ValidationIssue(this, "Processing Flow should be selected", null, BreakLevel.Fatal, "ProcessingFlowID"));

            return issues.ToArray();
        }
    }
}
