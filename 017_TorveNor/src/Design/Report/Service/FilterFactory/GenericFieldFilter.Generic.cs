/*
 * Turns a report field, a stored operator and a stored value into one where condition on a select
 * statement. FieldOperator maps the operator's enum name to a QueryMatchType. Apply then adds a
 * FieldWhereCondition built from the prefixed field name, that match type and the value.
 * GetFilterValues and ToString show the same operator name for display, and ResetToDefault clears
 * only the value.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    /// <summary>
    /// A field filter comparing the field with a value of type T by an operator of type TMatch.
    /// Operators named like a query match type (Equals, GreaterThan, StartsWith ...) become that
    /// condition; IsEmpty and IsNotEmpty become null checks.
    /// </summary>
    [Writable]
    public abstract class GenericFieldFilter<T, TMatch> : GenericFieldFilter where TMatch : struct
    {
        [WritableValue]
        private TMatch oper;

        [WritableValue]
        private T value;

        protected GenericFieldFilter()
        {
        }

        protected GenericFieldFilter(ReportFieldData field, TMatch oper) : base(field)
        {
            this.oper = oper;
        }

        [PropertyHidden]
        public TMatch Operator
        {
            get { return this.oper; }
            set
            {
                this.oper = value;
                OnPropertyChanged("Operator");
            }
        }

        [PropertyClassification(new string[] { "Settings" }, "Value", 1)]
        public virtual T Value
        {
            get { return this.value; }
            set
            {
                this.value = value;
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// The query match type of the operator.
        /// </summary>
        protected QueryMatchType FieldOperator
        {
            get
            {
                // Example: an operator named GreaterThan becomes QueryMatchType.GreaterThan if
                // that name exists there, and a name with no match falls back to Equals.
                // Enum.TryParse is case-sensitive and also accepts numbers, so an undefined
                // operator value whose ToString is 7 converts to QueryMatchType 7.
                string name = this.oper.ToString();
                // These two names are checked before parsing, so they become null checks whatever
                // names QueryMatchType contains.
                if (name == "IsEmpty")
                    return QueryMatchType.IsNull;
                if (name == "IsNotEmpty")
                    return QueryMatchType.IsNotNull;
                QueryMatchType matchType;
                return Enum.TryParse(name, out matchType) ? matchType : QueryMatchType.Equals;
            }
        }

        public override void Apply(CompositeSelectStatement statement, AbstractWhereSet whereSet)
        {
            QueryMatchType matchType = this.FieldOperator;
            // Null checks take no operand, so Value is left out for them. Otherwise Value is boxed
            // as it is, and a default Value still produces a real comparison.
            object conditionValue = (matchType == QueryMatchType.IsNull || matchType == QueryMatchType.IsNotNull) ? null : (object)this.Value;
            whereSet.WhereConditions.Add(new FieldWhereCondition(GetPrefixedFieldName(statement), matchType, conditionValue) { FieldConverter = GetFieldConverter() });
        }

        public override DataPair[] GetFilterValues()
        {
            // When the value is hidden, the operator text is reported in place of a value.
            if (!this.IsValueVisible)
                return new DataPair[] { new DataPair(this.Name, StringUtils.SplitCamelCaseString(this.Operator.ToString(), false)) };
            return new DataPair[] { new DataPair(this.Name, this.Value) };
        }

        public override void ResetToDefault()
        {
            // Assigns through the setter so a Value change is raised; the operator is left as it
            // is.
            this.Value = default(T);
        }

        public override string ToString()
        {
            if (this.Field == null)
                return base.ToString();
            return string.Format("{0} {1}", this.Field.DefaultDisplayName, StringUtils.SplitCamelCaseString(this.Operator.ToString(), false));
        }
    }
}
