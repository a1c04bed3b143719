/*
 * Serializable rule parameter described by name, data type name and list flag; each property
 * simply reads and writes its backing field with no checks.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.TruthTable
{
	[DataContract]
	public class RuleParameter
	{
		[DataMember]
		public String Name
		{
			get { return name; }
			set { name = value; }
		}
		private String name;

		[DataMember]
		public String DataTypeName
		{
			get { return dataTypeName; }
			set { dataTypeName = value; }
		}
		private String dataTypeName;

		[DataMember]
		public bool IsList
		{
			get { return isList; }
			set { isList = value; }
		}
		private bool isList;
	}
}
