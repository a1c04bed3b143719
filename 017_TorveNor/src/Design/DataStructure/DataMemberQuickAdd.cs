using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// What the quick add editor of the data structure designer asks for: several members at once,
    /// one name per line, all of one field type. For a value list the names are its values.
    /// </summary>
    [Writable]
    public class DataMemberQuickAdd
    {
        [WritableValue]
        [PropertyClassification(0, "Names (one per line)", "Quick Add")]
        public string Names { get; set; }

        [WritableValue]
        [PropertyClassification(1, "Type", "Quick Add")]
        public DefinedFieldType FieldType { get; set; }

        [PropertyHidden]
        public bool IsEnumDataType { get; set; }
    }
}
