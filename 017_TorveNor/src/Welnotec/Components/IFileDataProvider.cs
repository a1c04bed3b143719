using System.IO;

namespace Welnotec.Components
{
    /// <summary>
    /// One file a component shows or hands out, whatever it was given as: file data, a file
    /// reference or a document.
    /// </summary>
    public interface IFileDataProvider
    {
        string Id { get; }

        string FileName { get; }

        /// <summary>
        /// The value the file was given as.
        /// </summary>
        object Data { get; }

        Stream GetFile();
    }
}
