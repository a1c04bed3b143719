/*
 * Filters and sorts the flat list of rule-step display entries behind a truth table: a root step
 * owns sub-steps, each sub-step owns rows, and each row owns cell steps, all linked through
 * ParentGroupId. ApplyFilter runs the text search first, which also renumbers rows and resets
 * their Order to zero, and then applies each sort key in turn. Sorting adds weighted group numbers
 * to each row's Order, so earlier keys outweigh later ones. Input entries are changed in place,
 * and a search with no match can yield a blank placeholder row that keeps the table's columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Service;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow
{
    public class RuleFilterHelper
    {
        /// <summary>
        /// Throws ArgumentNullException on a null filter. The text step runs even without search
        /// text, because it also resets the row numbering and the Order values that Sort builds on.
        /// </summary>
        public static RuleStepDisplayData[] ApplyFilter(RuleStepDisplayData[] ruleStepDisplayData, DisplayFilter filter)
        {
            if (filter == null)
            {
                throw new ArgumentNullException(nameof(filter));
            }
            ruleStepDisplayData = FilterByText(ruleStepDisplayData, filter.TruthTableSearch);

            // Sorting happens only for a non-empty sort array; without it, the order left by
            // FilterByText stands.
            if (!ArrayUtilities.IsEmpty(filter.TruthTableSort))
            {
                ruleStepDisplayData = Sort(ruleStepDisplayData, filter.TruthTableSort);
            }

            return ruleStepDisplayData;
        }

        /// <summary>
        /// Returns the root, the sub-steps and the matching rows with their cells. Without search
        /// text it returns every entry, with rows first.
        /// </summary>
        private static RuleStepDisplayData[] FilterByText(RuleStepDisplayData[] ruleStepDisplayData, TruthTableSearch search)
        {
            IEnumerable<string> foundRowsId = Enumerable.Empty<string>();
            IEnumerable<RuleStepDisplayData> foundRows = Enumerable.Empty<RuleStepDisplayData>();

            // Rows are the entries whose parent is a direct sub-step of the root. Everything else
            // (the root, the sub-steps and the cells) ends up in leftRows.
            var rootStepDisplayData = ruleStepDisplayData.GetRootStepDisplayData();
            var subSteps = ruleStepDisplayData.GetSubStepsDisplayData(rootStepDisplayData.Id);
            var rows = ruleStepDisplayData.Where(r => subSteps.Any(x => x.Id == r.ParentGroupId)).ToArray();
            // Rows are numbered from 1 in input order and their Order is cleared on the caller's
            // objects, so sort weights added later start from zero.
            var execNumber = 1;
            foreach (var row in rows)
            {
                row.ExecutionNumber = execNumber;
                row.Order = 0;
                execNumber++;
            }

            var leftRows = ruleStepDisplayData.Where(p => !rows.Any(p2 => p2.Id == p.Id)).ToList();


            if (search == null || string.IsNullOrWhiteSpace(search.SearchText))
            {
                return rows.Concat(leftRows).ToArray();
            }
            
            // With no column given, a row matches if any of its result values contains the text,
            // ignoring case, or if one of its cells does.
            if (search.ColumnName == null)
            {
                string[] rowsId = rows.Where(x => x.StepResults.Any(r => r.Value.IndexOf(search.SearchText, StringComparison.OrdinalIgnoreCase) >= 0))
                    .Select(x => x.Id).Distinct().ToArray();

                // Cells under rows that already matched are skipped. The parent ids gathered here
                // are narrowed below to ids of actual rows, since leftRows also holds the
                // sub-steps and the root.
                string[] foundedInRemSteps = leftRows.Where(x => !rowsId.Any(id => id == x.ParentGroupId))
                    .Where(x => x.ValueInfo.IndexOf(search.SearchText, StringComparison.OrdinalIgnoreCase) >= 0)
                    .Select(x => x.ParentGroupId)
                    .Distinct().ToArray();

                string[] rowsFoundedInRemSteps = rows
                    .Where(x => foundedInRemSteps.Any(id => id == x.Id))
                    .Select(x => x.Id)
                    .Distinct().ToArray();

                foundRowsId = rowsId.Concat(rowsFoundedInRemSteps).Distinct();
            }
            else
            {
                // The column is looked up by display name on the first row only, and its position
                // is reused for every row. If no result column has that name, the name is compared
                // with a cell's anchor and verb text joined by a space; for example, anchor "Age"
                // and verb "is" give "Age is".
                RuleOutputDisplayData columnData = rows.FirstOrDefault()?.StepResults.Where(x => x.DisplayName == search.ColumnName).FirstOrDefault();
                if (columnData != null)
                {
                    int columnIndex = rows.First().StepResults.ToList().IndexOf(columnData);
                    foundRowsId = rows.Where(x => x.StepResults[columnIndex].Value.IndexOf(search.SearchText, StringComparison.OrdinalIgnoreCase) >= 0).Select(x => x.Id);
                }
                else
                {
                    foundRowsId = leftRows.Where(x => x.AnchorInfo + " " + x.VerbInfo == search.ColumnName && x.ValueInfo.IndexOf(search.SearchText, StringComparison.OrdinalIgnoreCase) >= 0).Select(x => x.ParentGroupId);
                }
            }

            // Both the matched rows and their cells are taken, since each cell's parent id is a
            // row id.
            foundRows = ruleStepDisplayData.Where(x => foundRowsId.Any(id => id == x.ParentGroupId) || foundRowsId.Any(id => id == x.Id));

            // Sub-steps and root lead so the table header stays. When nothing matches, a blank row
            // stands in for the results.
            return foundRows.Any() ? subSteps.Concat(new List<RuleStepDisplayData>() {rootStepDisplayData}).Concat(foundRows).ToArray() :
                subSteps.Concat(new List<RuleStepDisplayData>() {rootStepDisplayData}).Concat(GetEmptyRow(ruleStepDisplayData)).ToArray();
        }

        /// <summary>
        /// Builds a blank copy of the first row under the first sub-step, together with its cells,
        /// or returns an empty array when either is missing. The copy's id and its cells' parent
        /// become "EMPTY_ROW", so the placeholder links to itself and not to the real row.
        /// </summary>
        private static RuleStepDisplayData[] GetEmptyRow(RuleStepDisplayData[] ruleStepDisplayData)
        {
            var ruleStep = ruleStepDisplayData.GetRootStepDisplayData();
            var subStep = ruleStepDisplayData.GetSubStepsDisplayData(ruleStep.Id).FirstOrDefault();
            if (subStep == null)
            {
                return Array.Empty<RuleStepDisplayData>();
            }
            var subSteps = ruleStepDisplayData.Where(r => r.ParentGroupId == subStep.Id);

            if (subSteps.Count() <= 0)
            {
                return Array.Empty<RuleStepDisplayData>();
            }
            var firstRow = subSteps.FirstOrDefault();

            if (firstRow == null)
            {
                return Array.Empty<RuleStepDisplayData>();
            }

            var steps = ruleStepDisplayData.Where(x => x.ParentGroupId == firstRow.Id).Select(x =>
            {
                var emptyRow = GetEmptyRowStepDisplayData(x);
                emptyRow.ParentGroupId = "EMPTY_ROW";
                return emptyRow;
            }).ToList();

            // The cells are gathered by the real row id before firstRow is replaced with its copy.
            firstRow = GetEmptyRowStepDisplayData(firstRow);
            firstRow.Id = "EMPTY_ROW";
            steps.Add(firstRow);

            return steps.ToArray();
        }

        /// <summary>
        /// Applies the sort keys one after another. Each pass recomputes the rows from the current
        /// list and puts cells and other entries first, then the rows in their new order. Rows keep
        /// the Order built by earlier passes, so each pass only breaks ties left by the ones
        /// before.
        /// </summary>
        private static RuleStepDisplayData[] Sort(RuleStepDisplayData[] stepDisplayData, TruthTableSort[] sort)
        {
            for (int filterIndex = 0; filterIndex < sort.Length; filterIndex++)
            {
                var rootStep = stepDisplayData.GetRootStepDisplayData();
                var subSteps = stepDisplayData.GetSubStepsDisplayData(rootStep.Id);
                var rows = stepDisplayData.Where(r => subSteps.Any(x => x.Id == r.ParentGroupId)).ToArray();

                // With no rows there is nothing to order, and the list is returned as it is.
                if (rows.Count() <= 0)
                {
                    return stepDisplayData;
                }
                
                var steps = stepDisplayData.Where(p => !rows.Any(p2 => p2.Id == p.Id)).ToList();
                RuleStepDisplayData[] orderedRows = null;

                // A key that matches a result column name on the first row sorts by that result.
                // Any other key sorts by cell values in a column of that name.
                RuleOutputDisplayData columnData = rows.First().StepResults.Where(x => x.DisplayName == sort[filterIndex].ColumnName).FirstOrDefault();
                
                if (columnData != null)
                {
                    int columnIndex = rows.First().StepResults.ToList().IndexOf(columnData);
                    orderedRows = SortByResultsColumn(rows, columnIndex, sort[filterIndex].Order, filterIndex);
                }
                // by Anchor Value
                else
                {
                    orderedRows = SortByValuesColumn(rows, steps, sort[filterIndex], filterIndex);
                    // SortByValuesColumn returns rows in their original order, so they are sorted
                    // here by the updated Order.
                    orderedRows = orderedRows.OrderBy(x => x.Order).ToArray();
                }
                
                stepDisplayData = steps.Concat(orderedRows).ToArray();
            }

            return stepDisplayData;
        }

        /// <summary>
        /// Orders rows by the Order from earlier keys, then by the column value, and adds a group
        /// number times a weight to each row. The weight is 10^(10 - 2*filterIndex): 1e10 for the
        /// first key, 1e8 for the second. For example, values A, A, B on the first key add 1e10,
        /// 1e10 and 2e10.
        /// </summary>
        private static RuleStepDisplayData[] SortByResultsColumn(IEnumerable<RuleStepDisplayData> rows, int columnIndex, Order direction, int filterIndex)
        {
            RuleStepDisplayData[] orderedRows = null;
            if (direction == Order.Ascending)
            {
                orderedRows = rows.OrderBy(x => x.Order).ThenBy(x => x.StepResults[columnIndex].Value).ToArray();
            }
            else
            {
                orderedRows = rows.OrderBy(x => x.Order).ThenByDescending(x => x.StepResults[columnIndex].Value).ToArray();
            }

            double order = Math.Pow(10, 10 - (filterIndex) * 2);

            // The first row opens group one. The array is non-empty here because Sort returns
            // early when there are no rows.
            orderedRows[0].Order += order;

            for (int i = 1; i < orderedRows.Length; i++)
            {
                // Neighbouring rows with equal values share a group number, so they stay tied for
                // later keys.
                if (orderedRows[i - 1].StepResults[columnIndex].Value != orderedRows[i].StepResults[columnIndex].Value)
                {
                    order += Math.Pow(10, 10 - (filterIndex) * 2);
                }

                orderedRows[i].Order += order;
            }

            return orderedRows;
        }

        /// <summary>
        /// Orders the cells in the key's column by their row's current Order, then by ValueInfo,
        /// and adds the group weight to each cell's parent row. Rows without a cell in that column
        /// gain nothing in this pass. The counter rises after a row is credited, when the next
        /// cell's value differs, so the first group also gets one weight.
        /// </summary>
        private static RuleStepDisplayData[] SortByValuesColumn(IEnumerable<RuleStepDisplayData> rows, IEnumerable<RuleStepDisplayData> steps, TruthTableSort sort, int filterIndex)
        {
            var orderedSteps = steps.Where(x => Equals(x.GetColumnName(), sort.ColumnName)).ToArray();
            if (sort.Order == Order.Ascending)
            {
                orderedSteps = orderedSteps.OrderBy(x => rows.Where(z => z.Id == x.ParentGroupId).First().Order).ThenBy(x => x.ValueInfo).ToArray();
            }
            else
            {
                orderedSteps = orderedSteps.OrderBy(x => rows.Where(z => z.Id == x.ParentGroupId).First().Order).ThenByDescending(x => x.ValueInfo).ToArray();
            }

            if (orderedSteps != null)
            {
                double order = Math.Pow(10, 10 - (filterIndex) * 2);
                for (int i = 0; i < orderedSteps.Length; i++)
                {
                    rows.Where(z => z.Id == orderedSteps[i].ParentGroupId).First().Order += order;
                    if (i + 1 < orderedSteps.Length && orderedSteps[i].ValueInfo != orderedSteps[i + 1].ValueInfo)
                    {
                        order += Math.Pow(10, 10 - (filterIndex) * 2);
                    }
                }

            }

            return rows.ToArray();
        }

        /// <summary>
        /// Creates a new object, so the real entry it copies keeps its values.
        /// </summary>
        private static RuleStepDisplayData GetEmptyRowStepDisplayData(RuleStepDisplayData data)
        {
            // Values, result values, execution number and order are left out, so the placeholder
            // shows empty cells while keeping the column layout.
            return new RuleStepDisplayData
            {
                Id = data.Id,
                ParentGroupId = data.ParentGroupId,
                StepType = data.StepType,
                AnchorInfo = data.AnchorInfo,
                VerbInfo = data.VerbInfo,
                HasVerb = data.HasVerb,
                HasAnchor = data.HasAnchor,
                RuleType = data.RuleType,
                StepResults = data.StepResults?.Select(r => new RuleOutputDisplayData { Index = r.Index, DataDescriptionName = r.DataDescriptionName, DataType = r.DataType, IsList = r.IsList, DisplayName = r.DisplayName }).ToArray()
            };
        }
    }
}
