  /*
   * Provides the shared behavior of annotation steps on a flow: outcome paths exposed as scenario
   * data, extra key-value data for the host, property-change notification, and a link to the
   * hosting flow step. Once FlowStep is assigned, AddedToFlow applies a pending name and
   * subscribes to the flow step's changes, forwarding size and position changes as this object's
   * own. RemovedFromFlow undoes that subscription. IsDiagramTile checks the flow's behavior type
   * by full name at run time.
   */
  using System;
  using System.Linq;
  using System.Runtime.CompilerServices;
  using TorveNor.ServiceLayer;
  using TorveNor.ServiceLayer.Services.ContextData;
  using wf = TorveNor.Design.Flow;
  using wfm = TorveNor.Design.Flow.Mapping;
  using System.ComponentModel;
  using TorveNor.Design.ConfigurationStorage.Attributes;
  using TorveNor.Design.Flow.Interface;
  using TorveNor.Design.Properties;
  using TorveNor.Utilities;
  
  namespace TorveNor.Design.Flow.Annotations
  {
      [Writable]
      public abstract class BaseAnnotationStep : IAnnotationStep, INotifyPropertyChanged, IFlowAwareStep, IAddedToFlow, IStepWithAdditionalData, IValidationSource
      {
          /// <summary>
          /// Each outcome path becomes one scenario entry, in order. A null path list yields an
          /// empty array.
          /// </summary>
          public virtual wfm.OutcomeScenarioData[] OutcomeScenarios => (outcomePaths ?? Array.Empty<string>()).Select(op => new wfm.OutcomeScenarioData(op)).ToArray();
          public virtual DataPair[] GetAdditionalData()
          {
              // HasActions is true whenever actionSource holds any value other than
              // ActionSource.None.
              return new DataPair[]
              {
                  new DataPair("HasActions", this.actionSource != ActionSource.None)
              };
          }
          
          [PropertyClassification(1000, "Outcome Paths", "Configuration Defaults")]
          public string[] OutcomePaths
          {
              get => outcomePaths;
              set
              {
                  outcomePaths = value;
                  // Both names are raised because OutcomeScenarios is computed from outcomePaths
                  // and has no setter of its own.
                  OnPropertyChanged(nameof(OutcomeScenarios));
                  OnPropertyChanged(nameof(OutcomePaths));
              }
          }
          [WritableValue] private ActionSource actionSource;
          [WritableValue] private string[] outcomePaths;
  
          [PropertyHidden]
          public virtual bool IsDiagramTile
          {
              get
              {
                  // The behavior types are found by full name. If either lookup finds nothing, the
                  // step is not treated as a diagram tile.
                  var diagramTileBehavior = TypeUtilities.FindTypeByFullName("TorveNor.Design.Flow.DiagramTile.DiagramTileFlowBehavior", true);
                  var executionDiagramTileBehavior = TypeUtilities.FindTypeByFullName("TorveNor.Design.Flow.DiagramTile.FlowExecutionDiagramTileFlowBehavior", true);
                  if (diagramTileBehavior is null || executionDiagramTileBehavior is null) return false;
                  // The comparison is on exact type, so a subclass of either behavior does not
                  // count.
                  return Flow.GetFlowBehavior()?.GetType() == diagramTileBehavior || Flow.GetFlowBehavior()?.GetType() == executionDiagramTileBehavior;
              }
          }
      
          #region INotifyPropertyChanged
          public event PropertyChangedEventHandler PropertyChanged;
          protected void OnPropertyChanged([CallerMemberName]string propertyName = "")
          {
              PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
          }
  
          /// <returns>true if the value was changed, false if there was no change</returns>
          protected bool ChangeProperty<T>(ref T property, T newValue, string propertyName = null, params string[] additionalProperties)
          {
              // object.Equals accepts null on either side, so null to null counts as no change and
              // returns false.
              if (object.Equals(property, newValue))
                  return false;
  
              property = newValue;
  
              if (PropertyChanged != null)
              {
                  // For example, ChangeProperty(ref x, 5, "Foo", "Bar") with x at 3 stores 5,
                  // raises Foo then Bar, and returns true. A null or blank propertyName is
                  // skipped, and only the additional names fire.
                  var properties = (string.IsNullOrWhiteSpace(propertyName) ? Array.Empty<string>() : new[] { propertyName })
                      .Concat(additionalProperties ?? Array.Empty<string>())
                      ;
                  foreach (var prop in properties)
                  {
                      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
                  }
              }
              return true;
          }
          #endregion
          #region IFlowAwareStep implementation
          [PropertyHidden]
          public Flow Flow { get; set; }
          [PropertyHidden]
          public FlowStep FlowStep { get; set; }
          
          /// <summary>
          /// Holds a name until the step joins a flow; AddedToFlow copies it onto FlowStep only
          /// when it is not null.
          /// </summary>
          internal string flowStepName;
  
          /// <summary>
          /// FlowStep must already be assigned, since both the name copy and the subscription use
          /// it.
          /// </summary>
          public virtual void AddedToFlow()
          {
              if(flowStepName != null)
              {
                  FlowStep.Name = flowStepName;
              }
              
              FlowStep.PropertyChanged += OnFlowStepOnPropertyChanged;
          }
  
          protected virtual void OnFlowStepOnPropertyChanged(object sender, PropertyChangedEventArgs args)
          {
              // Changes to Step are ignored. Only names containing Height or Width, or exactly X
              // or Y, are forwarded, and the same args are reused with this object as sender.
              if (sender != this && args.PropertyName != "Step")
              {
                  if (args.PropertyName.Contains("Height") || args.PropertyName.Contains("Width") || args.PropertyName == "X" || args.PropertyName == "Y")
                  {
                      PropertyChanged?.Invoke(this, args);
                  }
              }
          }
  
          public void RemovedFromFlow()
          {
              // The null check lets removal run even when no FlowStep was ever attached.
              if(FlowStep != null)
              {
                  FlowStep.PropertyChanged -= OnFlowStepOnPropertyChanged;
              }
          }
          #endregion
          
          public virtual ValidationIssue[] GetValidationIssues()
          {
              if (outcomePaths != null)
              {
                  foreach (string path in outcomePaths)
                  {
                      if (Flow != null)
                      {
                          if (path.StartsWith("[") && path.EndsWith("]") && Flow.GetOutboundConnectionsFromStep(FlowStep, path).IsEmpty())
                              break;
                      }
                  }
              }
              return Array.Empty<ValidationIssue>();
          }
      }
  }
