/*
 * Holds the persisted HTTP access settings attached to an ElementRegistration: which request
 * methods are accepted, whether local runs are allowed, an IP restriction, whether the flow runs
 * as a chosen account or under a named session, and whether results come back as JSON. Each
 * setting is an ORM-mapped writable field exposed through a property. GetValidationIssues reports
 * missing required choices as fatal issues. After an import, ImportEntityCompleted checks that the
 * referenced account or named session exists and records a persistent system validation issue
 * keyed by the entity id. Setting UseFlowAsAccountID clears that issue.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Utilities.SystemValidation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TorveNor.Design.Flow
{
    [Writable]
    [ExtensionForType(typeof(ElementRegistration))]
    public class PostToFlowExtensionData : AbstractEntityExtensionData, IValidationSource, INotifyPropertyChanged, IImportable
    {
        /// <summary>
        /// The three allow flags start as true, so a new instance accepts both POST and GET and
        /// allows local runs until they are switched off; unlike the other setters, theirs raise no
        /// PropertyChanged.
        /// </summary>
        [ORMField]
        [WritableValue]
        private bool allowPost = true;

        [ORMField]
        [WritableValue]
        private bool allowGet = true;

        [ORMField]
        [WritableValue]
        private bool allowLocalUsage = true;

        [PropertyClassification(1, "Allow Post", "Allowed Methods")]
        public bool AllowPost
        {
            get
            {
                return this.allowPost;
            }
            set
            {
                this.allowPost = value;
            }
        }

        [PropertyClassification(0, "Allow Get", "Allowed Methods")]
        public bool AllowGet
        {
            get
            {
                return this.allowGet;
            }
            set
            {
                this.allowGet = value;
            }
        }

        [PropertyClassification(5, "Allow Local Machine to Run Flow", "Permissions")]
        public bool AllowLocalUsage
        {
            get
            {
                return this.allowLocalUsage;
            }
            set
            {
                this.allowLocalUsage = value;
            }
        }

        /// <summary>
        /// Allowed IP addresses are persisted as one pipe-separated string, which IpsAllowed
        /// converts to and from an array.
        /// </summary>
        [ORMField]
        [WritableValue]
        private string ipsAllowed;

        [ORMField]
        [WritableValue]
        private bool restrictByIPAddress;

        [ORMField]
        [WritableValue]
        private string useFlowAsAccountID;

        [ORMField]
        [WritableValue]
        private bool useNamedSession;

        [ORMField]
        [WritableValue]
        private string namedSessionId;
        
        [PropertyClassification(6, "Restrict By IP Address", "Permissions")]
        public bool RestrictByIPAddress
        {
            get
            {
                return this.restrictByIPAddress;
            }
            set
            {
                this.restrictByIPAddress = value;
                // Also notifies IpsAllowed, whose PropertyHiddenByValue attribute refers to this
                // property, so listeners re-check it when the restriction is turned on or off.
                this.OnPropertyChanged("RestrictByIPAddress");
                this.OnPropertyChanged("IpsAllowed");
            }
        }

        [PropertyClassification(7, "Allowed IP Addresses", "Permissions")]
        [PropertyHiddenByValue("RestrictByIPAddress", true, false)]
        public string[] IpsAllowed
        {
            get
            {
                // Null storage gives an empty array, but the empty string the setter stores for
                // null splits into one empty element. Setting null and reading back therefore
                // returns [""] with Length 1, which GetValidationIssues handles by testing the
                // first element.
                if (this.ipsAllowed != null)
                {
                    return this.ipsAllowed.Split('|');
                }
                return new string[0];
            }
            set
            {
                if (value == null)
                {
                    this.ipsAllowed = "";
                }
                else
                {
                    this.ipsAllowed = String.Join("|", value);
                }
                this.OnPropertyChanged("IpsAllowed");
            }
        }

        [PropertyClassification(3, "Use Flow as Account", "Permissions")]
        [SelectAccountEditor]
        [PropertyHiddenByValue("UseNamedSession", false, false)]
        public string UseFlowAsAccountID
        {
            get
            {
                return this.useFlowAsAccountID;
            }
            set
            {
                this.useFlowAsAccountID = value;
                // Changing the account clears any persistent issue that ImportEntityCompleted
                // recorded for this entity, identified by EntityId alone.
                this.RemoveSystemValidation();
                this.OnPropertyChanged("UseFlowAsAccountID");
            }
        }
        [PropertyClassification(2, "Use Named Session", "Permissions")]
        public bool UseNamedSession
        {
            get
            {
                return this.useNamedSession;
            }
            set
            {
                this.useNamedSession = value;
                // Switching between account and named session also notifies UseFlowAsAccountID and
                // NamedSessionId, the two properties whose visibility attributes refer to
                // UseNamedSession.
                this.OnPropertyChanged("UseNamedSession");
                this.OnPropertyChanged("UseFlowAsAccountID");
                this.OnPropertyChanged("NamedSessionId");
            }
        }

        [PropertyClassification(4, "Named Session", "Permissions")]
        [BooleanPropertyHidden("UseNamedSession", false)]
        [EntityPickerEditor(new Type[] { typeof(NamedSession) }, "NAMED_SESSION_FOLDER_ID", "Named Session", true, false, true, PickerActions.Default)]
        public string NamedSessionId
        {
            get
            {
                return this.namedSessionId;
            }
            set
            {
                this.namedSessionId = value;
                this.OnPropertyChanged("NamedSessionId");
            }
        }
        [ORMField]
        [WritableValue]
        private bool resultsAsJSON;
        [PropertyClassification(7, "Return Results as JSON", "Allowed Methods")]
        public bool ResultsAsJSON
        {
            get
            {
                return this.resultsAsJSON;
            }
            set
            {
                this.resultsAsJSON = value;
                this.OnPropertyChanged("ResultsAsJSON");
            }
        }

        public override bool IsUserSettable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The session and account checks are exclusive, so at most one of them is reported. The IP
        /// check is independent, which gives at most two fatal issues, each tagged with the
        /// property it concerns.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            
            if (this.UseNamedSession && String.IsNullOrEmpty(NamedSessionId))
            {
                issues.Add(new ValidationIssue(this, "Please select a Named Session", "Please select a Named Session",
                    BreakLevel.Fatal, "NamedSessionId"));
            }
            else if (!this.UseNamedSession && String.IsNullOrEmpty(this.UseFlowAsAccountID))
            {
                issues.Add(new ValidationIssue(this, "Please select an Account", "Please select an Account",
                    BreakLevel.Fatal, "UseFlowAsAccountID"));
            }

            if (this.RestrictByIPAddress)
            {
                // IpsAllowed never returns null and builds a new array on each read; the
                // first-element test catches stored empty text, which splits into [""].
                if (IpsAllowed == null || IpsAllowed.Length == 0 || String.IsNullOrEmpty(IpsAllowed[0]))
                {
                    issues.Add(new ValidationIssue(this, "Please provide IPs to Restrict the flow usage", "Please provide IPs to Restrict the flow usage",
                BreakLevel.Fatal, "IpsAllowed"));
                }
            }
            return issues.ToArray();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local before the null check means a handler removed
            // between the check and the call cannot lead to invoking null.
            PropertyChangedEventHandler handler = this.PropertyChanged;

            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Only the branch chosen by UseNamedSession is checked: first for a missing id, then for
        /// an id that the service lookup under the current user context returns null for. At most
        /// one message results, and only a non-empty message is recorded as a persistent issue, so
        /// it outlasts this call.
        /// </summary>
        public void ImportEntityCompleted()
        {
            string entityName = this.GetEntity().EntityName;
            string errorMessage = String.Empty;
            if (!this.UseNamedSession)
            {
                if (String.IsNullOrEmpty(this.UseFlowAsAccountID))
                {
                    errorMessage = "AccountID can not be null for entity " + entityName;
                }
                else if (AccountService.Instance.GetByID(UserContextHolder.GetCurrent(), this.UseFlowAsAccountID) == null)
                {
                    errorMessage = "Account with id " + this.UseFlowAsAccountID + " is not found for entity " + entityName;
                }
            }
            else
            {
                if (String.IsNullOrEmpty(NamedSessionId))
                {
                    errorMessage = "NamedSessionId can not be null for entity " + entityName;
                }
                else if (NamedSessionService.Instance.GetById(UserContextHolder.GetCurrent(), this.NamedSessionId) == null)
                {
                    errorMessage = "NamedSession with id " + NamedSessionId + " is not found for entity " + entityName;
                }
            }
            
            if (!String.IsNullOrEmpty(errorMessage))
            {
                SystemValidationIssues.AddPersistentIssues(
                    new SystemValidationIssue[] { this.GetSystemValidationIssue(errorMessage) });
            }
        }

        /// <summary>
        /// Passes an issue carrying only this entity's id, the same Id that
        /// GetSystemValidationIssue stamps on the issues it builds.
        /// </summary>
        private void RemoveSystemValidation()
        {
            SystemValidationIssues.RemovePersistentIssues
                (new SystemValidationIssue[] { new SystemValidationIssue() { Id = this.EntityId } });
        }        
        
        /// <summary>
        /// Builds the persistent issue for this entity, with the details also prefixed into the
        /// Name under a fixed item type.
        /// </summary>
        private SystemValidationIssue GetSystemValidationIssue(string details)
        {
            return new SystemValidationIssue
            {
                Id = this.EntityId,
                Name = "Post To Flow Behavior Issue: " + details,
                Details = details,
                ValidationItemType = "Post To Flow Behavior Issue"
            };
        }

        public void CheckBeforeImport()
        {
        }
    }
}
