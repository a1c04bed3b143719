/*
 * Orders property descriptions for display: first by category path, then by SortIndex, then by
 * display name, with nulls placed last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Sorts Object Property Infos to group by category and display in order
    /// </summary>
    public sealed class ObjectPropertyInfoComparer : IComparer, IComparer<ObjectPropertyInfo>
    {
        public int Compare(ObjectPropertyInfo x, ObjectPropertyInfo y)
        {
            if (x == null && y == null)
            {
                return 0;
            }

            if (x == null)
            {
                return 1;
            }

            if (y == null)
            {
                return -1;
            }

            // A path such as ["General", "Email"] becomes "General.Email". A null path becomes "",
            // which sorts before every non-empty key.
            string xCategoryKey = string.Join(".", x.CategoryPath ?? new string[0]) ?? string.Empty;
            string yCategoryKey = string.Join(".", y.CategoryPath ?? new string[0]) ?? string.Empty;
            // Ordinal comparison is case-sensitive, so "Zeta" sorts before "alpha".
            int categoryCompare = System.StringComparer.Ordinal.Compare(xCategoryKey, yCategoryKey);
            if (categoryCompare != 0)
            {
                return categoryCompare;
            }

            if (x.SortIndex != y.SortIndex)
            {
                return x.SortIndex.CompareTo(y.SortIndex);
            }

            // When DisplayName is null or whitespace, Name is used instead, and case is ignored
            // when comparing.
            string xName = string.IsNullOrWhiteSpace(x.DisplayName) ? x.Name : x.DisplayName;
            string yName = string.IsNullOrWhiteSpace(y.DisplayName) ? y.Name : y.DisplayName;
            return System.StringComparer.OrdinalIgnoreCase.Compare(xName, yName);
        }

        int IComparer.Compare(object x, object y)
        {
            if (x == null && y == null)
            {
                return 0;
            }

            // Objects of any other type become null here, so they sort after real entries, and two
            // of them compare as equal.
            ObjectPropertyInfo xInfo = x as ObjectPropertyInfo;
            ObjectPropertyInfo yInfo = y as ObjectPropertyInfo;
            return Compare(xInfo, yInfo);
        }
    }
}
