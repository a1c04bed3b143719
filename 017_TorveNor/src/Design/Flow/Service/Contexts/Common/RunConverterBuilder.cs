/*
 * Keeps the child editors of a run-converter mapping node in step with the flow it has selected.
 * CreateGenerators adds the flow selector and then builds the children for the current RunFlowId
 * without touching the saved mappings. The selector calls ChangedFlowId with reset when the chosen
 * flow changes. An input node gets one child per flow input; an output node gets one scenario
 * group per outcome that has data, with one child per output value. UpdateMapping later walks
 * those children, including those inside scenario groups, and writes their final mappings back to
 * the node.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Contexts.InputMappingWrappers;
using TorveNor.Design.Flow.Service.Contexts.OutputMappingWrappers;
using TorveNor.Design.Properties.Internal;

namespace TorveNor.Design.Flow.Service.Contexts.Common
{
    /// <summary>
    /// Builds the editors of a "Run Converter" mapping: the converter flow selector and, for the
    /// chosen flow, one mapping editor per input of the flow (input mappings) or per output value
    /// of its outcomes (output mappings).
    /// </summary>
    internal static class RunConverterBuilder
    {
        internal static void CreateGenerators<TMapping>(MappingCategoryBase<TMapping> node) where TMapping : class
        {
            // The selector is added first, and ChangedFlowId never removes it, since it drops only
            // mapping and scenario children.
            node.AddGenerator(new RunConverterSelectorProperty<TMapping>(node, node.MappingType));
            // Passing false keeps the mappings loaded with the node, so the rebuilt editors show
            // them.
            ChangedFlowId(node, false);
        }

        /// <summary>
        /// Replaces the converter's mapping editors with those of the flow now selected; with
        /// resetMappings the mappings made for the previous flow are dropped.
        /// </summary>
        internal static void ChangedFlowId<TMapping>(MappingCategoryBase<TMapping> node, bool resetMappings) where TMapping : class
        {
            // ToArray takes the matches first, so removing children does not alter the sequence
            // being walked.
            foreach (IGenerator child in node.Children.Where(c => c is MappingCategoryBase<TMapping> || c is OutcomeScenarioCategory).ToArray())
            {
                node.RemoveGenerator(child);
            }
            if (resetMappings)
            {
                // Cleared when a different flow is picked, because the old mappings name the old
                // flow's inputs and outputs.
                node.RunFlowMappings = new TMapping[0];
            }
            // With no flow chosen, or none found below, the node is left holding only the
            // selector.
            if (string.IsNullOrEmpty(node.RunFlowId))
            {
                return;
            }

            Flow flow = FlowEngine.LoadFlowByID(node.RunFlowId, false, true, true);
            if (flow == null)
            {
                return;
            }
            string ownerMappingType = node.MappingType;
            // Children sort after the selector, which has key 200: the first child gets 201, the
            // next 202, and so on.
            int sortKey = 201;

            if (node is InputMappingCategory input)
            {
                // Null mappings are treated as none, and each input's existing mapping is looked
                // up by FlowUtilities.GetMappingForInput.
                IInputMapping[] mappings = input.RunFlowMappings ?? new IInputMapping[0];
                foreach (DataDescription data in flow.GetFlowInputs() ?? new DataDescription[0])
                {
                    input.AddGenerator(new InputMappingCategory(input, data, FlowUtilities.GetMappingForInput(mappings, data), null)
                    {
                        SortKey = sortKey++,
                        OwnerMappingType = ownerMappingType
                    });
                }
            }
            else if (node is OutputMappingCategory output)
            {
                IOutputMapping[] mappings = output.RunFlowMappings ?? new IOutputMapping[0];
                foreach (OutcomeScenarioData scenario in flow.OutcomeScenarios ?? new OutcomeScenarioData[0])
                {
                    // Outcomes without output values get no group.
                    if (scenario?.OutputData == null || scenario.OutputData.Length == 0)
                    {
                        continue;
                    }
                    // Only the scenario groups take sort keys from the counter; the output editors
                    // inside them get none.
                    OutcomeScenarioCategory scenarioCategory = new OutcomeScenarioCategory(output, scenario) { SortKey = sortKey++ };
                    output.AddGenerator(scenarioCategory);
                    foreach (DataDescription data in scenario.OutputData.Where(d => d != null))
                    {
                        // A mapping is matched on both the exit point name and the output data
                        // name; with no match the editor receives null.
                        IOutputMapping mapping = mappings.FirstOrDefault(m => m != null && m.OutputScenarioName == scenario.ExitPointName && m.OutputDataName == data.Name);
                        scenarioCategory.AddGenerator(new OutputMappingCategory(scenarioCategory, data, mapping) { OwnerMappingType = ownerMappingType });
                    }
                }
            }
        }

        /// <summary>
        /// Stores the mappings of the converter's editors on the "Run Converter" mapping.
        /// </summary>
        internal static void UpdateMapping<TMapping>(MappingCategoryBase<TMapping> node, IGenerator[] generators) where TMapping : class
        {
            // Null final mappings are dropped, and a null generator list yields an empty array,
            // which clears every mapping.
            node.RunFlowMappings = Flatten<TMapping>(generators ?? new IGenerator[0])
                .Select(c => c.GetFinalMapping())
                .Where(m => m != null)
                .ToArray();
        }

        /// <summary>
        /// Yields mapping editors at any depth of scenario groups; other generators, such as the
        /// selector, are skipped.
        /// </summary>
        private static IEnumerable<MappingCategoryBase<TMapping>> Flatten<TMapping>(IEnumerable<IGenerator> generators) where TMapping : class
        {
            foreach (IGenerator generator in generators)
            {
                if (generator is MappingCategoryBase<TMapping> category)
                {
                    yield return category;
                }
                else if (generator is OutcomeScenarioCategory scenario)
                {
                    foreach (MappingCategoryBase<TMapping> inner in Flatten<TMapping>(scenario.Children))
                    {
                        yield return inner;
                    }
                }
            }
        }
    }
}
