/*
 * Filters a numeric field to an inclusive range from Value (labelled From) to ToValue (labelled
 * To). Apply adds a greater-or-equal and a less-or-equal condition, and IncludeRow repeats the
 * same test on in-memory rows after converting the cell to T. Both skip filtering when the
 * empty-value option is on and a bound is missing.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    public class NumericRangeFilter<T> : NumericFieldFilter<T>
    {
        /// <summary>
        /// Upper bound of the range; the inherited Value is the lower bound.
        /// </summary>
        private T toValue;

        public NumericRangeFilter() : base()
        { }

        public NumericRangeFilter(ReportFieldData field) : base(field, NumericMatchType.InRange)
        { }

        [WritableValue]
        [PropertyClassification(new string[] { "Settings" }, "From", 0)]
        [RuntimeEditableName("From", RuntimeEditableNameType.Constant)]
        public override T Value { get => base.Value; set => base.Value = value; }

        [WritableValue]
        [PropertyClassification(new string[] { "Settings" }, "To", 1)]
        [RuntimeEditableName("To", RuntimeEditableNameType.Constant)]
        public virtual T ToValue
        {
            get => this.toValue;
            set
            {
                // An equal assignment returns early, so setting the same bound again raises no
                // notification.
                if (object.Equals(this.toValue, value)) { return; }

                this.toValue = value;
                if (this.IsValueVisible)
                    this.OnPropertyChanged(nameof(ToValue));
            }
        }

        public override void Apply(CompositeSelectStatement statement, AbstractWhereSet whereSet)
        {
            // With the option on, one missing bound drops the whole range rather than leaving a
            // one-sided one. For a non-nullable T neither bound is ever null.
            if (this.NoFilterValueAllowsAllData && (this.Value == null || this.ToValue == null)) 
            {
                return;
            }
            
            string prefixedFieldName = this.GetPrefixedFieldName(statement);
            // Both bounds are inclusive, so From 5 and To 10 keep the rows holding 5 and 10.
            whereSet.WhereConditions.Add(new FieldWhereCondition(prefixedFieldName, QueryMatchType.GreaterThanOrEqualTo, this.Value));
            whereSet.WhereConditions.Add(new FieldWhereCondition(prefixedFieldName, QueryMatchType.LessThanOrEqualTo, this.ToValue));
        }

        public override DataPair[] GetFilterValues()
        {
            List<DataPair> dataPairs = new List<DataPair>();

            {
                // Labels come from the RuntimeEditableName attributes on the runtime type's
                // properties, giving one pair per bound in From, To order.
                PropertyInfo property = this.GetType().GetProperty(nameof(Value));
                dataPairs.Add(new DataPair(RuntimeEditableNameAttribute.GetLabel(this, property), this.Value));
            }
            {
                PropertyInfo property = this.GetType().GetProperty(nameof(ToValue));
                dataPairs.Add(new DataPair(RuntimeEditableNameAttribute.GetLabel(this, property), this.ToValue));
            }

            return dataPairs.ToArray();
        }

        public override bool IncludeRow(DataRow row)
        {
            object value = row.IsNull(this.Field.Name) ? null : row[this.Field.Name];

            // Null cells and non-numeric column types are excluded before any conversion.
            if (value == null)
                return false;

            if (!FormatUtilities.IsNumber(value.GetType()))
                return false;

            if (!(value is T))
            {
                try
                {
                    // Converts to T's underlying type, so an int cell becomes a long when T is
                    // long?. An InvalidCastException is rethrown as a business-rule error that
                    // names both types.
                    value = (T)System.Convert.ChangeType(value, System.Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
                }
                catch (System.InvalidCastException)
                {
                    throw new BusinessRuleException(string.Format("Cannot convert {0} to {1}", value, typeof(T)));
                }
            }

            var compValue = (System.IComparable)this.Value;
            var rowValue = (System.IComparable) value;
            var toValue = (System.IComparable) this.ToValue;

            // A missing bound keeps every row when the option is on, and no row otherwise, as in Apply.
            if (compValue == null || toValue == null)
                return this.NoFilterValueAllowsAllData;

            // A row passes when From <= row <= To; with From 5 and To 10, the values 5, 7 and 10
            // pass and 11 does not.
            return compValue.CompareTo(rowValue) <= 0 && toValue.CompareTo(rowValue) >= 0;
        }
    }
}
