/*
 * Serializable description of one data item: a type name, a list flag and a name, each backed by a
 * private field.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.TruthTable
{
	[DataContract]
	public class DataMatchRuleDataDefinition
	{
		private String typeName;
		private bool isList;
		private String name;

		/// <summary>
		/// For deserializers; the fields start null and false.
		/// </summary>
		public DataMatchRuleDataDefinition()
		{

		}
		/// <summary>
		/// Stores the given values as they are, without checks.
		/// </summary>
		public DataMatchRuleDataDefinition(String typeName, bool isList, String name)
		{
			this.typeName = typeName;
			this.isList = isList;
			this.name = name;
		}

		[DataMember]
		public String TypeName
		{
			get { return typeName; }
			set { typeName = value; }
		}

		[DataMember]
		public bool IsList
		{
			get { return isList; }
			set { isList = value; }
		}

		[DataMember]
		public String Name
		{
			get { return name; }
			set { name = value; }
		}
	}
}
