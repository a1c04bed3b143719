/*
 * Extension helpers that validate a flow step's input and output mappings, walk nested mappings to
 * collect element usages, and convert or summarize mappings. Validation matches each flow-aware
 * mapping to its data description by name: inputs directly, outputs first by exit point and then
 * by data name. A null description is passed when nothing matches. GetMappingInvalidIssues
 * combines rule-engine issues with a mapping's own checks and turns any exception into one fatal
 * issue.
 */
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.Mapping
{
    static class Extenders
    {
        internal static ValidationIssue[] GetValidationIssues(this IEnumerable<IInputMapping> mappings, AbstractFlowStep step)
        {
            if (mappings == null || step == null)
                return new ValidationIssue[] { };

            // ToDictionary throws on duplicate names, so two inputs with the same Name fail here.
            var inputData = (step.InputData ?? new DataDescription[] { }).ToDictionary(dd => dd.Name);
            var wrapper = new FlowStepWrapper(step, false);
            // Only IFlowAwareMapping instances are checked, and an unmatched InputDataName yields
            // a null description rather than an error.
            return mappings.OfType<IFlowAwareMapping>().Select(m => m.GetValidationIssues(wrapper, inputData.GetValueOrDefault(((IInputMapping)m).InputDataName))).ExpandLists().ToArray();
        }

        internal static ValidationIssue[] GetValidationIssues(this IEnumerable<IOutputMapping> mappings, FlowStep step)
        {
            FlowStepWrapper wrapper = new FlowStepWrapper(step, false);
            return GetValidationIssues(mappings, wrapper);
        }

        internal static ValidationIssue[] GetValidationIssues(this IEnumerable<IOutputMapping> mappings, IFlowStepWrapper wrapper, OutcomeScenarioData[] overrideData = null)
        {
            if (mappings == null)
                return new ValidationIssue[] { };
            // Builds a lookup from exit point name to a lookup from data name to description;
            // overrideData, when given, replaces the wrapper's scenarios entirely.
            var outputData = (overrideData ?? wrapper.OutcomeScenarios ?? new OutcomeScenarioData[] { }).ToDictionary(osd => osd.ExitPointName, osd => (osd.OutputData ?? new DataDescription[] { }).ToDictionary(dd => dd.Name));
            // A missing exit point short-circuits through ?. to a null description, as does a
            // missing data name.
            return mappings.OfType<IFlowAwareMapping>().Select(m => m.GetValidationIssues(wrapper, outputData.GetValueOrDefault(((IOutputMapping)m).OutputScenarioName)?.GetValueOrDefault(((IOutputMapping)m).OutputDataName))).ExpandLists().ToArray();
        }


        internal static ValidationIssue[] GetMappingInvalidIssues(this IFlowStepWrapper step, object mappingObject)
        {
            return step.GetMappingInvalidIssues(step.GetDataDescriptionForMapping(mappingObject), mappingObject);
        }

        internal static ValidationIssue[] GetMappingInvalidIssues(this IFlowStepWrapper step, DataDescription data, object mappingObject)
        {
            try
            {
                // A null result from the rule engine counts as no issues, so the Concat below has
                // a sequence to work on.
                var validationIssues = ValidationEngine.RunRulesOnObject(mappingObject) ?? new ValidationIssue[] { };

                if (mappingObject is IFlowAwareMapping awareMapping)
                {
                    validationIssues = validationIssues.Concat(awareMapping.GetValidationIssues(step, data) ?? new ValidationIssue[] { }).ToArray();
                }
                return validationIssues;
            }
            catch (Exception e)
            {
                // Any exception, from the rules or from the mapping's own check, becomes a single
                // Fatal issue with the full exception text, so callers still get an array.
                return new ValidationIssue[] { new ValidationIssue(mappingObject, "Validation failed.", e.ToString(), BreakLevel.Fatal) };
            }
        }

        /// <summary>
        /// A null dictionary also yields default(T), which lets the nested output lookup above
        /// chain safely.
        /// </summary>
        internal static T GetValueOrDefault<TKey, T>(this IDictionary<TKey, T> dictionary, TKey key)
        {
            // A missing or null key gives default(T), which is null for the reference types used
            // here.
            if (dictionary == null || key == null || !dictionary.ContainsKey(key))
                return default(T);
            return dictionary[key];
        }

        #region Element Extention
		internal static IEnumerable<ElementUsageData> GetElementUsageData(this IInputMapping root) { return root != null ? GetElementUsageData(new IInputMapping[] { root }) : new ElementUsageData[0]; }
		internal static IEnumerable<ElementUsageData> GetElementUsageData(this IEnumerable<IInputMapping> mappings)
		{
			// As an iterator, this null check and the walk run only when the result is enumerated.
			if (mappings == null)
				yield break;
			// The queue makes the walk breadth-first. For roots A and B, where A has child C,
			// usages come in the order A, B, C.
			Queue<IInputMapping> queue = new Queue<IInputMapping>();
			foreach (var mapping in mappings)
				queue.Enqueue(mapping);
			while (queue.Count > 0)
			{
				var mapping = queue.Dequeue();
				if (mapping is IElementLinkProvider)
					foreach (var usage in (mapping as IElementLinkProvider).GetElementUsages() ?? new ElementUsageData[0])
						if (usage != null)
							yield return usage;
				if (mapping is IComplexInputMapping)
					foreach (var subMapping in (mapping as IComplexInputMapping).SubMappings ?? new IInputMapping[0])
						queue.Enqueue(subMapping);
			}
		}
		internal static IEnumerable<ElementUsageData> GetElementUsageData(this IOutputMapping root) { return root != null ? GetElementUsageData(new IOutputMapping[] { root }) : new ElementUsageData[0]; }
		internal static IEnumerable<ElementUsageData> GetElementUsageData(this IEnumerable<IOutputMapping> mappings)
		{
			if (mappings == null)
				yield break;
			// Mirrors the input walk above but descends through IComplexOutputMapping
			// sub-mappings.
			Queue<IOutputMapping> queue = new Queue<IOutputMapping>();
			foreach (var mapping in mappings)
				queue.Enqueue(mapping);
			while (queue.Count > 0)
			{
				var mapping = queue.Dequeue();
				if (mapping is IElementLinkProvider)
					foreach (var usage in (mapping as IElementLinkProvider).GetElementUsages() ?? new ElementUsageData[0])
						if (usage != null)
							yield return usage;
				if (mapping is IComplexOutputMapping)
					foreach (var subMapping in (mapping as IComplexOutputMapping).SubMappings ?? new IOutputMapping[0])
						queue.Enqueue(subMapping);
			}
		}
		#endregion

        /// <summary>
        /// Keeps only the name, list flag and type name; a null mapping throws here.
        /// </summary>
        internal static NullInputMapping ConvertToNull(this IInputMapping mapping)
        {
            return new NullInputMapping {InputDataName = mapping.InputDataName, InputDataIsList = mapping.InputDataIsList, InputDataTypeName = mapping.InputDataTypeName};
        }

        internal static IEnumerable<NullInputMapping> ConvertToNulls(this IEnumerable<IInputMapping> mapping)
        {
            return mapping.Select(ConvertToNull);

        }

        internal static InlineMapping GetInlineMapping(this IInputMapping mapping, DataDescription data)
        {
            // With no data, EditorType and Value are null, while MappingType and MappingText still
            // come from the mapping.
            return new InlineMapping()
            {
                EditorType = data?.Type?.GetNameForIntersectionEditor(data.IsList),
                MappingType = mapping?.GetType().Name,
                Value = data != null ? mapping?.GetStringValueForIntersectionEditor(data.Type, data.IsList) : null,
                MappingText = mapping?.ToString(),
            };
        }
    }
}
