/*
 * Data-contract description of a step to create: its default name, the anchor data, path and
 * outcome it attaches to, the step it links from, and the target type name. KnownType lets the
 * SendEmail and InvokeMethod subclasses be serialized where this base type is declared.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow
{
  [DataContract]
  [KnownType(typeof (SendEmailStepCreationInfo))]
  [KnownType(typeof (InvokeMethodStepCreationInfo))]
  public class StepCreationInfo
  {
    [DataMember]
    public string DefaultName { get; set; }

    [DataMember]
    public string AnchorDataName { get; set; }

    [DataMember]
    public string AnchorDataOutputPath { get; set; }
        
    [DataMember]
    public string AnchorDataOutcomeName { get; set; }

    [DataMember]
    public string AnchorDataPath { get; set; }

    [DataMember]
    public string LinkFromStepId { get; set; }

    [DataMember]
    public string LinkFromStepPath { get; set; }

    [DataMember]
    public bool PrependPathToStepName { get; set; }

    [DataMember]
    public string TargetTypeName { get; set; }
  }
}
