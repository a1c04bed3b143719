// Stand-in for Aspose.Cells (not served): the rows of a worksheet; Count runs to the last used row.
using System.Collections;
using System.Collections.Generic;
using NPOI.SS.UserModel;

namespace Aspose.Cells
{
	/// <summary>
	/// Wraps the sheet's NPOI rows as Row objects; enumeration snapshots existing rows, skipping
	/// gaps.
	/// </summary>
	public class RowCollection : IEnumerable<Row>
	{
		private readonly Worksheet worksheet;

		internal RowCollection(Worksheet worksheet)
		{
			this.worksheet = worksheet;
		}

		public int Count
		{
			get { return worksheet.Sheet.PhysicalNumberOfRows == 0 ? 0 : worksheet.Sheet.LastRowNum + 1; }
		}

		public Row this[int index]
		{
			get { return new Row(worksheet, worksheet.Cells.GetRow(index)); }
		}

		public IEnumerator<Row> GetEnumerator()
		{
			var rows = new List<IRow>();
			var enumerator = worksheet.Sheet.GetRowEnumerator();
			while (enumerator.MoveNext())
				rows.Add((IRow)enumerator.Current);
			foreach (var row in rows)
				yield return new Row(worksheet, row);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
