/*
 * Class marked Writable and Obsolete that holds one untyped Value property marked WritableValue.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.ConfigurationStorage
{
    [Writable]
    [System.Obsolete]
    class WritableHolder
    {
        [WritableValue]
        public object Value { get; set; }
    }
}
