/*
 * Personalization value for a date filter, holding a ReportDateRange, a personalization scope
 * created in the constructor, and a Stored flag. Each property is marked for both writable storage
 * and data-contract serialization.
 */
using System.Runtime.Serialization;

using TorveNor.Design.Flow.CoreSteps.Metro;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Page.Personalization;

namespace TorveNor.Design.Page.Filters
{
	[Writable]
	[DataContract]
	public class FilterDateRange : IDataFilterValue, IPersonalizationValue
	{
		public FilterDateRange()
		{
			PersonalizationScope = new PersonalizationScopeDef();
		}
		
		[WritableValue]
		[DataMember]
		public PersonalizationScopeDef PersonalizationScope { get; set; }

		[WritableValue]
		[DataMember]
		public ReportDateRange DateRange { get; set; }

		[WritableValue]
		[DataMember]
		public bool Stored { get; set; }

		[WritableValue]
		[DataMember]
		public PersonalizationArea Area {
			// Always reads DataFilters; the setter discards whatever is assigned, so a
			// deserialized value cannot change the area.
			get => PersonalizationArea.DataFilters;
			set
			{

			}
		}
	}
}
