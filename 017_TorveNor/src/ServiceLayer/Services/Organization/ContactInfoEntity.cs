/*
 * Stores a folder entity that records an owner ID under its own primary key. It offers only a
 * delete action, and the action first asks a yes/no question that names the entity.
 */
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Organization
{
	[ORMEntity]
	[DataContract]
	[Writable]
	[Exportable]
	public class ContactInfoEntity : AbstractFolderEntity
	{
		[ORMPrimaryKeyField]
		[WritableValue]
		string contactInfoEntityId;

		[DataMember]
		public string ContactInfoEntityId
		{
			get => contactInfoEntityId;
			set => contactInfoEntityId = value;
		}

		[ORMField]
		[WritableValue]
		string ownerId;

		[DataMember]
		public string OwnerId
		{
			get => ownerId;
			set => ownerId = value;
		}

		public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
		{
			var items = new System.Collections.Generic.List<BaseActionType>
			{
				new YesNoAction("Delete", "Delete contact info entity", Delete, "Delete", $"Are you sure you want to delete {EntityName ?? ""}")
			};
			return items.ToArray();
		}

		private void Delete(AbstractUserContext userContext, string entityId)
		{
			// Deletes the record whose key the action passes in entityId, which need not be this
			// instance's key.
			var idx = new ORM<ContactInfoEntity>();
			idx.Delete(entityId);
		}
	}
}
