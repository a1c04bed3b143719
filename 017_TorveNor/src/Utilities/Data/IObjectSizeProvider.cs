/*
 * Fills ObjectSizeData for a value that is passed in, whereas IObjectSize fills it for the
 * implementing object itself.
 */
namespace TorveNor.Utilities.Data
{
    public interface IObjectSizeProvider
    {
        void GetObjectSize(object value, ObjectSizeData data);
    }
}
