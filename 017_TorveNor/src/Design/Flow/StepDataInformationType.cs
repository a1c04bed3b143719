using System.Runtime.Serialization;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// When you wish to marshal the <see cref="StepDataInformation"/>, you may wish to have the client only receive the
    /// details that it needs to present to the user.  The peices of data are described as Input, Output, or Created.
    /// Outcomes are never part of the debug data, but are treated as outputs in the run data.
    /// </summary>
    [DataContract]
    public enum StepDataInformationType
    {
		/// <summary>
		/// Serialized as a data contract, so renaming members breaks clients that have already
		/// received these names.
		/// </summary>
		[EnumMember]
        Input,
        [EnumMember]
        Create,
        [EnumMember]
        Output,
    }
}
