using System;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Internal;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow;

namespace TorveNor.Design.Flow.Service.Contexts
{
    /// <summary>
    /// The context provider for output mappings.
    /// </summary>
    public sealed class MappingProducerContextProvider : 
        MappingContextProviderBase<IOutputMapping>
    {
        /// <summary>
        /// Set only by the constructor; the step may be replaced or disposed by this provider, so
        /// callers must not share a wrapper they still need.
        /// </summary>
        private IFlowStepWrapper step;
        /// <summary>
        /// Starts false so that confirming a session with no node changes leaves the step's output
        /// mapping untouched.
        /// </summary>
        private bool dirty = false;

        /// <summary>
        /// Creates the context with the given step.
        /// </summary>
        /// <param name="step">The step to examine.</param>
        /// <param name="useCategories">Does the root level of this context use categories?</param>
        public MappingProducerContextProvider(AbstractFlowStep step, bool useCategories) : this(new FlowStepWrapper(step, true), useCategories)
        {
        }

        /// <summary>
        /// Creates the context with the given step.
        /// </summary>
        /// <param name="step">The step to examine.</param>
        /// <param name="useCategories">Does the root level of this context use categories?</param>
        public MappingProducerContextProvider(IFlowStepWrapper step, bool useCategories)
            : base(new OutputMappingWrappers.RootOutputMappingGenerator(step, useCategories))
        {
            this.step = step;
        }

        internal OutputMappingWrappers.RootOutputMappingGenerator RootOutputGenerator
        {
            get
            {
                return RootGenerator as OutputMappingWrappers.RootOutputMappingGenerator;
            }
        }

        /// <summary>
        /// The step associated with these mappings.
        /// </summary>
        public FlowStep FlowStep
        {
            get
            {
                return step.InnerStep as FlowStep;
            }
        }

        /// <summary>
        /// Never returns null: when the root generator is not the output kind or has no mappings,
        /// an empty array is returned instead.
        /// </summary>
        internal override IOutputMapping[] NewMappings
        {
            get
            {
                if (RootGenerator is OutputMappingWrappers.RootOutputMappingGenerator rootGenerator) {
                    var mappings = rootGenerator.GetMappings();
                    if (mappings != null)
                    {
                        return mappings;
                    }
                }
                
                return new IOutputMapping[0];
            }
        }

        /// <summary>
        /// Actually called EditComplete.
        /// </summary>
        /// <param name="completeType">The type of completion.</param>
        protected override void InternalEditComplete(EditCompleteType completeType)
        {
            // The base completion runs first; only an OK result then writes the mappings back, so
            // a cancelled edit leaves the step unchanged.
            base.InternalEditComplete(completeType);
            if (completeType == EditCompleteType.Saved)
            {
                Submit();
            }
        }

        internal override void OnNodeChanged(ContextProviderEventType eventType, IGenerator generator)
        {
            base.OnNodeChanged(eventType, generator);
            // Any node change, of any event type, marks the mappings for write-back on the next
            // Submit.
            dirty = true;
        }

        /// <summary>
        /// Sets the mapping to the step.
        /// </summary>
        public override void Submit()
        {
            base.Submit();
            if (step != null)
            {
                if (dirty)
                {
                    // Read before suppression starts, so the mappings reflect the current
                    // generator tree.
                    var mappings = NewMappings;
                    try
                    {
                        ((OutputMappingWrappers.RootOutputMappingGenerator)RootGenerator).SuppressOutputDataUpdate();
                        // Output data updates are suppressed while assigning, and resumed in the
                        // finally block even if the setter throws, so the generator never stays
                        // suppressed.
                        step.OutputMapping = mappings;
                    }
                    finally
                    {
                        ((OutputMappingWrappers.RootOutputMappingGenerator)RootGenerator).ResumeOutputDataUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// Disposes the step as well.
        /// </summary>
        /// <param name="disposing">Is disposing.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Only a wrapper that implements IDisposable is released here; the wrapper built by
            // the first constructor is owned by this provider.
            if (step is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }
    }
}
