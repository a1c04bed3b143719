/*
 * Returns property info for an object, with a flag that says whether to respect a cut-off.
 */
namespace TorveNor.Utilities.Data
{
    public interface IObjectFacade
    {
        ObjectPropertyInfo[] GetProperties(bool respectCutOff);
    }
}
