/*
 * Connects flows to Exchange Web Services. ExchangeServerDefinition holds connection settings,
 * ExchangeServerSteps exposes availability and out-of-office calls as flow steps, and
 * ExchangeWebServicesInit keeps one streaming subscription per stored
 * ExchangeNotificationHandlerDefinition. At startup Initialize registers a search filter, makes
 * sure the handler folder exists and calls RefreshEventHandlers, which subscribes new handlers and
 * cancels those no longer stored. Two static dictionaries map handler ID to subscription and
 * subscription ID back to handler: BuildSubscription fills both, and CancelSubscription or a
 * failed reconnect clears both. Each notification runs the handler's flow under a system user
 * context, and a dropped connection is reopened with the same subscription.
 */
using TorveNor.Design.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor;
using TorveNor.Design.Flow;
using Microsoft.Exchange.WebServices.Autodiscover;
using Microsoft.Exchange.WebServices.Data;
using TorveNor.ServiceLayer;
using TorveNor.Design.Properties.Attributes;
using Decisions.OAuth;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using Decisions.Exchange;
using TorveNor.ServiceLayer.Services.SearchFilters;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Data.Messaging;
using System.Web;

namespace Decisions.Exchange
{
    /// <summary>
    /// Holds the settings that Utilities.GetExchangeService turns into a client. The DataMember
    /// fields are serialized, and the PropertyClassification numbers order the editor fields inside
    /// the Authentication and Server groups. Password or OAuthTokenId is used depending on whether
    /// OAuthTokenId is empty.
    /// </summary>
    [AutoRegisterNativeType]
    [DataContract()]
    public class ExchangeServerDefinition
    {
        [DataMember()]
        [PropertyClassification(1, "User Email Address", "Authentication")]
        public string UserName { get; set; }

        [DataMember()]
        [PasswordText()]
        [PropertyClassification(2, "Password", "Authentication")]
        public string Password { get; set; }

        [DataMember()]
        [TokenPicker()]
        [PropertyClassification(3, "OAuth Token", "Authentication")]
        public string OAuthTokenId { get; set; }

        /// <summary>
        /// Must name an ExchangeVersion member, because GetExchangeService parses it with
        /// Enum.Parse; the editor offers only the names in AvailableVersions.
        /// </summary>
        [DataMember()]
        [PropertyClassification(10, "Exchange Server Version", "Server")]
        [SelectStringEditor(nameof(AvailableVersions))]
        public string ExchangeServerVersion { get; set; }

        /// <summary>
        /// Lists every ExchangeVersion name for the version picker. It has no DataMember, so it is
        /// computed on each read and never serialized.
        /// </summary>
        [PropertyHidden]
        public string[] AvailableVersions { get => Enum.GetNames(typeof(ExchangeVersion)); }

        /// <summary>
        /// When left empty, GetExchangeService falls back to autodiscover from UserName.
        /// </summary>
        [DataMember()]
        [PropertyClassification(20, "Exchange Server URL", "Server")]
        public string ExchangeServerURL { get; set; }

