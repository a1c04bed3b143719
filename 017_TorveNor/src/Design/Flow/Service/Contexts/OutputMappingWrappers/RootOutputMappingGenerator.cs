/*
 * Builds and keeps the output mapping editor tree of one step. Each outcome scenario that has
 * output data becomes a scenario category, optionally nested under generic categories. Each
 * scenario category holds one category per output value, paired with that value's existing
 * mapping. GetMappings collects the final mapping of every output category in depth-first order.
 * The constructor builds the tree and subscribes to the step; a change to OutcomeScenarios or
 * WrappedStep rebuilds it while the suppression count is zero, and Dispose unsubscribes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Internal;

namespace TorveNor.Design.Flow.Service.Contexts.OutputMappingWrappers
{
    /// <summary>
    /// Root of the output mapping editor of a step: one OutcomeScenarioCategory per outcome path
    /// with output data, holding an OutputMappingCategory per output value. The tree is rebuilt
    /// when the step's outcomes change, unless updates are suppressed while the mappings are
    /// written back.
    /// </summary>
    internal sealed class RootOutputMappingGenerator : CategoryGeneratorBase, IFlowStepProvider
    {
        private readonly IFlowStepWrapper step;
        private readonly bool useCategories;
        /// <summary>
        /// This is a nesting count: updates stay off until every Suppress call has been matched by
        /// a Resume call.
        /// </summary>
        private int suppressOutputDataUpdate;

        internal RootOutputMappingGenerator(IFlowStepWrapper step, bool useCategories)
        {
            this.step = step;
            this.useCategories = useCategories;

            this.CreateGenerators();
            if (this.step != null)
            {
                this.step.PropertyChanged += this.OnStepPropertyChanged;
            }
        }

        public IFlowStepWrapper FlowStep
        {
            get { return this.step; }
        }

        private void CreateGenerators()
        {
            if (this.step == null)
            {
                return;
            }
            IOutputMapping[] mappings = this.step.OutputMapping ?? new IOutputMapping[0];
            foreach (OutcomeScenarioData scenario in this.step.OutcomeScenarios ?? new OutcomeScenarioData[0])
            {
                // A scenario that is null or has no output values gets no node at all, so an
                // outcome with nothing to map does not appear.
                if (scenario == null || scenario.OutputData == null || scenario.OutputData.Length == 0)
                {
                    continue;
                }
                GenericCategoryGenerator parent = this;
                if (this.useCategories)
                {
                    OutcomeScenarioInformation info = this.step.GetOutcomeScenarioInfo(scenario);
                    if (info != null && info.ParentPath != null && info.ParentPath.Length > 0)
                    {
                        parent = this.EnsureGenericCategory(info.ParentPath, info.SortKey);
                    }
                }
                OutcomeScenarioCategory scenarioCategory = new OutcomeScenarioCategory(parent, scenario);
                parent.AddGenerator(scenarioCategory);
                // Null output entries are skipped, while the scenario node itself has already been
                // added.
                foreach (DataDescription data in scenario.OutputData.Where(d => d != null))
                {
                    // A mapping matches when both its scenario name equals the exit point name and
                    // its data name equals the output's name, compared as ordinal strings. The
                    // first match wins, and with no match the category receives null.
                    IOutputMapping mapping = mappings.FirstOrDefault(m => m != null && m.OutputScenarioName == scenario.ExitPointName && m.OutputDataName == data.Name);
                    scenarioCategory.AddGenerator(new OutputMappingCategory(scenarioCategory, data, mapping));
                }
            }
        }

        /// <summary>
        /// The mappings of every output value of every outcome; values left "Unknown" give none.
        /// </summary>
        internal IOutputMapping[] GetMappings()
        {
            return Flatten(this)
                .Select(c => c.GetFinalMapping())
                .Where(m => m != null)
                .ToArray();
        }

        /// <summary>
        /// OutputMappingCategory nodes are yielded and any GenericCategoryGenerator node is
        /// searched recursively. Any other node is skipped together with its children.
        /// </summary>
        private static IEnumerable<OutputMappingCategory> Flatten(GenericCategoryGenerator generator)
        {
            foreach (IGenerator child in generator.Children ?? new IGenerator[0])
            {
                if (child is OutputMappingCategory category)
                {
                    yield return category;
                }
                else if (child is GenericCategoryGenerator group)
                {
                    foreach (OutputMappingCategory inner in Flatten(group))
                    {
                        yield return inner;
                    }
                }
            }
        }

        internal void SuppressOutputDataUpdate()
        {
            this.suppressOutputDataUpdate++;
        }

        internal void ResumeOutputDataUpdate()
        {
            // A Resume call without a matching Suppress is ignored rather than driving the count
            // negative.
            if (this.suppressOutputDataUpdate > 0)
            {
                this.suppressOutputDataUpdate--;
            }
        }

        private void OnStepPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.suppressOutputDataUpdate > 0)
            {
                return;
            }
            // Other property changes keep the current editors and their unsaved edits.
            if (e.PropertyName != "OutcomeScenarios" && e.PropertyName != "WrappedStep")
            {
                return;
            }
            // The children are copied before removal because RemoveGenerator changes the
            // collection being iterated.
            foreach (IGenerator child in this.Children.ToArray())
            {
                this.RemoveGenerator(child);
            }
            this.CreateGenerators();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.step != null)
            {
                this.step.PropertyChanged -= this.OnStepPropertyChanged;
            }
            base.Dispose(disposing);
        }
    }
}
