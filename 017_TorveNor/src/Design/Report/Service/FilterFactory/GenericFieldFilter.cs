using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    /// <summary>
    /// A report filter on one field of the report's data: it adds a condition on the field to the
    /// statement, inside the where set of its group when it is part of an And/Or group.
    /// </summary>
    [Writable]
    public abstract class GenericFieldFilter : ReportFilterBase, ISqlReportFilterWithGroupSupport
    {
        [WritableValue]
        private ReportFieldData field;

        protected GenericFieldFilter()
        {
        }

        protected GenericFieldFilter(ReportFieldData field)
        {
            this.field = field;
        }

        [PropertyHidden]
        public ReportFieldData Field
        {
            get { return this.field; }
            set
            {
                this.field = value;
                OnPropertyChanged("Field");
            }
        }

        /// <summary>
        /// False for operators that need no value (empty, not empty, true, false), so the value
        /// editor is hidden for them.
        /// </summary>
        protected virtual bool IsValueVisible
        {
            get { return true; }
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            this.Apply(statement, statement.WhereConditions);
        }

        public abstract void Apply(CompositeSelectStatement statement, AbstractWhereSet whereSet);

        /// <summary>
        /// Applies when the statement has a table holding the field.
        /// </summary>
        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            if (this.Field == null)
                return false;
            if (!string.IsNullOrEmpty(this.Field.TableName) && jSelect.TableExists(this.Field.TableName))
                return true;
            return jSelect.TablesExistWithField(this.Field.Name);
        }

        /// <summary>
        /// The field as the statement's where conditions name it: with the alias of its table.
        /// </summary>
        protected string GetPrefixedFieldName(CompositeSelectStatement statement)
        {
            if (this.Field.IsExpression && !string.IsNullOrEmpty(this.Field.ExpressionValue))
                return this.Field.ExpressionValue;

            CompositeSelectStatement.TableDefinition table = null;
            if (!string.IsNullOrEmpty(this.Field.TableName))
                table = statement.GetTableDefinition(this.Field.TableName);
            if (table == null)
                table = statement.GetTablesWithField(this.Field.Name).FirstOrDefault();

            return table == null ? this.Field.Name : table.AliasName + "." + this.Field.Name;
        }

        /// <summary>
        /// The converter the field's values are stored with, so the condition value is stored
        /// the same way.
        /// </summary>
        protected IORMFieldConverter GetFieldConverter()
        {
            if (this.Field == null)
                return null;
            if (this.Field.FieldConverter != null)
                return this.Field.FieldConverter;
            if (this.Field.TypeOfFieldConverter != null && typeof(IORMFieldConverter).IsAssignableFrom(this.Field.TypeOfFieldConverter))
                return (IORMFieldConverter)Activator.CreateInstance(this.Field.TypeOfFieldConverter);
            return null;
        }

        /// <summary>
        /// The values the filter currently filters by, as shown to the user.
        /// </summary>
        public abstract DataPair[] GetFilterValues();

        /// <summary>
        /// Clears the values the user set at runtime.
        /// </summary>
        public abstract void ResetToDefault();

        /// <summary>
        /// Two filters are the same filter when they are of one type on one field.
        /// </summary>
        public virtual bool FilterEquals(IReportFilter f)
        {
            GenericFieldFilter other = f as GenericFieldFilter;
            return other != null && other.GetType() == this.GetType() && object.Equals(other.Field, this.Field);
        }
    }
}
