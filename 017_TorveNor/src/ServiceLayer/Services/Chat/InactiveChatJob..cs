/*
 * Closes chats that have gone quiet. Each run fetches chats whose type is Closed and whose closed
 * flag is still false, loads each chat's comments oldest first, and closes the chat through
 * ChatService when its newest comment is older than the chat's inactivity period in minutes. The
 * job queues itself an hour ahead when constructed and again after every run, acting as a system
 * user.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Chat;
using TorveNor.ServiceLayer.Services.Comment;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;

namespace TorveNor.ServiceLayer.Services.Chat
{
    public class InactiveChatJob : IThreadJob
    {
        private AbstractUserContext userContext;
        private TimeSpan duration;

        /// <summary>
        /// Constructing the job is enough to schedule its first run.
        /// </summary>
        public InactiveChatJob()
        {
            userContext = new SystemUserContext();
            duration = TimeSpan.FromHours(1);
            UpdateNextTime();
        }

        public string Id
        {
            get
            {
                return "Inactive Chat Job";
            }
        }

        public void Run()
        {
            var orm = new ORM<ChatData>();
            ChatData[] chats = orm.Fetch(new AndWhereSet(
                new FieldWhereCondition("chat_type", QueryMatchType.Equals, ChatType.Closed),
                new FieldWhereCondition("closed", QueryMatchType.Equals, false)));
            // Never advanced, so each fetch starts at the first comment.
            int startIndex = 0;
            try
            {
            foreach (var chat in chats)
            {
                var span = TimeSpan.FromMinutes(Convert.ToDouble(chat.InactivityPeriod));
                var _orm = new ORM<Comment.Comment>();
                Comment.Comment[] comments = _orm.Fetch(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, chat.EntityId)
                {
                    FieldConverter = new KeyFieldConverter()
                },
                startIndex, "created_on_date", ORMResultOrder.Ascending);
                if (comments != null)
                {
                    if(comments.Length != 0)
                    {

                        // Ascending order puts the newest comment last. With InactivityPeriod 30
                        // and the newest comment at 10:00, a run at 10:45 sees 45 minutes > 30 and
                        // closes the chat; chats without comments stay open.
                        var lastComment = comments[comments.Length - 1];
                        var lastDate = lastComment.CreatedOnDate;
                        if(DateUtilities.Now().Subtract(lastDate) > span)
                        {
                            // An exception here or in a fetch ends the loop; the remaining chats
                            // wait for the next run.
                            ChatService.Instance.CloseChat(userContext, chat.EntityId);
                        }
                    }
                }

            }
            }
            finally
            {
                // Re-queues the job after the loop, even when a chat fails.
                UpdateNextTime();
            }
        }

        void UpdateNextTime()
        {
            ThreadJobService.AddToQueue(DateUtilities.Now().Add(duration), this);
        }
    }
}
