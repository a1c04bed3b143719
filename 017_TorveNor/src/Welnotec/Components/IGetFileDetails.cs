using TorveNor.Data.DataTypes;

namespace Welnotec.Components
{
    /// <summary>
    /// A component that hands out the whole file data (name and contents) it holds by file id.
    /// </summary>
    public interface IGetFileDetails
    {
        FileData GetFileData(string fileId);
    }
}
