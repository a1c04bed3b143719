using System;
using System.ServiceModel;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    /// <summary>
    /// WCF service contract for sending notifications now or queueing them for later. Every
    /// operation takes the caller's user context first, so calls are made on behalf of an
    /// authenticated user. The Send and Queue families mirror each other. Queue overloads add a
    /// nullable sendLater, and the group and account variants also take an entity folder ID, which
    /// the Send variants lack. Parameter order differs between the two families: Send puts
    /// communicationType before the message, while Queue puts it after. Positional callers must not
    /// assume the same order. Reordering parameters here changes the WCF operation signature, and
    /// existing clients must be regenerated. Operations marked MethodCompressReply return arrays of
    /// types or notifications, and their reply goes through that attribute; the plain Get
    /// operations return single items or carriers.
    /// </summary>
    [ServiceContract]
    public interface INotificationService : IAuthenticatedService, IInitializableService, IBaseEntityActivationService
    {
        /// <summary>
        /// Send the notification to the system users that are registered for this notification type occurrence for the specified entity
        /// e.g. if the 'Warning Message Notification' type is added to the 'xyz' folder that contains a unit definition module 'ABC',
        /// then you can sent this notifications to all users registered for 'Warning Message Notification' for the current entity 'ABC'
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="notificationTypeID"></param>
        /// <param name="entityID"></param>
        /// <param name="entityFolderID"></param>
        /// <param name="message"></param>      
        [OperationContract]
        void SendNotification(AbstractUserContext userContext, string notificationTypeID, string entityID, string entityFolderID, NotificationMessage message);

        /// <summary>
        /// Send a simple notification to a list of users specified via there email addresses
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="toUsers"></param>
        /// <param name="message"></param>
        [OperationContract]
        void SendNotificationToEmail(AbstractUserContext userContext, string[] toUsers, NotificationMessage message);

        /// <summary>
        /// Send a simple notification to a group identified by either name or group ID
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="groupID"></param>
        /// <param name="identifierType"></param>
        /// <param name="message"></param>
        [OperationContract]
        void SendNotificationToGroup(AbstractUserContext userContext, string groupID, GroupIdentifierType identifierType, NotificationCommunicationType communicationType, NotificationMessage message);

        /// <summary>
        /// Send a simple notification to a specific account via either the user name or account ID
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="accountID"></param>
        /// <param name="identifierType"></param>
        /// <param name="message"></param>
        [OperationContract]
        void SendNotificationToAccount(AbstractUserContext userContext, string accountID, UserIdentifierType identifierType, NotificationCommunicationType communicationType, NotificationMessage message);

        /// <summary>
        /// Send a simple notification to a list of system users
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="accountID"></param>
        /// <param name="identifierType"></param>
        /// <param name="message"></param>
        [OperationContract]
        void SendNotificationToAccounts(AbstractUserContext userContext, string[] accountID, UserIdentifierType identifierType, NotificationCommunicationType communicationType, NotificationMessage message);

        /// <summary>
        /// Sends a message to all available server administrators.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="message"></param>
        [OperationContract]
        void SendNotificationToServerAdmin(AbstractUserContext userContext, NotificationMessage message);

        /// <summary>
        /// Queue the notification to be sent to the system users that are registered for this notification type occurrence for the specified entity
        /// e.g. if the 'Warning Message Notification' type is added to the 'xyz' folder that contains a unit definition module 'ABC',
        /// then you can sent this notifications to all users registered for 'Warning Message Notification' for the current entity 'ABC'
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="notificationTypeID"></param>
        /// <param name="entityID"></param>
        /// <param name="entityFolderID"></param>
        /// <param name="message"></param>
        [OperationContract]
        void QueueNotification(AbstractUserContext userContext, string notificationTypeID, string entityID, string entityFolderID, NotificationMessage message, DateTime? sendLater = null);

        /// <summary>
        /// Send a simple notification to a list of users specified via there email addresses
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="toUsers"></param>
        /// <param name="message"></param>
        [OperationContract]
        void QueueNotificationToEmail(AbstractUserContext userContext, string[] toUsers, NotificationMessage message, DateTime? sendLater);

        /// <summary>
        /// Send a simple notification to a group identified by either name or group ID
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="groupID"></param>
        /// <param name="identifierType"></param>
        /// <param name="message"></param>
        [OperationContract]
        void QueueNotificationToGroup(AbstractUserContext userContext, string groupID, string entityFolderID, GroupIdentifierType identifierType, NotificationMessage message, NotificationCommunicationType communicationType, DateTime? sendLater);

        /// <summary>
        /// Send a simple notification to a specific account via either the user name or account ID
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="accountID"></param>
        /// <param name="identifierType"></param>
        /// <param name="message"></param>
        [OperationContract]
        void QueueNotificationToAccount(AbstractUserContext userContext, string accountID, string entityFolderID, UserIdentifierType identifierType, NotificationMessage message, NotificationCommunicationType communicationType, DateTime? sendLater);

        /// <summary>
        /// Send a simple notification to a list of system users
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="accountID"></param>
        /// <param name="identifierType"></param>
        /// <param name="message"></param>
        [OperationContract]
        void QueueNotificationToAccounts(AbstractUserContext userContext, string[] accountID, string entityFolderID, UserIdentifierType identifierType, NotificationMessage message, NotificationCommunicationType communicationType, DateTime? sendLater);

        /// <summary>
        /// Gets the notification type by its ID
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="notificationTypeID"></param>
        /// <returns></returns>
        [OperationContract]
        NotificationType GetNotificationType(AbstractUserContext userContext, string notificationTypeID);

        /// <summary>
        /// Gets all available notification types
        /// </summary>
        /// <param name="userContext"></param>
        /// <returns></returns>
        [OperationContract, MethodCompressReply]
        NotificationType[] GetNotificationTypes(AbstractUserContext userContext);
        
        /// <summary>
        /// Adds the notification to the created notifications
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="notification"></param>
        [OperationContract]
        void AddNotification(AbstractUserContext userContext, Notification notification);

        /// <summary>
        /// Gets a notification by its ID
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="notificationID"></param>
        /// <returns></returns>
        [OperationContract]
        Notification GetNotification(AbstractUserContext userContext, string notificationID);

        /// <summary>
        /// Gets a notification type by its name
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="typeName"></param>
        /// <returns></returns>
        [OperationContract]
        NotificationType GetNotificationTypeByName(AbstractUserContext userContext, string typeName);

        /// <summary>
        /// Sends a pop up notification to a specific account via either the username or account ID
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="accountID"></param>
        /// <param name="identifierType"></param>
        /// <param name="message"></param>
        [OperationContract]
        void SendPopupNotificationToAccount(AbstractUserContext userContext, string accountID,UserIdentifierType identifierType,NotificationMessage message);

        /// <summary>
        /// Send a pop up notification to a group identified by either name or group ID
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="groupID"></param>
        /// <param name="identifierType"></param>
        /// <param name="message"></param>
        [OperationContract]
        void SendPopupNotificationToGroup(AbstractUserContext userContext, string groupID, GroupIdentifierType identifierType, NotificationMessage message);

        /// <summary>
        /// Gets all available SMS carriers
        /// </summary>
        /// <param name="userContext"></param>
        /// <returns></returns>
        [OperationContract]
        SMSCarrier[] GetSMSCarriers(AbstractUserContext userContext);

        /// <summary>
        /// Gets a SMS carrier by its name
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="carrierName"></param>
        /// <returns></returns>
        [OperationContract]
        SMSCarrier GetSMSCarrierByName(AbstractUserContext userContext, string carrierName);

        /// <summary>
        /// Gets all created notifications in folder filtered by notification types
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="folderID"></param>
        /// <param name="notificationTypes"></param>
        /// <returns></returns>
        [OperationContract, MethodCompressReply]
        Notification[] GetNotificationsInFolderByTypes(AbstractUserContext userContext, string folderID, string[] notificationTypes);

        /// <summary>
        /// Enables the created notification
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="notificationID"></param>
        [OperationContract]
        void EnableNotification(AbstractUserContext userContext, string notificationID);

        /// <summary>
        /// Disables the created notification
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="notificationID"></param>
        [OperationContract]
        void DisableNotification(AbstractUserContext userContext, string notificationID);

        /// <summary>
        /// Saves the notification to the 'me' folder. This notification becomes an extension of the user's account
        /// and can be accessed from UI and is fetched anywhere there is user context.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="notification"></param>
        [OperationContract]
        void SaveNotificationToMe(AbstractUserContext userContext, Notification notification);

        /// <summary>
        /// Gets all available notifications by notification types
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="notificationTypes"></param>
        /// <returns></returns>
        [OperationContract, MethodCompressReply]
        Notification[] GetDefaultNotificationByTypes(AbstractUserContext userContext, string[] notificationTypes);

        /// <summary>
        /// Gets all available notifications in folder
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="folderID"></param>
        /// <returns></returns>
        [OperationContract, MethodCompressReply]
        Notification[] GetNotificationsInFolder(AbstractUserContext userContext, string folderID);

        /// <summary>
        /// Gets all available notifications
        /// </summary>
        /// <param name="userContext"></param>
        /// <returns></returns>
        [OperationContract, MethodCompressReply]
        Notification[] GetDefaultNotification(AbstractUserContext userContext);
    }
}
