using TorveNor;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.DesignerRepository;
using System;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.Folder
{
	/// <summary>
	/// Only the two marked names are serialized; ListName has no DataMember and is lost when the
	/// object crosses the wire.
	/// </summary>
	[DataContract]
	public class EntityTypeInfo
	{
		private string _listName;

		[DataMember]
		public string EntityTypeName { get; set; }

		[DataMember]
		public string ExtensionTypeName { get; set; }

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

	/// <summary>
	/// Platform event naming a folder and the entity IDs deleted from it or updated in it; either
	/// array may be null when nothing of that kind changed.
	/// </summary>
	[DataContract]
	public sealed class FolderEntitiesChangedNotification : IPlatformEvent
	{
		[DataMember]
		public String FolderId {get; set; }

		[DataMember]
		public String[] DeletedEntityIDs { get; set; }

		[DataMember]
		public String[] UpdatedEntityIDs { get; set; }
	}
}
