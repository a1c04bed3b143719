/*
 * Stores and delivers user messages by keeping a separate copy in each participant's home folder.
 * CreateMessage saves the sender's outgoing copy. SendToAccount then reuses the same object to
 * store an incoming copy for each direct recipient and each member of the named groups, giving
 * each copy a new id. All copies share a thread id, and UpdateMessageThreadProperties numbers each
 * one after the highest number already in that thread. The read and update methods accept a
 * message only if it sits in the caller's home folder.
 */
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Actions;

namespace TorveNor.ServiceLayer.Services.UserMessage
{
    [RegisterUser]
    [AutoRegisterService("UserMessageService", typeof(IUserMessageService))]
    public class UserMessageService : AuthenticatedService, IUserMessageService
    {
        static public IUserMessageService Instance => ServicesHolder.GetService<IUserMessageService>(() =>
        {
            return new UserMessageService();
        });

        ORM<UserMessage> orm = new ORM<UserMessage>();

        Log log = new Log("Notifications");

        SystemUserContext system = new SystemUserContext();

        /// <summary>
        /// Returns the id of the sender's copy; a user without a home folder cannot send.
        /// </summary>
        public string CreateMessage(AbstractUserContext userContext, UserMessage message)
        {
            var account = userContext.GetAccount();
            if (account.HomeFolderID == null)
            {
                throw new BusinessRuleException("Current user doesn't have home folder. Cannot save message");
            }
            message.EntityFolderID = account.HomeFolderID;
            message.Id = SequentialGuid.NewGuid().ToString();
            message.Status = UserMessageStatus.Read;
            message.State = message.Status.ToString();
            message.Direction = UserMessageDirection.Outgoing;
            // Runs before the store so the sender's copy is saved with its thread id and number.
            UpdateMessageThreadProperties(message);

            orm.Store(message);

            // Captured now because SendToAccount overwrites message.Id for each recipient copy;
            // afterwards the object holds the last recipient's values.
            string id = message.Id;

            HashSet<string> alreadySent = new HashSet<string>();
            // Seeding the set with the sender's email keeps the sender from receiving an incoming
            // copy. It also means an account named directly and through a group receives only one
            // copy.
            alreadySent.Add(account.EmailAddress);
            foreach (string email in message.ToAccounts)
            {
                SendToAccount(email, message, id, alreadySent);
            }

            // Group names that no longer resolve are skipped without error.
            foreach (string groupName in message.ToGroups)
            {
                var group = GroupService.Instance.GetByGroupName(system, groupName);
                if (group != null)
                {
                    foreach (var a in group.GetAccountsForCurrentGroup())
                    {
                        SendToAccount(a.EmailAddress, message, id, alreadySent);
                    }
                }
            }
            return id;
        }

        /// <summary>
        /// An existing thread id is kept. A message with no original starts a new GUID thread, and
        /// a reply takes its original's thread id if the original can be fetched. The number is one
        /// above the current maximum, or 0 for an empty thread. The maximum is read across all
        /// folders, so in a new message to two recipients the sender's copy gets 0 and the
        /// recipient copies get 1 and 2.
        /// </summary>
        private void UpdateMessageThreadProperties(UserMessage message)
        {
            if (message.MessageThreadId == null)
            {
                if (message.OriginalMessageId != null)
                {
                    UserMessage original = orm.Fetch(message.OriginalMessageId, false, false);
                    if (original != null)
                    {
                        message.MessageThreadId = original.MessageThreadId;
                    }
                } 
                else
                {
                    message.MessageThreadId = Guid.NewGuid().ToString();
                }
            }
            long? maxThreadNumber = GetMaxThreadMessageNumber(message.MessageThreadId);
            message.MessageThreadNumber = maxThreadNumber.HasValue ? maxThreadNumber.Value + 1 : 0; 
        }

        /// <summary>
        /// The caller shares alreadySent across all recipients; a null set is replaced by a fresh
        /// one that only removes duplicates within this call.
        /// </summary>
        private void SendToAccount(string email, UserMessage message, string originalMessageId, HashSet<string> alreadySent)
        {
            if (alreadySent == null)
            {
                alreadySent = new HashSet<string>();
            }
            if (alreadySent.Contains(email))
            {
                return;
            }
            // The email is marked before the account lookup, so an unknown address, or one whose
            // account has no home folder, is also tried only once.
            alreadySent.Add(email);

            var account = AccountService.Instance.GetByEmail(system, email);
            if (account == null || account.HomeFolderID == null)
            {
                return;
            }
            // The object left from the previous copy becomes a new record. It gets a new id,
            // points back at the sender's copy, and is placed in this recipient's folder, marked
            // unread and incoming.
            message.Id = Guid.NewGuid().ToString();
            message.OriginalMessageId = originalMessageId;
            message.EntityFolderID = account.HomeFolderID;
            // The self-assignments run the recipient setters again, rebuilding the relationship
            // items from the names before this copy is stored.
            message.ToGroups = message.ToGroups;
            message.ToAccounts = message.ToAccounts;
            message.Status = UserMessageStatus.Unread;
            message.State = message.Status.ToString();
            message.Direction = UserMessageDirection.Incoming;
            // The thread id is already set from the sender's copy, so this only advances the
            // thread number.
            UpdateMessageThreadProperties(message);

            orm.Store(message);
        }

