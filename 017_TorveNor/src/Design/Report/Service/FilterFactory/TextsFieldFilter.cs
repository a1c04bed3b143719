/*
 * Filters a string field against a list of values, which is either the constant list in Value or a
 * list produced by running a flow. CheckValue resolves that list on every call, and both Apply
 * (query conditions) and IncludeRow (in-memory rows) use it. The Equals operator keeps rows whose
 * field is in the list; DoesNotEqual keeps rows whose field is outside the list or null. The list
 * arrives from URLs or filter data pairs as a JSON string array, which ParseQueryString decodes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using Newtonsoft.Json;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    public class TextsFieldFilter : GenericFieldFilter<string[], StringMatchType>, ICustomFilter, IURLAwareReportFilter, IProcessFilterValues
    {
        /// <summary>
        /// Shared logger for flow and JSON failures, which are logged as warnings instead of
        /// thrown.
        /// </summary>
        private static Log log = new Log(typeof(TextsFieldFilter));

        /// <summary>
        /// Decides whether CheckValue returns Value or the output of the flow named by flowId.
        /// </summary>
        private ListSpecifier listSpecifier;
        private string flowId;
        /// <summary>
        /// When set, an empty or missing list makes Apply add no condition.
        /// </summary>
        private bool showAllIfListEmpty;


        [WritableValue]
        [NoRuntimeEditable]
        [PropertyClassification(new string[] { "Settings" }, "List Source", 0)]
        public ListSpecifier ListSpecifier
        {
            get
            {
                return this.listSpecifier;
            }
            set
            {
                this.listSpecifier = value;
                this.OnPropertyChanged(nameof(ListSpecifier));
            }
        }

        /// <summary>
        /// The setter raises a change notification on every assignment; in flow mode CheckValue
        /// ignores this value.
        /// </summary>
        [WritableValue]
        [PropertyClassification(new string[] { "Settings" }, "Value", 1)]
        [PropertyHiddenByValue(nameof(ListSpecifier), ListSpecifier.Constant, false)]
        public override string[] Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                base.Value = value;
                this.OnPropertyChanged(nameof(Value));
            }
        }

        [WritableValue]
        [PropertyClassification(new string[] { "Settings" }, "Flow", 1)]
        [PropertyHiddenByValue(nameof(ListSpecifier), ListSpecifier.FromFlow, false)]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow })]
        [NoRuntimeEditable]
        public string FlowId
        {
            get
            {
                return this.flowId;
            }
            set
            {
                this.flowId = value;
                this.OnPropertyChanged(nameof(FlowId));
            }
        }

        [WritableValue]
        [PropertyClassification(new string[] { "Settings" }, "Show All if List is Empty", 3)]
        [PropertyHiddenByValue(nameof(Operator), StringMatchType.DoesNotEqual, true)]
        [NoRuntimeEditable]
        public bool ShowAllIfListEmpty 
        { 
            get => this.showAllIfListEmpty;
            set 
            { 
                this.showAllIfListEmpty = value;
                this.OnPropertyChanged(nameof(ShowAllIfListEmpty));
            }
        }

        public TextsFieldFilter(ReportFieldData field, StringMatchType oper) : base(field, oper)
        {
            // Joins the field's display name, or the capitalized field name when none is set, with
            // the operator text, giving for example "Customer Is In List". Field is already set by
            // the base constructor at this point.
            this.Name = string.Format("{0} {1}", (field.DefaultDisplayName ?? StringUtils.CapitalizeString(this.Field.Name, '_', " ")), this.GetName(oper));
        }

        private string GetName(StringMatchType stringMatchType)
        {
            // Every operator other than Equals gets the not-in-list name.
            if (stringMatchType == StringMatchType.Equals)
            {
                return "Is In List";
            }
            return "Is Not In List";
        }

        public TextsFieldFilter()
        {
        }
        public override void Apply(CompositeSelectStatement statement, AbstractWhereSet whereSet)
        {
            string prefixedFieldName = GetPrefixedFieldName(statement);
            // If no column name can be resolved, the filter adds nothing.
            if (string.IsNullOrEmpty(prefixedFieldName))
            {
                return;
            }
            // This may run a flow, so each Apply call can trigger one flow execution.
            string[] values = this.CheckValue();

            if (showAllIfListEmpty)
            {
                if (values == null || values.Length == 0) { return; }
            }

            switch (Operator)
            {
                case StringMatchType.Equals:
                    // this is a special case of OR where we always OR
                    if (values != null && values.Length > 0)
                    {
                        // Each listed value becomes one equality condition in a single OR group,
                        // so the values A and B give field = A OR field = B, each with the field
                        // converter set.
                        var callback = new OrWhereSet();
                        
                        Array.ForEach(values, value =>
                        {
                            var fieldWhereCondition = new FieldWhereCondition(prefixedFieldName, EnumUtility.Translate<QueryMatchType>(Operator), value);
                            fieldWhereCondition.FieldConverter = GetFieldConverter();
                            callback.WhereConditions.Add(fieldWhereCondition);
                        });

                        if (callback.WhereConditions.Count > 0)
                        {
                            whereSet.WhereConditions.Add(callback);
                        }
                    }
                    else
                    {
                        // An empty or missing list, with the option off, adds a single equality
                        // condition against null instead of dropping the filter.
                        whereSet.WhereConditions.Add(new FieldWhereCondition(prefixedFieldName, EnumUtility.Translate<QueryMatchType>(Operator), null));
                    }
                    break;
                case StringMatchType.DoesNotEqual:
                    // this is a special case of AND where we always AND
                    if (values != null && values.Length > 0)
                    {
                        // Each value adds its own group of field <> value OR field IS NULL, so
                        // null cells are not excluded; an empty list adds nothing and keeps every
                        // row.
                        Array.ForEach(values, value =>
                        {
                            FieldWhereCondition condition = new FieldWhereCondition(prefixedFieldName, EnumUtility.Translate<QueryMatchType>(Operator), value);
                            FieldWhereCondition nullCondition = new FieldWhereCondition(prefixedFieldName, QueryMatchType.IsNull, this.Value);
                            OrWhereSet orWhereSet = new OrWhereSet(new WhereCondition[] { condition, nullCondition });

                            condition.FieldConverter = GetFieldConverter();
                            nullCondition.FieldConverter = GetFieldConverter();
                            whereSet.WhereConditions.Add(orWhereSet);
                        });
                    }
                    break;
            }
        }

        public override bool FilterEquals(IReportFilter f)
        {
            // Requires the same filter type and operator on top of base equality.
            GenericFieldFilter<string[], StringMatchType> filter = f as GenericFieldFilter<string[], StringMatchType>;
            return base.FilterEquals(f) && filter != null && filter.Operator == this.Operator;
        }

        public virtual bool Applies(ReportDefinition definition)
        {
            // Applies only when the field is among the definition's available fields; a null field
            // list counts as not applicable.
            ReportFieldData[] availableFields = definition.GetAvailableFields(true);
            return availableFields != null && availableFields.Contains<ReportFieldData>(this.Field);
        }

        public string[] CheckValue()
        {
            string[] value = this.Value;
            List<string> flowFieldValues = new List<string>();
            // Flow mode needs a flow id; without one, the constant Value is returned even though
            // the flow source is chosen.
            if (this.ListSpecifier == ListSpecifier.FromFlow && !string.IsNullOrEmpty(this.FlowId)) 
            {
                try
                {
                    // The report's view context supplies a PageContextId input when it has a
                    // configuration; otherwise the flow runs with no inputs.
                    ReportViewContext viewContext = ReportViewService.GetReportViewContextByContextId(this.Report.ReportContextId);
                    List<DataPair> dataPairs = new List<DataPair>();

                    if (viewContext != null && viewContext.Configuration != null)
                    {
                        dataPairs.Add(new DataPair("PageContextId", viewContext.Configuration.PageContextId));
                    }

                    FlowCompletedInstruction flowCompletedInstruction = FlowEngine.StartSyncFlow(this.FlowId, dataPairs.ToArray());
                    
                    if (flowCompletedInstruction.ResultData.Length > 0)
                    {
                        foreach (var data in flowCompletedInstruction.ResultData)
                        {
                            // Each result's output must be a string sequence, and all outputs are
                            // joined in order, so [A,B] and [C] give [A,B,C]. A failed cast lands
                            // in the catch below, which keeps the items collected so far.
                            IEnumerable<string> outputValue = (IEnumerable<string>)data.OutputValue;
                            if (outputValue != null)
                            {
                                flowFieldValues.AddRange(outputValue);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Failures are only logged, and the items gathered before the failure are
                    // still returned.
                    log.Warn(e, "Could not fetch values from flow");
                }
                // In flow mode the result is never null, though it can be empty.
                value = flowFieldValues.ToArray();
            }

            return value;
        }

        /// <summary>
        /// In-memory check; a null list keeps every row, and null cells pass only the "not in list" operator.
        /// </summary>
        public bool IncludeRow(DataRow row)
        {
            // The list is resolved per row, so a flow-backed list runs the flow once for each row
            // tested.
            string[] values = this.CheckValue();
            if (values == null) { return true; }
            // Cells are compared by their ToString text using ordinal case-insensitive matching,
            // so "abc" matches a list entry "ABC".
            string rowValue = row.IsNull(this.Field.Name) ? null : row[this.Field.Name].ToString();

            switch (this.Operator)
            {
                case StringMatchType.Equals:
                    return rowValue != null && values.Contains(rowValue, StringComparer.OrdinalIgnoreCase);

                case StringMatchType.DoesNotEqual:
                    return rowValue == null || !values.Contains(rowValue, StringComparer.OrdinalIgnoreCase);
            }

            // Operators other than the two list forms exclude the row.
            return false;
        }
        
        /// <summary>
        /// Key for the list in URLs and filter data pairs, for example "Customer Is In List.Value".
        /// </summary>
        public string GetExampleQueryParameters()
        {
            return Name + ".Value";
        }

        /// <summary>
        /// Alternate key, accepted only by ProcessFilterValues.
        /// </summary>
        private string GetRestApiQueryParameters()
        {
            return Name + ".Values";
        }

        public void ProcessQueryString(string queryString)
        {
            var nvc= HttpUtility.ParseQueryString(queryString);
            
            // The Name.Value key wins over the bare Name key, and a missing key clears the list.
            // The value must be a JSON array such as ["A","B"].
            string key = nvc.AllKeys.Contains(this.Name + ".Value") ? this.Name + ".Value" : this.Name;
            if(nvc.AllKeys.Contains(key))
            {
                Value = ParseQueryString(nvc[key]);
            }
            else
            {
                Value = null;
            }
        }

        /// <summary>
        /// Advertises one string-array input named Name.Value.
        /// </summary>
        public DataDescription[] GetFilterDataDescription()
        {
            return new DataDescription[]
            {
                new DataDescription(typeof(string[]), this.Name + ".Value")
            };
        }

        public void ProcessFilterValues(DataPair[] dps)
        {
            // Takes the first pair named either Name.Value or Name.Values; if neither is present,
            // Value is left untouched.
            var value = dps.FirstOrDefault(d => d.Name.Equals(GetExampleQueryParameters()) || d.Name.Equals(GetRestApiQueryParameters()));
            var action = string.Empty; 
            var actionValue = dps.FirstOrDefault(d => d.Name.Equals("Action"));
            if (actionValue != null)
            {
                action = actionValue.OutputValue as string;
            }
            

            if (value != null)
            {
                // An "api" action, in any letter case, always parses the output as JSON text, so
                // an output that is not a string gives null.
                if (!string.IsNullOrEmpty(action) && action.Equals("api", StringComparison.OrdinalIgnoreCase))
                {
                    Value = ParseQueryString(value.OutputValue as string);
                }
                else if (value.OutputValue is string stringValue)
                {
                   Value = ParseQueryString(stringValue);
                }
                else
                {
                    // Otherwise a ready-made string array is used as it is, and any other type
                    // gives null.
                    Value = value.OutputValue as string[];
                }
            }
        }

        private string[] ParseQueryString(string queryString)
        {
            // Null or empty text gives a null list, which IncludeRow treats as keeping every row.
            if (string.IsNullOrEmpty(queryString)) { return null; }

            try
            {
                return JsonConvert.DeserializeObject<string[]>(queryString);
            }
            catch(Exception e)
            {
                // Malformed JSON, such as A,B instead of ["A","B"], is logged and also gives null.
                log.Warn(e, "Could not deserialize filter values " + queryString);
            }
            return null;
        }
    }
}
