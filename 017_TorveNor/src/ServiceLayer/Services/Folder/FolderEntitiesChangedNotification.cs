/*
 * Defines a serializable notification listing the entity IDs deleted from and updated in one
 * folder. It can merge itself into another notification for the same folder, so that several
 * changes to one folder travel as a single event. CanMergeInto is the check to make before
 * MergeInto, which throws on a mismatch.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Folder
{
    [DataContract]
    public sealed class FolderEntitiesChangedNotification: IMergeableEvent, IPlatformEvent
    {
        [DataMember]
        public string FolderId { get; set; }

        [DataMember]
        public string[] DeletedEntityIDs { get; set; }

        [DataMember]
        public string[] UpdatedEntityIDs { get; set; }

        /// <summary>
        /// Returns false for a null argument or another event type, because the `is` test fails;
        /// otherwise the FolderId strings must be equal.
        /// </summary>
        public bool CanMergeInto(IMergeableEvent ev)
        {
            return (ev is FolderEntitiesChangedNotification) && ((FolderEntitiesChangedNotification)ev).FolderId == FolderId;
        }

        public void MergeInto(IMergeableEvent ev)
        {
            var otherFolderEvent = ev as FolderEntitiesChangedNotification;
            // This repeats the CanMergeInto test as exceptions, so a null argument also throws
            // ArgumentException here.
            if (!(ev is FolderEntitiesChangedNotification))
            {
                throw new ArgumentException("Cannot merge into a different type of event.", nameof(ev));
            }
            else if (otherFolderEvent.FolderId != FolderId)
            {
                throw new ArgumentException("Cannot merge into an event with a different FolderId.", nameof(ev));
            }

            // Appends this event's IDs after the target's and treats null arrays as empty;
            // duplicates are kept, so target {a} plus this {a,b} gives {a,a,b}, and this instance
            // stays unchanged.
            otherFolderEvent.DeletedEntityIDs = (otherFolderEvent.DeletedEntityIDs ?? new string[0]).Concat(DeletedEntityIDs ?? new string[0]).ToArray();
            otherFolderEvent.UpdatedEntityIDs = (otherFolderEvent.UpdatedEntityIDs ?? new string[0]).Concat(UpdatedEntityIDs ?? new string[0]).ToArray();
        }
    }
}
