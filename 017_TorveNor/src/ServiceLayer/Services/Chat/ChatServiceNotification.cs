/*
 * Defines the serializable chat events sent to clients. A shared abstract base carries the acting
 * user's name and a timestamp, and implements both platform event interfaces for every subclass.
 * Subclasses add a message text, a posted document's id and title, or an invited flag for joins.
 * The leave and offline events carry only the base fields. ChatParticipant is a separate
 * name-and-invited record that does not derive from the base.
 */
using System;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Utilities;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Chat
{
    /// <summary>
    /// Base type for chat events sent to clients. Every concrete event must be listed as a known
    /// type, or the serializer rejects it when sent through the base type. UserOfflineNotification
    /// is in this list as well.
    /// </summary>
    [DataContract]
    [KnownType(typeof(ChatMessage))]
    [KnownType(typeof(PostedDocument))]
    [KnownType(typeof(UserJoinedNotification))]
    [KnownType(typeof(UserLeftNotification))]
    [KnownType(typeof(UserOfflineNotification))]
    public abstract class ChatServiceNotification : IPlatformEvent, ILocalPlatformEvent
    {
        /// <summary>
        /// Stored exactly as the caller passes it; no time zone conversion happens here.
        /// </summary>
        [DataMember]
        public DateTime Time { get; set; }

        [DataMember]
        public string Username { get; set; }

        /// <summary>
        /// Neither argument is validated, so null usernames pass through to clients.
        /// </summary>
        public ChatServiceNotification(string username, DateTime time)
        {
            Username = username;
            Time = time;
        }
    }

    [DataContract]
    public class ChatMessage : ChatServiceNotification
    {
        [DataMember]
        public string Message { get; set; }
        
        public ChatMessage(string username, DateTime time, string message) : base(username, time) 
        {
            Message = message;
        }
    }

    [DataContract]
    public class PostedDocument : ChatServiceNotification
    {
        /// <summary>
        /// Id identifies the posted document and Title is the text shown for it.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Title { get; set; }
      
        public PostedDocument(string username, DateTime time, string id, string title) : base (username, time)
        {
            Title = title;
            Id = id;
        }
    }

    [DataContract]
    public class UserJoinedNotification : ChatServiceNotification
    {
        /// <summary>
        /// Tells clients whether the user who joined had been invited.
        /// </summary>
        [DataMember]
        public bool IsInvited { get; set; }

        public UserJoinedNotification(string username, DateTime time, bool isInvited) : base(username, time)
        {
            IsInvited = isInvited;
        }
    }

    [DataContract]
    public class UserLeftNotification : ChatServiceNotification
    {
        /// <summary>
        /// Adds no members, so only Username and Time are serialized for this event.
        /// </summary>
        public UserLeftNotification(string username, DateTime time) : base(username, time)
        {
        }
    }

    [DataContract]
    public class ChatParticipant
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public bool IsInvited { get; set; }
    }

    [DataContract]
    public class UserOfflineNotification : ChatServiceNotification
    {
        /// <summary>
        /// Like UserLeftNotification, it carries only the base fields.
        /// </summary>
        public UserOfflineNotification(string username, DateTime time) : base(username, time)
        {
        }
    }
}
