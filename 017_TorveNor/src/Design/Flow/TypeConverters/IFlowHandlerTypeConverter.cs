/*
 * Converts values to and from HandlerType, with ConvertBack reversing ConvertToHandlerType.
 */
using System;

namespace TorveNor.Design.Flow.TypeConverters;

public interface IFlowHandlerTypeConverter
{
    Type HandlerType { get; }
    
    object ConvertToHandlerType(object valueToConvert);
    
    object ConvertBack(object convertedValue);
}
