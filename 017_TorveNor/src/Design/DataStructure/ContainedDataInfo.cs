/*
 * Serializable description of data held inside a type: its type name, its relationship name, and
 * whether it is a list and may be null. Each property only reads and writes its own private field.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.DataStructure
{
	[DataContract]
	public class ContainedDataInfo
	{
		private bool canBeNull;

		private bool isList;

		private string typeName;

		private string relationshipName;

		[DataMember]
		public string TypeName
		{
			get
			{
				return typeName;
			}
			set
			{
				typeName = value;
			}
		}

		[DataMember]
		public bool IsList
		{
			get
			{
				return isList;
			}
			set
			{
				isList = value;
			}
		}

		[DataMember]
		public string RelationshipName
		{
			get
			{
				return relationshipName;
			}
			set
			{
				relationshipName = value;
			}
		}

		[DataMember]
		public bool CanBeNull
		{
			get
			{
				return canBeNull;
			}
			set
			{
				canBeNull = value;
			}
		}
	}
}
