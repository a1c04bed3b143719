/*
 * A data contract for the settings used when a step is created. It holds a default name, the
 * anchor data's name, path, output path and outcome name, and the step id and path it links from.
 * It also holds a target type name and whether the path is prepended to the step name.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// The KnownType attributes let the serializer accept the two listed subclasses wherever this
    /// type is declared.
    /// </summary>
    [DataContract]
    [KnownType(typeof(TorveNor.Design.Flow.CoreSteps.SendEmailStepCreationInfo))]
    [KnownType(typeof(TorveNor.Design.Flow.StepImplementations.InvokeMethodStepCreationInfo))]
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
