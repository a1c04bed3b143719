/*
 * Holds a field name, and nothing else, in a settable property.
 */
namespace TorveNor.Design.Report
{
    public class EditableFieldInfo
    {
        public EditableFieldInfo() { }

        public string Name { get; set; }
    }
}
