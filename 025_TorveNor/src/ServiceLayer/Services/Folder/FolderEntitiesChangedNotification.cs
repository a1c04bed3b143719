/*
 * Carries the data for a notification that entities in one folder were deleted or updated, and
 * defines how such notifications are folded together. CanMergeInto accepts only another
 * FolderEntitiesChangedNotification with an equal FolderId. MergeInto enforces the same two
 * conditions by throwing ArgumentException, so a caller that checks CanMergeInto first never hits
 * those exceptions.
 */
using TorveNor;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.DesignerRepository;
using System;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.Folder
{
	[DataContract]
	public class EntityTypeInfo
	{
		private string _listName;

		[DataMember]
		public string EntityTypeName { get; set; }

		[DataMember]
		public string ExtensionTypeName { get; set; }

		/// <summary>
		/// ListName has no DataMember attribute, so a DataContractSerializer leaves it out and it
		/// comes back null after deserialization.
		/// </summary>
		public String ListName
		{
			get
			{
				return _listName;
			}
			set
			{
				_listName = value;
			}
		}
	}

	[DataContract]
	public sealed class FolderEntitiesChangedNotification : IMergeableEvent, IPlatformEvent
	{
		[DataMember]
		public String FolderId {get; set; }

		[DataMember]
		public String[] DeletedEntityIDs { get; set; }

		[DataMember]
		public String[] UpdatedEntityIDs { get; set; }

		public bool CanMergeInto(IMergeableEvent ev)
		{
			// FolderId is compared with string equality, so two events whose FolderId is null
			// count as the same folder and can merge.
			return (ev is FolderEntitiesChangedNotification) && ((FolderEntitiesChangedNotification)ev).FolderId == FolderId;
		}

		/// <summary>
		/// Appends this event's IDs onto the target event's arrays and changes the target in place.
		/// Duplicates are kept, so an ID sent twice appears twice; a null array counts as empty.
		/// </summary>
		public void MergeInto(IMergeableEvent ev)
		{
			var otherFolderEvent = ev as FolderEntitiesChangedNotification;
			if (otherFolderEvent == null)
				throw new ArgumentException("Cannot merge into a different type of event.", nameof(ev));
			if (otherFolderEvent.FolderId != FolderId)
				throw new ArgumentException("Cannot merge into an event with a different FolderId.", nameof(ev));

			// The target's IDs come first, then this event's: a target holding ["a"] merged with
			// this event holding ["b","a"] ends up with ["a","b","a"]. New arrays replace the
			// target's arrays, and this event's arrays are left unchanged.
			otherFolderEvent.DeletedEntityIDs = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(otherFolderEvent.DeletedEntityIDs ?? new string[0], DeletedEntityIDs ?? new string[0]));
			otherFolderEvent.UpdatedEntityIDs = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(otherFolderEvent.UpdatedEntityIDs ?? new string[0], UpdatedEntityIDs ?? new string[0]));
		}
	}
}
