/*
 * Defines the event messages published when folders, their entities, the home page, element
 * registrations or favorites change, all serializable as data contracts. Most message classes
 * implement IMergeableEvent: CanMergeInto tests whether another pending event describes the same
 * target, and MergeInto folds this message into it. Only the folder entities message combines data
 * on merge, building a union of entity ids; the others leave the target unchanged. Folder and
 * favorite messages each share one static event id across their subclasses.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.ServiceLayer.Services.Folder
{
    [DataContract]
    public class EntityTypeInfo
    {
        [DataMember]
        public string EntityTypeName { get; set; }

        [DataMember]
        public string ExtensionTypeName { get; set; }
    }

    [DataContract]
    public abstract class FolderMessage : IPlatformEvent
    {
        /// <summary>
        /// Static and not a DataMember, so it is shared by every folder message subclass and is not
        /// serialized.
        /// </summary>
        public static string FolderChangeEventId = "FolderChangedEvent";

        [DataMember]
        public string FolderId { get; set; }

        [DataMember]
        public bool TreeStructureImpact { get; set; }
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
        public FolderChangedMessage() { }

        public FolderChangedMessage(string folderId) => this.FolderId = folderId;

        /// <summary>
        /// Matches only another FolderChangedMessage for the same folder; TreeStructureImpact is
        /// not compared.
        /// </summary>
        public bool CanMergeInto(IMergeableEvent ev) => ev is FolderChangedMessage && (ev as FolderChangedMessage).FolderId == FolderId;

        /// <summary>
        /// Nothing to combine, so the target keeps its own values, including TreeStructureImpact.
        /// </summary>
        public void MergeInto(IMergeableEvent ev) { }
    }

    [DataContract]
    public class FolderAddedMessage : FolderMessage, IMergeableEvent
    {
        [DataMember]
        public string ParentFolderId { get; set; }

        /// <summary>
        /// Both the folder and its parent must match, so the same folder added under two parents
        /// stays as two events.
        /// </summary>
        public bool CanMergeInto(IMergeableEvent ev) =>
            ev is FolderAddedMessage &&
            (ev as FolderAddedMessage).FolderId == FolderId &&
            (ev as FolderAddedMessage).ParentFolderId == ParentFolderId;

        public void MergeInto(IMergeableEvent ev) { }
    }
    
    [DataContract]
    public class FolderRemovedMessage : FolderMessage, IMergeableEvent
    {
        [DataMember]
        public string ParentFolderId { get; set; }

        public bool CanMergeInto(IMergeableEvent ev) =>
            ev is FolderRemovedMessage &&
            (ev as FolderRemovedMessage).FolderId == FolderId &&
            (ev as FolderRemovedMessage).ParentFolderId == ParentFolderId;

        public void MergeInto(IMergeableEvent ev) { }
    }
    
    [DataContract]
    public class FolderEntitiesChangedMessage : FolderMessage, IMergeableEvent
    {
        [DataMember]
        public string[] EntityIds { get; set; }

        /// <summary>
        /// Matches on folder alone, whatever entity ids either message carries.
        /// </summary>
        public bool CanMergeInto(IMergeableEvent ev) => ev is FolderEntitiesChangedMessage && ((ev as FolderEntitiesChangedMessage).FolderId == FolderId);

        /// <summary>
        /// Assumes CanMergeInto returned true, since the cast throws for any other type. The
        /// target's ids come first, then this message's ids not already present: target [a, b] and
        /// this [b, c] give [a, b, c]. Duplicates already inside the target's own list are kept,
        /// and two null lists give an empty array.
        /// </summary>
        public void MergeInto(IMergeableEvent ev)
        {
            List<string> unionIds = new List<string>();
            FolderEntitiesChangedMessage myMessage = (FolderEntitiesChangedMessage) ev;
            if (myMessage.EntityIds != null && myMessage.EntityIds.Length > 0)
                unionIds.AddRange(myMessage.EntityIds);

            if (EntityIds != null)
            {
                foreach (string id in EntityIds)
                {
                    if (!unionIds.Contains(id))
                        unionIds.Add(id);
                }
            }
                

            // Only the target changes; this message's EntityIds are left as they were.
            myMessage.EntityIds = unionIds.ToArray();
        }
    }
    
    [DataContract]
    public class FolderDataChangedMessage : FolderMessage, IMergeableEvent
    {
        public bool CanMergeInto(IMergeableEvent ev) => ev is FolderDataChangedMessage && (ev as FolderDataChangedMessage).FolderId == FolderId;

        public void MergeInto(IMergeableEvent ev) { }
    }

    #region Favorites
    [DataContract]
    public abstract class FavoriteEntityMessage : IPlatformEvent, IMergeableEvent
    {
        public static string EventId = "FavoriteEntityEventId";

        [DataMember]
        public FavoriteReturn Entity { get; set; }
    
        /// <summary>
        /// The object casts force a reference comparison, so two messages merge only when they hold
        /// the same FavoriteReturn instance, or both hold null. The test is on the shared base
        /// type, so an added and a removed message for the same instance also match.
        /// </summary>
        public bool CanMergeInto(IMergeableEvent ev) => ev is FavoriteEntityMessage && (object)(ev as FavoriteEntityMessage).Entity == (object)Entity;
    
        public void MergeInto(IMergeableEvent ev) { }
    }
    
    [DataContract]
    public class FavoriteEntityAdded: FavoriteEntityMessage
    {}
    
    [DataContract]
    public class FavoriteEntityRemoved: FavoriteEntityMessage
    {}
    #endregion
}
