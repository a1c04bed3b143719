/*
 * Chooses whether an editable name is a fixed constant or comes from a property name.
 */
namespace TorveNor.Design.Report.Service.Attributes
{
    public enum RuntimeEditableNameType
    {
        Constant,
        PropertyName
    }
}
