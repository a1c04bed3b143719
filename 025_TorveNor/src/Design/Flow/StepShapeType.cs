/*
 * Names nine shapes a flow step can take, from start and end to decisions, composites, forms,
 * branches, merges and linked flows. Each is serialized by member name.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
    [DataContract]
    public enum StepShapeType
    {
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
        LinkedFlow,
    }
}
