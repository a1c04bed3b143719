// Stand-in for Aspose.Cells (not served): one cell, its value, formula and style.
using System;
using NPOI.SS.UserModel;

namespace Aspose.Cells
{
	public class Cell
	{
		private readonly Worksheet worksheet;
		private readonly ICell cell;

		internal Cell(Worksheet worksheet, ICell cell)
		{
			this.worksheet = worksheet;
			this.cell = cell;
		}

		public int Row
		{
			get { return cell.RowIndex; }
		}

		public int Column
		{
			get { return cell.ColumnIndex; }
		}

		/// <summary>
		/// Whether the cell lies in a merged area.
		/// </summary>
		public bool IsMerged
		{
			get
			{
				foreach (var region in worksheet.Sheet.MergedRegions)
				{
					if (region.IsInRange(cell.RowIndex, cell.ColumnIndex))
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// A string, double, bool or DateTime, or null for an empty cell; a formula cell gives its last
		/// calculated value.
		/// </summary>
		public object Value
		{
			get
			{
				CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
				switch (type)
				{
					case CellType.String:
						return cell.StringCellValue;
					case CellType.Numeric:
						if (DateUtil.IsCellDateFormatted(cell))
							return cell.DateCellValue;
						return cell.NumericCellValue;
					case CellType.Boolean:
						return cell.BooleanCellValue;
					case CellType.Error:
						return FormulaError.ForInt(cell.ErrorCellValue).String;
					default:
						return null;
				}
			}
			set
			{
				switch (value)
				{
					case null:
						cell.SetBlank();
						break;
					case string text:
						cell.SetCellValue(text);
						break;
					case bool flag:
						cell.SetCellValue(flag);
						break;
					case DateTime date:
						cell.SetCellValue(date);
						if (!DateUtil.IsCellDateFormatted(cell))
						{
							Style style = GetStyle();
							style.Custom = "yyyy-mm-dd hh:mm:ss";
							SetStyle(style);
						}
						break;
					case byte _:
					case sbyte _:
					case short _:
					case ushort _:
					case int _:
					case uint _:
					case long _:
					case ulong _:
					case float _:
					case double _:
					case decimal _:
						cell.SetCellValue(Convert.ToDouble(value));
						break;
					default:
						throw new NotSupportedException("A cell cannot hold a value of type " + value.GetType().FullName + ".");
				}
			}
		}

		/// <summary>
		/// The formula with its leading "=", or null when the cell holds none.
		/// </summary>
		public string Formula
		{
			get { return cell.CellType == CellType.Formula ? "=" + cell.CellFormula : null; }
			set
			{
				if (string.IsNullOrEmpty(value))
					cell.SetCellFormula(null);
				else
					cell.SetCellFormula(value.StartsWith("=") ? value.Substring(1) : value);
			}
		}

		/// <summary>
		/// A copy of the cell's formatting; changes take effect through SetStyle.
		/// </summary>
		public Style GetStyle()
		{
			return StyleConverter.FromNpoi(worksheet.Workbook.Book, cell.CellStyle);
		}

		public void SetStyle(Style style)
		{
			cell.CellStyle = worksheet.Workbook.GetCellStyle(style);
		}

		internal static void CopyValue(ICell from, ICell to)
		{
			switch (from.CellType)
			{
				case CellType.String:
					to.SetCellValue(from.StringCellValue);
					break;
				case CellType.Numeric:
					to.SetCellValue(from.NumericCellValue);
					break;
				case CellType.Boolean:
					to.SetCellValue(from.BooleanCellValue);
					break;
				case CellType.Formula:
					to.SetCellFormula(from.CellFormula);
					break;
				case CellType.Error:
					to.SetCellErrorValue(from.ErrorCellValue);
					break;
				default:
					to.SetBlank();
					break;
			}
		}
	}
}
