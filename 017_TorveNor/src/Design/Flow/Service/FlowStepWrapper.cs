/*
 * Exposes an AbstractFlowStep through IFlowStepWrapper. Most members pass straight through to the
 * step; outcome scenarios and output mapping exist only when the step is a FlowStep.
 * PropertyChanged events from the step are re-raised with the wrapper as sender, once the wrapper
 * has subscribed. Dispose detaches that subscription.
 */
using System;
using System.ComponentModel;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Service
{
    public sealed class FlowStepWrapper : IFlowStepWrapper
    {
        private AbstractFlowStep inner;

        /// <summary>
        /// With subscribeOnPropertyChanged false, the wrapper never raises PropertyChanged.
        /// </summary>
        internal FlowStepWrapper(AbstractFlowStep inner, bool subscribeOnPropertyChanged)
        {
            this.inner = inner ?? throw new ArgumentNullException(nameof(inner));

            if (subscribeOnPropertyChanged)
            {
                this.inner.PropertyChanged += OnInnerPropertyChanged;
            }
        }

        private void OnInnerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Re-raising with this as sender lets listeners see the wrapper, not the inner step,
            // while the original event args are reused.
            this.PropertyChanged?.Invoke(this, e);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DataDescription[] InputData => this.inner.InputData;

        public IInputMapping[] InputMapping
        {
            get { return this.inner.InputMapping;  }
            set { this.inner.InputMapping = value; }
        }

        public DataDescriptionInformation GetDataDescriptionInfo(DataDescription data)
        {
            return this.inner.GetDataDescriptionInfo(data);
        }
        public OutcomeScenarioInformation GetOutcomeScenarioInfo(OutcomeScenarioData data)
        {
            return this.inner.GetOutcomeScenarioInfo(data);
        }

        public AbstractFlowStep InnerStep => this.inner;

        /// <summary>
        /// Null when the step is not a FlowStep; callers must handle that.
        /// </summary>
        public OutcomeScenarioData[] OutcomeScenarios => (this.inner is FlowStep ? ((FlowStep)(object)this.inner).OutcomeScenarios : null);
        public IOutputMapping[] OutputMapping
        {
            get { return this.inner is FlowStep ? ((FlowStep)(object)this.inner).OutputMapping : null; }
            set
            {
                // On a non-FlowStep, the assignment is dropped silently and the getter keeps
                // returning null.
                if (this.inner is FlowStep) 
                    ((FlowStep)(object)this.inner).OutputMapping = value; 
            }
        }


        public DataDescription[] GetDataDescriptionsForStep(DataDescriptionType dataDescriptionType)
        {
            return FlowUtilities.GetDataDescriptionsForStep(inner, dataDescriptionType, true);
        }

        public DataDescription GetDataDescriptionForMapping(object rawMapping)
        {
            return this.inner.GetDataDescriptionForMapping(rawMapping);
        }

        /// <summary>
        /// Removing the handler is harmless when the wrapper never subscribed. The inner reference
        /// is kept, so members still work after Dispose.
        /// </summary>
        public void Dispose()
        {
            if (this.inner != null)
            {
                this.inner.PropertyChanged -= this.OnInnerPropertyChanged;
            }
        }

        /// <summary>
        /// Same as passing true to the other constructor: this one always subscribes to the step's
        /// PropertyChanged.
        /// </summary>
        internal FlowStepWrapper(AbstractFlowStep inner)
        {
          this.inner = inner != null ? inner : throw new ArgumentNullException(nameof (inner));
          this.inner.PropertyChanged += new PropertyChangedEventHandler(this.OnInnerPropertyChanged);
        }

        /// <summary>
        /// Each cast creates a new, subscribed wrapper, and the step's event holds a reference to
        /// it until Dispose is called.
        /// </summary>
        public static explicit operator FlowStepWrapper(AbstractFlowStep step)
        {
          return new FlowStepWrapper(step);
        }
    }
}
