/*
 * Targets the owner of the entity a notification concerns. At send time it loads the entity's
 * header record to learn its type, then fetches the full entity through a dynamic ORM. If the
 * entity implements IOwnedEntity, it looks up the owner's account by email and delegates handler
 * construction to NotifyToProcessViewPermissionAssigned.GetHandlersForAccount. The edit and create
 * actions let users with folder rights remove this target or add it, and the add path keeps at
 * most one owner target per notification.
 */
#nullable enable
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    [DataContract]
    [Writable]
    [Exportable]
    public class NotifyToOwner : NotifyTo
    {
        /// <summary>
        /// Email of an account that is never notified as an owner.
        /// </summary>
        const string DEFAULT_EMAIL = "admin@vendor.example";

        #region Manage notifications methods

        public override INotificationHandler[] GetNotificationHandlers(AbstractUserContext userContext, string? iOwnedEntityId, string? folderId, NotificationMode[] notificationModes, Notification notification)
        {
            var notificationHandlers = new List<INotificationHandler>();
            var ormSystem = new ORM<EntityHeaderData>();
            // If no header exists for the ID, ownerAccount stays null and an empty array is
            // returned.
            var data = ormSystem.Fetch(iOwnedEntityId);
            Account? ownerAccount = null;
            if (data != null)
            {
                var ormDynamic = new DynamicORM();
                // The header's TypeName picks the concrete type to load, so owners can be resolved
                // for any entity type implementing IOwnedEntity.
                var ownerOwnedEntity = ormDynamic.Fetch(TypeUtilities.FindTypeByFullName(data.TypeName!), iOwnedEntityId);
                if (typeof(IOwnedEntity).IsAssignableFrom(ownerOwnedEntity.GetType()))
                {
                    // The entity fetched is an IOwnedEntity
                    var ownerEmail = (ownerOwnedEntity as IOwnedEntity)!.OwnerEmail;
                    ownerAccount = AccountService.Instance.GetByEmail(userContext, ownerEmail!);
                }
            }

            // Skips when the entity has no owner account or the owner is the DEFAULT_EMAIL
            // account. Example: an entity owned by that address produces zero handlers.
            if (ownerAccount != null && ownerAccount.EmailAddress != DEFAULT_EMAIL)
            {
                // A fresh list is passed, so the result contains only this owner's handlers; the
                // shared helper also applies the DoNotNotify check.
                var handlers = NotifyToProcessViewPermissionAssigned.GetHandlersForAccount(notificationModes, notification, new List<INotificationHandler>(), ownerAccount);
                if (handlers != null && handlers.Length > 0)
                {
                    notificationHandlers.AddRange(handlers);
                }               
            }
            return notificationHandlers.ToArray();
        }

        public override BaseActionType[] GetEditActions(Notification notification)
        {
            var editActions = new List<BaseActionType>();

            // Delete requires CanDelete on the notification's entity folder for the account of
            // UserContextHolder.GetCurrent().
            if (FolderPermissionHelper.VerifyAccountPermission(notification.EntityFolderID, UserContextHolder.GetCurrent().GetAccount(), FolderPermission.CanDelete))
                editActions.Add(new OkCancelAction("Delete", "Deletes this notify to owner", "Notify To Owner", (AbstractUserContext context, string id) =>
                {
                    DeleteNotifyToCommentor(context, id, notification);
                }, "Delete Notify To Owner", "Delete Notify To Owner"));

            return editActions.ToArray();
        }

        public override BaseActionType[] GetCreateActions(AbstractUserContext userContext, Notification notification)
        {
            var createActions = new List<BaseActionType>();
            // Existing owner targets on the notification; only their count matters below.
            var notifyToCommentors = new List<NotifyToOwner>();

            if (notification.NotifyToList != null)
                notifyToCommentors.AddRange(notification.NotifyToList.OfType<NotifyToOwner>());

            // The add action is hidden once an owner target exists.
            if (FolderPermissionHelper.VerifyAccountPermission(notification.EntityFolderID!, userContext.GetAccount(), FolderPermission.CanAdd) && notifyToCommentors.Count == 0)
                createActions.Add(new YesNoAction("Add Notify To Owner", "Adds a notification to a Flow or Rule Owner", AddNotifyToComment, "Add Notify To Owner", "Add Notify To Owner"));

            return createActions.ToArray();
        }

        /// <summary>
        /// Deletes a NotifyToOwner object and keeps the notification updated.
        /// </summary>
        /// <param name="usercontext"></param>
        /// <param name="entityid"></param>
        private void DeleteNotifyToCommentor(AbstractUserContext usercontext, string entityid, Notification notification)
        {
            var orm = new ORM<NotifyToOwner>();
            var notifyToListNew = new List<NotifyTo>(notification.NotifyToList);

            foreach (var notifyTo in notifyToListNew)
            {
                if (notifyTo.NotifyToID == NotifyToID)
                {
                    notifyToListNew.Remove(notifyTo);
                    break;
                }
            }

            // This removes the stored owner entry through the ORM of NotifyToOwner using its ID.
            orm.Delete(NotifyToID);
            notification.NotifyToList = notifyToListNew.ToArray();

            NotificationService.Instance.AddNotification(usercontext, notification);
        }

        /// <summary>
        /// Reloads the notification by ID from NotificationService instead of using a captured
        /// instance, then appends a NotifyToOwner only if none is present, so confirming twice
        /// still leaves one. The new target has no fields because the owner is resolved when
        /// handlers are built.
        /// </summary>
        private void AddNotifyToComment(AbstractUserContext usercontext, string entityid)
        {
            var notifyToListNow = new List<NotifyTo>();
            bool exists = false;

            Notification notification = NotificationService.Instance.GetNotification(usercontext, entityid);
            if (notification.NotifyToList != null)
            {
                notifyToListNow.AddRange(notification.NotifyToList);

                foreach (NotifyTo notify in notification.NotifyToList)
                {
                    if (notify is NotifyToOwner)
                    {
                        exists = true;
                        break;
                    }
                }
            }

            if (!exists)
                notifyToListNow.Add(new NotifyToOwner());

            notification.NotifyToList = notifyToListNow.ToArray();

            NotificationService.Instance.AddNotification(usercontext, notification);
        }

        public override string ToString()
        {
            return "Notify To Owner";
        }

        #endregion
    }
}
