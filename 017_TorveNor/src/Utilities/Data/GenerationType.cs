/*
 * Holds one member's name, name hash, type name and value-type flag for the accessor template.
 */
namespace TorveNor.Utilities.Data
{
    public class GenerationType
    {
        public string Name { get; set; }
        public string HashCodeValue { get; set; }
        public string TypeName { get; set; }
        public bool IsValueType { get; set; }
    }
}
