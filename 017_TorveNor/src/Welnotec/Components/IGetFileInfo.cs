using System.IO;

namespace Welnotec.Components
{
    /// <summary>
    /// A component that hands out the files it holds by file id.
    /// </summary>
    public interface IGetFileInfo
    {
        Stream GetFile(string fileId);

        string GetFileName(string fileId);
    }
}
