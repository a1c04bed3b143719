/*
 * Defines the stored record of one access to an entity: the entity type, the entity key, who
 * accessed it and when. The accessor and time are not taken from the caller; the record stamps
 * them from the current user context just before each save.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.PopularEntities
{
	[ORMEntity]
	[DataContract]
	[Exportable]
	public class PopularEntities: BaseORMEntity
	{
		[ORMPrimaryKeyField]
		private string popularEntityId;

		[ORMField]
		private string entityType;

		/// <summary>
		/// Stored through KeyFieldConverter, the same converter applied when the popularity query
		/// joins this column against entity header ids.
		/// </summary>
		[ORMField(typeof(KeyFieldConverter))]
		private string entityId;

		[ORMField]
		private DateTime accessedDate;

		[ORMField]
		private string accessedBy;

		[DataMember]
		[PropertyHidden(false)]
		public string PopularEntityID 
		{
			get { return popularEntityId; }
			set { popularEntityId = value; }
		}

		[DataMember]
		public string EntityType 
		{
			get { return entityType; }
			set { entityType = value; }
		}

		[DataMember]
		public string EntityId 
		{
			get { return entityId; }
			set { entityId = value; }
		}

		[DataMember]
		public string AccessedBy 
		{
			get { return accessedBy; }
			set { accessedBy = value; }
		}

		[DataMember]
		public DateTime AccessedDate 
		{
			get { return accessedDate; }
			set { accessedDate = value; }
		}

		public override void BeforeSave()
		{
			base.BeforeSave();
			// Throws rather than saving a record with no accessor, so every stored row carries an
			// email address and a timestamp.
			var account = UserContextHolder.GetCurrent().GetAccount();
			if (account == null)
			{
				throw new LoggedException("null account gotten from current UserContext");
			}
			AccessedBy = account.EmailAddress;
			AccessedDate = DateUtilities.Now();
		}
    }
}
