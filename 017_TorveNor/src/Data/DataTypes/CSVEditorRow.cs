using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Data.DataTypes
{
	/// <summary>
	/// One row of a CSV editor: its cells as pairs of column key and value.
	/// </summary>
	[DataContract]
	public class CSVEditorRow
	{
		public CSVEditorRow()
		{
		}

		public CSVEditorRow(DataPair[] data)
		{
			this.Data = data;
		}

		[DataMember]
		public DataPair[] Data { get; set; }
	}
}
