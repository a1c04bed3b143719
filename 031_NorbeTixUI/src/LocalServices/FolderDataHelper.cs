/*
 * Reads and writes named DataPair values in a folder's view data held by the local caching
 * service. Edits are tracked by keeping a changed pair's first value under a name with the
 * "[orig]_" prefix. Each save reads the folder's array, passes it through SetDataPair and stores
 * the result back, and a change posts a FolderDataChangedMessage on the folder notification bus.
 * The prefixed entries let callers ask whether a folder changed, list the changed pairs, or list
 * the names without the backups.
 */
using System;
using System.Linq;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Messaging;
using TorveNor.ServiceLayer.Services.Folder;

namespace NorbeTix.UI.LocalServices
{
    public class FolderDataHelper
    {
        /// <summary>
        /// Marks the backup copy of a pair's value from before its first change. Names that start
        /// with it are bookkeeping, not data.
        /// </summary>
        private const string ORIGINAL_PREFIX = "[orig]_";

        /// <summary>
        /// This will get a value for a give data name 
        /// </summary>
        /// <param name="dataName">The key of the data</param>
        /// <returns>The DataPair containing the sought value.</returns>
        public static DataPair GetDataElement( string folderId, string dataName )
        {
            // A null folderId yields an empty array without calling the cache, so the result is
            // null.
            var dataPairs = folderId == null ? new DataPair[] {} : LocalServicesHelper.CachingService.GetViewData(folderId);
            return GetDataPair(dataName, dataPairs);
        }
        /// <summary>
        /// This will save a value in a folder for a given data name
        /// If this datapair pair has the same value as stored in the folder dataPairs array, no data will be set.
        /// </summary>
        /// <param name="folderId"></param>
        /// <param name="newValue"></param>
        public static void SaveDataElement( string folderId, DataPair newValue )
        {
            var dataPairs = LocalServicesHelper.CachingService.GetViewData(folderId);
            LocalServicesHelper.CachingService.StoreViewData(folderId, SetDataPair(newValue, dataPairs, folderId, false));
        }
        /// <summary>
        /// Skips the equal-value check, so the value is written and the notification is sent even
        /// when the value is unchanged.
        /// </summary>
        public static void SaveDataElementForcibly( string folderId, DataPair newValue )
        {
            var dataPairs = LocalServicesHelper.CachingService.GetViewData(folderId);
            LocalServicesHelper.CachingService.StoreViewData(folderId, SetDataPair(newValue, dataPairs, folderId, true));
        }

        public static bool HasFolderDataChanged( string folderId )
        {
            var dataPairs = LocalServicesHelper.CachingService.GetViewData(folderId);
            // True once any backup entry exists, that is, once any pair has been saved with a
            // different value.
            return dataPairs.Count(pair => pair.Name.StartsWith(ORIGINAL_PREFIX)) > 0;
        }

        public static DataPair[] GetChangedData( string folderId )
        {
            var dataPairs = LocalServicesHelper.CachingService.GetViewData(folderId);
            if (dataPairs.Length > 0)
            {
                var modified = dataPairs.Where(pair => pair.Name.StartsWith(ORIGINAL_PREFIX));
                var pairList = new System.Collections.Generic.List<DataPair>();
                foreach (var pair in modified)
                {
                    // Strips the prefix to find the live pair. For example, "[orig]_Age" yields
                    // the pair named "Age", so the result carries the new values, not the
                    // originals.
                    var originalPair = GetDataPair(pair.Name.Substring(ORIGINAL_PREFIX.Length), dataPairs);
                    if (originalPair != null)
                        pairList.Add(originalPair);
                }
                return pairList.ToArray();
            }
            return dataPairs;
        }


        private static DataPair[] SetDataPair(DataPair value, DataPair[] dataPairs, string folderId, bool overrideDataChanged)
        {
            var hasChanged = true;
            var curentValue = GetDataPair(value.Name, dataPairs);
            // A pair counts as unchanged only when it exists, has a non-null OutputValue and that
            // value equals the new one. A missing pair or a null current value counts as changed.
            if (!overrideDataChanged && curentValue != null && curentValue.OutputValue != null && curentValue.OutputValue.Equals(value.OutputValue))
                hasChanged = false;

            if (curentValue == null || hasChanged)
            {
                var storedOriginal = GetDataPair(string.Format("{1}{0}", value.Name, ORIGINAL_PREFIX), dataPairs);
                if (storedOriginal == null)
                {
                    // On the first change the existing pair object is renamed in place to the
                    // backup name, so the lookup below misses it and the new value is appended.
                    // Example: [Age=30] saved with Age=31 becomes [[orig]_Age=30, Age=31]. Saving
                    // Age=32 then finds the backup, so Age is updated in place.
                    var storedcurrent = GetDataPair(value.Name, dataPairs);
                    if (storedcurrent != null)
                        storedcurrent.Name = string.Format("{1}{0}", value.Name, ORIGINAL_PREFIX);
                }

                curentValue = GetDataPair(value.Name, dataPairs);

                if (curentValue != null)
                {
                    curentValue.OutputValue = value.OutputValue;
                }
                else
                {
                    // The passed-in DataPair object itself is appended to a new array.
                    dataPairs = (new System.Collections.Generic.List<DataPair>(dataPairs)
                    {
                        value
                    }).ToArray();
                }
            }
            if (hasChanged)
            {
                var notification = NotificationBusRepository.GetBus(KnownNotificationBuses.FolderNotificationBus);
                var message = new FolderDataChangedMessage();
                message.FolderId = folderId;
                notification.Send(message);
            }

            return dataPairs;
        }

        private static DataPair GetDataPair( string dataName, DataPair[] dataPairs )
        {
            if (dataPairs != null)
            {
                foreach (DataPair pair in dataPairs)
                {
                    // The name must match exactly, and the first match is returned.
                    if (pair.Name == dataName)
                        return pair;
                }
            }
            return null;
        }

        public static void RefreshData( string folderId )
        {
            LocalServicesHelper.CachingService.RefreshFolderViewData(folderId);
        }

        /// <summary>
        /// Return all Pair Names without original pre-fix
        /// </summary>
        /// <param name="folderId"></param>
        /// <returns></returns>
        public static System.Collections.Generic.IEnumerable<string> GetAllPairNames( string folderId )
        {
            var dataPairs = LocalServicesHelper.CachingService.GetViewData(folderId);
            // Null entries and backup entries are left out.
            return dataPairs.Where(pair => pair != null && !pair.Name.StartsWith(ORIGINAL_PREFIX)).Select(pair => pair.Name);
        }
    }
}
