/*
 * Edits a flow step's input mappings through a tree of input mapping generators and writes them
 * back to the step. Any node change marks the provider dirty. Saving an edit calls Submit, which
 * collects the mappings from the root generator and assigns them to the step while the root's
 * input data updates are suspended. When an owned context value changes, every mapping that
 * listens for changes is told, including mappings nested inside complex mappings. Input mapping
 * type names can be looked up by category path.
 */
namespace TorveNor.Design.Flow.Service.Contexts
{
    using TorveNor.Design.Flow.Service.Contexts.InputMappingWrappers;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Properties.Internal;
    using TorveNor.Design.Properties.Internal.Commands;
    using TorveNor.ServiceLayer;

    
    public sealed class MappingConsumerContextProvider : MappingContextProviderBase<Mapping.IInputMapping>
    {
        /// <summary>
        /// Wraps the raw step in a FlowStepWrapper before delegating. A producer context, when
        /// given, lends its root output generator to the input root.
        /// </summary>
        public MappingConsumerContextProvider(AbstractFlowStep step, bool useCategories, TorveNor.Design.Flow.Mapping.DataDescription anchorData = null, MappingProducerContextProvider producerContext = null)
            : this(new FlowStepWrapper(step, true), useCategories, anchorData, producerContext)
        {
        }

        /// <summary>
        /// Editor over a mapping wrapper; the wrapper's data description info places the inputs in
        /// their categories.
        /// </summary>
        public MappingConsumerContextProvider(IFlowStepWrapper step)
            : this(step, true)
        {
        }

        /// <summary>
        /// A null producer context leaves the input root without an output generator.
        /// </summary>
        public MappingConsumerContextProvider(IFlowStepWrapper step, bool useCategories, TorveNor.Design.Flow.Mapping.DataDescription anchorData = null, MappingProducerContextProvider producerContext = null)
            : base(new RootInputMappingGenerator(step, useCategories, anchorData, producerContext == null ? null : producerContext.RootOutputGenerator))
        {
            this.step = step;
        }

        private IFlowStepWrapper step;

        public AbstractFlowStep FlowStep { get { return this.step.InnerStep; } }

        private bool dirty;

        /// <summary>
        /// Never returns null. An empty array comes back when the root is not a
        /// RootInputMappingGenerator or when it returns no mappings.
        /// </summary>
        internal override Mapping.IInputMapping[] NewMappings
        {
            get
            {
                RootInputMappingGenerator generator = this.RootGenerator as RootInputMappingGenerator;

                if (generator == null)
                {
                    return new TorveNor.Design.Flow.Mapping.IInputMapping[0];
                }
                else
                {
                    Mapping.IInputMapping[] retval = generator.GetMappings();

                    return retval ?? new TorveNor.Design.Flow.Mapping.IInputMapping[0];
                }
            }
        }

        protected override void InternalEditComplete(EditCompleteType completeType)
        {
            base.InternalEditComplete(completeType);

            if (completeType == EditCompleteType.Saved)
            {
                this.Submit();
            }
        }

        internal override void OnNodeChanged(ContextProviderEventType eventType, IGenerator generator)
        {
            base.OnNodeChanged(eventType, generator);

            this.dirty = true;
        }

        public override void OwnedContextValueChanged(IContextProvider contextProvider, IContextProviderCommand command)
        {
            base.OwnedContextValueChanged(contextProvider, command);

            InvokeChangedOnMappings(this.NewMappings);
        }

        /// <summary>
        /// A mapping that is context-aware is notified and not searched further. Otherwise, a
        /// complex mapping's sub mappings are visited recursively, and any other mapping is
        /// skipped.
        /// </summary>
        private void InvokeChangedOnMappings(Mapping.IInputMapping[] mappings)
        {
            foreach (Mapping.IInputMapping mapping in mappings)
            {
                // Notify them that the context changed.
                IContextValueChangedAware aware = mapping as IContextValueChangedAware;

                if (aware != null)
                {
                    aware.OnContextValueChanged();
                    continue;
                }

                Mapping.IComplexInputMapping complexMapping = mapping as Mapping.IComplexInputMapping;

                if (complexMapping != null)
                {
                    InvokeChangedOnMappings(complexMapping.SubMappings);
                    continue;
                }
            }
        }

        /// <summary>
        /// Writes back only after a node has changed. It skips a flow step that has no flow and a
        /// rule step that has no rule.
        /// </summary>
        public override void Submit()
        {
            base.Submit();

            if (this.step != null && this.dirty)
            {
                if (this.FlowStep is FlowStep && ((FlowStep)this.FlowStep).Flow == null)
                {
                    // This is a bogus flow step.
                    return;
                }

                if (this.FlowStep is RuleStep && ((RuleStep)this.FlowStep).Rule == null)
                {
                    // This is a bogus rule step.
                    return;
                }

                TorveNor.Design.Flow.Mapping.IInputMapping[] newMappings = this.NewMappings;

                // Input data updates are suspended while the step's mappings are replaced. They
                // are resumed in the finally block even if the assignment throws.
                try
                {
                    ((RootInputMappingGenerator)this.RootGenerator).SuppressInputDataUpdate();
                    this.step.InputMapping = newMappings;
                }
                finally
                {
                    if (this != null && this.RootGenerator != null)
                    {
                        ((RootInputMappingGenerator)this.RootGenerator).ResumeInputDataUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the allowed mapping types of the input category at the path. It returns null if
        /// the root is not a RootInputMappingGenerator, the path leads nowhere, or the node is not
        /// an input mapping category.
        /// </summary>
        public string[] GetInputMappingTypes(string[] path)
        {
            RootInputMappingGenerator root = this.RootGenerator as RootInputMappingGenerator;

            if (root != null)
            {
                Design.Properties.Internal.IGenerator generator = root.Navigate(path, false);

                if (generator != null)
                {
                    InputMappingCategory cat = generator as InputMappingCategory;

                    if (cat != null)
                    {
                        return cat.GetMappingTypes();
                    }
                }
            }

            return null;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (this.step as System.IDisposable != null)
            {
                ((System.IDisposable)this.step).Dispose();
            }
        }
    }
}
