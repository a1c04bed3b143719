/*
 * Writable class whose single object property, Value, is marked with WritableValue.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.ConfigurationStorage
{
    [Writable]
    internal class WritableHolder
    {
        [WritableValue]
        public object Value { get; set; }
    }
}