        /// <summary>
        /// Two definitions are equal only when version, user name, password, token ID and URL all
        /// match by ordinal comparison. A null value matches only another null, so a definition
        /// that differs only in password is not equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is ExchangeServerDefinition))
                return false;
            ExchangeServerDefinition serverDef2 = obj as ExchangeServerDefinition;
            return string.Equals(ExchangeServerVersion, serverDef2.ExchangeServerVersion) &&
                        ((UserName == null && serverDef2.UserName == null) || string.Equals(UserName, serverDef2.UserName)) &&
                        ((Password == null && serverDef2.Password == null) || string.Equals(Password, serverDef2.Password)) &&
                        ((OAuthTokenId == null && serverDef2.OAuthTokenId == null) || string.Equals(OAuthTokenId, serverDef2.OAuthTokenId)) &&
                        ((ExchangeServerURL == null && serverDef2.ExchangeServerURL == null) || string.Equals(ExchangeServerURL, serverDef2.ExchangeServerURL));

        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }



    }

    /// <summary>
    /// Every public static method here becomes a flow step under Integration/Exchange Web Services.
    /// Each one gets its service from the definition, logs any failure and rethrows it wrapped,
    /// with the email address in the message.
    /// </summary>
    [AutoRegisterMethodsOnClass(true, "Integration/Exchange Web Services")]
    public class ExchangeServerSteps
    {
        static Log log = new Log("Exchange Web Services");

        //OUT OF OFFICE STATES

        public static bool GetUserAvailability(ExchangeServerDefinition ExchangeServer, string EmailAddress, DateTime FromDate, DateTime ToDate)
        {
            // The default is available. The result stays true when no service is produced, when no
            // attendee result comes back, or when the window holds no calendar events.
            bool _isAvailable = true;
            try
            {
                //USE DEFAULT EXCHANGE SERVER
                ExchangeService service = Utilities.GetExchangeService(ExchangeServer);

                if (service != null)
                {
                    List<AttendeeInfo> oAttendees = new List<AttendeeInfo>();
                    oAttendees.Add(new AttendeeInfo() { SmtpAddress = EmailAddress });
                    TimeWindow oTimeWindow = new TimeWindow(FromDate, ToDate);
                    GetUserAvailabilityResults results = service.GetUserAvailability(oAttendees, oTimeWindow, AvailabilityData.FreeBusy);
                    // Only the count of returned events for the single attendee is checked, not
                    // their status. For example, one meeting from 10:00 to 10:30 inside a 9:00 to
                    // 17:00 window makes the result false.
                    if (results != null && results.AttendeesAvailability.Count > 0 && results.AttendeesAvailability[0].CalendarEvents.Count>0)
                    {
                        _isAvailable = false;
                    }
                }
            }
            catch (Exception ex)
            {
                string message = string.Format("GetUserAvailability error for {0}.", EmailAddress);
                log.Error(ex, message);
                // wrap before rethrowing
                throw new Exception(message, ex);
            }
            return _isAvailable;
        }
        public static OofSettings GetOutOfOfficeState(ExchangeServerDefinition ExchangeServer, string EmailAddress)
        {
            // Stays null when no service is produced or when Exchange returns no settings.
            OofSettings _fullSettings = null;
            try
            {
                //USE DEFAULT EXCHANGE SERVER
                ExchangeService service = Utilities.GetExchangeService(ExchangeServer);

                if (service != null)
                {
                    OofSettings oofSettings = service.GetUserOofSettings(EmailAddress);
                    if (oofSettings != null)
                        _fullSettings = oofSettings;  
                }

            }
            catch (Exception ex)
            {
                string message = string.Format("GetOutOfOfficeState error for {0}.", EmailAddress);
                log.Error(ex, message);
                // wrap before rethrowing
                throw new Exception(message, ex);
            }
            return _fullSettings;
        }
        public static void SetOutOfOfficeState(ExchangeServerDefinition ExchangeServer, string EmailAddress, OofState State, DateTime StartDate, DateTime EndDate, string InternalReply, string ExternalReply, OofExternalAudience ExternalAudience)
        {
            try
            {
                //USE DEFAULT EXCHANGE SERVER
                ExchangeService service = Utilities.GetExchangeService(ExchangeServer);

                if (service != null)
                {
                    // One complete settings object is sent. Both replies are wrapped in OofReply,
                    // and the window is built from StartDate and EndDate whatever State is, so
                    // callers pass every value even to change only the state.
                    OofSettings replySettings = new OofSettings
                    {
                        State = State,
                        Duration = new TimeWindow(StartDate, EndDate),
                        InternalReply = new OofReply(InternalReply),
                        ExternalReply = new OofReply(ExternalReply),
                        ExternalAudience = ExternalAudience
                    };
                    service.SetUserOofSettings(EmailAddress, replySettings);
                }
            }
            catch (Exception ex)
            {
                string message = string.Format("SetOutOfOfficeState error for {0}.", EmailAddress);
                log.Error(ex, message);
                // wrap before rethrowing
                throw new Exception(message, ex);
            }

        }

    }

    public class ExchangeWebServicesInit : IInitializable
    {
        private static Log log = new Log("Exchange Web Services");

        // The Exchange subscriptions for each handler, by handler ID
        private static Dictionary<string, StreamingSubscription> _subscriptionsByHandlerId = new Dictionary<string, StreamingSubscription>();

        // The other way around
        private static Dictionary<string, ExchangeNotificationHandlerDefinition> _handlersBySubscriptionId = new Dictionary<string, ExchangeNotificationHandlerDefinition>();

        /// <summary>
        /// Registers the filter for ExchangeNotificationFlowBehavior flows. It then creates the
        /// Exchange Event Handlers folder under the JOBS AND EVENTS FOLDER parent if it does not
        /// exist, and finally subscribes every stored handler. The folder calls run as a system
        /// user, so they do not depend on a signed-in account.
        /// </summary>
        public void Initialize()
        {
            EntitySearchFiltersRegistry.RegisterBehaviorFilter(typeof(ExchangeNotificationFlowBehavior).FullName, typeof(ExchangeNotificationFlowBehaviorFilter).FullName);
            SystemUserContext rootContext = new SystemUserContext();
            //check if system folder already exists
            if (!TorveNor.ServiceLayer.Services.Folder.FolderService.Instance.Exists(rootContext, ExchangeNotificationHandlerFolder.FOLDER_ID))
            {
                //if it doesn't, create it
                TorveNor.ServiceLayer.Services.Folder.FolderService.Instance.CreateSubFolder(
                    rootContext,
                    ExchangeNotificationHandlerFolder.FOLDER_ID,
                    ExchangeNotificationHandlerFolder.FOLDER_NAME,
                    typeof(ExchangeNotificationHandlerFolder).FullName,
                    "JOBS AND EVENTS FOLDER");
            }

            RefreshEventHandlers();

        }

        /// <summary>
        /// Reconciles the in-memory subscriptions with the stored handlers. Handlers already keyed
        /// in _subscriptionsByHandlerId are skipped and the others go through BuildSubscription.
        /// Any key that matches no stored handler ID is cancelled. Changed settings on an
        /// already-subscribed handler are not applied here; RefreshEventHandler does that.
        /// </summary>
        public static void RefreshEventHandlers()
        {
            var orm = new ORM<ExchangeNotificationHandlerDefinition>();
            var definitions = orm.Fetch();

            foreach (var handler in definitions)
            {
                // A handler whose earlier subscription failed was never added as a key, so it is
                // tried again on every refresh.
                if (_subscriptionsByHandlerId.ContainsKey(handler.Id))
                    // We don't want to create a duplicate subscription
                    continue;

                var subscription = BuildSubscription(handler);
            }

            var knownHandlers = definitions.Select(h => h.Id).ToList();

            // ToList takes a snapshot of the keys, because CancelSubscription removes entries from
            // the same dictionary while the loop runs.
            var deletedHandlers = _subscriptionsByHandlerId.Keys.Where(k => !knownHandlers.Contains(k)).ToList();

            foreach (var deletedHandlerId in deletedHandlers)
            {
                CancelSubscription(deletedHandlerId);
            }
        }

        /// <summary>
        /// Both map entries are removed before Unsubscribe runs. If Unsubscribe throws, only the
        /// error is logged, but the handler is already forgotten, so a later BuildSubscription can
        /// add its ID again without a duplicate key. An unknown ID does nothing.
        /// </summary>
        private static void CancelSubscription(string deletedHandlerId)
        {
            if (_subscriptionsByHandlerId.ContainsKey(deletedHandlerId))
            {
                var subscription = _subscriptionsByHandlerId[deletedHandlerId];
                try
                {
                    log.Debug($"Unsubscribing from Exchange subscription with ID {subscription.Id} because the handler was deleted.");
                    _subscriptionsByHandlerId.Remove(deletedHandlerId);
                    _handlersBySubscriptionId.Remove(subscription.Id);
                    //Unsubscribe from the Exchange Subscription instance.
                    subscription.Unsubscribe();
                }
                catch (Exception ex)
                {
                    log.Error(ex, $"Error unsubscribing from Exchange.  Subscription Id: {subscription.Id}.");
                }
            }
        }

        /// <summary>
        /// Re-subscribes one handler after its definition changes. Cancelling first lets
        /// BuildSubscription add the same handler ID again, where Dictionary.Add would otherwise
        /// throw on the duplicate key. A null handler is ignored.
        /// </summary>
        public static void RefreshEventHandler(ExchangeNotificationHandlerDefinition handler)
        {
            if (handler == null)
                return;

            // Only one subscription per service is allowed, so call Unsubscribe first
            CancelSubscription(handler.Id);

            BuildSubscription(handler);

        }

        private static StreamingSubscription BuildSubscription(ExchangeNotificationHandlerDefinition handler)
        {
            StreamingSubscription subscription = null;
            try
            {
                // A new definition is built from the handler's fields. Optional fields are copied
                // only when non-empty, so an empty string becomes null, and GetExchangeService
                // chooses OAuth or a fixed URL based on that emptiness.
                var server = new ExchangeServerDefinition()
                {
                    UserName = handler.UserName,
                    ExchangeServerVersion = handler.ExchangeServerVersion
                };

                if (!string.IsNullOrEmpty(handler.Password))
                    server.Password = handler.Password;
                if (!string.IsNullOrEmpty(handler.OAuthTokenId))
                    server.OAuthTokenId = handler.OAuthTokenId;
                if (!string.IsNullOrEmpty(handler.ExchangeServerURL))
                    server.ExchangeServerURL = handler.ExchangeServerURL;

                var exchangeService = Utilities.GetExchangeService(server);

                // Each stored folder and event string must name a WellKnownFolderName or EventType
                // member. For example, folder Inbox with event NewMail yields one FolderId and one
                // EventType. An unknown name makes Enum.Parse throw; the catch below logs it and
                // the handler stays unsubscribed.
                subscription = exchangeService.SubscribeToStreamingNotifications(
                    handler.ExchangeFolders.Select(f => new FolderId((WellKnownFolderName)Enum.Parse(typeof(WellKnownFolderName), f))).ToArray(),
                    handler.ExchangeEvents.Select(e => (EventType)Enum.Parse(typeof(EventType), e)).ToArray());

                // The 30 is the connection lifetime in minutes. When it ends, OnDisconnect fires
                // and Connection_OnDisconnect opens a new connection.
                StreamingSubscriptionConnection connection = new StreamingSubscriptionConnection(exchangeService, 30);
                connection.AddSubscription(subscription);

                connection.OnNotificationEvent += Connection_OnNotificationEvent;

                connection.OnDisconnect += Connection_OnDisconnect;

                // Both handlers are attached before Open, so notifications and disconnects from
                // the first moment reach them.
                connection.Open();

                // The maps are filled only after Open succeeds. On failure the method still
                // returns whatever subscription was created, or null if
                // SubscribeToStreamingNotifications itself threw, and nothing is recorded.
                _subscriptionsByHandlerId.Add(handler.Id, subscription);
                _handlersBySubscriptionId.Add(subscription.Id, handler);

                log.Debug($"Exchange subscription connected with ID: {subscription.Id}");
            }
            catch (Exception ex)
            {
                log.Error(ex, $"Error subscribing to Exchange server.  Handler name: {handler.EntityName}");
            }

            return subscription;
        }

        /// <summary>
        /// Runs the handler's flow once for each event in the batch. Each event gets its own system
        /// user context, registered as root and always unregistered in finally. Each event also has
        /// its own try block, so a failing flow is logged without stopping the remaining events.
        /// Events for a subscription no longer in the map are skipped.
        /// </summary>
        private static void Connection_OnNotificationEvent(object sender, NotificationEventArgs args)
        {
            foreach (var notification in args.Events)
            {
                var rootContext = new SystemUserContext();
                UserContextHolder.RegisterAsRoot(rootContext);
                try
                {
                    //Always have log and break on single error so that any handler errors don't kill the subscription connection.
                    if (_handlersBySubscriptionId.ContainsKey(args.Subscription.Id))
                    {
                        var handler = _handlersBySubscriptionId[args.Subscription.Id];
                        // Both folder IDs default to empty strings so the flow always receives all
                        // four inputs. The old parent is null for events that have no previous
                        // folder.
                        var parentFolderId = "";
                        if (notification.ParentFolderId != null)
                            parentFolderId = notification.ParentFolderId.UniqueId;
                        var oldParentFolderId = "";
                        if (notification.OldParentFolderId != null)
                            oldParentFolderId = notification.OldParentFolderId.UniqueId;

                        // The flow receives the event type as text (such as NewMail), the new and
                        // old parent folder unique IDs, and the event timestamp.
                        FlowEngine.StartSyncFlow(
                            FlowEngine.GetFlow(handler.NotificationFlowId),
                            new FlowStateData(
                                new KeyValuePairDataStructure("EventType", notification.EventType.ToString()),
                                new KeyValuePairDataStructure("ExchangeFolder", parentFolderId),
                                new KeyValuePairDataStructure("OldExchangeFolder", oldParentFolderId),
                                new KeyValuePairDataStructure("Timestamp", notification.TimeStamp)));
                    }

                }
                catch (Exception ex)
                {
                    log.Error(ex, $"Error running flow for Exchange subscription");
                }
                finally
                {
                    UserContextHolder.UnRegisterAsRoot(rootContext);
                }
            }
        }

        /// <summary>
        /// Reopens a dropped connection with the same subscription and service and wires up the
        /// same two handlers, so each 30-minute lifetime is renewed. If reopening throws, the
        /// handler is removed from both maps without Unsubscribe. It stays stored, so the next
        /// RefreshEventHandlers finds no key for it and builds a new subscription.
        /// </summary>
        private static void Connection_OnDisconnect(object sender, SubscriptionErrorEventArgs args)
        {
            if (args != null && args.Subscription != null)
            {
                log.Debug($"Subscription disconnected: {args.Subscription.Id}.  Attempting to re-establish.");
                // Reuseing subscription
                try
                {
                    var connection = new StreamingSubscriptionConnection(args.Subscription.Service, 30);
                    connection.AddSubscription(args.Subscription);
                    connection.OnNotificationEvent += Connection_OnNotificationEvent;

                    connection.OnDisconnect += Connection_OnDisconnect;

                    connection.Open();
                }
                catch (Exception ex)
                {
                    log.Error(ex, $"Error re-subscribing to Exchange server.  Subscription Id: {args.Subscription.Id}");
                    // If failed, delete this handler
                    if (_handlersBySubscriptionId.ContainsKey(args.Subscription.Id))
                    {
                        var handler = _handlersBySubscriptionId[args.Subscription.Id];
                        _subscriptionsByHandlerId.Remove(handler.Id);
                        _handlersBySubscriptionId.Remove(args.Subscription.Id);
                    }
                }
            }
        }
    }

}
