/*
 * Restricts a report query on the hidden column of the current table unless ShowHidden is set.
 * With the default of false, Apply adds a group that accepts rows whose hidden value is false or
 * NULL. This means rows that were never given a value still show.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    /// <summary>
    /// Filter to hide the hidden items by default.
    /// </summary>
    [Writable]
    public class HiddenFilter : EntityFilterBase
    {
        private bool showHidden;

        protected override string OnField
        {
            get { return "hidden"; }
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            var currentTableName = GetCurrentTableName(statement);
            if (currentTableName == null)
            {
                return;
            }

            if (!ShowHidden)
            {
                var field = getFullFieldName(statement, OnField);

                // The two tests sit in their own OR set, so a row passes if its value is either
                // false or NULL.
                var whereSet = new OrWhereSet();
                whereSet.WhereConditions.Add(new FieldWhereCondition(field, QueryMatchType.Equals, false));
                whereSet.WhereConditions.Add(new FieldWhereCondition(field, QueryMatchType.IsNull, null));
                statement.WhereConditions.WhereConditions.Add(whereSet);
            }
        }


        [PropertyClassification(new[] { "Settings" }, "Show hidden", 1)]
        [WritableValue]
        public bool ShowHidden
        {
            get { return showHidden; }
            set
            {
                // Unlike the setters in the other filters, this one raises a notification on every
                // assignment, even when the value is unchanged.
                showHidden = value;
                OnPropertyChanged("ShowHidden");
            }
        }


        public override void ResetToDefault()
        {
            ShowHidden = false;
        }
    }
}
