/*
 * Returns the sub-objects an object holds, as an object array.
 */
namespace TorveNor.Utilities.Data
{
    public interface IObjectSizeSubObject
    {
        object[] GetSubObjects();
    }
}
