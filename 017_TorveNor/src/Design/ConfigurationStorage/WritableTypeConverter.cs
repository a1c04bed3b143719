/*
 * Converts values to and from byte arrays and JSON strings against a DataGraph. The two reading
 * directions also take the target Type to produce.
 */
using System;

namespace TorveNor.Design.ConfigurationStorage
{
    public interface WritableTypeConverter
    {
        object GetValue(byte[] data, DataGraph graph, Type targetType);
        byte[] GetBytes(object data, DataGraph graph);
        string GetJsonString(object data, DataGraph graph);
        object GetValueFromJson(string data, DataGraph graph, Type targetType);
    }
}
