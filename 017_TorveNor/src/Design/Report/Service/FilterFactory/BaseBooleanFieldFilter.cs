/*
 * Filters report data on one boolean field, either by adding a condition to a composite select or
 * by testing rows already held in a DataTable. The operator decides the test: IsTrue, IsFalse,
 * IsEmpty and IsNotEmpty carry their own fixed value, while Equals compares against the filter's
 * Value. That Value can be set from a URL query string. An optional setting lets an unset Value
 * pass every row. CreateFilters yields one instance per operator for a given field, and
 * FilterEquals keeps those instances apart by operator.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.Utilities;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    public class BaseBooleanFieldFilter<T> : GenericFieldFilter<T, BooleanMatchType>, ICustomFilter, IReportFilter, IURLAwareReportFilter
    {

        /// <summary>
        /// Backing store for NoFilterValueAllowsAllData; it starts false, so an unset Value does
        /// not mean "match everything" unless the option is turned on.
        /// </summary>
        [WritableValue]
        bool noFilterValueAllowsAllData = false;

        public BaseBooleanFieldFilter()
        {
        }

        public BaseBooleanFieldFilter(ReportFieldData field, BooleanMatchType oper) : base(field, oper)
        {

        }

        /// <summary>
        /// Only Equals needs a value supplied by the user, because the other four operators carry a
        /// fixed one. Apply and HideShowAllDataOption both branch on this.
        /// </summary>
        protected override bool IsValueVisible
        {
            get
            {
                return (this.Operator == BooleanMatchType.Equals);
            }
        }


        public override void Apply(CompositeSelectStatement statement, AbstractWhereSet whereSet)
        {
            // With the option on and Value null, no condition is added and every row is returned.
            // This check runs before the operator is looked at, so it also covers the fixed
            // operators.
            if (!(this.NoFilterValueAllowsAllData == true && this.Value == null))
            {
                // Fixed operators build their own condition here; Equals skips this block and goes
                // to the base handling at the end.
                if (!IsValueVisible)
                {
                    // Any operator not matched by the switch keeps these defaults.
                    QueryMatchType matchType = QueryMatchType.Equals;
                    object val = null;
                    switch (this.Operator)
                    {
                        case BooleanMatchType.IsTrue:
                            matchType = QueryMatchType.Equals;
                            val = true;
                            break;
                        case BooleanMatchType.IsFalse:
                            matchType = QueryMatchType.Equals;
                            val = false;
                            break;
                        // IsEmpty becomes a null test, so val is not used.
                        case BooleanMatchType.IsEmpty:
                            matchType = QueryMatchType.IsNull;
                            val = null;
                            break;
                        case BooleanMatchType.IsNotEmpty:
                            matchType = QueryMatchType.IsNotNull;
                            val = null;
                            break;


                    }

                    whereSet.WhereConditions.Add(new FieldWhereCondition(this.GetPrefixedFieldName(statement), matchType, val));
                    // Returning here keeps base.Apply from adding a second condition for the same
                    // filter.
                    return;
                }
                base.Apply(statement, whereSet);
            }
           
        }

        public override bool FilterEquals(IReportFilter f)
        {
            // The other filter must also have the same generic type and the same operator, so the
            // five filters built by CreateFilters for one field never compare equal to each other.
            GenericFieldFilter<T, BooleanMatchType> castedF = f as GenericFieldFilter<T, BooleanMatchType>;
            return base.FilterEquals(f) && castedF != null && castedF.Operator == this.Operator;
        }

        /// <summary>
        /// Yields the operators in the order IsFalse, IsNotEmpty, IsEmpty, IsTrue, Equals.
        /// Iteration is lazy, so each enumeration creates new instances.
        /// </summary>
        public static IEnumerable<IReportFilter> CreateFilters(ReportFieldData data)
        {
            yield return new BaseBooleanFieldFilter<T>(data, BooleanMatchType.IsFalse);
            yield return new BaseBooleanFieldFilter<T>(data, BooleanMatchType.IsNotEmpty);
            yield return new BaseBooleanFieldFilter<T>(data, BooleanMatchType.IsEmpty);
            yield return new BaseBooleanFieldFilter<T>(data, BooleanMatchType.IsTrue);
            yield return new BaseBooleanFieldFilter<T>(data, BooleanMatchType.Equals);
        }

        /// <summary>
        /// The filter is offered only when the definition's available fields include its field; a
        /// null array gives false.
        /// </summary>
        public virtual bool Applies(ReportDefinition definition)
        {
            ReportFieldData[] fields = definition.GetAvailableFields(true);
            return fields != null && fields.Contains(this.Field);
        }

        /// <summary>
        /// This is the in-memory version of Apply. Null counts only for IsEmpty, and Equals needs
        /// both the row value and the filter value to be set, unless "show all data" is on and no
        /// value is set.
        /// </summary>
        public bool IncludeRow(DataRow row)
        {
            // DBNull is turned into null so every case below can test for null alone.
            object value = row.IsNull(this.Field.Name) ? null : row[this.Field.Name];
            switch (this.Operator)
            {
                case BooleanMatchType.IsFalse:
                    // The unboxing cast needs the column to hold a bool; any other type throws
                    // InvalidCastException.
                    return value != null && (bool)value == false;

                case BooleanMatchType.IsTrue:
                    return value != null && (bool)value != false;

                case BooleanMatchType.IsEmpty:
                    return value == null;

                case BooleanMatchType.IsNotEmpty:
                    return value != null;

                case BooleanMatchType.Equals:
                    // With the option on and Value null, every row passes, including null rows.
                    // Otherwise a row of true with Value true passes, and a null row always fails.
                    // Convert.ToBoolean accepts Value whether T is bool or bool?.
                    return (this.NoFilterValueAllowsAllData == true && Value == null) || (value != null && Value != null && (bool)value == Convert.ToBoolean(Value));

                // Any other operator lets the row through.
                default:
                    return true;
            }
        }

        #region IURLAwareReportFilter

        public string GetExampleQueryParameters()
        {
            // For a filter named Active this gives "Active.Value=false".
            return $"{this.Name}.Value=false";
        }

        public void ProcessQueryString(string queryString)
        {
            System.Collections.Specialized.NameValueCollection param = HttpUtility.ParseQueryString(queryString);

            // Prefers the "Name.Value" key and falls back to the bare filter name, so both
            // F.Value=true and F=true set the value.
            string key = param.AllKeys.Contains(Name + ".Value") ? Name + ".Value" : Name;
            if (param.AllKeys.Contains(key))
            {
                string v = param[key];
                // An empty value, or anything other than true or false in any letter case, leaves
                // Value unchanged.
                if (!string.IsNullOrEmpty(v))
                {
                    if (v.ToLower().Equals(Boolean.TrueString.ToLower()))
                    {
                        // Convert.ChangeType cannot target Nullable<bool>, so the underlying type
                        // is used; with T = bool? it converts to bool, which then unboxes to T.
                        this.Value = (T)Convert.ChangeType(true, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
                    }
                    else if (v.ToLower().Equals(Boolean.FalseString.ToLower()))
                    {
                        this.Value = (T)Convert.ChangeType(false, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
                    }
                }
            }
        }

        public TorveNor.Design.Flow.Mapping.DataDescription[] GetFilterDataDescription()
        {
            // Describes the single input Name.Value, the same key ProcessQueryString checks first.
            return new DataDescription[] { new DataDescription(typeof(T), Name + ".Value") };
        }

        #endregion


        [PropertyHidden]
        public bool IsNullable
        {
            get
            {
                return typeof(T).IsNullable();
                
            }
        }

        [PropertyHidden]
        public bool HideShowAllDataOption
        {
            get
            {
                // The option is offered only when T can hold null and the operator is Equals. With
                // T = bool, Value is never null, so the option is hidden.
                return !(this.IsNullable == true && IsValueVisible == true);

            }
        }

        /// <summary>
        /// Hidden in the property editor while HideShowAllDataOption is true; Apply and IncludeRow
        /// both read it.
        /// </summary>
        [PropertyClassification(new string[] { "Settings" }, "Show all data when filter value empty", 10)]
        [PropertyHiddenByValue("HideShowAllDataOption", true, true)]
        [NoRuntimeEditable()]
        public bool NoFilterValueAllowsAllData
        {
            get { return this.noFilterValueAllowsAllData; }
            // The change notification is raised on every set, even when the value is unchanged.
            set { this.noFilterValueAllowsAllData = value; this.OnPropertyChanged("NoFilterValueAllowsAllData"); }
        }
    }

}
