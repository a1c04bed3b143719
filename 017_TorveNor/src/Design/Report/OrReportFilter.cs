/*
 * Combines the filters chosen for this group with logical OR, both when rows are checked in memory
 * and when SQL is built. IncludeRow accepts a row as soon as one member it checks accepts it.
 * Apply collects the grouped-SQL members and nested groups into one OrWhereSet and adds that set
 * to the parent set.
 */
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Report;
using TorveNor.Data.ORMapper;
using System.Data;

namespace TorveNor.Design.Report
{
    [AutoRegisterReportElement("Or", new string[]{"Infrastructure"})]
    public class OrReportFilter : GroupingReportFilter
    {
        public override bool IncludeRow(DataRow row)
        {
            // Records whether any member was checked in memory. If none was, because every member
            // went into SQL or the group is empty, the row is kept, so this step excludes nothing.
            bool checkSQL = false;
            foreach (IReportFilter rf in this.Filters)
            {
                if(rf is ICustomFilter)
                {
                    // Same split as in the And group: a member is checked here when the report
                    // uses a custom data source or when it cannot take part in grouped SQL.
                    if (this.Report.UsesCustomDataSource() || !(rf is ISqlReportFilterWithGroupSupport))
                    {
                        checkSQL = true;
                        if (((ICustomFilter)rf).IncludeRow(row))
                        {
                            return true;
                        }
                    }
                }
            }
            // Members were checked and none accepted the row. For example, members X and Y both
            // return false, so the row is dropped; if only SQL members exist, the row is kept.
            if(checkSQL)
            {
                return false;
            }
            return true;
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            this.Apply(statement, statement.WhereConditions);
        }

        public override void Apply(CompositeSelectStatement statement, AbstractWhereSet parentWhereSet)
        {
            // Member conditions are ORed inside this set, and a nested And group contributes one
            // term that holds its own ANDed conditions.
            OrWhereSet thisWhereSet = new OrWhereSet();

            foreach (IReportFilter rf in this.Filters)
            {
                if(rf is ISqlReportFilterWithGroupSupport)
                {
                    ((ISqlReportFilterWithGroupSupport)rf).Apply(statement, thisWhereSet);
                }
                if(rf is GroupingReportFilter)
                {
                    ((GroupingReportFilter)rf).Apply(statement, thisWhereSet);
                }
            }
            // An empty set is not added; an empty OR term would add nothing useful to the parent's
            // conditions.
            if (thisWhereSet.WhereConditions.Count > 0)
            {
                parentWhereSet.WhereConditions.Add(thisWhereSet);
            }
        }
    }
}
