/*
 * Exercises truth table display filtering against one stored rule. Each test opens the rule for
 * editing to get a session key, sets a display filter on that session, and then reads the step
 * display data back and asserts on it. The search and sort settings only take effect through that
 * order of calls.
 */
using System;
using System.Data;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System.Collections.Generic;

namespace JaltaTec.UnitTests.Tests.Design.Rule.TruthTable
{
    [FrameworkUnitTestCategory("Rule Core")]
    public class TruthTableFilterTests : IUnitTest
    {
        private const string TRUTH_TABLE_ID = "20555b78-4863-11ea-a769-9cb6d0c3f970";
        /// <summary>
        /// This is the number of display cells that make up one truth table row; dividing the cell
        /// count by it gives the row count.
        /// </summary>
        private const int TT_ROW_LEGTH = 13;
        
        public void RunSearchTest()
        {
            var context = new SystemUserContext();
            string ruleKey = RuleEditService.Instance.OpenRuleForEditing(context, TRUTH_TABLE_ID).RuleSessionId;

            var searchValue = "070BAL21301";

            // The search text is the only criterion set here; the sort list is empty.
            RuleEditService.Instance.SetRuleDisplayFilter(context, ruleKey, new DisplayFilter
            {
                TruthTableSearch = new TruthTableSearch()
                {
                    SearchText = searchValue,
                },
                TruthTableSort = new TruthTableSort[0]
            });

            var stepDatas = RuleEditService.Instance.GetStepDisplayData(context, ruleKey,false);

            FrameworkUnitTestAssertion.Assert(stepDatas.Any(data => data.EditableDataValue == searchValue), "Field with value " + searchValue + " - not found");
            // This is integer division, so any count from 13 to 25 cells yields 1 here; the next
            // assertion is what pins the result to exactly 13.
            FrameworkUnitTestAssertion.Assert(stepDatas.Length / TT_ROW_LEGTH == 1, $"Found more rows than expected: {stepDatas.Length / TT_ROW_LEGTH}, expected: 1");
            FrameworkUnitTestAssertion.Assert(stepDatas.Length == TT_ROW_LEGTH, $"Not expected cells count: {stepDatas.Length}, expected: {TT_ROW_LEGTH}");
        }

        public void SearchUnexisting()
        {
            var context = new SystemUserContext();
            string ruleKey = RuleEditService.Instance.OpenRuleForEditing(context, TRUTH_TABLE_ID).RuleSessionId;

            var searchValue = "Unexisting value";

            RuleEditService.Instance.SetRuleDisplayFilter(context, ruleKey, new DisplayFilter
            {
                TruthTableSearch = new TruthTableSearch()
                {
                    SearchText = searchValue,
                },
                TruthTableSort = new TruthTableSort[0]
            });

            var stepDatas = RuleEditService.Instance.GetStepDisplayData(context, ruleKey, false);

            FrameworkUnitTestAssertion.Assert(stepDatas.Any(data => data.EditableDataValue == searchValue) == false,
                "Field with value " + searchValue + " - has found");
            // With no matching row, the test expects the data to end with a placeholder whose Id
            // is EMPTY_ROW, which is why the count below is still one row of cells.
            FrameworkUnitTestAssertion.Assert(stepDatas.LastOrDefault().Id == "EMPTY_ROW",
                "EMPTY_ROW not returned");
            FrameworkUnitTestAssertion.Assert(stepDatas.Length == TT_ROW_LEGTH, $"Not expected cells count: {stepDatas.Length}, expected: {TT_ROW_LEGTH}");
        }

        public void RunSortTest()
        {
            var context = new SystemUserContext();
            string ruleKey = RuleEditService.Instance.OpenRuleForEditing(context, TRUTH_TABLE_ID).RuleSessionId;

            var filterFiled = "Project Equals";

            RuleEditService.Instance.SetRuleDisplayFilter(context, ruleKey, new DisplayFilter
            {
                TruthTableSearch = new TruthTableSearch(),
                TruthTableSort = new TruthTableSort[1]
                {
                    new()
                    {
                        ColumnName = filterFiled,
                        Order = Order.Descending
                    }
                }
            });

            var stepDatas = RuleEditService.Instance.GetStepDisplayData(context, ruleKey, false);

            // Rows sit two levels below the root. The root has no parent group id, its direct
            // children are groups, and each row's parent is one of those groups.
            var rootStepDisplayData = stepDatas.FirstOrDefault(d => string.IsNullOrWhiteSpace(d.ParentGroupId));

            var subSteps = stepDatas.Where(s => rootStepDisplayData.Id == s.ParentGroupId);
            var rows = stepDatas.Where(r => subSteps.Any(x => x.Id == r.ParentGroupId)).ToArray();
            var filteredValues = new List<string>();
            foreach (var row in rows)
            {
                // For each row, gathers that row's cell in the sorted column, keeping the returned
                // row order, so the list reflects the sort the service applied.
                filteredValues.AddRange(
                    stepDatas.Where(f => f.GetColumnName() == filterFiled && f.ParentGroupId == row.Id)
                        .Select(f => f.EditableDataValue).ToArray()
                );
            }

            var ordered = filteredValues.ToArray();

            for (int i = 1; i < ordered.Length; i++)
            {
                // string.CompareTo is culture-sensitive. Each value must compare less than or
                // equal to the one before it: "B" after "C" passes, while "C" after "B" fails.
                FrameworkUnitTestAssertion.Assert(ordered[i].CompareTo(ordered[i - 1]) <= 0,
                    "Descending order. " + ordered[i] + " must be after " + ordered[i - 1]);
            }
        }
    }
}
