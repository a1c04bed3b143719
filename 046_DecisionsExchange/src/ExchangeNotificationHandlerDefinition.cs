/*
 * Stores one Exchange event handler as a persisted entity that is restricted to one folder, and
 * shows its settings in two editor sections, Server and Events. The string fields are mapped to
 * the database as they are. The folder and event lists go through an XML-serializing converter and
 * read back as empty arrays when unset. Three hidden properties fill the dropdowns with the member
 * names of ExchangeVersion, WellKnownFolderName and EventType, so the saved values are those names
 * as plain strings. The save and delete hooks pass control to ExchangeWebServicesInit, which keeps
 * the live mailbox subscriptions in line with what is stored.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Microsoft.Exchange.WebServices.Data;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.Exchange
{
    /// <summary>
    /// An Exchange event handler, kept in the Exchange Event Handlers folder: the mailbox to watch
    /// (server and credentials as in ExchangeServerDefinition), its folders and event types, and the
    /// flow run for each event. Saving it (re)subscribes to the mailbox; deleting it unsubscribes.
    /// </summary>
    [ORMEntity]
    [DataContract]
    [Writable]
    [RestrictEntityFolder(ExchangeNotificationHandlerFolder.FOLDER_ID)]
    public class ExchangeNotificationHandlerDefinition : AbstractFolderEntity
    {
        /// <summary>
        /// Section names that PropertyClassification uses to group the fields in the editor.
        /// </summary>
        private const string SECTION_SERVER = "Server";
        private const string SECTION_EVENTS = "Events";

        /// <summary>
        /// Primary key of the stored row; it is hidden in the editor, and nothing in this class
        /// assigns it.
        /// </summary>
        [ORMPrimaryKeyField]
        [WritableValue]
        private string id;
        [DataMember]
        [PropertyHidden]
        public string Id { get { return id; } set { id = value; } }

        [ORMField, WritableValue]
        private string userName;
        [DataMember]
        [PropertyClassification(1, "User Email Address", SECTION_SERVER)]
        public string UserName { get { return userName; } set { userName = value; } }

        [ORMField, WritableValue]
        private string password;
        [DataMember]
        [PasswordText]
        [PropertyClassification(2, "Password", SECTION_SERVER)]
        public string Password { get { return password; } set { password = value; } }

        [ORMField, WritableValue]
        private string oAuthTokenId;
        [DataMember]
        [TokenPicker]
        [PropertyClassification(3, "OAuth Token", SECTION_SERVER)]
        public string OAuthTokenId { get { return oAuthTokenId; } set { oAuthTokenId = value; } }

        /// <summary>
        /// Holds an ExchangeVersion member name picked from AvailableVersions; nothing here checks
        /// that a stored string still names a member.
        /// </summary>
        [ORMField, WritableValue]
        private string exchangeServerVersion;
        [DataMember]
        [SelectStringEditor(nameof(AvailableVersions))]
        [PropertyClassification(10, "Exchange Server Version", SECTION_SERVER)]
        public string ExchangeServerVersion { get { return exchangeServerVersion; } set { exchangeServerVersion = value; } }

        /// <summary>
        /// The empty setter drops any assigned value, so the list is always rebuilt from the enum's
        /// current names.
        /// </summary>
        [PropertyHidden]
        public string[] AvailableVersions { get => Enum.GetNames(typeof(ExchangeVersion)); set { } }

        [ORMField, WritableValue]
        private string exchangeServerURL;
        [DataMember]
        [PropertyClassification(20, "Exchange Server URL", SECTION_SERVER)]
        public string ExchangeServerURL { get { return exchangeServerURL; } set { exchangeServerURL = value; } }

        /// <summary>
        /// Names of the mailbox folders watched (WellKnownFolderName values, e.g. "Inbox").
        /// </summary>
        [ORMField(typeof(ORMXmlSerializedFieldConverter)), WritableValue]
        private string[] exchangeFolders;
        /// <summary>
        /// A null field reads as an empty array, so callers can loop over it without a null check,
        /// while the stored value itself stays null.
        /// </summary>
        [DataMember]
        [SelectStringEditor(nameof(AvailableFolders), SelectStringEditorType.DropdownList, true, false, false, true)]
        [PropertyClassification(30, "Exchange Folders", SECTION_EVENTS)]
        public string[] ExchangeFolders { get { return exchangeFolders ?? new string[0]; } set { exchangeFolders = value; } }

        /// <summary>
        /// Supplies the choices for ExchangeFolders; the empty setter ignores assignments, as with
        /// AvailableVersions.
        /// </summary>
        [PropertyHidden]
        public string[] AvailableFolders { get => Enum.GetNames(typeof(WellKnownFolderName)); set { } }

        /// <summary>
        /// Names of the events handled (EventType values, e.g. "NewMail").
        /// </summary>
        [ORMField(typeof(ORMXmlSerializedFieldConverter)), WritableValue]
        private string[] exchangeEvents;
        [DataMember]
        [SelectStringEditor(nameof(AvailableEvents), SelectStringEditorType.DropdownList, true, false, false, true)]
        [PropertyClassification(40, "Exchange Events", SECTION_EVENTS)]
        public string[] ExchangeEvents { get { return exchangeEvents ?? new string[0]; } set { exchangeEvents = value; } }

        /// <summary>
        /// Supplies the choices for ExchangeEvents from the EventType member names.
        /// </summary>
        [PropertyHidden]
        public string[] AvailableEvents { get => Enum.GetNames(typeof(EventType)); set { } }

        [ORMField, WritableValue]
        private string notificationFlowId;
        /// <summary>
        /// Only Flow elements filtered by ExchangeNotificationFlowBehavior are offered, and the
        /// picker can also edit or create a flow.
        /// </summary>
        [DataMember]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow }, typeof(ExchangeNotificationFlowBehavior), PickerActions.Pick | PickerActions.Edit | PickerActions.Create)]
        [PropertyClassification(50, "Notification Flow", SECTION_EVENTS)]
        public string NotificationFlowId { get { return notificationFlowId; } set { notificationFlowId = value; } }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // Both arguments are ignored, so every caller gets the same single Edit action, and
            // that action is the grid's default.
            return new BaseActionType[]
            {
                new EditEntityAction(typeof(ExchangeNotificationHandlerDefinition), "Edit", "Edit Exchange Event Handler") { IsDefaultGridAction = true }
            };
        }

        /// <summary>
        /// A new subscription is made with the saved values (the old one, if any, is cancelled).
        /// </summary>
        public override void AfterSave()
        {
            base.AfterSave();
            // Runs after the base save handling, so the refresh works from this instance with its
            // values as saved.
            ExchangeWebServicesInit.RefreshEventHandler(this);
        }

        /// <summary>
        /// Handlers no longer stored lose their subscriptions.
        /// </summary>
        public override void AfterDelete()
        {
            base.AfterDelete();
            // No handler is passed because the deleted one is no longer stored, so the refresh
            // goes over the handlers that remain.
            ExchangeWebServicesInit.RefreshEventHandlers();
        }
    }
}
