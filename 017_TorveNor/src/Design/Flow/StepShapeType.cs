using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// These are the standard known shape types for steps that support <see cref="TorveNor.Design.Flow.FlowStepShapeSettings"/>.
    /// </summary>
    [DataContract]
    public enum StepShapeType
    {
		/// <summary>
		/// Data contract member names go over the wire, so renaming one breaks existing clients.
		/// </summary>
		[EnumMember]
        Start,
        [EnumMember]
        End,
        [EnumMember]
        Decision,
        [EnumMember]
        Action,
        [EnumMember]
        Composite,
        [EnumMember]
        Form,
        [EnumMember]
        Branch,
        [EnumMember]
        Merge,
        [EnumMember]
        LinkedFlow
    }
}
