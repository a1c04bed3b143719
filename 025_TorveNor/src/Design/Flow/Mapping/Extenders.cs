/*
 * Collects validation issues and element usages for a flow step's input and output mappings. The
 * GetValidationIssues overloads index the step's data descriptions by name (outputs by exit point,
 * then by name) and pass each flow-aware mapping its matching description. GetMappingInvalidIssues
 * runs the general rule engine plus the mapping's own checks and turns any exception into one
 * fatal issue. GetElementUsageData walks mapping trees breadth first, lazily.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Service;

namespace TorveNor.Design.Flow.Mapping
{
    internal static class Extenders
    {
        /// <summary>
        /// Null mappings or a null step give no issues. Mappings that are not IFlowAwareMapping are
        /// skipped, and a mapping whose InputDataName is missing receives a null description.
        /// </summary>
        internal static ValidationIssue[] GetValidationIssues(this IEnumerable<IInputMapping> mappings, AbstractFlowStep step)
        {
            if(mappings == null || step == null)
                return new ValidationIssue[0];
            // ToDictionary throws if two input descriptions share a Name.
            var inputData = (step.InputData ?? new DataDescription[0]).ToDictionary(dd => dd.Name);
            var wrapper = new FlowStepWrapper(step);
            return mappings
                .OfType<IFlowAwareMapping>()
                .Select(m => m.GetValidationIssues(wrapper, inputData.GetValueOrDefault(((IInputMapping)m).InputDataName)))
                .ExpandLists()
                .ToArray();
        }
        /// <summary>
        /// Wraps the step and delegates to the wrapper overload.
        /// </summary>
        internal static ValidationIssue[] GetValidationIssues(this IEnumerable<IOutputMapping> mappings, FlowStep step)
        {
            FlowStepWrapper fs = new FlowStepWrapper(step);
            return GetValidationIssues(mappings, fs);
        }
        /// <summary>
        /// A non-null overrideData replaces the wrapper's OutcomeScenarios entirely.
        /// </summary>
        internal static ValidationIssue[] GetValidationIssues(this IEnumerable<IOutputMapping> mappings, IFlowStepWrapper wrapper, OutcomeScenarioData[] overrideData = null)
        {
            if(mappings == null)
                return new ValidationIssue[0];
            // Builds a map from exit point to output name to description; duplicate exit point
            // names, or duplicate output names within one scenario, make ToDictionary throw.
            var outputData = (overrideData ?? wrapper.OutcomeScenarios ?? new OutcomeScenarioData[0]).ToDictionary(osd => osd.ExitPointName, osd => (osd.OutputData ?? new DataDescription[0]).ToDictionary(dd => dd.Name));
            // A missing scenario yields a null inner dictionary, which GetValueOrDefault
            // tolerates. For example, a mapping to scenario "Done" and output "Total" gets null if
            // either is absent.
            return mappings
                .OfType<IFlowAwareMapping>()
                .Select(m => m.GetValidationIssues(wrapper, outputData.GetValueOrDefault(((IOutputMapping) m).OutputScenarioName).GetValueOrDefault(((IOutputMapping) m).OutputDataName)))
                .ExpandLists()
                .ToArray();
        }

        internal static ValidationIssue[] GetMappingInvalidIssues(this IFlowStepWrapper step, object mappingObject)
        {
            // Lets the step pick the description that matches this mapping object.
            return GetMappingInvalidIssues(step, step.GetDataDescriptionForMapping(mappingObject), mappingObject);
        }
        internal static ValidationIssue[] GetMappingInvalidIssues(this IFlowStepWrapper step, DataDescription data, object mappingObject)
        {
            try
            {
                // A null result from the rule engine becomes an empty array so the concatenation
                // below never sees null.
                var result = ValidationEngine.RunRulesOnObject(mappingObject) ?? new ValidationIssue[0];

                if(mappingObject is IFlowAwareMapping)
                {
                    result = result.Concat(((IFlowAwareMapping)mappingObject).GetValidationIssues(step, data) ?? new ValidationIssue[0]).ToArray();
                }

                return result;
            }
            catch(Exception e)
            {
                // Any exception from either pass is reported as a single Fatal issue carrying the
                // exception text, instead of being thrown.
                return new ValidationIssue[] { new ValidationIssue(mappingObject, "Validation failed.", e.ToString(), BreakLevel.Fatal) };
            }
        }

        /// <summary>
        /// A null dictionary or a null key returns default(T) without throwing; the two-level
        /// output lookup relies on this.
        /// </summary>
        internal static T GetValueOrDefault<TKey, T>(this IDictionary<TKey, T> dictionary, TKey key)
        {
            if(dictionary == null || key == null || !dictionary.ContainsKey(key))
                return default(T);
            return dictionary[key];
        }

        internal static IEnumerable<ElementUsageData> GetElementUsageData(this IInputMapping root)
        {
            return root == null
                ? new ElementUsageData[0]
                : new IInputMapping[] { root }.GetElementUsageData();
        }
        /// <summary>
        /// Runs lazily, so nothing happens until enumeration. Top-level mappings are visited first,
        /// then their sub-mappings level by level. A mapping that both provides links and has
        /// children yields its own usages before any child's, and null usages are dropped.
        /// </summary>
        internal static IEnumerable<ElementUsageData> GetElementUsageData(this IEnumerable<IInputMapping> mappings)
        {
            if(mappings == null)
                yield break;
            Queue<IInputMapping> queue = new Queue<IInputMapping>();
            foreach(IInputMapping mapping in mappings)
                queue.Enqueue(mapping);

            while(queue.Count > 0)
            {
                IInputMapping mapping = queue.Dequeue();

                if(mapping is IElementLinkProvider)
                    foreach(ElementUsageData data in ((IElementLinkProvider)mapping).GetElementUsages() ?? new ElementUsageData[0])
                    {
                        if(data == null) continue;
                        yield return data;
                    }

                if(mapping is IComplexInputMapping)
                    foreach(IInputMapping subMapping in ((IComplexInputMapping)mapping).SubMappings ?? new IInputMapping[0])
                        queue.Enqueue(subMapping);
            }
        }

        internal static IEnumerable<ElementUsageData> GetElementUsageData(this IOutputMapping root)
        {
            return root == null
                ? new ElementUsageData[0]
                : new IOutputMapping[] { root }.GetElementUsageData();
        }
        /// <summary>
        /// Mirrors the input walk for output mappings, descending through
        /// IComplexOutputMapping.SubMappings.
        /// </summary>
        internal static IEnumerable<ElementUsageData> GetElementUsageData(this IEnumerable<IOutputMapping> mappings)
        {
            if(mappings == null)
                yield break;
            Queue<IOutputMapping> queue = new Queue<IOutputMapping>();
            foreach(IOutputMapping mapping in mappings)
                queue.Enqueue(mapping);

            while(queue.Count > 0)
            {
                IOutputMapping mapping = queue.Dequeue();

                if(mapping is IElementLinkProvider)
                    foreach(ElementUsageData data in ((IElementLinkProvider)mapping).GetElementUsages() ?? new ElementUsageData[0])
                    {
                        if(data == null) continue;
                        yield return data;
                    }

                if(mapping is IComplexOutputMapping)
                    foreach(IOutputMapping subMapping in ((IComplexOutputMapping)mapping).SubMappings ?? new IOutputMapping[0])
                        queue.Enqueue(subMapping);
            }
        }
    }
}
