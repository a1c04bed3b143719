/*
 * Defines the serializable event messages describing folder, home page, element registration and
 * favorite changes, each marked as a platform event. Only DataMember properties belong to the data
 * contract, so the static event-id strings are not serialized. Most messages also implement the
 * mergeable-event pair: CanMergeInto decides whether this event matches another queued event, and
 * MergeInto folds this event into that target. For most types MergeInto leaves the target
 * untouched, while entity-change messages merge their id lists.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Folder
{
    #region Folder Event Messages
    [DataContract]
    public abstract class FolderMessage : IPlatformEvent
    {
        [DataMember]
        public string FolderId { get; set; }

        /// <summary>
        /// Does this event have any impact on the structure (subfolders/mainitems) of the folder.
        /// </summary>
        [DataMember]
        public bool TreeStructureImpact { get; set; }

        /// <summary>
        /// Do not expand this folder.
        /// </summary>
        [DataMember]
        public bool DoNotExpand { get; set; }

        /// <summary>
        /// Static, so it is shared by every folder message subclass and is not part of the
        /// serialized contract.
        /// </summary>
        public static string FolderChangeEventId = "FolderChangedEvent";
    }

    [DataContract]
    public abstract class HomePageChangedMessage : IPlatformEvent
    {
        public static string HomePageChangedEventId = "HomePageChangedEvent";
    }

    [DataContract]
    public class ElementRegistrationChanged : IPlatformEvent
    {
        [DataMember]
        public string RegistrationId { get; set; }
        [DataMember]
        public long Timestamp { get; set; }
    }

    [DataContract]
    public class FolderChangedMessage : FolderMessage, IMergeableEvent
    {
        public FolderChangedMessage()
        {
        }

        public FolderChangedMessage(string folderId)
        {
            this.FolderId = folderId;
        }
        
        public bool CanMergeInto(IMergeableEvent ev)
        {
            // FolderId alone decides merging, so two change messages for the same folder match; a
            // null FolderId on both sides also matches, since string == treats two nulls as equal.
            return ev is FolderChangedMessage && (ev as FolderChangedMessage).FolderId == this.FolderId;
        }

        /// <summary>
        /// Leaves the target unchanged, including its TreeStructureImpact and DoNotExpand flags.
        /// </summary>
        public void MergeInto(IMergeableEvent ev)
        {
        }
    }

    [DataContract]
    public class FolderAddedMessage : FolderMessage, IMergeableEvent
    {
        [DataMember]
        public string ParentFolderId { get; set; }

        public bool CanMergeInto(IMergeableEvent ev)
        {
            // Both the folder and its parent must match, so adding the same folder under different
            // parents keeps separate events.
            return ev is FolderAddedMessage
                && (ev as FolderAddedMessage).FolderId == this.FolderId
                && (ev as FolderAddedMessage).ParentFolderId == this.ParentFolderId;
        }

        public void MergeInto(IMergeableEvent ev)
        {
        }
    }

    [DataContract]
    public class FolderRemovedMessage : FolderMessage, IMergeableEvent
    {
        public static string EventId = "FolderRemovedMessage";

        [DataMember]
        public string ParentFolderId { get; set; }

        public bool CanMergeInto(IMergeableEvent ev)
        {
            return ev is FolderRemovedMessage
                   && (ev as FolderRemovedMessage).FolderId == this.FolderId
                   && (ev as FolderRemovedMessage).ParentFolderId == this.ParentFolderId;
        }

        public void MergeInto(IMergeableEvent ev)
        {
        }
    }

    [DataContract]
    public class FolderEntitiesChangedMessage : FolderMessage, IMergeableEvent
    {
        [DataMember]
        public string[] EntityIds { get; set; }

        public bool CanMergeInto(IMergeableEvent ev)
        {
            return ev is FolderEntitiesChangedMessage
                && (ev as FolderEntitiesChangedMessage).FolderId == this.FolderId;
        }

        /// <summary>
        /// Precondition: ev must be a non-null FolderEntitiesChangedMessage, as CanMergeInto
        /// checks; otherwise the cast throws. The target receives the union of ids, with its own
        /// ids first and then this message's new ids, e.g. target [a, b] merged with this [b, c]
        /// gives [a, b, c].
        /// </summary>
        public void MergeInto(IMergeableEvent ev)
        {
            var entitiesChangedMessage = (FolderEntitiesChangedMessage)ev;
            var listOfEntityIds = new System.Collections.Generic.List<string>();

            // A null target list counts as empty, and the target always ends with a non-null
            // array, empty when both sides are null.
            if (entitiesChangedMessage.EntityIds != null &&
                entitiesChangedMessage.EntityIds.Length > 0)
            {
                listOfEntityIds.AddRange(entitiesChangedMessage.EntityIds);
            }

            if (this.EntityIds != null)
            {
                foreach (var entityId in this.EntityIds)
                {
                    // Contains is a linear scan of the list; duplicates already inside the
                    // target's own array are kept.
                    if (!listOfEntityIds.Contains(entityId))
                    {
                        listOfEntityIds.Add(entityId);
                    }
                }
            }

            entitiesChangedMessage.EntityIds = listOfEntityIds.ToArray();
        }

        public static string EventId = "FolderEntitiesChangedMessage";
    }

    [DataContract]
    public class FolderDataChangedMessage : FolderMessage, IMergeableEvent
    {
        public bool CanMergeInto(IMergeableEvent ev)
        {
            return ev is FolderDataChangedMessage && (ev as FolderDataChangedMessage).FolderId == this.FolderId;
        }

        public void MergeInto(IMergeableEvent ev)
        {
        }
    }
    #endregion

    #region Favorite Event Messages
    [DataContract]
    public abstract class FavoriteEntityMessage : IPlatformEvent, IMergeableEvent
    {
        [DataMember] 
        public FavoriteReturn Entity { get; set; }

        public static string EventId = "FavoriteEntityEventId";

        public bool CanMergeInto(IMergeableEvent ev)
        {
            // Because this check is defined on the abstract base, an added and a removed message
            // for an Entity equal under == also match each other.
            return ev is FavoriteEntityMessage && (ev as FavoriteEntityMessage).Entity == this.Entity;
        }

        /// <summary>
        /// Leaves the target unchanged; nothing from this message is copied into it.
        /// </summary>
        public void MergeInto(IMergeableEvent ev)
        {
        }
    }

    [DataContract]
    public class FavoriteEntityAdded : FavoriteEntityMessage
    {
    }

    [DataContract]
    public class FavoriteEntityRemoved : FavoriteEntityMessage
    {
    }
    #endregion
}
