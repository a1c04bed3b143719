using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Report.Service.Filters
{
    /// <summary>
    /// Base for filters over the platform's entity tables. A filter works on one column (OnField) and applies to
    /// any statement with a table that has that column, whatever the data source.
    /// </summary>
    [Writable]
    public abstract class EntityFilterBase : ReportFilterBase
    {
        /// <summary>
        /// The column the filter works on.
        /// </summary>
        protected abstract string OnField { get; }

        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            return GetCurrentTableName(jSelect) != null;
        }

        /// <summary>
        /// The table of the statement that holds OnField: the primary table when it has it, else the first joined
        /// table that has it; null when none has it.
        /// </summary>
        protected CompositeSelectStatement.TableDefinition GetCurrentTable(CompositeSelectStatement statement)
        {
            return statement.GetTablesWithField(OnField).FirstOrDefault();
        }

        /// <summary>
        /// The alias of the current table, or null when no table of the statement has OnField.
        /// </summary>
        protected string GetCurrentTableName(CompositeSelectStatement statement)
        {
            CompositeSelectStatement.TableDefinition table = GetCurrentTable(statement);
            return table == null ? null : table.AliasName;
        }

        /// <summary>
        /// The field qualified with the alias of the current table.
        /// </summary>
        protected string getFullFieldName(CompositeSelectStatement statement, string fieldName)
        {
            return string.Format("{0}.{1}", GetCurrentTableName(statement), fieldName);
        }

        /// <summary>
        /// Sets the filter's values back to their defaults; a filter without values has nothing to reset.
        /// </summary>
        public virtual void ResetToDefault()
        {
        }
    }
}
