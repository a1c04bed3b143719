/*
 * Report filter that keeps rows whose state column equals any of the chosen States. Apply records
 * the current table name. The hidden EntityStates list then reads the distinct state values of
 * that table through FilterHelper and offers them as choices. Until Apply has run the list is
 * empty, and IsEmptyListValues then hides the States editor.
 */
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable]
    public class StateFilter : EntityFilterBase
    {
        private string tableName;

        [PropertyHidden]
        private string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }


        [PropertyHidden]
        public string[] EntityStates
        {
            get
            {
                // Each read calls FilterHelper again. If no table name has been recorded yet, an
                // empty list is returned instead.
                if (TableName == null)
                {
                    return new string[0];
                }

                return FilterHelper.FetchDistinctValuesFromTable<string>(TableName, OnField);
            }
        }


        [PropertyHidden]
        protected bool IsEmptyListValues => EntityStates.Count() == 0;

        protected override string OnField
        {
            get { return "state"; }
        }


        [PropertyClassification(new[] { "Settings" }, "State", 0)]
        [StringList("EntityStates")]
        [PropertyHiddenByValue("IsEmptyListValues", true, true)]
        [WritableValue]
        public string[] States { get; set; }


        public override void Apply(CompositeSelectStatement statement)
        {
            // The table name is stored here so that EntityStates can list values for this table
            // afterwards.
            TableName = GetCurrentTableName(statement);

            // state - based in hardcoded property name 
            var currentEntity = $"{TableName}.{OnField}";
            var states = States;

            // For States open and closed, the condition becomes state = open OR state = closed. A
            // null or empty array adds nothing.
            if (states != null)
            {
                var orWhereSet = new OrWhereSet();

                foreach (var state in states)
                    orWhereSet.WhereConditions.Add(new FieldWhereCondition(currentEntity, QueryMatchType.Equals, state));

                if (orWhereSet.WhereConditions.Count > 0)
                    statement.WhereConditions.WhereConditions.Add(orWhereSet);
            }
        }


        public override void ResetToDefault()
        {
            States = new string[0];
        }
    }
}
