/*
 * Sends notifications chosen by event type. SendNotification walks from an entity's folder up
 * through its parent folders and then to a shared default folder. On the way it collects the
 * enabled Notification records of that type, turns each record's recipients into handlers, and
 * runs every distinct handler once with its message. A message can be rewritten on the way by a
 * flow, first for the type and then for each record. The direct senders reach emails, accounts or
 * groups without any folder lookup, and the Queue methods package the same requests as
 * NotificationJob objects for a thread queue named Notifications. Initialize seeds and repairs the
 * stored notification types, SMS carriers and default notifications; the other members read,
 * store, toggle and filter Notification records.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Services.ServerManagement;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    using Folder = TorveNor.ServiceLayer.Services.Folder.Folder;

    /// <summary>
    /// The service is reached through the static Instance property, and the attributes register it
    /// under the name NotificationService for INotificationService. The only state shared between
    /// calls is static: the log, and the carrier array that Initialize fills.
    /// </summary>
    [AutoRegisterService("NotificationService", typeof (INotificationService))]
    [RegisterUser]
    [RecordReplay]
    [HoldEvents]
    public class NotificationService : AuthenticatedService, INotificationService, IInitializable
    {
        #region Fields

        /// <summary>
        /// Set only by Initialize. It holds the carriers that were in the store before Initialize
        /// added any missing defaults, so carriers stored in that same call are not in it.
        /// GetSMSCarriers and GetSMSCarrierByName read the entity cache, not this array.
        /// </summary>
        private static SMSCarrier[] carriers = null;

        /// <summary>
        /// A single static log is shared by every caller of this class and by the nested job
        /// classes.
        /// </summary>
        private static Log log = new Log("Notifications");

        #region Default Notification Type Ids

        /// <summary>
        /// Initialize pairs each fixed id below with one type name. A stored type with that name
        /// but another id is deleted, and a missing one is created with this id, so callers can
        /// pass these constants to SendNotification and find the type. Changing a value here makes
        /// the next Initialize delete the stored type of that name and store a new one under the
        /// new id. Notification records keep whatever NotificationTypeID they were saved with.
        /// </summary>
        private const string TaskCreatedId = "49575633-3cd2-40ba-802e-6aefe06d0527";
        private const string AssignmentAddedId = "eef99c4e-2162-4ccf-9c54-16d22fc13657";
        /// <summary>
        /// This name is not among Initialize's delete checks. A stored Assignment Removed type with
        /// a different id is therefore kept as it is, and no second type with this id is added.
        /// </summary>
        private const string AssignmentRemovedId = "A43008B9-F9A8-4FC5-B743-C16B7344B03D";
        /// <summary>
        /// Besides naming the type, Initialize uses this id to look for the default Notify To
        /// Assigned notification and to create it when none exists.
        /// </summary>
        private const string NotifyToAssignedId = "78d9889d-02f3-4cd1-ae30-fd628a7b2570";
        private const string TaskStatusChangedId = "84900bb1-c84d-498d-b2ce-b45e9f90bdd0";
        private const string ChatCreatedId = "1547317a-d113-4c4b-8afc-7f7afd483399";
        /// <summary>
        /// Used twice in Initialize: as the id of the type named by
        /// ASSIGNMENT_STATE_CHANGED_NOTIFICATION_TYPE_NAME, and as the type id that
        /// CheckAndSetupAssignmentStateChangeNotification searches for.
        /// </summary>
        private const string AssignmentStateChangedId = "02d59067-1056-455c-b561-53d44863b817";
        private const string DocumentCreatedId = "a1f8cbf2-f153-498f-b75c-8c39e321085a";
        private const string CommentCreatedId = "19ce66b9-84d2-4c77-8dc1-7ad0b6791f2d";
        private const string QuickCommentCreatedId = "7cfc4aa5-5dac-4f3c-a776-a534bc03b74d";
        private const string AccountCreatedId = "54206fa3-b811-4181-911f-d3480aabd761";
        /// <summary>
        /// Initialize also gives this name to a stored type still named Account Deleted; that
        /// renamed type keeps its own id.
        /// </summary>
        private const string AccountDeactivatedId = "a1db6a36-9e0d-430b-b79f-e8f6a80a1421";
        private const string AccountActivatedId = "0c1ed00f-4e0e-456b-9199-ca9e27329e34";
        private const string GroupCreatedId = "adfbbf0d-afea-46c1-9a9e-a9c536782a64";
        private const string GroupDeletedId = "9745e31b-ec3b-4579-9a5b-e807e3487f0c";
        private const string AccountPermissionsCreatedId = "a28a971b-bcc2-4ed3-ad03-f53206a8a2f6";
        private const string AccountPermissionsRevokedId = "ce098b07-36c4-4a2a-8e14-5831139f590c";
        private const string PageCreatedId = "7d80fa15-1496-4aca-bf42-354a02a9d932";
        private const string PageEditedId = "88c38585-56a1-4350-82ae-359887a4ef04";
        private const string FaqCreatedId = "a9085bdc-4815-467e-9873-22e4a9b5aae2";
        private const string ArticleCreatedId = "e944c830-ab85-4ba7-8997-cb58c54bfcfc";
        private const string AlertCreatedId = "49f10baa-9501-4774-9728-01e6d482cb34";
        private const string ExternalLinkCreatedId = "0c20ea6d-2e8b-4eb1-8b1f-05c9a2b4425c";
        private const string InternalLinkCreatedId = "9551916b-14d1-4788-86de-c58279dee54d";
        private const string FolderBehaviorChangedId = "d28fa3a3-fb71-4f18-a173-9b5c1fc2feb2";
        private const string InstallationCompletedId = "077a1d06-d3ba-4ca4-af6e-96b2a762dc71";
        private const string EntityMovedToFolderId = "2d482386-8719-4bf8-9bca-ba4ecbd05261";
        private const string UserFirstLoginId = "9e70dc65-51f7-4dcd-b5ff-dd324a160f5a";

        //Instance Status Messages
        internal const string InstanceStartingId = "52F81B14-46D6-4A5F-9F33-BCE39D289A08";
        /// <summary>
        /// The instance lifecycle ids are internal rather than private, so other code in this
        /// assembly can refer to them. Initialize repairs and creates their types in the same way
        /// as the private ids above.
        /// </summary>
        internal const string InstanceStartedId = "14ADD6D1-DFFF-4881-B31D-9F114C5501E5";
        internal const string InstanceStoppedId = "4A156C0F-E367-488B-8BC7-BCDE08C1E7C2";
        internal const string InstanceFailedId = "3580D603-267B-46AD-A99C-6A1233D601EF";
        // For HA
        internal const string InstanceStoppingId = "027FEA75-C0AC-4180-87B2-FD48DAFF406D";
        internal const string InstanceDisablingId = "F9E37BDB-7561-407D-9BAC-54560C0061F4";
        internal const string InstanceDisabledId = "7C89CFF9-949B-4C57-A2F9-D536F402657F";
        
        /// <summary>
        /// Initialize stores a type with this id under USER_MENTION_NOTICE_TYPE_NAME. It also
        /// creates a default notification for the type when no notification with this type id
        /// exists.
        /// </summary>
        internal const string UserMentionedNotificationTypeId = "73fe2e42-a45e-4675-9d18-ae3a631c1df1";
        public const string USER_MENTION_NOTICE_TYPE_NAME = "User Mentioned";

        /// <summary>
        /// The owner notice type is only added when its name is missing; it is not among the delete
        /// checks. Its default notification is created by CheckAndSetupOwnerNotification.
        /// </summary>
        internal const string OwnerNoticeNotificationTypeId = "6bc5d5ce-7ebb-11e7-80ee-34f64bb288a0";
        public const string OWNER_NOTICE_NOTIFICATION_TYPE_NAME = "Owner Notification";

        /// <summary>
        /// Public so that other code can find the type by name through GetNotificationTypeByName.
        /// Initialize compares stored names against this exact string.
        /// </summary>
        public const string ASSIGNMENT_STATE_CHANGED_NOTIFICATION_TYPE_NAME = "Assignment State Changed";
        #endregion

        /// <summary>
        /// Serves two roles: the label of the designer create action, and the key under which
        /// GetProvider stores NotifyData and EditObject reads it back. Both lookups use this one
        /// constant, so they stay in step.
        /// </summary>
        private const string STR_Notificationdata = "Notification";
        /// <summary>
        /// Holds the same string as NotifyToAssignedId.
        /// </summary>
        private const string NOTIFY_TO_ASSIGNED_ID = "78d9889d-02f3-4cd1-ae30-fd628a7b2570";

        #endregion
        #region Public Methods

        /// <summary>
        /// The type id must be non-null and must name a stored type, because the type's Enabled and
        /// processing settings are read before anything else. The method returns quietly when the
        /// type is disabled or when no handler is found. If any handler fails, it throws once at
        /// the end, after every handler has been tried.
        /// </summary>
        public void SendNotification(AbstractUserContext userContext, string notificationTypeID, string entityID, string entityFolderID, NotificationMessage message)
        {
            if (notificationTypeID == null)
                throw new ArgumentNullException("notificationTypeID");

            log.Debug("Send notifications for the type having id {0}", notificationTypeID);

            // The entity's folder is read with the caller's context. The hierarchy walk below
            // starts from this folder.
            Folder folder = FolderService.Instance.GetByID(userContext, entityFolderID);

            List<Folder> folderHeirarchy = new List<Folder>();
            NotificationType type = GetNotificationType(userContext, notificationTypeID);
            // A disabled type stops the send before any flow runs or any folder is searched.
            if (!type.Enabled)
            {
                log.Info($"{type.EntityName} - Enabled {type.Enabled}");
                return;
            }
            // Maps each handler to the message it will receive. Because keys are matched by the
            // handler's own equality, a handler produced by several records is run only once. The
            // indexer below overwrites on each match, so the last record to reach a handler
            // decides its message. For example, with entity folder A inside B: if records in A and
            // in the default folder both yield handler H, H receives the message prepared for the
            // default folder's record.
            Dictionary<INotificationHandler, NotificationMessage> handlers = new Dictionary<INotificationHandler, NotificationMessage>();
            // Type-level processing runs once, before any folder is read. Unlike the per-record
            // processing below, a failure here is wrapped and rethrown, which ends the whole send.
            if (type.ProcessNotification && !String.IsNullOrEmpty(type.ProcessingFlowID))
            {
                log.Info("Processing Notification as its Enabled on the NotificationType");
                try
                {
                    // The processed message replaces the input, so every record and handler starts
                    // from this version.
                    message = ProcessMessage(userContext, message, type.ProcessingFlowID);
                }
                catch (Exception e)
                {
                    throw new LoggedException(String.Format("error processing notification message. Notification type : {0}, Flow Id : {1}", notificationTypeID, type.ProcessingFlowID), e);
                }
            }

            // Collects the folder and its parents in order, nearest first. For entity folder C
            // inside B inside root R, the list is C, B, R. If the folder lookup returned null, the
            // loop adds nothing and only the default folder is searched.
            for (Folder f = folder; f != null; f = f.GetFolder())
            {
                folderHeirarchy.Add(f);
            }

            // The default folder is read with a new system context whatever the caller's rights
            // are. It is appended last, so its records apply to every entity and are processed
            // after all folder-specific ones.
            Folder defaultNotificationTypeFolder = FolderService.Instance.GetByID(new SystemUserContext(), "DEFAULT NOTIFICATION FOLDER");
            folderHeirarchy.Add(defaultNotificationTypeFolder);

            foreach (Folder folderItem in folderHeirarchy)
            {
                log.Info("Notification - Checking folder " + folderItem.EntityName + " for Notifications");
                Notification[] notifyArray = folderItem.GetEntitiesOfType<Notification>();
                // Logs both a null result and an empty one. Only a null result skips the loop
                // below.
                if (notifyArray == null || notifyArray.Length == 0)
                {
                    log.Info("Notification - No Notification Entities found in " + folderItem.EntityName);
                }
                if (notifyArray != null)
                {
                    foreach (Notification notify in notifyArray)
                    {
                        log.Info("Notification - " + notify.EntityName + " - " + notify.NotificationTypeID + " checked with " + notificationTypeID);
                        // The string == comparison is ordinal and case-sensitive. The id passed in
                        // must therefore match the record's stored id exactly, including letter
                        // case; some constants above are upper case and others lower case.
                        if (notify.Enabled && notify.NotificationTypeID == notificationTypeID)
                        {
                            log.Info("Notification - Checking Handlers for " + notify.EntityName);
                            NotificationMessage messageToHandler;

                            // Per-record processing starts from the message left after type-level
                            // processing. A failure logs a warning and skips only this record;
                            // other records still go on.
                            if (notify.ProcessNotification && !String.IsNullOrEmpty(notify.ProcessingFlowID))
                            {
                                try
                                {
                                    messageToHandler = ProcessMessage(userContext, message, notify.ProcessingFlowID);
                                }
                                catch (Exception e)
                                {
                                    log.Warn(e, String.Format("error processing message for notification '{0}'", notify.EntityName ?? ""));
                                    continue;
                                }
                            }
                            else
                            {
                                // Without record-level processing, every such record hands the
                                // same message object to its handlers.
                                messageToHandler = message;
                            }

                            try
                            {
                                // Modes are worked out from the record's mode strings each time a
                                // record matches. The result is passed to every recipient of the
                                // record.
                                NotificationMode[] modes = GetNotificationModes(notify);
                                log.Info("Notification - Modes found " + string.Join(",", modes));
                                log.Info("Notification - Notify To List - " + string.Join(",", notify.NotifyToList.Select(ntl => ntl.NotifyToID)));
                                foreach (NotifyTo notificationTo in notify.NotifyToList)
                                {
                                    
                                    // Each recipient entry resolves its own handlers from the
                                    // entity id, the entity folder, the modes and the record
                                    // itself. One entry can yield several handlers.
                                    INotificationHandler[] notificationHandlers = notificationTo.GetNotificationHandlers(userContext, entityID, entityFolderID, modes, notify);
                                    if (notificationHandlers == null || notificationHandlers.Length == 0)
                                    {
                                        log.Info("Notification - No Notification Handlers Found for " + notificationTo.NotifyToID);
                                    }

                                    foreach (INotificationHandler notificationHandler in notificationHandlers)
                                    {
                                        log.Info("Notification - Adding Handler - " + notificationHandler.ToString());
                                        // The indexer inserts a new key or replaces the message of
                                        // an existing one. Add would throw on a handler already in
                                        // the map.
                                        handlers[notificationHandler] = messageToHandler;
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // An exception while resolving handlers for this record is logged,
                                // and the search moves on to the next record. Handlers already put
                                // in the map from this record's earlier recipients stay there and
                                // are still run.
                                log.Warn(e, String.Format("error sending notification '{0}'", notify.EntityName ?? ""));
                            }
                        }
                    }
                }
            }

            // Having no matching record or recipient is not an error. Nothing is sent and nothing
            // is thrown.
            if (handlers.Count == 0)
            {
                log.Info("Notification - NO HANDLERS FOUND - Returning from Send Notification Routine");
                return;
            }
            var handlerList = new List<INotificationHandler>();

            foreach (INotificationHandler notificationHandler in handlers.Keys)
            {
                if (!handlerList.Contains(notificationHandler))
                {
                    handlerList.Add(notificationHandler);
                }
            }
            // Sorting uses the default comparer of the handler objects, so the run order comes
            // from the handlers' own comparison, not from the order of folders or records.
            handlerList.Sort();
            log.Info("Notification - Refined Handlers - " + string.Join(",", handlerList));
            // Counts failing handlers so that every handler gets its turn before the method
            // reports failure.
            int failureCount = 0;
            foreach (INotificationHandler handler in handlerList)
            {
                try
                {
                    if (handlers.ContainsKey(handler))
                    {
                        log.Info("Notification - Doing Notification for " + handler.ToString());
                        // Each handler receives the message stored for it in the map, which may
                        // differ from one handler to another when record-level flows ran.
                        handler.DoNotification(handlers[handler]);
                    }
                }
                catch (Exception e)
                {
                    // The exception is logged and counted instead of thrown, so one failing
                    // handler does not stop the handlers after it.
                    failureCount = failureCount + 1;
                    log.Warn(e, "Exception sending message to handler: " + handler.ToString());
                }
            }

            if (failureCount != 0)
            {
                // Thrown after the loop. For example, with five handlers of which two throw, three
                // messages are delivered and this exception reports 2.
                throw new LoggedException(String.Format("Could not send out {0} notifications.  Pls see Logs.", failureCount));
            }
        }
        /// <summary>
        /// Finds the name of the input that a processing flow expects. The flow must be registered,
        /// its behaviour type must be NotificationFlowBehavior, and it must declare at least one
        /// input. Each failed check throws, and ProcessMessage lets that exception reach its
        /// caller.
        /// </summary>
        private string GetProcessingFlowInputName(string flowId)
        {
            ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
            ElementRegistration reg = orm.Fetch(flowId);
            if (reg == null)
                throw new EntityNotFoundException(String.Format("flow '{0}' does not exist", flowId)) { EntityTypeName = typeof(ElementRegistration).FullName, EntityID = flowId };

            // Compares the full type name string with the stored BehaviorType. Any other flow kind
            // is refused before it is started.
            if (!typeof(NotificationFlowBehavior).FullName.Equals(reg.BehaviorType))
                throw new LoggedException(String.Format("flow '{0}' is not a valid notification message processing flow", flowId));

            // Only the first declared input is used; the message is bound to that name.
            return reg.InputData[0].Name;
        }

        /// <summary>
        /// Runs a processing flow with the message as its single input and returns the message the
        /// flow produces. The input name comes from GetProcessingFlowInputName, so a flow that is
        /// missing or of the wrong kind throws before it starts.
        /// </summary>
        private NotificationMessage ProcessMessage(AbstractUserContext userContext, NotificationMessage message, string flowId)
        {
            string name = GetProcessingFlowInputName(flowId);

            List<DataPair> inputData = new List<DataPair>();
            inputData.Add(new DataPair(name, message));

            // The flow's result data is read directly from the value StartSyncFlow returns.
            DataPair[] results = FlowEngine.StartSyncFlow(flowId, inputData.ToArray()).ResultData;

            // Only the first result is used. Its OutputValue is cast to NotificationMessage, so a
            // first output of any other type fails the cast.
            if (results.Length > 0)
                return (NotificationMessage) results[0].OutputValue;

            // A flow that returns no results at all is reported as an error rather than passing
            // the old message on.
            throw new LoggedException(String.Format("flow '{0}' did not returned NotificationMessage", flowId));
        }

        /// <summary>
        /// Converts a record's stored mode strings into NotificationMode values, in their stored
        /// order. The strings are compared exactly, so their letter case must match.
        /// </summary>
        private NotificationMode[] GetNotificationModes(Notification notify)
        {
            List<NotificationMode> modes = new List<NotificationMode>();

            foreach (string mode in notify.NotificationModes)
            {
                switch (mode)
                {
                    case "Email":
                        modes.Add(NotificationMode.Email);
                        break;
                    case "PopUp":
                        modes.Add(NotificationMode.PopUp);
                        break;
                    case "Sms":
                        modes.Add(NotificationMode.Sms);
                        break;
                    // Any other string, including an unknown or misspelt one, becomes Flow, but
                    // only when the record has a FlowId. Otherwise it is dropped. For example,
                    // Email and Flow with an empty FlowId give just Email.
                    default: 
                        if(!String.IsNullOrEmpty(notify.FlowId))
                            modes.Add(NotificationMode.Flow);
                        break;
                }
            }

            // Duplicates are not removed: two Email strings give two Email entries.
            return modes.ToArray();
        }

        /// <summary>
        /// Sends one email per address, right away on the calling thread. An exception from one
        /// address propagates and the remaining addresses are not sent; an empty array sends
        /// nothing.
        /// </summary>
        public void SendNotificationToEmail(AbstractUserContext userContext, string[] toUsers, NotificationMessage message)
        {
            if (toUsers == null)
                throw new ArgumentNullException("toUsers");
            if (message == null)
                throw new ArgumentNullException("message");

            log.Debug("Send notification to emails");

            foreach (string email in toUsers)
            {
                new EmailNotificationHandler(email).DoNotification(message);
            }
        }

        /// <summary>
        /// Emails the address set as ServerAdministratorEmail in the settings. When that setting is
        /// empty, it logs a fatal entry instead of throwing, so the caller gets no error.
        /// </summary>
        public void SendNotificationToServerAdmin(AbstractUserContext userContext, NotificationMessage message)
        {
            if (message == null)
                throw new ArgumentNullException("message");

            log.Debug("Send notification to emails");

            // The settings are read on each call, so a changed administrator address applies to
            // the next notification.
            string adminEmail = Settings.GetSettings().ServerAdministratorEmail;
            if (!string.IsNullOrEmpty(adminEmail))
            {
                new EmailNotificationHandler(adminEmail).DoNotification(message);
            }
            else
            {
                log.Fatal("Platform error occured and Server Administrator could not be notified.", new Exception("Please setup ServerAdministratorEmail in Settings.xml"));
            }
        }

        /// <summary>
        /// Looks up the group and sends to each member account immediately through
        /// CreateNotificationHandler. An exception from one member's handler stops the members
        /// after it.
        /// </summary>
        public void SendNotificationToGroup(AbstractUserContext userContext, string groupID, GroupIdentifierType identifierType, NotificationCommunicationType communicationType, NotificationMessage message)
        {
            if (groupID == null)
                throw new ArgumentNullException("groupID");
            if (message == null)
                throw new ArgumentNullException("message");

            log.Debug("Send notification to the group having id/group name {0}", groupID);
            Group group;

            // The lookups run under a system context wrapped for disposal, not under the caller's
            // context. The wrapper is disposed when the using block ends, after all members have
            // been sent to.
            using (DisposableUserContext systemContext = new DisposableUserContext(new SystemUserContext()))
            {
                // GroupID looks the group up by id; any other identifier type treats the argument
                // as a group name.
                if (identifierType == GroupIdentifierType.GroupID)
                    group = GroupService.Instance.GetByID(systemContext, groupID);
                else
                    group = GroupService.Instance.GetByGroupName(systemContext, groupID);

                if (group == null)
                    throw new LoggedException("could not find account with " + identifierType.ToString() + " " + groupID);

                // A null member array sends nothing, and null entries inside it are skipped.
                Account[] accountsForCurrentGroup = group.GetAccountsForCurrentGroup();
                if (accountsForCurrentGroup != null)
                {
                    foreach (Account account in accountsForCurrentGroup)
                    {
                        if (account != null)
                            CreateNotificationHandler(communicationType, account, message);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up one account under a system context and sends to it immediately. It throws when
        /// no account matches, before anything is sent.
        /// </summary>
        public void SendNotificationToAccount(AbstractUserContext userContext, string accountID, UserIdentifierType identifierType, NotificationCommunicationType communicationType, NotificationMessage message)
        {
            if (accountID == null)
                throw new ArgumentNullException("accountID");
            if (message == null)
                throw new ArgumentNullException("message");

            log.Debug("Send notification to the account having id/email address {0}", accountID);

            Account account;

            using (DisposableUserContext systemContext = new DisposableUserContext(new SystemUserContext()))
            {
                // AccountID looks the account up by id; any other identifier type treats the
                // argument as an email address.
                if (identifierType == UserIdentifierType.AccountID)
                    account = AccountService.Instance.GetByID(systemContext, accountID);
                else
                    account = AccountService.Instance.GetByEmail(systemContext, accountID);

                if (account == null)
                    throw new LoggedException("could not find account with " + identifierType.ToString() + " " + accountID);

                CreateNotificationHandler(communicationType, account, message);
            }
        }

        /// <summary>
        /// Builds a handler for the chosen channel and runs it at once. A communication type other
        /// than the three listed sends nothing and raises no error.
        /// </summary>
        private void CreateNotificationHandler(NotificationCommunicationType communicationType, Account account, NotificationMessage message)
        {
            switch (communicationType)
            {
                case NotificationCommunicationType.Email:
                    new EmailNotificationHandler(account.EmailAddress).DoNotification(message);
                    break;
                case NotificationCommunicationType.PopUp:
                    // A pop-up needs only the account id. The SMS handler receives the whole
                    // account, and the email handler only its address.
                    new PopUpNotificationHandler {AccountId = account.AccountID}.DoNotification(message);
                    break;
                case NotificationCommunicationType.SMS:
                    new SMSNotificationHandler(account).DoNotification(message);
                    break;
            }
        }

        /// <summary>
        /// Unlike SendNotificationToAccount, the lookups here use the caller's context. Accounts
        /// are handled in order and the first unknown one throws. For example, with ids a, missing,
        /// c: a is sent to, then the exception is thrown, and c is never reached.
        /// </summary>
        public void SendNotificationToAccounts(AbstractUserContext userContext, string[] accountIDs, UserIdentifierType identifierType, NotificationCommunicationType communicationType, NotificationMessage message)
        {
            if (accountIDs == null)
                throw new ArgumentNullException("accountIDs");
            if (message == null)
                throw new ArgumentNullException("message");

            log.Debug("Send notification to the accounts");
            foreach (string accountID in accountIDs)
            {
                Account account;

                if (identifierType == UserIdentifierType.AccountID)
                    account = AccountService.Instance.GetByID(userContext, accountID);
                else
                    account = AccountService.Instance.GetByEmail(userContext, accountID);

                if (account == null)
                    throw new LoggedException("could not find account with " + identifierType.ToString() + " " + accountID);

                CreateNotificationHandler(communicationType, account, message);
            }
        }

        /// <summary>
        /// Runs four steps in order: repair or seed the notification types, seed the SMS carriers,
        /// ensure the default notifications in the default folder, and on the control instance
        /// ensure the hosting notifications. The default notifications use type ids that the first
        /// step has just put in place.
        /// </summary>
        public void Initialize()
        {
            var notificationTypeORM = new ORM<NotificationType>();
            NotificationType[] notifyTypes = notificationTypeORM.Fetch(false);
            var typeNames = new List<string>();
            // A null result seeds all the default types directly. Otherwise each known name is
            // first checked for a wrong id, and then any missing name is added.
            if (notifyTypes != null)
            {
                foreach (var notifyType in notifyTypes)
                {
                    // Each branch deletes a stored type whose name is known but whose id is not
                    // the fixed constant. After this loop, a listed name is left in the store only
                    // under its fixed id.
                    if (notifyType.EntityName == "Notify To Assigned")
                    {
                        if (notifyType.NotificationTypeID != NotifyToAssignedId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Task Created")
                    {
                        if (notifyType.NotificationTypeID != TaskCreatedId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Assignment Added")
                    {
                        if (notifyType.NotificationTypeID != AssignmentAddedId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Task Status Changed")
                    {
                        if (notifyType.NotificationTypeID != TaskStatusChangedId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Chat Created")
                    {
                        if (notifyType.NotificationTypeID != ChatCreatedId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == ASSIGNMENT_STATE_CHANGED_NOTIFICATION_TYPE_NAME)
                    {
                        if (notifyType.NotificationTypeID != AssignmentStateChangedId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Document Created")
                    {
                        if (notifyType.NotificationTypeID != DocumentCreatedId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Comment Created")
                    {
                        if (notifyType.NotificationTypeID != CommentCreatedId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Quick Comment Created")
                    {
                        if (notifyType.NotificationTypeID != QuickCommentCreatedId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Account Created")
                    {
                        if (notifyType.NotificationTypeID != AccountCreatedId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Account Deactivated")
                    {
                        if (notifyType.NotificationTypeID != AccountDeactivatedId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Account Activated")
                    {
                        if (notifyType.NotificationTypeID != AccountActivatedId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Group Created")
                    {
                        if (notifyType.NotificationTypeID != GroupCreatedId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Group Deleted")
                    {
                        if (notifyType.NotificationTypeID != GroupDeletedId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Account Permissions Created")
                    {
                        if (notifyType.NotificationTypeID != AccountPermissionsCreatedId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Account Permissions Revoked")
                    {
                        if (notifyType.NotificationTypeID != AccountPermissionsRevokedId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Page Created")
                    {
                        if (notifyType.NotificationTypeID != PageCreatedId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Page Edited")
                    {
                        if (notifyType.NotificationTypeID != PageEditedId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "FAQ Created")
                    {
                        if (notifyType.NotificationTypeID != FaqCreatedId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Article Created")
                    {
                        if (notifyType.NotificationTypeID != ArticleCreatedId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Alert Created")
                    {
                        if (notifyType.NotificationTypeID != AlertCreatedId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "External Link Created")
                    {
                        if (notifyType.NotificationTypeID != ExternalLinkCreatedId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Internal Link Created")
                    {
                        if (notifyType.NotificationTypeID != InternalLinkCreatedId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Folder Behavior Changed")
                    {
                        if (notifyType.NotificationTypeID != FolderBehaviorChangedId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Installation Completed")
                    {
                        if (notifyType.NotificationTypeID != InstallationCompletedId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Entity Moved to Folder")
                    {
                        if (notifyType.NotificationTypeID != EntityMovedToFolderId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Account First Login")
                    {
                        if (notifyType.NotificationTypeID != UserFirstLoginId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Instance Starting")
                    {
                        if (notifyType.NotificationTypeID != InstanceStartingId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Instance Started")
                    {
                        if (notifyType.NotificationTypeID != InstanceStartedId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Instance Stopped")
                    {
                        if (notifyType.NotificationTypeID != InstanceStoppedId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Instance Failed")
                    {
                        if (notifyType.NotificationTypeID != InstanceFailedId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Instance Stopping")
                    {
                        if (notifyType.NotificationTypeID != InstanceStoppingId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Instance Disabling")
                    {
                        if (notifyType.NotificationTypeID != InstanceDisablingId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == "Instance Disabled")
                    {
                        if (notifyType.NotificationTypeID != InstanceDisabledId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                    else if (notifyType.EntityName == USER_MENTION_NOTICE_TYPE_NAME)
                    {
                        if (notifyType.NotificationTypeID != UserMentionedNotificationTypeId)
                        {
                            notificationTypeORM.Delete(notifyType);
                        }
                    }
                }

                // Names are read again after the deletes above, so the checks below go by what is
                // left in the store, not by what was loaded at the start.
                Array.ForEach(notificationTypeORM.Fetch(false) ?? new NotificationType[0], t => typeNames.Add(t.EntityName));

                // Each missing name is stored with its fixed id. A name removed by the deletes
                // above is missing from the re-read list, so it is stored again here with the
                // right id.
                if (!typeNames.Contains("Task Created"))
                {
                    notificationTypeORM.Store(new NotificationType("Task Created", true) { NotificationTypeID = TaskCreatedId });
                }
                if (!typeNames.Contains("Assignment Added"))
                {
                    notificationTypeORM.Store(new NotificationType("Assignment Added", true) { NotificationTypeID = AssignmentAddedId });
                }
                if (!typeNames.Contains("Assignment Removed"))
                {
                    notificationTypeORM.Store(new NotificationType("Assignment Removed", true) { NotificationTypeID = AssignmentRemovedId });
                }
                if (!typeNames.Contains("Notify To Assigned"))
                {
                    notificationTypeORM.Store(new NotificationType("Notify To Assigned", true) { NotificationTypeID = NotifyToAssignedId });
                }
                if (!typeNames.Contains("Task Status Changed"))
                {
                    notificationTypeORM.Store(new NotificationType("Task Status Changed", true) { NotificationTypeID = TaskStatusChangedId });
                }
                if (!typeNames.Contains("Chat Created"))
                {
                    notificationTypeORM.Store(new NotificationType("Chat Created", true) { NotificationTypeID = ChatCreatedId });
                }
                if (!typeNames.Contains(ASSIGNMENT_STATE_CHANGED_NOTIFICATION_TYPE_NAME))
                {
                    notificationTypeORM.Store(new NotificationType(ASSIGNMENT_STATE_CHANGED_NOTIFICATION_TYPE_NAME, true) { NotificationTypeID = AssignmentStateChangedId });
                }
                if (!typeNames.Contains("Document Created"))
                {
                    notificationTypeORM.Store(new NotificationType("Document Created", true) { NotificationTypeID = DocumentCreatedId });
                }
                if (!typeNames.Contains("Comment Created"))
                {
                    notificationTypeORM.Store(new NotificationType("Comment Created", true) { NotificationTypeID = CommentCreatedId });
                }
                if (!typeNames.Contains("Quick Comment Created"))
                {
                    notificationTypeORM.Store(new NotificationType("Quick Comment Created", true) { NotificationTypeID = QuickCommentCreatedId });
                }
                if (!typeNames.Contains("Account Created"))
                {
                    notificationTypeORM.Store(new NotificationType("Account Created", true) { NotificationTypeID = AccountCreatedId });
                }
                // A type still named Account Deleted is renamed in place. typeNames is updated by
                // hand so that the check below does not add a second Account Deactivated. The
                // renamed record keeps its old id; on the next start the delete checks above
                // remove it if that id differs from AccountDeactivatedId, and a new type with the
                // fixed id is stored.
                if (typeNames.Contains("Account Deleted"))
                {
                    // Taken from the first fetch, not the re-read list. Account Deleted is not
                    // among the delete checks, so the same record is still stored.
                    NotificationType deletedAccountNotificationType = notifyTypes.First(t => t.EntityName == "Account Deleted");
                    deletedAccountNotificationType.EntityName = "Account Deactivated";
                    notificationTypeORM.Store(deletedAccountNotificationType);
                    typeNames.Remove("Account Deleted");
                    typeNames.Add("Account Deactivated");
                }
                if (!typeNames.Contains("Account Deactivated"))
                {
                    notificationTypeORM.Store(new NotificationType("Account Deactivated", true) { NotificationTypeID = AccountDeactivatedId });
                }
                if (!typeNames.Contains("Account Activated"))
                {
                    notificationTypeORM.Store(new NotificationType("Account Activated", true) { NotificationTypeID = AccountActivatedId });
                }
                if (!typeNames.Contains("Group Created"))
                {
                    notificationTypeORM.Store(new NotificationType("Group Created", true) { NotificationTypeID = GroupCreatedId });
                }
                if (!typeNames.Contains("Group Deleted"))
                {
                    notificationTypeORM.Store(new NotificationType("Group Deleted", true) { NotificationTypeID = GroupDeletedId });
                }
                if (!typeNames.Contains("Account Permissions Created"))
                {
                    notificationTypeORM.Store(new NotificationType("Account Permissions Created", true) { NotificationTypeID = AccountPermissionsCreatedId });
                }
                if (!typeNames.Contains("Account Permissions Revoked"))
                {
                    notificationTypeORM.Store(new NotificationType("Account Permissions Revoked", true) { NotificationTypeID = AccountPermissionsRevokedId });
                }
                if (!typeNames.Contains("Page Created"))
                {
                    notificationTypeORM.Store(new NotificationType("Page Created", true) { NotificationTypeID = PageCreatedId });
                }
                if (!typeNames.Contains("Page Edited"))
                {
                    notificationTypeORM.Store(new NotificationType("Page Edited", true) { NotificationTypeID = PageEditedId });
                }
                if (!typeNames.Contains("FAQ Created"))
                {
                    notificationTypeORM.Store(new NotificationType("FAQ Created", true) { NotificationTypeID = FaqCreatedId });
                }
                if (!typeNames.Contains("Article Created"))
                {
                    notificationTypeORM.Store(new NotificationType("Article Created", true) { NotificationTypeID = ArticleCreatedId });
                }
                if (!typeNames.Contains("Alert Created"))
                {
                    notificationTypeORM.Store(new NotificationType("Alert Created", true) { NotificationTypeID = AlertCreatedId });
                }
                if (!typeNames.Contains("External Link Created"))
                {
                    notificationTypeORM.Store(new NotificationType("External Link Created", true) { NotificationTypeID = ExternalLinkCreatedId });
                }
                if (!typeNames.Contains("Internal Link Created"))
                {
                    notificationTypeORM.Store(new NotificationType("Internal Link Created", true) { NotificationTypeID = InternalLinkCreatedId });
                }
                if (!typeNames.Contains("Folder Behavior Changed"))
                {
                    notificationTypeORM.Store(new NotificationType("Folder Behavior Changed", true) { NotificationTypeID = FolderBehaviorChangedId });
                }
                if (!typeNames.Contains("Installation Completed"))
                {
                    notificationTypeORM.Store(new NotificationType("Installation Completed", true) { NotificationTypeID = InstallationCompletedId });
                }
                if (!typeNames.Contains("Entity Moved to Folder"))
                {
                    notificationTypeORM.Store(new NotificationType("Entity Moved to Folder", true) { NotificationTypeID = EntityMovedToFolderId });
                }
                if (!typeNames.Contains("Account First Login"))
                {
                    notificationTypeORM.Store(new NotificationType("Account First Login", true) { NotificationTypeID = UserFirstLoginId });
                }
                if (!typeNames.Contains("Instance Starting"))
                {
                    notificationTypeORM.Store(new NotificationType("Instance Starting", true) { NotificationTypeID = InstanceStartingId });
                }
                if (!typeNames.Contains("Instance Started"))
                {
                    notificationTypeORM.Store(new NotificationType("Instance Started", true) { NotificationTypeID = InstanceStartedId });
                }
                if (!typeNames.Contains("Instance Stopped"))
                {
                    notificationTypeORM.Store(new NotificationType("Instance Stopped", true) { NotificationTypeID = InstanceStoppedId });
                }
                if (!typeNames.Contains("Instance Failed"))
                {
                    notificationTypeORM.Store(new NotificationType("Instance Failed", true) { NotificationTypeID = InstanceFailedId });
                }
                if (!typeNames.Contains("Instance Stopping"))
                {
                    notificationTypeORM.Store(new NotificationType("Instance Stopping", true) { NotificationTypeID = InstanceStoppingId });
                }
                if (!typeNames.Contains("Instance Disabling"))
                {
                    notificationTypeORM.Store(new NotificationType("Instance Disabling", true) { NotificationTypeID = InstanceDisablingId });
                }
                if (!typeNames.Contains("Instance Disabled"))
                {
                    notificationTypeORM.Store(new NotificationType("Instance Disabled", true) { NotificationTypeID = InstanceDisabledId });
                }
                if (!typeNames.Contains(USER_MENTION_NOTICE_TYPE_NAME))
                {
                    notificationTypeORM.Store(new NotificationType(USER_MENTION_NOTICE_TYPE_NAME, true) { NotificationTypeID = UserMentionedNotificationTypeId });
                }
                // The owner notice type is only added in this branch; it is not stored by the
                // seeding branch below.
                if (!typeNames.Contains(OWNER_NOTICE_NOTIFICATION_TYPE_NAME))
                {
                    notificationTypeORM.Store(new NotificationType(OWNER_NOTICE_NOTIFICATION_TYPE_NAME, true) { NotificationTypeID = OwnerNoticeNotificationTypeId });
                }
            }
            else
            {
                // With no stored types, the defaults are stored straight away without checking
                // names or ids.
                notificationTypeORM.Store(new NotificationType("Task Created", true) { NotificationTypeID = TaskCreatedId });
                notificationTypeORM.Store(new NotificationType("Assignment Added", true) { NotificationTypeID = AssignmentAddedId });
                notificationTypeORM.Store(new NotificationType("Assignment Removed", true) { NotificationTypeID = AssignmentRemovedId });
                notificationTypeORM.Store(new NotificationType("Notify To Assigned", true) { NotificationTypeID = NotifyToAssignedId });
                notificationTypeORM.Store(new NotificationType("Task Status Changed", true) { NotificationTypeID = TaskStatusChangedId });
                notificationTypeORM.Store(new NotificationType("Chat Created", true) { NotificationTypeID = ChatCreatedId });
                notificationTypeORM.Store(new NotificationType(ASSIGNMENT_STATE_CHANGED_NOTIFICATION_TYPE_NAME, true) { NotificationTypeID = AssignmentStateChangedId });
                notificationTypeORM.Store(new NotificationType("Document Created", true) { NotificationTypeID = DocumentCreatedId });
                notificationTypeORM.Store(new NotificationType("Comment Created", true) { NotificationTypeID = CommentCreatedId });
                notificationTypeORM.Store(new NotificationType("Quick Comment Created", true) { NotificationTypeID = QuickCommentCreatedId });
                notificationTypeORM.Store(new NotificationType("Account Created", true) { NotificationTypeID = AccountCreatedId });
                notificationTypeORM.Store(new NotificationType("Account Deactivated", true) { NotificationTypeID = AccountDeactivatedId });
                notificationTypeORM.Store(new NotificationType("Account Activated", true) { NotificationTypeID = AccountActivatedId });
                notificationTypeORM.Store(new NotificationType("Group Created", true) { NotificationTypeID = GroupCreatedId });
                notificationTypeORM.Store(new NotificationType("Group Deleted", true) { NotificationTypeID = GroupDeletedId });
                notificationTypeORM.Store(new NotificationType("Account Permissions Created", true) { NotificationTypeID = AccountPermissionsCreatedId });
                notificationTypeORM.Store(new NotificationType("Account Permissions Revoked", true) { NotificationTypeID = AccountPermissionsRevokedId });
                notificationTypeORM.Store(new NotificationType("Page Created", true) { NotificationTypeID = PageCreatedId });
                notificationTypeORM.Store(new NotificationType("Page Edited", true) { NotificationTypeID = PageEditedId });
                notificationTypeORM.Store(new NotificationType("FAQ Created", true) { NotificationTypeID = FaqCreatedId });
                notificationTypeORM.Store(new NotificationType("Article Created", true) { NotificationTypeID = ArticleCreatedId });
                notificationTypeORM.Store(new NotificationType("Alert Created", true) { NotificationTypeID = AlertCreatedId });
                notificationTypeORM.Store(new NotificationType("External Link Created", true) { NotificationTypeID = ExternalLinkCreatedId });
                notificationTypeORM.Store(new NotificationType("Internal Link Created", true) { NotificationTypeID = InternalLinkCreatedId });
                notificationTypeORM.Store(new NotificationType("Folder Behavior Changed", true) { NotificationTypeID = FolderBehaviorChangedId });
                notificationTypeORM.Store(new NotificationType("Installation Completed", true) { NotificationTypeID = InstallationCompletedId });
                notificationTypeORM.Store(new NotificationType("Entity Moved to Folder", true) { NotificationTypeID = EntityMovedToFolderId });
                notificationTypeORM.Store(new NotificationType("Account First Login", true) { NotificationTypeID = UserFirstLoginId });
                notificationTypeORM.Store(new NotificationType("Instance Starting", true) { NotificationTypeID = InstanceStartingId });
                notificationTypeORM.Store(new NotificationType("Instance Started", true) { NotificationTypeID = InstanceStartedId });
                notificationTypeORM.Store(new NotificationType("Instance Stopped", true) { NotificationTypeID = InstanceStoppedId });
                notificationTypeORM.Store(new NotificationType("Instance Failed", true) { NotificationTypeID = InstanceFailedId });
                notificationTypeORM.Store(new NotificationType("Instance Stopping", true) { NotificationTypeID = InstanceStoppingId });
                notificationTypeORM.Store(new NotificationType("Instance Disabling", true) { NotificationTypeID = InstanceDisablingId });
                notificationTypeORM.Store(new NotificationType("Instance Disabled", true) { NotificationTypeID = InstanceDisabledId });
                notificationTypeORM.Store(new NotificationType(USER_MENTION_NOTICE_TYPE_NAME, true) { NotificationTypeID = UserMentionedNotificationTypeId });
            }

            // The fetched carriers are kept in the static field before any missing carriers are
            // added.
            var smsCarrierORM = new ORM<SMSCarrier>();
            carriers = smsCarrierORM.Fetch();

            // Each carrier name is compared exactly against the fetched list; a missing name is
            // stored with its domain, and existing carriers are left unchanged.
            if (carriers != null && carriers.Length > 0)
            {
                if (!carriers.Any(carrier => carrier.EntityName == "T-Mobile"))
                {
                    smsCarrierORM.Store(new SMSCarrier("T-Mobile", "tmomail.net"));
                }
                if (!carriers.Any(carrier => carrier.EntityName == "Verizon Wireless"))
                {
                    smsCarrierORM.Store(new SMSCarrier("Verizon Wireless", "vtext.com"));
                }
                if (!carriers.Any(carrier => carrier.EntityName == "Rogers Wireless"))
                {
                    smsCarrierORM.Store(new SMSCarrier("Rogers Wireless", "pcs.rogers.com"));
                }
                if (!carriers.Any(carrier => carrier.EntityName == "Sprint PCS"))
                {
                    smsCarrierORM.Store(new SMSCarrier("Sprint PCS", "messaging.sprintpcs.com"));
                }
                if (!carriers.Any(carrier => carrier.EntityName == "Cingular Wireless"))
                {
                    smsCarrierORM.Store(new SMSCarrier("Cingular Wireless", "cingularme.com"));
                }
                if (!carriers.Any(carrier => carrier.EntityName == "ATT PCS"))
                {
                    smsCarrierORM.Store(new SMSCarrier("ATT PCS", "txt.att.net"));
                }
                if (!carriers.Any(carrier => carrier.EntityName == "Bell Atlantic"))
                {
                    smsCarrierORM.Store(new SMSCarrier("Bell Atlantic", "message.bam.com"));
                }
                if (!carriers.Any(carrier => carrier.EntityName == "Bell Mobility (Canada)"))
                {
                    smsCarrierORM.Store(new SMSCarrier("Bell Mobility (Canada)", "txt.bell.ca"));
                }
                if (!carriers.Any(carrier => carrier.EntityName == "Cellular One"))
                {
                    smsCarrierORM.Store(new SMSCarrier("Cellular One", "mobile.celloneusa.com"));
                }
                if (!carriers.Any(carrier => carrier.EntityName == "Comcast"))
                {
                    smsCarrierORM.Store(new SMSCarrier("Comcast", "comcastpcs.textmsg.com"));
                }
                if (!carriers.Any(carrier => carrier.EntityName == "Fido"))
                {
                    smsCarrierORM.Store(new SMSCarrier("Fido", "fido.ca"));
                }
                if (!carriers.Any(carrier => carrier.EntityName == "Telus"))
                {
                    smsCarrierORM.Store(new SMSCarrier("Telus", "msg.telus.com"));
                }
            }
            else
            {
                // With no stored carriers, the full list is stored without any checks.
                smsCarrierORM.Store(new SMSCarrier("T-Mobile", "tmomail.net"));
                smsCarrierORM.Store(new SMSCarrier("Verizon Wireless", "vtext.com"));
                smsCarrierORM.Store(new SMSCarrier("Rogers Wireless", "pcs.rogers.com"));
                smsCarrierORM.Store(new SMSCarrier("Sprint PCS", "messaging.sprintpcs.com"));
                smsCarrierORM.Store(new SMSCarrier("Cingular Wireless", "cingularme.com"));
                smsCarrierORM.Store(new SMSCarrier("AT&T PCS", "txt.att.net"));
                smsCarrierORM.Store(new SMSCarrier("Bell Atlantic", "message.bam.com"));
                smsCarrierORM.Store(new SMSCarrier("Bell Mobility (Canada)", "txt.bell.ca"));
                smsCarrierORM.Store(new SMSCarrier("Cellular One", "mobile.celloneusa.com"));
                smsCarrierORM.Store(new SMSCarrier("Comcast", "comcastpcs.textmsg.com"));
                smsCarrierORM.Store(new SMSCarrier("Fido", "fido.ca"));
                smsCarrierORM.Store(new SMSCarrier("Telus", "msg.telus.com"));
            }

            // The default notifications are found by type id and not by folder. An existing record
            // of the type anywhere counts as present, and no new one is created.
            ORM<Notification> notificationORM = new ORM<Notification>();
            Notification[] notificationArray = notificationORM.Fetch(new FieldWhereCondition("notification_type_id", QueryMatchType.Equals, NotifyToAssignedId) { FieldConverter = new KeyFieldConverter() });
            
            // When no record exists, a Notify To Assigned notification is created in the default
            // folder, which SendNotification searches for every entity.
            if (notificationArray == null || notificationArray.Length == 0)
            {
                Notification notification = new Notification();
                notification.NotificationTypeName = "Notify To Assigned";
                notification.NotificationTypeID = NotifyToAssignedId;
                notification.Enabled = true;
                // The modes are stored as enum names through Convert.ToString, which gives the
                // same strings, Email and PopUp, that GetNotificationModes maps back.
                notification.NotificationModes = new string[] { Convert.ToString(NotificationMode.Email), Convert.ToString(NotificationMode.PopUp) };
                // Sends to both the currently assigned and the pending assigned users.
                notification.NotifyToList = new NotifyTo[] { new NotifyToAssigned { CurrentlyAssigned = true, PendingAssigned = true } };
                notification.EntityFolderID = "DEFAULT NOTIFICATION FOLDER";
                // The same template id is given to every default notification created in this
                // class.
                notification.EmailTemplateId = "2dc1c994-7398-11e6-8912-441ca8e4145a";
                notificationORM.Store(notification);
            }
            else if (notificationArray[0].ModifiedBy.Equals("SYSTEM", StringComparison.OrdinalIgnoreCase) && String.IsNullOrEmpty(notificationArray[0].EmailTemplateId))
            {
                // Only the first matching record is checked. The template is filled in only when
                // that record was last modified by SYSTEM, compared without regard to case, and
                // has no template, so records that users have edited are not changed.
                notificationArray[0].EmailTemplateId = "2dc1c994-7398-11e6-8912-441ca8e4145a";
                notificationORM.Store(notificationArray[0]);
            }

            // Creates the user-mention default the same way when no record of the type exists; its
            // recipient list is a single NotifyToProcessViewPermissionAssigned.
            Notification[] userMentionNotificationArray = notificationORM.Fetch(new FieldWhereCondition("notification_type_id", QueryMatchType.Equals, UserMentionedNotificationTypeId) { FieldConverter = new KeyFieldConverter() });
            if (userMentionNotificationArray == null || userMentionNotificationArray.Length == 0)
            {
                Notification notification = new Notification();
                notification.NotificationTypeName = USER_MENTION_NOTICE_TYPE_NAME;
                notification.NotificationTypeID = UserMentionedNotificationTypeId;
                notification.Enabled = true;
                notification.NotificationModes = new string[] { Convert.ToString(NotificationMode.Email), Convert.ToString(NotificationMode.PopUp) };
                notification.NotifyToList = new NotifyTo[] { new NotifyToProcessViewPermissionAssigned() };
                notification.EntityFolderID = "DEFAULT NOTIFICATION FOLDER";
                notification.EmailTemplateId = "2dc1c994-7398-11e6-8912-441ca8e4145a";
                notificationORM.Store(notification);
            }

            // Both helpers reuse the same ORM and follow the same rule: create a record only when
            // none with the type id exists.
            CheckAndSetupOwnerNotification(notificationORM);
            CheckAndSetupAssignmentStateChangeNotification(notificationORM);

            // The hosting defaults are ensured only when this instance is the control instance.
            if (InstanceService.CurrentInstanceIsControl())
            {
                HostingNotificationSender.EnsureDefaultNotifications();
            }
        }

        /// <summary>
        /// Ensures that a default owner notification exists in the default folder, sent to the
        /// owner by email and pop-up. An existing record of the type, in any folder, stops the
        /// creation.
        /// </summary>
        private void CheckAndSetupOwnerNotification(ORM<Notification> ormNotification)
        {
            Notification[] ownerNotificationArray = ormNotification.Fetch(new FieldWhereCondition("notification_type_id", QueryMatchType.Equals, OwnerNoticeNotificationTypeId) { FieldConverter = new KeyFieldConverter() });
            if (ownerNotificationArray == null || ownerNotificationArray.Length == 0)
            {
                Notification notification = new Notification();
                notification.NotificationTypeName = OWNER_NOTICE_NOTIFICATION_TYPE_NAME;
                notification.NotificationTypeID = OwnerNoticeNotificationTypeId;
                notification.Enabled = true;
                notification.NotificationModes = new string[] { Convert.ToString(NotificationMode.Email), Convert.ToString(NotificationMode.PopUp) };
                notification.NotifyToList = new NotifyTo[] { new NotifyToOwner() };
                notification.EntityFolderID = "DEFAULT NOTIFICATION FOLDER";
                notification.EmailTemplateId = "2dc1c994-7398-11e6-8912-441ca8e4145a";
                ormNotification.Store(notification);
            }
        }

        /// <summary>
        /// Ensures that a default assignment state change notification exists. Unlike the Notify To
        /// Assigned default, it sends only to the currently assigned users, not the pending ones.
        /// </summary>
        private void CheckAndSetupAssignmentStateChangeNotification(ORM<Notification> ormNotification)
        {
            Notification[] stateChangeNotificationArray = ormNotification.Fetch(new FieldWhereCondition("notification_type_id", QueryMatchType.Equals, AssignmentStateChangedId) { FieldConverter = new KeyFieldConverter() });
            if (stateChangeNotificationArray == null || stateChangeNotificationArray.Length == 0)
            {
                Notification notification = new Notification();
                notification.NotificationTypeName = ASSIGNMENT_STATE_CHANGED_NOTIFICATION_TYPE_NAME;
                notification.NotificationTypeID = AssignmentStateChangedId;
                notification.Enabled = true;
                notification.NotificationModes = new string[] { Convert.ToString(NotificationMode.Email), Convert.ToString(NotificationMode.PopUp) };
                notification.NotifyToList = new NotifyTo[] { new NotifyToAssigned { CurrentlyAssigned = true } };
                notification.EntityFolderID = "DEFAULT NOTIFICATION FOLDER";
                notification.EmailTemplateId = "2dc1c994-7398-11e6-8912-441ca8e4145a";
                ormNotification.Store(notification);
            }
        }

        /// <summary>
        /// Returns the service instance held by ServicesHolder, passing a factory that builds a new
        /// NotificationService. The static helpers and nested jobs in this class call through this
        /// property rather than through this.
        /// </summary>
        public static INotificationService Instance
        {
            get
            {
                return ServicesHolder.GetService<INotificationService>(() => new NotificationService());
            }
        }

        /// <summary>
        /// Builds the create actions shown for a folder. Every user gets the Notification To Me
        /// action; only users in the designer or admin group also get the general Notification
        /// action.
        /// </summary>
        public BaseActionType[] GetCreateMethods(Folder folder, AbstractUserContext userContext)
        {
            var editObject = new List<BaseActionType>();
            // The edit object starts as a new Notification bound to the folder's id, and the
            // callback stores it with the current user as the only recipient.
            editObject.Add(new EditObjectAction(typeof(Notification), "Notification To Me", "Adds a Notification To Me", "Add", "Add Notification To Me", new Notification(folder.FolderID),
                (usercontext, notification) =>
                {
                    var tempNotification = (Notification)notification;
                    // Goes through SaveNotificationToMe, which replaces any recipient list entered
                    // in the form.
                    SaveNotificationToMe(usercontext, tempNotification);
                })
                {
                    ActionAddsType = typeof(Notification),
                    RefreshScope = ActionRefreshScope.OwningFolder,
                    SubCategory = "Setup",
                    OkActionName = "ADD NOTIFICATION",
                    CancelActionName = null
                }
            );

            // The group check uses the context passed into this method; the actions themselves
            // receive their own context when they run.
            if (AccountUtility.IsInDesignerOrAdminGroup(userContext))
            {
                // The callback is the private AddNotificationData method, which passes the edited
                // data on to CreateNotification.
                editObject.Add(new EditObjectAction(typeof(AddNotificationData), STR_Notificationdata, "Adds a Notification", "Add", "Add Notification", new AddNotificationData(folder.FolderID), AddNotificationData)
                {
                    RefreshScope = ActionRefreshScope.OwningFolder,
                    SubCategory = "Setup",
                    OkActionName = "ADD NOTIFICATION",
                    CancelActionName = null
                }
                );
            }

            return editObject.ToArray();
        }

        /// <summary>
        /// The action hands over its edit object as object, so it is cast back to the
        /// AddNotificationData it was created with.
        /// </summary>
        private void AddNotificationData(AbstractUserContext userContext, object notificationTypeData)
        {
            var notifyData = ((AddNotificationData)notificationTypeData);
            CreateNotification(userContext, notifyData);
        }

        /// <summary>
        /// Builds a new Notification from form data and stores it. The type is found by name
        /// through the entity cache; when no type has that name, NotificationTypeID is not set and
        /// the record is stored anyway.
        /// </summary>
        public static void CreateNotification(AbstractUserContext userContext, AddNotificationData notificationData)
            {
                if (notificationData == null)
                    throw new ArgumentNullException("notificationData");

                var notification = new Notification();
                var notificationType = Instance.GetNotificationTypeByName(userContext, notificationData.NotificationTypeName);
                if (notificationType != null)
                {
                    notification.NotificationTypeID = notificationType.NotificationTypeID;
                }
                // The id and folder come from the data, so the caller decides the record's id and
                // where it lives.
                notification.NotificationID = notificationData.NotificationId;
                notification.EntityFolderID = notificationData.EnityFolderId;
                UpdateNotification(userContext, notification, notificationData);

            }

        /// <summary>
        /// Copies the editable fields from the data onto the record and stores it. Both arguments
        /// are required. The type id, record id and folder are not touched here, so an update keeps
        /// them.
        /// </summary>
        public static void UpdateNotification(AbstractUserContext userContext, Notification notification, AddNotificationData notificationData)
        {
            if (notification == null)
            {
                throw new ArgumentNullException("notification");
            }

            if (notificationData == null)
            {
                throw new ArgumentNullException("notificationData");
            }

            notification.Enabled = notificationData.Enabled;
            // The name is the type name with a fixed prefix: a type named Task Created gives
            // [Notification]Task Created.
            notification.EntityName = "[Notification]" + notificationData.NotificationTypeName;
            notification.NotificationModes = notificationData.NotificationModes;
            notification.FlowId = notificationData.FlowId;
            notification.DoNotNotify = notificationData.DoNotNotify;
            notification.ProcessNotification = notificationData.ProcessNotification;
            notification.ProcessingFlowID = notificationData.ProcessingFlowID;
            // The whole recipient list is replaced by the data's list, not merged with it.
            notification.NotifyToList = notificationData.NotifyToType;
            Instance.AddNotification(userContext, notification);
        }

        /// <summary>
        /// Wraps a new NotifyData for the folder in a composite provider under the
        /// STR_Notificationdata key. EditObject reads it back with the same key.
        /// </summary>
        private IContextProvider GetProvider(string folderID)
        {
            CompositeContextProvider provider = new CompositeContextProvider();

            var notify = new NotifyData(folderID, provider);

            provider.AddProvider(STR_Notificationdata, new ReflectionContextProvider(notify));

            return provider;
        }

        /// <summary>
        /// Rebuilds a Notification from the NotifyData held in the provider and stores it under the
        /// current user's context. The casts require the provider built by GetProvider.
        /// </summary>
        private void EditObject(IContextProvider provider)
        {
            var compositeProvider = (CompositeContextProvider) provider;
            var notifyData = (NotifyData)((ReflectionContextProvider)compositeProvider.GetProvider(STR_Notificationdata)).Target;

            Notification notify = GetNotify(UserContextHolder.GetCurrent(), notifyData);

            // When a Notify To provider is present, its single target becomes the whole recipient
            // list; otherwise the list stays as GetNotify left it.
            ReflectionContextProvider refProvider = (ReflectionContextProvider)compositeProvider.GetProvider("Notify To");
            if (refProvider != null)
            {
                NotifyTo Temp = (NotifyTo)refProvider.Target;
                notify.NotifyToList = new NotifyTo[] { Temp };
            }

            
            AddNotification(UserContextHolder.GetCurrent(), notify);
            
        }

        /// <summary>
        /// Checks that the type exists, then fetches it, and returns null when it does not exist.
        /// The lookup goes to the store on each call, unlike GetNotificationTypeByName, which reads
        /// the cache.
        /// </summary>
        public NotificationType GetNotificationType(AbstractUserContext userContext, string notificationTypeID)
        {
            if (notificationTypeID == null)
                throw new ArgumentNullException(notificationTypeID);

            log.Debug("Get notification type for the id {0}", notificationTypeID);
            var notificationType = new ORM<NotificationType>();

            if (notificationType.Exists(notificationTypeID))
            {
                return notificationType.Fetch(notificationTypeID);
            }

            return null;
        }

        /// <summary>
        /// Same pattern as GetNotificationType: an existence check followed by a fetch, with null
        /// for an unknown id.
        /// </summary>
        public Notification GetNotification(AbstractUserContext userContext, string notificationID)
        {
            if (notificationID == null)
                throw new ArgumentNullException(notificationID);

            log.Debug("Get notification for the id {0}", notificationID);

            var notificationOrm = new ORM<Notification>();

            if (notificationOrm.Exists(notificationID))
            {
                return notificationOrm.Fetch(notificationID);
            }

            return null;
        }

        /// <summary>
        /// Returns every stored type straight from the store.
        /// </summary>
        public NotificationType[] GetNotificationTypes(AbstractUserContext userContext)
        {
            log.Debug("Get all notification types");

            var notificationTypeOrm = new ORM<NotificationType>();

            return notificationTypeOrm.Fetch();
        }


        /// <summary>
        /// Store is used in this class both for new records and for edited ones fetched earlier,
        /// for example by EnableNotification and DisableNotification.
        /// </summary>
        public void AddNotification(AbstractUserContext userContext, Notification notification)
        {
            if (notification == null)
                throw new ArgumentNullException("notification");

            var notificationOrm = new ORM<Notification>();

            notificationOrm.Store(notification);
        }

        /// <summary>
        /// Copies NotifyData fields onto a new Notification without storing it. The type is looked
        /// up twice in the entity cache; when no type has that name, the type id stays unset.
        /// </summary>
        private Notification GetNotify(AbstractUserContext userContext, object notification)
        {

            var notifyData = (NotifyData) notification;

            var notify = new Notification();
            if (GetNotificationTypeByName(userContext, notifyData.NotificationTypeName) != null)
                notify.NotificationTypeID = GetNotificationTypeByName(userContext, notifyData.NotificationTypeName).NotificationTypeID;
            notify.EntityFolderID = notifyData.FolderID;
            notify.Enabled = notifyData.IsEnabled;
            notify.EntityName = "[Notification]" + notifyData.NotificationTypeName;
            notify.NotificationModes = notifyData.NotificationModes;
            notify.DoNotNotify = notifyData.DoNotNotify;
            notify.ProcessNotification = notifyData.ProcessNotification;
            notify.ProcessingFlowID = notifyData.ProcessingFlowID;
            notify.FlowId = notifyData.FlowID;

            return notify;
        }

        /// <summary>
        /// Packages the SendNotification arguments into a job instead of sending. Without
        /// sendLater, a plain NotificationJob is queued for the current time; with it, a
        /// PersistentNotificationJob is queued for that time.
        /// </summary>
        public void QueueNotification(AbstractUserContext userContext, string notificationTypeID, string entityID,
            string entityFolderID, NotificationMessage message, DateTime? sendLater = null)
        {
            if (notificationTypeID == null)
                throw new ArgumentNullException("notificationTypeID");

            log.Debug("Queue notification for the type having id {0}", notificationTypeID);

            // The job class depends only on whether sendLater is given. Every Queue method in this
            // class makes the same choice.
            NotificationJob job = sendLater == null ? new NotificationJob() : new PersistentNotificationJob();
            job.NotificationTypeID = notificationTypeID;
            job.EntityID = entityID;
            job.EntityFolderID = entityFolderID;
            job.Message = message;
            job.JobType = NotificationJobType.Notify;

            // sendLater ?? now picks the run time, and every job goes to the queue named
            // Notifications.
            ThreadJobService.AddToQueue(sendLater ?? DateUtilities.Now(), job, "Notifications");
        }

        /// <summary>
        /// Queues a NotifyToEmail job holding the addresses and the message, with the same
        /// scheduling rule as QueueNotification.
        /// </summary>
        public void QueueNotificationToEmail(AbstractUserContext userContext, string[] toUsers, NotificationMessage message, DateTime? sendLater)
        {
            if (toUsers == null)
                throw new ArgumentNullException("toUsers");
            if (message == null)
                throw new ArgumentNullException("message");

            log.Debug("Send notification to emails");

            NotificationJob job = sendLater == null ? new NotificationJob() : new PersistentNotificationJob();
            job.Emails = toUsers;
            job.Message = message;
            job.JobType = NotificationJobType.NotifyToEmail;

            ThreadJobService.AddToQueue(sendLater ?? DateUtilities.Now(), job, "Notifications");
        }

        /// <summary>
        /// Queues a NotifyToGroup job holding the group identifier, the identifier type and the
        /// channel.
        /// </summary>
        public void QueueNotificationToGroup(AbstractUserContext userContext, string groupID, string entityFolderID,
            GroupIdentifierType identifierType, NotificationMessage message, NotificationCommunicationType communicationType ,DateTime? sendLater)
        {
            if (groupID == null)
                throw new ArgumentNullException("groupID");
            if (message == null)
                throw new ArgumentNullException("message");

            log.Debug("Queue notification to the group having id/group name {0}", groupID);

            NotificationJob job = sendLater == null ? new NotificationJob() : new PersistentNotificationJob();
            job.GroupIdentifierType = identifierType;
            job.CommunicationType = communicationType;
            job.GroupID = groupID;
            job.Message = message;
            job.JobType = NotificationJobType.NotifyToGroup;

            ThreadJobService.AddToQueue(sendLater ?? DateUtilities.Now(), job, "Notifications");
        }

        /// <summary>
        /// Queues a NotifyToAccount job with the single id wrapped in a one-element array.
        /// </summary>
        public void QueueNotificationToAccount(AbstractUserContext userContext, string accountID, string entityFolderID,
            UserIdentifierType identifierType, NotificationMessage message, NotificationCommunicationType communicationType, DateTime? sendLater)
        {
            if (accountID == null)
                throw new ArgumentNullException("accountID");
            if (message == null)
                throw new ArgumentNullException("message");

            log.Debug("Queue notification to the account having id/email address {0}", accountID);


            NotificationJob job = sendLater == null ? new NotificationJob() : new PersistentNotificationJob();
            job.UserIndentifierType = identifierType;
            job.CommunicationType = communicationType;
            // The job stores account ids as an array, so one id is passed as a single-element
            // array, with the job type NotifyToAccount.
            job.AccountIDs = new[] { accountID };
            job.Message = message;
            job.JobType = NotificationJobType.NotifyToAccount;

            ThreadJobService.AddToQueue(sendLater ?? DateUtilities.Now(), job, "Notifications");
        }

        /// <summary>
        /// Queues the whole id array as one NotifyToAccounts job.
        /// </summary>
        public void QueueNotificationToAccounts(AbstractUserContext userContext, string[] accountID, string entityFolderID, UserIdentifierType identifierType, NotificationMessage message, NotificationCommunicationType communicationType, DateTime? sendLater)
        {
            if (accountID == null)
                throw new ArgumentNullException("accountID");
            if (message == null)
                throw new ArgumentNullException("message");

            log.Debug("Queue notification to the accounts");

            NotificationJob job = sendLater == null ? new NotificationJob() : new PersistentNotificationJob();
            job.UserIndentifierType = identifierType;
            job.CommunicationType = communicationType;
            job.AccountIDs = accountID;
            job.Message = message;
            job.JobType = NotificationJobType.NotifyToAccounts;
            ThreadJobService.AddToQueue(sendLater ?? DateUtilities.Now(), job, "Notifications");
        }

        /// <summary>
        /// Reads the cached types and returns the first whose name matches exactly, with letter
        /// case, or null when none does. The store is not queried.
        /// </summary>
        public NotificationType GetNotificationTypeByName(AbstractUserContext userContext, String typeName)
        {
            if (typeName == null)
                throw new ArgumentNullException("typeName");

            log.Debug("Get notification type by type name {0}", typeName);

            var notificationTypes = EntityCache<NotificationType>.GetCache().AllEntities;
            return notificationTypes.FirstOrDefault(n => n.EntityName == typeName);
        }

        /// <summary>
        /// A pop-up send to one account through SendNotificationToAccount, with the same lookup and
        /// error rules.
        /// </summary>
        public void SendPopupNotificationToAccount(AbstractUserContext userContext, string accountID, UserIdentifierType identifierType, NotificationMessage message)
        {
            SendNotificationToAccount(userContext, accountID, identifierType, NotificationCommunicationType.PopUp, message);
        }

        /// <summary>
        /// A pop-up send to every group member through SendNotificationToGroup.
        /// </summary>
        public void SendPopupNotificationToGroup(AbstractUserContext userContext, string groupID, GroupIdentifierType identifierType, NotificationMessage message)
        {
            SendNotificationToGroup(userContext, groupID, identifierType, NotificationCommunicationType.PopUp, message);
        }


        /// <summary>
        /// Returns the cached carriers, not the static array filled by Initialize.
        /// </summary>
        public SMSCarrier[] GetSMSCarriers(AbstractUserContext userContext)
        {
            return EntityCache<SMSCarrier>.GetCache().AllEntities;
        }


        /// <summary>
        /// Matches the carrier name ignoring case and returns null when none matches.
        /// </summary>
        public SMSCarrier GetSMSCarrierByName(AbstractUserContext userContext, string carrierName)
        {
            return EntityCache<SMSCarrier>.GetCache().AllEntities.FirstOrDefault(x => x.EntityName.Equals(carrierName, StringComparison.OrdinalIgnoreCase));
        }


        /// <summary>
        /// Returns the notifications of the given type names, found in the folder and all its
        /// parents, that are addressed only to the calling user. An empty type array returns an
        /// empty result without any query.
        /// </summary>
        public Notification[] GetNotificationsInFolderByTypes(AbstractUserContext userContext, string folderID, string[] notificationTypes)
        {
            if (folderID == null)
                throw new ArgumentNullException("folderID");
            if (notificationTypes == null)
                throw new ArgumentNullException("notificationTypes");

            log.Debug("Fetching notifications inside the folder {0} and its parents for the passed notificationTypes", folderID);

            Folder currFolder = FolderService.Instance.GetByID(userContext, folderID);

            var notificationTypeIDs = new List<NotificationType>();
            var whereConditions = new List<WhereCondition>();
            var foldersNotifications = new List<Notification>();
            var userNotifications = new List<Notification>();

            if (notificationTypes.Length > 0)
            {
                foreach (string notificationType in notificationTypes)
                {
                    // Type names are resolved through the cache with a system context, whatever
                    // the caller's rights.
                    notificationTypeIDs.Add(GetNotificationTypeByName(new SystemUserContext(), notificationType));
                }
                string[] typeIDs = notificationTypeIDs.Select(type => type.NotificationTypeID).ToArray();

                // The type condition is built once and kept for every folder query.
                FieldInListCondition typeCondition = new FieldInListCondition("notification_type_id") { FieldConverter = new KeyFieldConverter() };
                typeCondition.Values.AddRange(typeIDs);
                whereConditions.Add(typeCondition);

                ORM<Notification> notificationORM = new ORM<Notification>();

                // Traversing the heirarchy

                for (Folder traverser = currFolder; traverser != null; traverser = traverser.GetFolder())
                {
                    // For each folder, the folder condition is added, the query runs with type AND
                    // folder, and the condition is removed again, so the next query has only the
                    // type and the next folder. For C inside B inside R, three queries run, one
                    // for each folder.
                    FieldWhereCondition folderCondition = new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, traverser.FolderID) { FieldConverter = new KeyFieldConverter() };
                    whereConditions.Add(folderCondition);
                    Notification[] currnotify = notificationORM.Fetch(new AndWhereSet(whereConditions.ToArray()));
                    if (currnotify != null)
                    {
                        foldersNotifications.AddRange(currnotify);
                    }

                    if (whereConditions.Contains(folderCondition))
                    {
                        whereConditions.Remove(folderCondition);
                    }
                }
                foreach (Notification notif in foldersNotifications)
                {
                    // Keeps a record only when its recipient list is exactly one NotifyToAccount
                    // for the caller's account. Records created by SaveNotificationToMe fit this
                    // shape; records with extra recipients are left out.
                    if (notif.NotifyToList != null &&
                        (notif.NotifyToList.Length == 1 && (notif.NotifyToList[0] is NotifyToAccount) &&
                        ((notif.NotifyToList[0] as NotifyToAccount).AccountID == userContext.GetAccount().AccountID)))
                    {
                        userNotifications.Add(notif);
                    }
                }
            }
            
            return userNotifications.ToArray();
        }

        /// <summary>
        /// Like GetNotificationsInFolderByTypes, but with no type filter. Each folder's records
        /// come from GetEntitiesOfType rather than from a query.
        /// </summary>
        public Notification[] GetNotificationsInFolder(AbstractUserContext userContext, string folderID)
        {
            if (folderID == null)
                throw new ArgumentNullException("folderID");

            log.Debug("Fetching notifications inside the folder {0} and its parents for the passed notificationTypes", folderID);

            Folder currFolder = FolderService.Instance.GetByID(userContext, folderID);

            var foldersNotifications = new List<Notification>();
            var userNotifications = new List<Notification>();


            ORM<Notification> notificationORM = new ORM<Notification>();

            // Traversing the heirarchy

            for (Folder traverser = currFolder; traverser != null; traverser = traverser.GetFolder())
            {
                Notification[] currnotify = traverser.GetEntitiesOfType<Notification>();
                if (currnotify != null)
                {
                    foldersNotifications.AddRange(currnotify);
                }
            }

            foreach (Notification notif in foldersNotifications)
            {
                // Uses the same single-recipient filter, so only the caller's own personal
                // notifications are returned.
                if (notif.NotifyToList != null &&
                    (notif.NotifyToList.Length == 1 && (notif.NotifyToList[0] is NotifyToAccount) &&
                    ((notif.NotifyToList[0] as NotifyToAccount).AccountID == userContext.GetAccount().AccountID)))
                {
                    userNotifications.Add(notif);
                }
            }
            return userNotifications.ToArray();
        }


        /// <summary>
        /// Returns the default-folder records of the given type names. There is no recipient
        /// filter, so records for all users are returned.
        /// </summary>
        public Notification[] GetDefaultNotificationByTypes(AbstractUserContext userContext, string[] notificationTypes)
        {
            if (notificationTypes == null)
                throw new ArgumentNullException("notificationTypes");

            var notificationTypeIDs = new List<NotificationType>();
            var whereConditions = new List<WhereCondition>();
            var foldersNotifications = new List<Notification>();
  
            if (notificationTypes.Length > 0)
            {
                foreach (string notificationType in notificationTypes)
                {
                    notificationTypeIDs.Add(GetNotificationTypeByName(new SystemUserContext(), notificationType));
                }
                string[] typeIDs = notificationTypeIDs.Select(type => type.NotificationTypeID).ToArray();

                FieldInListCondition typeCondition = new FieldInListCondition("notification_type_id") { FieldConverter = new KeyFieldConverter() };
                typeCondition.Values.AddRange(typeIDs);
                whereConditions.Add(typeCondition);

                ORM<Notification> notificationORM = new ORM<Notification>();

                // Only the default folder is queried; the entity folder hierarchy is not used
                // here.
                FieldWhereCondition folderCondition = new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, "DEFAULT NOTIFICATION FOLDER") { FieldConverter = new KeyFieldConverter() };
                whereConditions.Add(folderCondition);
                foldersNotifications.AddRange(notificationORM.Fetch(new AndWhereSet(whereConditions.ToArray())));
                if (whereConditions.Contains(folderCondition))
                {
                    whereConditions.Remove(folderCondition);
                }
            }

            return foldersNotifications.ToArray();
        }


        /// <summary>
        /// Returns every record in the default folder, of all types and all recipients.
        /// </summary>
        public Notification[] GetDefaultNotification(AbstractUserContext userContext)
        {
            var whereConditions = new List<WhereCondition>();
            var foldersNotifications = new List<Notification>();

            ORM<Notification> notificationORM = new ORM<Notification>();

            FieldWhereCondition folderCondition = new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, "DEFAULT NOTIFICATION FOLDER") { FieldConverter = new KeyFieldConverter() };
            whereConditions.Add(folderCondition);
            foldersNotifications.AddRange(notificationORM.Fetch(new AndWhereSet(whereConditions.ToArray())));
            if (whereConditions.Contains(folderCondition))
            {
                whereConditions.Remove(folderCondition);
            }

            return foldersNotifications.ToArray();
        }

        /// <summary>
        /// Fetches the record, sets it enabled and stores it back. Only the Enabled flag changes.
        /// </summary>
        public void EnableNotification(AbstractUserContext userContext, string notificationID)
        {
            if (notificationID == null)
                throw new ArgumentNullException("notificationID");

            log.Debug("Enabling notification having ID {0}", notificationID);

            Notification notification = GetNotification(userContext, notificationID);

            if (notification != null)
            {
                notification.Enabled = true;
            }
            // The record is stored through AddNotification, which throws when it is null.
            AddNotification(userContext, notification);
        }

        /// <summary>
        /// Same as EnableNotification but clears the flag. SendNotification skips disabled records.
        /// </summary>
        public void DisableNotification(AbstractUserContext userContext, string notificationID)
        {
            if (notificationID == null)
                throw new ArgumentNullException("notificationID");

            log.Debug("Disabling notification having ID {0}", notificationID);

            Notification notification = GetNotification(userContext, notificationID);

            if (notification != null)
            {
                notification.Enabled = false;
            }
            AddNotification(userContext, notification);
        }

        /// <summary>
        /// Replaces the recipient list with the current user's account only and stores the record.
        /// That single-recipient shape is what the folder read methods above filter on.
        /// </summary>
        public void SaveNotificationToMe(AbstractUserContext userContext, Notification notification)
        {
            notification.NotifyToList = new NotifyTo[]
            {
                new NotifyToAccount(userContext.GetAccount().AccountID) 
            };
            AddNotification(userContext, notification);
        }


        #endregion


#region BackgroundJobs
        
        /// <summary>
        /// A thread job that sends to a list of accounts by calling SendNotificationToAccounts
        /// through Instance when it runs. Its fields are public and filled in by whoever creates
        /// it.
        /// </summary>
        public class NotifyToAccountJob : IThreadJob
        {
            public AbstractUserContext userContext;
            public string[] accountIDs;
            public string entityFolderID;
            public UserIdentifierType identifierType;
            public NotificationMessage message;
            public NotificationCommunicationType communicationType;

            /// <summary>
            /// Each job gets a new GUID string as its Id when it is constructed.
            /// </summary>
            private string id = System.Guid.NewGuid().ToString();

            #region IThreadJob Members

            public string Id
            {
                get { return this.id; }
            }

            /// <summary>
            /// The send uses the context stored on the job. Exceptions from the send propagate to
            /// whatever runs the job.
            /// </summary>
            public void Run()
            {
                Instance.SendNotificationToAccounts(this.userContext, this.accountIDs, this.identifierType, this.communicationType, this.message);
            }

            #endregion
        }


        /// <summary>
        /// A thread job that sends to a group by calling SendNotificationToGroup through Instance,
        /// with the identifier type and channel taken from its fields.
        /// </summary>
        public class NotifyToGroupJob : IThreadJob
        {
            public AbstractUserContext userContext;
            public string groupID;
            public string entityFolderID;
            public GroupIdentifierType identifierType;
            public NotificationMessage message;
            public NotificationCommunicationType communicationType;

            /// <summary>
            /// Each job gets a new GUID string as its Id when it is constructed.
            /// </summary>
            private string id = System.Guid.NewGuid().ToString();

            #region IThreadJob Members

            public string Id
            {
                get { return this.id; }
            }

            public void Run()
            {
                Instance.SendNotificationToGroup(this.userContext, this.groupID, this.identifierType, this.communicationType, this.message);
            }

            #endregion
        }

        /// <summary>
        /// A thread job that emails a list of addresses by calling SendNotificationToEmail through
        /// Instance when it runs.
        /// </summary>
        public class NotifyToEmailJob : IThreadJob
        {
            public AbstractUserContext userContext;
            public string[] emails;
            public NotificationMessage message;

            private string id = Guid.NewGuid().ToString();

            #region IThreadJob Members

            public string Id
            {
                get { return id; }
            }

            public void Run()
            {
                // The addresses and message must be set before Run; SendNotificationToEmail throws
                // on either being null.
                Instance.SendNotificationToEmail(userContext, emails, message);
            }

            #endregion
        }

#endregion
    }
}
