/*
 * Client-side cache contract for folders, folder view data, view data pairs, folder actions and
 * raw byte blobs, plus generic typed entries keyed by string.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using System.Collections.Generic;

namespace NorbeTix.UI.LocalServices
{
    public interface ICachingService
    {
        FolderForTree GetFolder(string folderId);
        void StoreFolder(FolderForTree folder);

        FolderViewData GetFolderViewData(string folderId);
        void StoreFolderViewData(string folderId, FolderViewData folderViewData);
        void RemoveFolderViewData(string folderId);
        void RefreshFolderViewData(string folderId);
        void UpdateSilverlightPageTimestamp(string id, long timestamp);

        DataPair[] GetViewData(string folderId);
        void StoreViewData(string folderId, DataPair[] folderData);

        IEnumerable<BaseActionType> GetFolderActions(string folderId);
        IEnumerable<ActionHeader> GetFolderActionHeaders(string folderId);
        void StoreFolderData(string key, byte[] data);
        byte[] GetFolderData(string key);

        void StoreData<T>(string key, T value);
        /// <summary>
        /// Same as the two-argument overload, with an added keep duration.
        /// </summary>
        void StoreData<T>(string key, T value, System.TimeSpan keep);
        void RemoveData(string key);
        /// <summary>
        /// Generic read paired with StoreData; the type argument should match the type stored under
        /// that key.
        /// </summary>
        T GetData<T>(string key);
    }
}
