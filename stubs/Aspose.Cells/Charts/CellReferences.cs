// Stand-in for Aspose.Cells (not served): reads chart cell references such as "Data!B1: B5".
using System;
using System.Text.RegularExpressions;
using NPOI.SS.Util;

namespace Aspose.Cells.Charts
{
	internal class CellReferences
	{
		internal string Sheet;
		internal int FirstRow;
		internal int FirstColumn;
		internal int LastRow;
		internal int LastColumn;

		internal static CellReferences Parse(string reference)
		{
			Match match = Regex.Match(reference ?? string.Empty, @"^\s*(?:'?(?<sheet>[^'!]+)'?!)?\s*\$?(?<c1>[A-Za-z]+)\$?(?<r1>\d+)\s*(?::\s*\$?(?<c2>[A-Za-z]+)\$?(?<r2>\d+))?\s*$");
			if (!match.Success)
				throw new ArgumentException("'" + reference + "' is not a cell reference.");
			var result = new CellReferences { Sheet = match.Groups["sheet"].Success ? match.Groups["sheet"].Value : null };
			result.FirstColumn = CellReference.ConvertColStringToIndex(match.Groups["c1"].Value);
			result.FirstRow = int.Parse(match.Groups["r1"].Value) - 1;
			result.LastColumn = match.Groups["c2"].Success ? CellReference.ConvertColStringToIndex(match.Groups["c2"].Value) : result.FirstColumn;
			result.LastRow = match.Groups["r2"].Success ? int.Parse(match.Groups["r2"].Value) - 1 : result.FirstRow;
			return result;
		}

		internal static int Count(string reference)
		{
			if (string.IsNullOrEmpty(reference))
				return 0;
			CellReferences cells = Parse(reference);
			return (cells.LastRow - cells.FirstRow + 1) * (cells.LastColumn - cells.FirstColumn + 1);
		}

		/// <summary>
		/// The reference as a formula, such as 'Data'!$B$1:$B$5.
		/// </summary>
		internal string Formula(string defaultSheet)
		{
			string sheet = (Sheet ?? defaultSheet).Replace("'", "''");
			return "'" + sheet + "'!$" + CellReference.ConvertNumToColString(FirstColumn) + "$" + (FirstRow + 1)
				+ ":$" + CellReference.ConvertNumToColString(LastColumn) + "$" + (LastRow + 1);
		}
	}
}
