/*
 * Isolated storage contract to load, open and store files by name, with optional name mapping,
 * plus quota and space figures.
 */
using System.IO.IsolatedStorage;
using System.IO;
using TorveNor.SL;

namespace NorbeTix.UI.LocalServices
{
    public interface ILocalStorageService : ILocalStorage
    {
        byte[] Load(string name);

        bool FileExists(string fileName);
        IsolatedStorageFileStream OpenFile(string fileName);
        IsolatedStorageFileStream OpenFile(string name, bool useMapping);

        IsolatedFileInfo GetFileInfo(string fileName);

        /// <summary>
        /// Store returns a bool, and reclaimStorageSpace defaults to false in both byte-array
        /// overloads.
        /// </summary>
        bool Store(string name, byte[] buffer, bool reclaimStorageSpace = false);
        bool Store(string name, byte[] buffer, bool mapFile, bool reclaimStorageSpace = false);
        bool Store(string name, Stream stream, bool mapFile);

        void RemoveMappedFile(string name);

        string GetResourceMappedFile(string name);

        bool IsStorageAvailable { get; }
        long AvailableFreeSpace { get; }
        long Quota { get; }
        long UsedSize { get; }
    }
}
