/*
 * Turns a FileData value into a byte array through one Process call.
 */
namespace TorveNor.Data.DataTypes
{
    public interface IFileDataProcessTag
    {
        byte[] Process(FileData data);
    }
}
