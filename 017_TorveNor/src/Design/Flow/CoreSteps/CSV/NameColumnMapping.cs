/*
 * Adds to a column mapping the header text to look for in the file. CopyTo moves its settings onto
 * a plain ColumnMapping once the column position is known, and ToString shows the header and
 * target name as a pair.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using System;

namespace TorveNor.Design.Flow.CoreSteps.CSV
{
	[Writable]
	[Serializable]
	[CategoryClassification(1, new string[] { "Column" })]
	[CategoryClassification(3, new string[] { "Property" })]
	[CategoryClassification(5, new string[] { "Missing Value Handling" })]
	public class NameColumnMapping : ColumnMapping
	{
		[WritableValue]
		public string FileColumnName { get; set; }

		// Neither FileColumnName nor Order is copied. The caller sets Order from the header
		// position before calling this.
		internal void CopyTo(ColumnMapping cMap)
		{
			cMap.PropertiesTypes = this.PropertiesTypes;
			cMap.NamesList = this.NamesList;
			cMap.Name = this.Name;
			cMap.IsDateTimeColumn = this.IsDateTimeColumn;
			cMap.OverrideDefaultDateTimeFormat = this.OverrideDefaultDateTimeFormat;
			cMap.PropertyType = this.PropertyType;
			cMap.Skip = this.Skip;
			cMap.SetValueNull = this.SetValueNull;
			cMap.PropertyTypeAsString = this.PropertyTypeAsString;
		}

		public override string ToString()
		{
			return FileColumnName + " --> " + Name;
		}
	}
}