        /// <summary>
        /// Runs SELECT TOP 1 message_thread_number for the thread, ordered descending and excluding
        /// logically deleted rows, and returns null when the thread has no rows.
        /// </summary>
        internal static long? GetMaxThreadMessageNumber(string messageThreadId)
        {
            Type entityType = typeof(UserMessage);
            CompositeSelectStatement cs = new CompositeSelectStatement(
                new CompositeSelectStatement.TableDefinition(ORMEntityAttribute.Of(entityType).GetTableName(entityType))
                {
                    AllFields = false,
                    Fields =
                    {
                        new CompositeSelectStatement.FieldDefinition("message_thread_number", true)
                    }
                }
            );
            cs.Top = 1;
            cs.OrderBy.Add("message_thread_number", ORMResultOrder.Descending);
            
            FieldWhereCondition byThread = new FieldWhereCondition("message_thread_id", QueryMatchType.Equals, messageThreadId);
            cs.WhereConditions.WhereConditions.Add(byThread);
            cs.WhereConditions.WhereConditions.Add(LogicalDeleteHelper.GetDeletedWhere(null));

            DynamicORM orm = new DynamicORM();
            DataSet result = orm.RunQuery(cs);
            if (result != null && result.Tables.Count > 0 && result.Tables[0].Rows.Count > 0)
            {
                // Example: a thread holding numbers 0, 1 and 2 returns 2 here.
                return (long)result.Tables[0].Rows[0]["message_thread_number"];
            }
            return null;

        }

        /// <summary>
        /// Returns null instead of throwing when the message is missing or belongs to another
        /// user's folder.
        /// </summary>
        public UserMessage GetById(AbstractUserContext userContext, string messageId)
        {
            UserMessage message = orm.Fetch(messageId, false, false);
            if (message == null || message.EntityFolderID != userContext.GetAccount().HomeFolderID)
            {
                return null;
            }
            return message;
        }

        public UserMessage[] GetMessages(AbstractUserContext userContext, bool includeArchived)
        {
            string homeFolder = userContext.GetAccount().HomeFolderID;
            if (homeFolder == null)
            {
                return new UserMessage[] { };
            }
            // Only the folder filter reaches the query; archived messages are removed afterwards
            // in memory.
            return orm.Fetch(new WhereCondition[]
            {
                new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, homeFolder)
                {
                    FieldConverter = new KeyFieldConverter()
                }
            }, false, false).Where(m => includeArchived || !m.Archived).ToArray();
        }

        public UserMessage[] GetMessagesThreadByMessageId(AbstractUserContext userContext, string messageId)
        {
            if (messageId == null)
            {
                throw new LoggedException("Message Id cannot be null");
            }
            UserMessage single = orm.Fetch(messageId, false, false);
            if (single == null)
            {
                return new UserMessage[] { };
            }
            // A message without a thread is returned alone.
            if (single.MessageThreadId == null)
            {
                return new UserMessage[] { single };
            }

            // The lookup repeats by thread id, which returns only the caller's own copies.
            return GetMessagesThreadByThreadId(userContext, single.MessageThreadId);
        }

        /// <summary>
        /// Returns the caller's copies of the thread in ascending thread number.
        /// </summary>
        public UserMessage[] GetMessagesThreadByThreadId(AbstractUserContext userContext, string threadId)
        {
            if (threadId == null)
            {
                throw new LoggedException("Message Thread Id cannot be null");
            }
            string homeFolder = userContext.GetAccount().HomeFolderID;
            if (homeFolder == null)
            {
                return new UserMessage[] { };
            }

            Type entityType = typeof(UserMessage);
            var query = new SimpleSelectStatement(ORMEntityAttribute.Of(entityType).GetTableName(entityType));
            query.WhereSets.Add(new AndWhereSet(
                    new FieldWhereCondition("message_thread_id", QueryMatchType.Equals, threadId),
                    new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, homeFolder)
                    {
                        FieldConverter = new KeyFieldConverter()
                    })
                );
            query.OrderBy.Add(new ORMOrderBy("message_thread_number", ORMResultOrder.Ascending));
            return orm.Fetch(query, false, false);
        }

        /// <summary>
        /// A missing message and a message in another user's folder raise the same "Message not
        /// found" error; only Status is changed.
        /// </summary>
        public void UpdateMessageStatus(AbstractUserContext userContext, string messageId, UserMessageStatus status)
        {
            UserMessage message = orm.Fetch(messageId, false, false);
            if (message == null || message.EntityFolderID != userContext.GetAccount().HomeFolderID)
            {
                throw new LoggedException("Message not found");
            }
            message.Status = status;
            orm.Store(message);
        }

        /// <summary>
        /// Archiving an archived message does nothing, so ArchivedBy and ArchivedDate keep the
        /// first archive's values.
        /// </summary>
        public void ArchiveMessage(AbstractUserContext userContext, string messageId)
        {
            UserMessage message = orm.Fetch(messageId, false, false);
            if (message == null || message.EntityFolderID != userContext.GetAccount().HomeFolderID)
            {
                throw new LoggedException("Message not found");
            }
            if (!message.Archived)
            {
                message.Archived = true;
                message.ArchivedBy = userContext.GetAccount().EntityName;
                message.ArchivedDate = DateUtilities.Now();
                orm.Store(message);
            }
        }

        /// <summary>
        /// Always returns an empty array, so no create actions are offered for messages.
        /// </summary>
        public BaseActionType[] GetCreateMethods(Folder.Folder folder, AbstractUserContext userContext)
        {
            List<BaseActionType> createMethods = new List<BaseActionType>();
            return createMethods.ToArray();
        }

    }

}
