/*
 * Filters report rows on a numeric field of type T in two ways: by adding a where condition to a
 * query and by testing DataRow cells in memory. Apply hands the condition to the generic base
 * unless the empty-value option is on and no value is set. IncludeRow handles the empty checks
 * first, then parses the cell as T's exact numeric type and compares it with Value using Operator.
 * CreateFilters offers one instance per operator, with the range built as a NumericRangeFilter,
 * and the query-string methods let a URL set Value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    public class NumericFieldFilter<T> : GenericFieldFilter<T, NumericMatchType>, ICustomFilter, IURLAwareReportFilter
    {
        /// <summary>
        /// Backing field for NoFilterValueAllowsAllData, whose setter pairs each write with a
        /// change notification.
        /// </summary>
        [WritableValue]
        private bool noFilterValueAllowsAllData;

        public NumericFieldFilter(ReportFieldData field, NumericMatchType oper) : base(field, oper)
        {
        }

        public NumericFieldFilter() 
        {
        }

        /// <summary>
        /// False for IsEmpty and IsNotEmpty, the two operators that never read Value;
        /// NumericRangeFilter also checks it before raising ToValue change notifications.
        /// </summary>
        protected override bool IsValueVisible => this.Operator != NumericMatchType.IsNotEmpty &&
                                                  Operator != NumericMatchType.IsEmpty;
        
        public override void Apply(CompositeSelectStatement statement, AbstractWhereSet whereSet)
        {
            // With the option on and no value set, no condition is added and every row stays. For
            // a non-nullable T the Value is never null, so this skip can only happen when T is
            // nullable.
            if (!(this.NoFilterValueAllowsAllData && this.Value == null))
            {
                base.Apply(statement, whereSet);
            }
        }

        public override bool FilterEquals(IReportFilter f)
        {
            // The as-cast gives null for other filter types, which makes the result false even
            // when base equality holds; the operators must also match, so GreaterThan 5 and
            // LessThan 5 differ.
            GenericFieldFilter<T, NumericMatchType> filter = f as GenericFieldFilter<T, NumericMatchType>;
            return base.FilterEquals(f) && filter != null && filter.Operator == this.Operator;
        }

        /// <summary>
        /// Yields nine candidates in this fixed order, one per operator; the range entry is a
        /// NumericRangeFilter, which carries the second bound.
        /// </summary>
        public static IEnumerable<IReportFilter> CreateFilters(ReportFieldData data)
        {
            yield return new NumericFieldFilter<T>(data, NumericMatchType.DoesNotEqual);
            yield return new NumericFieldFilter<T>(data, NumericMatchType.Equals);
            yield return new NumericFieldFilter<T>(data, NumericMatchType.GreaterThan);
            yield return new NumericFieldFilter<T>(data, NumericMatchType.GreaterThanOrEqualTo);
            yield return new NumericRangeFilter<T>(data);
            yield return new NumericFieldFilter<T>(data, NumericMatchType.IsNotEmpty);
            yield return new NumericFieldFilter<T>(data, NumericMatchType.IsEmpty);
            yield return new NumericFieldFilter<T>(data, NumericMatchType.LessThan);
            yield return new NumericFieldFilter<T>(data, NumericMatchType.LessThanOrEqualTo);
        }

        /// <summary>
        /// True only when the definition's available fields include this filter's field; a null
        /// field list counts as not applicable.
        /// </summary>
        public virtual bool Applies(ReportDefinition definition)
        {
            ReportFieldData[] availableFields = definition.GetAvailableFields(true);
            return availableFields != null && availableFields.Contains(this.Field);
        }

        public virtual bool IncludeRow(DataRow row)
        {
            // Database nulls become plain null, so the empty checks below deal with a single null
            // case.
            object value = row.IsNull(this.Field.Name) ? null : row[this.Field.Name];

            // The empty checks run before any parsing, so they work for every T; a cell whose text
            // is empty also counts as empty.
            if (this.Operator == NumericMatchType.IsEmpty)
                return value == null || value == System.DBNull.Value || value.ToString() == string.Empty;
            if (this.Operator == NumericMatchType.IsNotEmpty)
                return value != null && value != System.DBNull.Value && value.ToString() != string.Empty;

            // Dispatches on the exact type of T, and each helper parses the cell text as that
            // type. Any other T keeps every row.
            if (typeof(T) == typeof(short))
                return this.TestAsShortInt(value);
            if (typeof(T) == typeof(int))
                return this.TestAsInt(value);
            if (typeof(T) == typeof(long))
                return this.TestAsLong(value);
            if(typeof(T) == typeof(double))
                return this.TestAsDouble(value);
            if (typeof(T) == typeof(decimal))
                return this.TestAsDecimal(value);
            return true;
        }

        /// <summary>
        /// Parses the cell text as a short and compares it with Value converted to short, using
        /// Operator.
        /// </summary>
        bool TestAsShortInt(object value)
        {
            short rowValue;
            // A null cell passes null to TryParse, which fails, so null and non-numeric cells are
            // excluded here.
            bool success = short.TryParse(value?.ToString(), out rowValue);
            if (!success) { return false; }
            short compValue = System.Convert.ToInt16(this.Value);

            switch (this.Operator)
            {
                case NumericMatchType.Equals:
                    return rowValue == compValue;
                    
                case NumericMatchType.DoesNotEqual:
                    return !(rowValue == compValue);

                case NumericMatchType.GreaterThan:
                    return rowValue > compValue;

                case NumericMatchType.GreaterThanOrEqualTo:
                    return rowValue >= compValue;

                // The upper bound exists only on NumericRangeFilter, so a plain filter carrying
                // InRange keeps every row.
                case NumericMatchType.InRange:
                    if (!(this is NumericRangeFilter<T>)) { return true; }
                    short max = System.Convert.ToInt16((this as NumericRangeFilter<T>).ToValue);
                    return rowValue > compValue && rowValue < max;

                case NumericMatchType.LessThan:
                    return rowValue < compValue;

                case NumericMatchType.LessThanOrEqualTo:
                    return rowValue <= compValue;

                // Any operator not listed above excludes the row.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Same parse-then-compare pattern with decimal precision; the cell text is both produced
        /// and parsed with the current culture, so the round trip stays consistent.
        /// </summary>
        bool TestAsDecimal(object value)
        {
            decimal rowValue;
            bool success = decimal.TryParse(value?.ToString(), out rowValue);
            if (!success) { return false; }
            decimal compValue = System.Convert.ToDecimal(this.Value);

            switch (this.Operator)
            {
                case NumericMatchType.Equals:
                    return rowValue == compValue;

                case NumericMatchType.DoesNotEqual:
                    return rowValue != compValue;

                case NumericMatchType.GreaterThan:
                    return rowValue > compValue;

                case NumericMatchType.GreaterThanOrEqualTo:
                    return rowValue >= compValue;

                case NumericMatchType.InRange:
                    if (!(this is NumericRangeFilter<T>)) { return true; }
                    decimal max = System.Convert.ToDecimal((this as NumericRangeFilter<T>).ToValue);
                    return rowValue > compValue && rowValue < max;

                case NumericMatchType.LessThan:
                    return rowValue < compValue;

                case NumericMatchType.LessThanOrEqualTo:
                    return rowValue <= compValue;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Same parse-then-compare pattern for 64-bit values; a cell that fails to parse is
        /// excluded.
        /// </summary>
        bool TestAsLong(object value)
        {
            long rowValue;
            bool success = long.TryParse(value?.ToString(), out rowValue);
            if (!success) { return false; }
            long compValue = System.Convert.ToInt64(this.Value);

            switch (this.Operator)
            {
                case NumericMatchType.Equals:
                    return rowValue == compValue;

                case NumericMatchType.DoesNotEqual:
                    return !(rowValue == compValue);

                case NumericMatchType.GreaterThan:
                    return rowValue > compValue;

                case NumericMatchType.GreaterThanOrEqualTo:
                    return rowValue >= compValue;

                case NumericMatchType.InRange:
                    if (!(this is NumericRangeFilter<T>)) { return true; }
                    long max = System.Convert.ToInt64((this as NumericRangeFilter<T>).ToValue);
                    return rowValue > compValue && rowValue < max;

                case NumericMatchType.LessThan:
                    return rowValue < compValue;

                case NumericMatchType.LessThanOrEqualTo:
                    return rowValue <= compValue;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Compares the double parsed from the cell's text with Value converted to double.
        /// </summary>
        bool TestAsDouble(object value)
        {
            double rowValue;
            bool success = double.TryParse(value?.ToString(), out rowValue);
            if (!success) { return false; }
            double compValue = System.Convert.ToDouble(this.Value);

            switch (this.Operator)
            {
                case NumericMatchType.Equals:
                    return rowValue == compValue;

                case NumericMatchType.DoesNotEqual:
                    return !(rowValue == compValue);

                case NumericMatchType.GreaterThan:
                    return rowValue > compValue;

                case NumericMatchType.GreaterThanOrEqualTo:
                    return rowValue >= compValue;

                case NumericMatchType.InRange:
                    if (!(this is NumericRangeFilter<T>)) { return true; }
                    double max = System.Convert.ToDouble((this as NumericRangeFilter<T>).ToValue);
                    return rowValue > compValue && rowValue < max;

                case NumericMatchType.LessThan:
                    return rowValue < compValue;

                case NumericMatchType.LessThanOrEqualTo:
                    return rowValue <= compValue;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Same comparison pattern for int columns, with Value converted once per row through
        /// Convert.ToInt32.
        /// </summary>
        bool TestAsInt(object value)
        {
            int rowValue;
            bool success = int.TryParse(value?.ToString(), out rowValue);
            if(!success) { return true; }
            int compValue = System.Convert.ToInt32(this.Value);

            switch (this.Operator)
            {
                case NumericMatchType.Equals:
                    return rowValue == compValue;

                case NumericMatchType.DoesNotEqual:
                    return !(rowValue == compValue);

                case NumericMatchType.GreaterThan:
                    return rowValue > compValue;

                case NumericMatchType.GreaterThanOrEqualTo:
                    return rowValue >= compValue;

                case NumericMatchType.InRange:
                    if (!(this is NumericRangeFilter<T>)) { return true; }
                    int max = System.Convert.ToInt32((this as NumericRangeFilter<T>).ToValue);
                    return rowValue > compValue && rowValue < max;

                case NumericMatchType.LessThan:
                    return rowValue < compValue;

                case NumericMatchType.LessThanOrEqualTo:
                    return rowValue <= compValue;

                default:
                    return true;
            }
        }
        /// <summary>
        /// Shows the URL form that ProcessQueryString reads; a filter named Amount gives
        /// Amount.Value=0.
        /// </summary>
        public string GetExampleQueryParameters()
        {
            return $"{this.Name}.Value=0"; 
        }
        public void ProcessQueryString(string queryString)
        {
            var nvc= HttpUtility.ParseQueryString(queryString);
            
            // Name.Value wins when both keys are present, so ?Amount=3&Amount.Value=7 sets the
            // value to 7.
            string key = nvc.AllKeys.Contains(this.Name + ".Value") ? this.Name + ".Value" : this.Name;
            if(nvc.AllKeys.Contains(key))
            {
                string val = nvc[key];
                // Only the branch that matches T's exact type can fire; text that fails to parse
                // leaves Value unchanged rather than clearing it.
                short shortInt;
                if (typeof(T) == typeof(short) && short.TryParse(val, out shortInt))
                {
                    this.Value = (T)Convert.ChangeType(shortInt, typeof(T));
                }
                int intVal;
                if (typeof(T) == typeof(int) && int.TryParse(val, out intVal))
                {
                    this.Value = (T)Convert.ChangeType(intVal, typeof(T));
                }
                long longInt;
                if (typeof(T) == typeof(long) && long.TryParse(val, out longInt))
                {
                    this.Value = (T)Convert.ChangeType(longInt, typeof(T));
                }
                double doub;
                if (typeof(T) == typeof(double) && double.TryParse(val, out doub))
                {
                    this.Value = (T)Convert.ChangeType(doub, typeof(T));
                }

                decimal dec;
                if (typeof(T) == typeof(decimal) && decimal.TryParse(val, out dec))
                {
                    this.Value = (T) Convert.ChangeType(dec, typeof(T));
                }

            }
            else
            {
                // A missing key resets Value: null for a nullable T, zero for a numeric one.
                this.Value = default(T);
            }
        }

        /// <summary>
        /// Advertises one input parameter typed as T, named Name.Value, which is the key
        /// ProcessQueryString prefers.
        /// </summary>
        public DataDescription[] GetFilterDataDescription()
        {
            return new DataDescription[]
            {
                new DataDescription(typeof(T), this.Name + ".Value")
            };
        }

        /// <summary>
        /// Referenced by the PropertyHiddenByValue attribute on NoFilterValueAllowsAllData, so that
        /// setting's visibility follows whether T is nullable.
        /// </summary>
        [PropertyHidden]
        public bool IsNullable => typeof(T).IsNullable();

        /// <summary>
        /// When true, a missing value makes Apply add no condition, and in NumericRangeFilter a
        /// missing bound does the same. The setter raises a notification even when the value is
        /// unchanged.
        /// </summary>
        [PropertyClassification(new string[] { "Settings" }, "Show all data when filter value empty", 10)]
        [PropertyHiddenByValue(nameof(IsNullable), false, true)]
        [NoRuntimeEditable]
        public bool NoFilterValueAllowsAllData 
        { 
            get => this.noFilterValueAllowsAllData;
            set 
            { 
                this.noFilterValueAllowsAllData = value;
                this.OnPropertyChanged(nameof(NoFilterValueAllowsAllData));
            }
        }
    }
}
