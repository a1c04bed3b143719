/*
 * Carries the inputs handed to one rule step at run time: the rule, step and tracking identifiers,
 * a keyed data dictionary, and optionally the Rule object itself. GetData, DataExists and
 * GetObjectData all treat a null dictionary, a missing key and a stored null value the same way.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow {

    public sealed class RuleStepExecutionData {
        public IDictionary<string, object> Data { get; private set; }

        public string RuleId { get; private set; }
        public string RuleStepId { get; private set; }
        public string RuleTrackingId { get; private set; }
        public Rule Rule { get; private set; }

        /// <summary>
        /// Used when only the rule's id is known, so Rule stays null here and callers must not
        /// assume it is set.
        /// </summary>
        internal RuleStepExecutionData(
            string ruleId,
            string ruleStepId,
            string ruleTrackingId,
            IDictionary<string, object> data
        ) {
            this.Rule = null;
            this.RuleId = ruleId;
            this.RuleStepId = ruleStepId;
            this.RuleTrackingId = ruleTrackingId;
            this.Data = data;
        }

        internal RuleStepExecutionData(Rule rule, string ruleStepId, string ruleTrackingId, IDictionary<string, object> data) {
            this.Rule = rule;
            this.RuleId = rule.Id;
            this.RuleStepId = ruleStepId;
            this.RuleTrackingId = ruleTrackingId;
            this.Data = data;
        }

        /// <summary>
        /// Returns default(T) when the dictionary is null, the key is absent or its value is null.
        /// When a string is requested, an enum held as a DynamicObject whose only data item is
        /// named Value is first unwrapped to that item's OutputValue. A value already of type T is
        /// returned unchanged. Otherwise a string request falls back to ToString, and any other
        /// mismatch throws InvalidCastException. For example, a stored int 5 read as string gives
        /// "5", but read as long it throws.
        /// </summary>
        public T GetData<T>(string key) {

            if (Data == null || !Data.ContainsKey(key) || Data[key] == null) {
                return default(T);
            }

            object value = Data[key];

            if (value is DynamicObject && typeof(T) == typeof(string)) {
                DynamicObject dynObj = (DynamicObject)value;
                if (dynObj.Type is DecisionsEnumType && dynObj.Data != null && 
                    dynObj.Data.Length == 1 && dynObj.Data[0].Name == "Value") {
                    value = dynObj.Data[0].OutputValue;
                }
            }

            if (value is T) {
                return (T)value;
            }

            if (typeof(T) == typeof(string)) {
                return (T)(object)value.ToString(); // Normal casting and "as" operator won't work with boxing/unboxing T
            }

            throw new InvalidCastException($"Could not cast from '{value.GetType().FullName}' to '{typeof(T).FullName}'.");
        }

        public bool DataExists(string key) {
            return !(Data == null || !Data.ContainsKey(key) || Data[key] == null);
        }

        public object GetObjectData(string key) {
            return Data == null || !Data.ContainsKey(key) || Data[key] == null ? null : Data[key];
        }
        /// <summary>
        /// Neither constructor assigns this, so it stays null until a caller sets it.
        /// </summary>
        public FlowStateData AllData { get; set; }
    }

}
