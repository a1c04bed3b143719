/*
 * Builds a tree of context providers for one flow step: reflection over the step and over its
 * wrapped step, plus optional mapping producer and consumer providers. A wrapped step that
 * implements IUpdatableContextProviderStep decides when the tree is rebuilt and is notified after
 * each build.
 */
using TorveNor.Design.Flow.Service.Contexts;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.Service
{
    public class FlowStepContextProvider : FlowContextProvider, IUpdatableContextProvider
    {
        private readonly FlowStep step;
        private readonly bool includeMappings;
        public FlowStepContextProvider(Flow flow, FlowStep step, bool includeMappings) : base(flow)
        {
            this.step = step;
            this.includeMappings = includeMappings;
            this.BuildContext();
        }

        public bool Update()
        {
            // Rebuilds only when the wrapped step asks for it, and reports true to the caller only
            // when the children were replaced.
            var step = this.step.WrappedStep as IUpdatableContextProviderStep;
            if (step != null && step.ShouldUpdateContext())
            {
                // Existing child providers are removed first so that the rebuild does not add a
                // second copy of each one.
                this.RemoveChildContexts();
                this.BuildContext();
                return true;
            }
            return false;
        }

        private void BuildContext()
        {
            if (this.step.WrappedStep != null)
            {
                this.AddProvider(new ReflectionContextProvider(this.step.WrappedStep));
            }

            this.AddProvider(new ReflectionContextProvider(this.step));

            if (this.includeMappings)
            {
                // The consumer provider below is given this same producer instance, the one just
                // added to the tree.
                var mappingProducerContext = new MappingProducerContextProvider(this.step, true);

                this.AddProvider(mappingProducerContext);
                this.AddProvider(new MappingConsumerContextProvider(this.step, true, null, mappingProducerContext));
            }

            var updatableStep = this.step.WrappedStep as IUpdatableContextProviderStep;
            if (updatableStep != null)
            {
                // Runs at the end of every build, including the one in the constructor, after all
                // child providers are in place.
                updatableStep.OnContextProviderUpdated();
            }
        }
    }
}
