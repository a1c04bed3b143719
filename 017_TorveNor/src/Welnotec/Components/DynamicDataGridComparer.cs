/*
 * Compares row objects by the columns listed in ColumnNames, and treats two values as equal when
 * their strings match ignoring case. GetHashCode hashes those strings the same case-insensitive
 * way, so rows that compare equal get equal hashes.
 */
using System;
using System.Collections;
using TorveNor.Utilities.Data;

namespace Welnotec.Components
{
	public class DynamicDataGridComparer : IEqualityComparer
	{
		public string[] ColumnNames { get; set; }
		
		/// <summary>
		/// Stops at the first column that differs. A null value matches only null, and an empty
		/// ColumnNames leaves result false.
		/// </summary>
		public bool Equals(object x, object y)
		{
			bool result = false;
			foreach (string columnName in ColumnNames)
			{
				var val1 = DataUtilities.GetValue(x, columnName, false, false);
				var val2 = DataUtilities.GetValue(y, columnName, false, false);

				if ((val1 == null && val2 == null) || (val2 != null && val1 != null && val2.ToString().Equals(val1.ToString(), System.StringComparison.OrdinalIgnoreCase)))
				{
					result = true;
				}
				else
				{
					result = false;
					break;
				}
			}
			return result;

		}

		public int GetHashCode(object obj)
		{
			int hash = 17;
			if (ColumnNames == null)
			{
				return hash;
			}
			foreach (string columnName in ColumnNames)
			{
				var val = DataUtilities.GetValue(obj, columnName, false, false);
				// Example: with one column whose value is null, hash becomes 17 * 31 + 0 = 527.
				hash = unchecked(hash * 31 + (val == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(val.ToString())));
			}
			return hash;
		}
	}
}
