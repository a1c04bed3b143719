using System.Runtime.Serialization;

namespace TorveNor.Data.DataTypes
{
	/// <summary>
	/// The first page of a CSV file loaded into a CSV editor: the page rows as JSON, the number of
	/// rows in the file and the column names.
	/// </summary>
	[DataContract]
	public class CSVEditorFileData
	{
		[DataMember]
		public string CSVRowsData { get; set; }

		[DataMember]
		public int TotalRowCount { get; set; }

		[DataMember]
		public string[] ColumnNames { get; set; }
	}
}
