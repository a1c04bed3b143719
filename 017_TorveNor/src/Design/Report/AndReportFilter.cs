/*
 * Combines the filters chosen for this group with logical AND, both when rows are checked in
 * memory and when SQL is built. IncludeRow rejects a row as soon as one member it checks rejects
 * it. Apply collects the grouped-SQL members and nested groups into one AndWhereSet and adds that
 * set to the parent set.
 */
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Report;
using TorveNor.Data.ORMapper;
using System.Data;

namespace TorveNor.Design.Report
{
    [AutoRegisterReportElement("And", new string[]{"Infrastructure"})]
    public class AndReportFilter : GroupingReportFilter
    {
        public override bool IncludeRow(DataRow row)
        {
            foreach (IReportFilter rf in this.Filters)
            {
                if(rf is ICustomFilter)
                {
                    // A member is checked here when the report uses a custom data source, or when
                    // it cannot take part in grouped SQL; otherwise its condition is expected to
                    // come from the AndWhereSet built in Apply.
                    if(this.Report.UsesCustomDataSource() || !(rf is ISqlReportFilterWithGroupSupport))
                    {
                        if (!((ICustomFilter)rf).IncludeRow(row))
                        {
                            return false;
                        }
                    }
                }
            }
            // A group with no members, or with none checked here, keeps every row.
            return true;
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            this.Apply(statement, statement.WhereConditions);
        }

        // parentWhereSet is the statement's top-level where set when called through
        // Apply(statement), or the enclosing group's set when this group is nested.
        public override void Apply(CompositeSelectStatement statement, AbstractWhereSet parentWhereSet)
        {
            AndWhereSet thisWhereSet = new AndWhereSet();

            foreach (IReportFilter rf in this.Filters)
            {
                if(rf is ISqlReportFilterWithGroupSupport)
                {
                    ((ISqlReportFilterWithGroupSupport)rf).Apply(statement, thisWhereSet);
                }
                // Nested groups add their own where set inside this one, so an Or group placed in
                // this group becomes one ANDed term.
                if(rf is GroupingReportFilter)
                {
                    ((GroupingReportFilter)rf).Apply(statement, thisWhereSet);
                }
            }
            // An empty set is not added, so a group with no SQL-capable members leaves the
            // parent's conditions unchanged.
            if (thisWhereSet.WhereConditions.Count > 0)
            {
                parentWhereSet.WhereConditions.Add(thisWhereSet);
            }
        }
    }
}
