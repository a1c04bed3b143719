/*
 * Editor that reports, through GetForTypes, the types it applies to.
 */
namespace TorveNor.Design.Properties
{
    public interface IRuntimeSelectablePropertyEditor
    {
        System.Type[] GetForTypes();
    }
}
