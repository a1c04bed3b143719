/*
 * Report filter that keeps rows whose name or description contains the given Text. FilterApplies
 * limits it to tables that have an entity_description column. Apply builds one OR group from
 * whichever of InName and InDescription are on, using the ContainsWithoutCase match.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable]
    public class TextSearchFilter : EntityFilterBase
    {
        private const string DESCRIPTION_FIELD = "entity_description";

        private string text;
        /// <summary>
        /// Both search targets are on when a new filter is created. ResetToDefault turns them off.
        /// </summary>
        private bool inName = true;
        private bool inDescription = true;

        protected override string OnField
        {
            get { return "entity_name"; }
        }


        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            // The base test must pass first; after that, the current table must contain the
            // description column.
            if (!base.FilterApplies(jSelect)) return false;
            return GetCurrentTable(jSelect).ContainsField(DESCRIPTION_FIELD);
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            var currentTableName = GetCurrentTableName(statement);
            if (currentTableName == null)
            {
                return;
            }

            // Empty or null Text means no search is done, so all rows pass.
            if (string.IsNullOrEmpty(Text))
            {
                return;
            }

            var orWhereSet = new OrWhereSet();

            if (InName)
            {
                orWhereSet.WhereConditions.Add(new FieldWhereCondition(getFullFieldName(statement, OnField),
                                                                       QueryMatchType.ContainsWithoutCase, Text));
            }

            // When a Report is present, the converter is built from its database driver; without
            // one, a plain TextFieldConverter is used. The converter is applied only to the
            // description condition, not to the name.
            TextFieldConverter converter = Report == null ? new TextFieldConverter() : new TextFieldConverter(Report.DatabaseDriver.Driver, true);
            if (InDescription)
            {
                orWhereSet.WhereConditions.Add(new FieldWhereCondition(getFullFieldName(statement, DESCRIPTION_FIELD), QueryMatchType.ContainsWithoutCase,
                                                                       Text) { FieldConverter = converter });
            }

            // With both InName and InDescription off, the group is empty and is not added, so the
            // filter then passes every row.
            if (orWhereSet.WhereConditions.Count > 0)
            {
                statement.WhereConditions.WhereConditions.Add(orWhereSet);
            }
        }


        [PropertyClassification(new[] { "Settings" }, "Text", 0)]
        [WritableValue]
        public string Text
        {
            get { return text; }
            set
            {
                if (text != value)
                {
                    text = value;
                    OnPropertyChanged("Text");
                }
            }
        }

        
        [PropertyClassification(new[] { "Settings" }, "Search in name", 1)]
        [WritableValue]
        public bool InName
        {
            get { return inName; }
            set
            {
                if (inName != value)
                {
                    inName = value;
                    OnPropertyChanged("InName");
                }
            }
        }

        
        [PropertyClassification(new[] { "Settings" }, "Search in description", 2)]
        [WritableValue]
        public bool InDescription
        {
            get { return inDescription; }
            set
            {
                if (inDescription != value)
                {
                    inDescription = value;
                    OnPropertyChanged("InDescription");
                }
            }
        }

        
        public override void ResetToDefault()
        {
            // After a reset both search targets are off. Apply then adds nothing until one is
            // turned back on, even if Text is set.
            Text = string.Empty;
            InName = false;
            InDescription = false;
        }
    }
}
