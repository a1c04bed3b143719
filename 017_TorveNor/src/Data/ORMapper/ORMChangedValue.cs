/*
 * Records one changed field as a name plus old and new values typed as object, so any field type
 * fits; ToString gives e.g. "Price : 5 - 7".
 */
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Data.ORMapper
{
    [Writable]
    public class ORMChangedValue
    {
        [WritableValue]
        public string Name { get; set; }
        [WritableValue]
        public object OrigionalValue { get; set; }
        [WritableValue]
        public object NewValue { get; set; }

        public override string ToString()
        {
            return string.Format("{0} : {1} - {2}", Name, OrigionalValue, NewValue);
        }
    }
}
