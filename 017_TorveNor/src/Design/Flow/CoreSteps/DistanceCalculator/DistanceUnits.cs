/*
 * Enum of distance units (Miles, Kilometers, NauticalMiles), marked for data contract
 * serialization with each member opted in.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.Extensions.DependencyInjection;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.CoreSteps.DistanceCalculator;

[DataContract]
public enum DistanceUnits
{
    [EnumMember]
    Miles,
    
    [EnumMember]
    Kilometers,

    [EnumMember]
    NauticalMiles
}
