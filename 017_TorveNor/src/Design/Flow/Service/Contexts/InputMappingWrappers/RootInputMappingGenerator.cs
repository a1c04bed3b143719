/*
 * Builds and keeps the tree of input mapping editors for one step. Each input data description is
 * paired with its existing mapping and, when categories are on, nested under generic category
 * nodes taken from the step's data description info. GetMappings walks the tree depth first and
 * collects each category's final mapping. The constructor builds the tree and subscribes to the
 * step's PropertyChanged. A change to InputData or WrappedStep clears the tree and builds it again
 * while the suppression count is zero, and Dispose unsubscribes.
 */
using System.ComponentModel;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Contexts.OutputMappingWrappers;
using TorveNor.Design.Properties.Internal;

namespace TorveNor.Design.Flow.Service.Contexts.InputMappingWrappers
{
    /// <summary>
    /// Root of the input mapping editor of a step: one InputMappingCategory per input of the step,
    /// grouped under the input's category path when categories are used. The tree is rebuilt when
    /// the step's inputs change, unless updates are suppressed while the mappings are written back.
    /// </summary>
    internal sealed class RootInputMappingGenerator : CategoryGeneratorBase, IFlowStepProvider
    {
        private readonly IFlowStepWrapper step;
        private readonly bool useCategories;
        private readonly DataDescription anchorData;
        private readonly RootOutputMappingGenerator producerGenerator;
        /// <summary>
        /// This is a nesting count, not a flag. Each Suppress call adds one and each Resume call
        /// takes one away, so nested suppressions keep rebuilds off until the outermost one
        /// resumes.
        /// </summary>
        private int suppressInputDataUpdate;

        internal RootInputMappingGenerator(IFlowStepWrapper step, bool useCategories, DataDescription anchorData, RootOutputMappingGenerator producerGenerator)
        {
            this.step = step;
            this.useCategories = useCategories;
            this.anchorData = anchorData;
            this.producerGenerator = producerGenerator;

            // The tree is built before the handler is attached. With a null step, CreateGenerators
            // returns at once, the root stays empty and no subscription is made.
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

        /// <summary>
        /// The output editor of the same step when both are edited together, or null.
        /// </summary>
        internal RootOutputMappingGenerator ProducerGenerator
        {
            get { return this.producerGenerator; }
        }

        private void CreateGenerators()
        {
            if (this.step == null)
            {
                return;
            }
            // A null mapping list or a null input list is treated as empty. Every non-null input
            // still gets a category, given whatever GetMappingForInput finds for it.
            IInputMapping[] mappings = this.step.InputMapping ?? new IInputMapping[0];
            foreach (DataDescription data in this.step.InputData ?? new DataDescription[0])
            {
                if (data == null)
                {
                    continue;
                }
                GenericCategoryGenerator parent = this;
                if (this.useCategories)
                {
                    DataDescriptionInformation info = this.step.GetDataDescriptionInfo(data);
                    // An input with no info, or with a null or empty parent path, sits directly
                    // under the root.
                    if (info != null && info.ParentPath != null && info.ParentPath.Length > 0)
                    {
                        parent = this.EnsureGenericCategory(info.ParentPath, info.SortKey);
                    }
                }
                parent.AddGenerator(new InputMappingCategory(parent, data, FlowUtilities.GetMappingForInput(mappings, data), this.anchorData));
            }
        }

        /// <summary>
        /// The mappings of every input, in input order; inputs left "Unknown" give none.
        /// </summary>
        internal IInputMapping[] GetMappings()
        {
            return this.GetAllCategories()
                .Select(c => c.GetFinalMapping())
                .Where(m => m != null)
                .ToArray();
        }

        private InputMappingCategory[] GetAllCategories()
        {
            // ToArray takes the lazy walk as a snapshot at call time.
            return Flatten(this).ToArray();
        }

        /// <summary>
        /// The walk is depth first, in child order. InputMappingCategory children are yielded,
        /// GenericCategoryGenerator children are searched recursively, and any other node is
        /// skipped with its children. For a root holding A, Group[B, C] and D, the order is A, B,
        /// C, D.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<InputMappingCategory> Flatten(GenericCategoryGenerator generator)
        {
            foreach (IGenerator child in generator.Children ?? new IGenerator[0])
            {
                if (child is InputMappingCategory category)
                {
                    yield return category;
                }
                else if (child is GenericCategoryGenerator group)
                {
                    foreach (InputMappingCategory inner in Flatten(group))
                    {
                        yield return inner;
                    }
                }
            }
        }

        internal void SuppressInputDataUpdate()
        {
            this.suppressInputDataUpdate++;
        }

        internal void ResumeInputDataUpdate()
        {
            // A Resume call with no matching Suppress is ignored, so the count never drops below
            // zero.
            if (this.suppressInputDataUpdate > 0)
            {
                this.suppressInputDataUpdate--;
            }
        }

        private void OnStepPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.suppressInputDataUpdate > 0)
            {
                return;
            }
            // Only these two property names rebuild the tree. Other step changes leave the
            // existing editors, and any edits held in them, untouched.
            if (e.PropertyName != "InputData" && e.PropertyName != "WrappedStep")
            {
                return;
            }
            // Children is copied first because RemoveGenerator changes the collection being
            // walked.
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
                // Detaching the handler stops the step from rebuilding a tree that has been
                // disposed.
                this.step.PropertyChanged -= this.OnStepPropertyChanged;
            }
            base.Dispose(disposing);
        }
    }
}
