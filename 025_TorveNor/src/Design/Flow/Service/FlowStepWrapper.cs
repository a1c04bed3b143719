/*
 * Exposes an AbstractFlowStep through IFlowStepWrapper by passing reads and writes through to it
 * and re-raising its property change events with the wrapper as sender. Outcome and output members
 * work only when the inner step is a FlowStep; otherwise they read as null and writes are ignored.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.Data;
using System;
using System.ComponentModel;

namespace TorveNor.Design.Flow.Service
{
  public sealed class FlowStepWrapper : IFlowStepWrapper, INotifyPropertyChanged
  {
    private AbstractFlowStep inner;

    internal FlowStepWrapper(AbstractFlowStep inner)
    {
      // A null step is rejected here, so every member can use inner without a null check.
      this.inner = inner != null ? inner : throw new ArgumentNullException(nameof (inner));
      // Subscribed once at construction, so each change on the inner step reaches this wrapper's
      // listeners.
      this.inner.PropertyChanged += new PropertyChangedEventHandler(this.OnInnerPropertyChanged);
    }

    private void OnInnerPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
      if (propertyChanged == null)
        return;
      // The event arguments are passed on unchanged; only the sender becomes the wrapper.
      propertyChanged((object) this, e);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public DataDescription[] InputData => this.inner.InputData;

    public IInputMapping[] InputMapping
    {
      get => this.inner.InputMapping;
      set => this.inner.InputMapping = value;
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

    public OutcomeScenarioData[] OutcomeScenarios
    {
      get => this.inner is FlowStep inner ? inner.OutcomeScenarios : (OutcomeScenarioData[]) null;
    }

    public IOutputMapping[] OutputMapping
    {
      get => this.inner is FlowStep inner ? inner.OutputMapping : (IOutputMapping[]) null;
      set
      {
        // Steps that are not FlowStep take no output mappings, so the value is dropped.
        if (!(this.inner is FlowStep inner))
          return;
        inner.OutputMapping = value;
      }
    }

    public DataDescription[] GetDataDescriptionsForStep(
      DataDescriptionType dataDescriptionType)
    {
      return FlowUtilities.GetDataDescriptionsForStep(this.inner, dataDescriptionType, true);
    }

    public DataDescription GetDataDescriptionForMapping(object rawMapping)
    {
      return this.inner.GetDataDescriptionForMapping(rawMapping);
    }

    /// <summary>
    /// Each cast builds a new wrapper with its own subscription; a null step throws
    /// ArgumentNullException.
    /// </summary>
    public static explicit operator FlowStepWrapper(AbstractFlowStep step)
    {
      return new FlowStepWrapper(step);
    }
  }
}
