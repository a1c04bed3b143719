using System.Runtime.Serialization;

namespace TorveNor.Data.ORMapper
{
	/// <summary>
	/// Serializable sort instruction that pairs a field name with an ORMResultOrder direction; the
	/// empty constructor lets data-contract serializers create instances.
	/// </summary>
	[DataContract]
	public class ORMOrderBy
	{
		public ORMOrderBy()
		{
			
		}

		public ORMOrderBy(string field, ORMResultOrder resultOrder)
		{
			this.FieldName = field;
			this.Order = resultOrder;
		}

		private string fieldName;

		[DataMember]
		public string FieldName
		{
			get { return fieldName; }
			set { fieldName = value; }
		}

		private ORMResultOrder order;
		
		[DataMember]
		public ORMResultOrder Order
		{
			get { return order; }
			set { order = value; }
		}
	}
}
