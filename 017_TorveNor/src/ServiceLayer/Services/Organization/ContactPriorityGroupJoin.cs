/*
 * Maps a row of the contact_priority_group_join table that links a contact priority to a group.
 * Its three ORM-mapped string fields are exposed as data-contract properties for serialization.
 */
using System.Data.SqlTypes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;

using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Organization
{
	[DataContract]
	[ORMEntity("contact_priority_group_join")]
	public class ContactPriorityGroupJoin : BaseORMEntity
	{
		[ORMPrimaryKeyField]
		string contactPriorityGroupJoinId;
		[ORMField]
		string contactPriorityId;
		[ORMField]
		string groupId;
		[DataMember]
		public string ContactPriorityGroupJoinID
		{
			get
			{
                return this.contactPriorityGroupJoinId;
			}
			set
			{
                this.contactPriorityGroupJoinId = value;
			}
		}

        [DataMember]
		public string ContactPriorityID
		{
			get
			{
                return this.contactPriorityId;
			}
			set
			{
                this.contactPriorityId = value;
			}
		}

        [DataMember]
        public string GroupID
		{
			get
			{
                return this.groupId;
			}
			set
			{
                this.groupId = value;
			}
		}


		public ContactPriorityGroupJoin()
		{
		}
		
		/// <summary>
		/// Only the two linking IDs are set here, so the primary key stays null until
		/// ContactPriorityGroupJoinID is assigned. The parameterless constructor leaves all three
		/// IDs null.
		/// </summary>
		public ContactPriorityGroupJoin( string contactPriorityId,string groupId)
		{
			this.ContactPriorityID = contactPriorityId;
			this.GroupID = groupId;
		}
    }
}
