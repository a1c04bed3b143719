// Stand-in for Aspose.Cells (not served): the worksheets of a workbook, by 0-based index or name.
using System.Collections;
using System.Collections.Generic;

namespace Aspose.Cells
{
	public class WorksheetCollection : IEnumerable<Worksheet>
	{
		private readonly Workbook workbook;

		internal WorksheetCollection(Workbook workbook)
		{
			this.workbook = workbook;
		}

		public int Count
		{
			get { return workbook.Book.NumberOfSheets; }
		}

		public Worksheet this[int index]
		{
			get { return index >= 0 && index < Count ? new Worksheet(workbook, workbook.Book.GetSheetAt(index)) : null; }
		}

		/// <summary>
		/// The worksheet of that exact name, or null.
		/// </summary>
		public Worksheet this[string name]
		{
			get
			{
				var sheet = workbook.Book.GetSheet(name);
				return sheet == null ? null : new Worksheet(workbook, sheet);
			}
		}

		public int ActiveSheetIndex
		{
			get { return workbook.Book.ActiveSheetIndex; }
			set { workbook.Book.SetActiveSheet(value); }
		}

		/// <summary>
		/// Adds a worksheet named "SheetN" at the end and returns its index.
		/// </summary>
		public int Add()
		{
			int number = Count + 1;
			while (workbook.Book.GetSheet("Sheet" + number) != null)
				number++;
			workbook.Book.CreateSheet("Sheet" + number);
			return Count - 1;
		}

		/// <summary>
		/// Adds a worksheet at the end; a blank name gets the next free "SheetN".
		/// </summary>
		public Worksheet Add(string sheetName)
		{
			if (string.IsNullOrEmpty(sheetName))
				return this[Add()];
			return new Worksheet(workbook, workbook.Book.CreateSheet(sheetName));
		}

		public Worksheet Insert(int index, SheetType type, string sheetName)
		{
			var sheet = workbook.Book.CreateSheet(sheetName);
			workbook.Book.SetSheetOrder(sheetName, index);
			return new Worksheet(workbook, sheet);
		}

		public void RemoveAt(int index)
		{
			workbook.Book.RemoveSheetAt(index);
		}

		public void RemoveAt(string name)
		{
			int index = workbook.Book.GetSheetIndex(name);
			if (index >= 0)
				workbook.Book.RemoveSheetAt(index);
		}

		public void Clear()
		{
			while (workbook.Book.NumberOfSheets > 0)
				workbook.Book.RemoveSheetAt(0);
		}

		public IEnumerator<Worksheet> GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
				yield return this[i];
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
