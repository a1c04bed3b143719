/*
 * Builds the flow state data that a select-value mapping reads from, for the rule, flow or matrix
 * rule named by a mapping context. Sample data is laid over it when a sampling id is given. It
 * also turns a resolved value into display text. Data pairs or a parent object are passed through
 * a select-value piece to get the piece's own value, which becomes text only when its type can be
 * shown as a string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Design.Flow.SystemConstants;

namespace TorveNor.Design.Flow.Mapping.SelectValue
{
    public class ResolveDataUtility
    {
        public ResolveDataUtility()
        {
        }

        public static FlowStateData GetInputData(MappingContext context)
        {
            // Any other context type gets an empty state.
            if (context.Type == MappingContextType.Rule)
            {
                Rule currentRule = context.GetObject<Rule>();
                return GetStateDataForRule(currentRule, context.GetSamplingId());
            }
            else if (context.Type == MappingContextType.Flow)
            {
                Flow currentFlow = context.GetObject<Flow>();
                return GetStateDataForFlow(currentFlow, context.GetSamplingId());
            }
            else if (context.Type == MappingContextType.Matrix)
            {
                MatrixRule matrixRule = context.GetObject<MatrixRule>();
                return GetStateDataForMatrixRule(matrixRule, context.GetSamplingId());
            }

            return new FlowStateData();
        }

        public static FlowStateData GetStateDataForRule(Rule rule, string samplingId)
        {
            // Starts from the rule's resolved state. Only sample pairs with a non-null output
            // value are applied, and without a sampling id an empty list is applied.
            FlowStateData data = rule.GetResolvedStateData();

            List<DataPair> pairs = !string.IsNullOrEmpty(samplingId)
                ? SamplingDataHelper.GetSamplingData(samplingId, rule)
                                    .Where(item => item?.OutputValue != null)
                                    .ToList()
                : new List<DataPair>();

            SamplingDataHelper.ApplyData(data, pairs);
            return data;
        }

        public static FlowStateData GetStateDataForFlow(Flow flow, string sampleId)
        {
            FlowStateData data = new FlowStateData();
            FlowEngine.AddInitialData(flow, data);
            // add built-in data exposed to this step
            data.Add("Flow Data", new FlowConstantData(true));
            // Sample data goes in last, after the flow's initial data and the built-in entry.
            if (!string.IsNullOrEmpty(sampleId))
            {
                SamplingDataHelper.ApplySampleData(data, sampleId, flow);
            }

            return data;
        }

        public static FlowStateData GetStateDataForMatrixRule(MatrixRule matrixRule, string sampleId)
        {
            FlowStateData data = new FlowStateData();
            // Unlike the rule and flow cases, the sampling id is not checked here, and sample data
            // is applied to an otherwise empty state.
            SamplingDataHelper.ApplySampleData(data, sampleId, matrixRule);
            return data;
        }

        public static string GetValueTextPresentation(DataPair[] data, SelectValuePiece piece)
        {
            if (ArrayUtilities.IsEmpty(data))
            {
                return null;
            }
            // The pairs are turned into a dictionary for the piece to read its own value from; a
            // null or empty array gives null.
            return GetValueTextPresentation(piece.GetOwnValueFromDictionary(data.ToDictionary(), false, true));
        }

        public static string GetValueTextPresentation(object parentValue, SelectValuePiece piece)
        {
            if (parentValue == null)
            {
                return null;
            }

            return GetValueTextPresentation(piece.GetOwnValueFromObject(parentValue, false));
        }

        public static string GetValueTextPresentation(object value)
        {
            if (value == null)
            {
                return null;
            }

            string valueText = null;
            // Values whose type cannot be shown as text give null.
            if (CanShowStringPresentation(value))
            {
                valueText = DisplayTextUtils.GetTextForValue(value);
            }
            return valueText;
        }

        public static bool CanShowStringPresentation(object value)
        {
            Type valueType = value.GetType();
            // Simple types and objects that override ToString qualify as text, and arrays are
            // decided by a recursive call.
            return valueType.IsSimpleType()
                   || TypeUtilities.ToStringIsOverwrittenForObject(value)
                   || (valueType.IsArray && CanShowStringPresentation(valueType.GetElementType()));
        }
    }
}
