/*
 * Filter that restricts entity rows to any of the chosen state values, offering the current
 * table's distinct states as choices. Apply records the table name, so until it runs EntityStates
 * is empty and IsEmptyListValues is true.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.Filters;
using System.Linq;
using TorveNor.Data.ORMapper;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable]
    public class StateFilter : EntityFilterBase
    {
        /// <summary>
        /// Set by Apply and read by EntityStates to query the distinct values.
        /// </summary>
        private string tableName;
        [PropertyHidden]
        private string TableName
        {
            get { return this.tableName; }
            set { this.tableName = value; }
        }

        [PropertyClassification(new string[] { "Settings" }, "State", 0)]
        [StringList("EntityStates")]
        [WritableValue]
        [PropertyHiddenByValue("IsEmptyListValues", true, true)]
        public string[] States { get; set; }

        [PropertyHidden]
        public string[] EntityStates
        {
            get
            {
                if (this.TableName == null)
                    return new string[0];
                return FilterHelper.FetchDistinctValuesFromTable<string>(this.TableName, OnField);
            }
        }

        /// <summary>
        /// True when no state values are available, including before Apply has recorded a table
        /// name.
        /// </summary>
        [PropertyHidden]
        protected bool IsEmptyListValues
        {
            get => EntityStates.Count() == 0;
        }

        protected override string OnField
        {
            get => "state";
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            this.TableName = GetCurrentTableName(statement);
            string fullFieldName = string.Format("{0}.{1}", (object)this.TableName, (object)OnField);
            string[] states = this.States;
            // A null States adds no condition; each selected state becomes one equality in an OR
            // set, so Open and Closed give state = Open OR state = Closed.
            if (states != null)
            {
                OrWhereSet orWhereSet = new OrWhereSet();
                foreach (string str in states)
                    orWhereSet.WhereConditions.Add(new FieldWhereCondition(fullFieldName, QueryMatchType.Equals, str));
                // An empty States array leaves the set empty, and an empty set is not added.
                if (orWhereSet.WhereConditions.Count != 0)
                    statement.WhereConditions.WhereConditions.Add(orWhereSet);
            }
        }
    }
}
