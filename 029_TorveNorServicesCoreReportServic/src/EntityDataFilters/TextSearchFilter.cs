/*
 * Filter that matches entity rows whose name or description fuzzily matches the search Text, with
 * flags choosing which columns are searched. FilterApplies restricts it to tables that have a
 * description column. Apply builds one OR set from the enabled columns, so a row passes when any
 * searched column matches.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.Data.ORMapper;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable]
    public class TextSearchFilter : EntityFilterBase
    {
        /// <summary>
        /// Column searched when InDescription is set; the current table must also contain it for
        /// the filter to apply.
        /// </summary>
        private const string DESCRIPTION_FIELD = "entity_description";
        private string text = null;
        private bool inName = true;
        private bool inDescription = true;

        [PropertyClassification(new string[] { "Settings" }, "Text", 0)]
        [WritableValue]
        public string Text
        {
            get { return this.text; }
            set
            {
                // Returns early when the new text equals the old one, so no notification is
                // raised.
                if (!(this.text != value))
                    return;
                this.text = value;
                this.OnPropertyChanged("Text");
            }
        }

        [PropertyClassification(new string[] { "Settings" }, "Search in name", 1)]
        [WritableValue]
        public bool InName
        {
            get { return this.inName; }
            set
            {
                if (this.inName == value)
                    return;
                this.inName = value;
                this.OnPropertyChanged("InName");
            }
        }

        [PropertyClassification(new string[] { "Settings" }, "Search in description", 2)]
        [WritableValue]
        public bool InDescription
        {
            get { return this.inDescription; }
            set
            {
                if (this.inDescription == value)
                    return;
                this.inDescription = value;
                this.OnPropertyChanged("InDescription");
            }
        }

        protected override string OnField
        {
            get => "entity_name";
        }

        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            if (!base.FilterApplies(jSelect))
                return false;
            // Reached only after the base checks pass.
            CompositeSelectStatement.TableDefinition currentTable = GetCurrentTable(jSelect);
            return currentTable.ContainsField(DESCRIPTION_FIELD);
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            if (this.GetCurrentTableName(statement) == null)
                return;
            // Null or empty text adds no condition, so the filter then has no effect.
            if (string.IsNullOrEmpty(this.Text))
                return;
            OrWhereSet subSet = new OrWhereSet();
            if (this.InName)
                subSet.WhereConditions.Add(new FieldWhereCondition(this.getFullFieldName(statement, this.OnField), QueryMatchType.FuzzyMatch, this.Text));
            // Built from the report's database driver when a report is attached, otherwise a
            // default converter; it is set only on the description condition, not on the name
            // condition.
            TextFieldConverter converter = this.Report != null ? new TextFieldConverter(this.Report.DatabaseDriver.Driver, true) : new TextFieldConverter();

            if (this.InDescription)
                subSet.WhereConditions.Add(new FieldWhereCondition(this.getFullFieldName(statement, DESCRIPTION_FIELD), QueryMatchType.FuzzyMatch, this.Text)
                { FieldConverter = converter });
            // With both InName and InDescription off, the set stays empty and is not added,
            // leaving the statement unfiltered by text.
            if (subSet.WhereConditions.Count != 0)
                statement.WhereConditions.WhereConditions.Add(subSet);
        }
    }
}
