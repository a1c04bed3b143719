/*
 * Filter that, unless ShowHidden is set, restricts entity rows to those whose hidden column is
 * false or null, treating a missing value as visible.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.Data.ORMapper;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable]
    public class HiddenFilter : EntityFilterBase
    {
        private bool showHidden = false;

        [PropertyClassification(new string[] { "Settings" }, "Show hidden", 1)]
        [WritableValue]
        public bool ShowHidden
        {
            get { return this.showHidden; }
            set
            {
                this.showHidden = value;
                this.OnPropertyChanged("ShowHidden");
            }
        }

        protected override string OnField
        {
            get => "hidden";
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            // Without a current table there is no column to qualify, so the statement is left
            // unchanged.
            if (this.GetCurrentTableName(statement) == null)
                return;
            if (!this.ShowHidden)
            {
                string fieldFullName = this.getFullFieldName(statement, this.OnField);
                // Both tests go in one OR set, hidden = false OR hidden IS NULL, so rows with a
                // null hidden value still pass; a plain equality would drop them.
                OrWhereSet hiddenCondition = new OrWhereSet();
                hiddenCondition.WhereConditions.Add(new FieldWhereCondition(fieldFullName, QueryMatchType.Equals, false));
                hiddenCondition.WhereConditions.Add(new FieldWhereCondition(fieldFullName, QueryMatchType.IsNull, null));

                statement.WhereConditions.WhereConditions.Add(hiddenCondition);
            }
        }
    }
}
