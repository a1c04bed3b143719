/*
 * Keeps per-folder name/value pairs in SessionSpecificCache and tracks which names have changed.
 * The first time a stored value is replaced, the old pair is kept under its name prefixed with
 * "[orig]_", and a new pair holds the current value. Later changes only update the current pair,
 * so the marker keeps the first value. HasFolderDataChanged, GetChangedData and GetAllPairNames
 * read those markers to tell marked and plain names apart. Each save reads the cached array,
 * updates it and stores the result back under the same folder id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;

namespace ZalvoVia.Mvc.Host.Helpers
{
    public class FolderDataHelper
    {

        #region Methods

        const string ORIGINAL_PREFIX = "[orig]_";
       
        public static DataPair GetDataElement(string folderId
                                              , string dataName)
        {
            // A null folder id skips the cache and yields null, since no pair can match.
            DataPair[] data = ((folderId == null)
                ? new DataPair[0]
                : SessionSpecificCache.GetViewData(folderId));

            return GetDataPair(dataName, data);
        }


        /// <summary>
        /// Returns false when the stored value already equals the new one; the pair is then left
        /// untouched.
        /// </summary>
        public static bool SaveDataElement(string folderId
                                           , DataPair newValue)
        {

            DataPair[] data = SessionSpecificCache.GetViewData(folderId);
            bool hasDataChanged;
            SessionSpecificCache.StoreViewData(folderId, SetDataPair(newValue, 
                data, folderId, false, out hasDataChanged));

            return hasDataChanged;
        }

        /// <summary>
        /// Always reports a change and always writes, even for an equal value. If no marker exists
        /// yet, the current pair is still moved to the "[orig]_" name and a new one is added.
        /// </summary>
        public static bool SaveDataElementForcibly(string folderId, DataPair newValue)
        {
            DataPair[] data = SessionSpecificCache.GetViewData(folderId);
            bool hasDataChanged;
            SessionSpecificCache.StoreViewData(folderId, SetDataPair(newValue, 
                data, folderId, true, out hasDataChanged));
            return hasDataChanged;
        }

        public static bool HasFolderDataChanged(string folderId)
        {
            DataPair[] data = SessionSpecificCache.GetViewData(folderId);
            return data.Count(pair => pair.Name.StartsWith(ORIGINAL_PREFIX)) > 0;
        }

        public static DataPair[] GetChangedData(string folderId)
        {
            DataPair[] data = SessionSpecificCache.GetViewData(folderId);
            DataPair[] retVal;
            // An empty array is returned as it is.
            if (data.Length > 0)
            {
                var originalPairs = data.Where(pair => pair.Name.StartsWith(ORIGINAL_PREFIX));

                var retList = new List<DataPair>();
                foreach (DataPair originalPair in originalPairs)
                {
                    // Strips the prefix to find the current pair for each marked name, so pairs
                    // without a marker are left out.
                    var newValuePair = GetDataPair(originalPair.Name.Substring(ORIGINAL_PREFIX.Length), data);
                    if (newValuePair != null) retList.Add(newValuePair);
                }
                retVal = retList.ToArray();
            }
            else
                retVal = data;
            return retVal;
        }

        private static DataPair[] SetDataPair(DataPair value, 
                                               DataPair[] dataPairs, 
                                               string folderId,
                                               bool overrideDataChanged,
                                               out bool hasDataChanged)
        {
            // Example: with Amount=5 stored, saving Amount=7 renames that pair to "[orig]_Amount"
            // (still 5) and appends the passed pair. Saving Amount=9 next finds the marker, so it
            // only sets the current pair to 9. A name not stored before is appended without a
            // marker, so GetChangedData does not list it. A stored null value always counts as
            // changed.
            hasDataChanged = true;
            var existing = GetDataPair(value.Name, dataPairs);
            // We only need to write new changes
            if (!overrideDataChanged && existing != null 
                && existing.OutputValue != null 
                && existing.OutputValue.Equals(value.OutputValue))
                hasDataChanged = false;
            if (existing == null || hasDataChanged)
            {
                var originalValuePair = GetDataPair(String.Format("{1}{0}", value.Name, ORIGINAL_PREFIX), dataPairs);
                // We only need to write new changes once per set of changes.  If we've already added an "original value" pair 
                // there's no need to show a new one.
                if (originalValuePair == null)
                {
                    // The rename changes the pair object inside the cached array. The lookup below
                    // then no longer finds it under the plain name, and the new value is appended
                    // as a fresh pair.
                    var prePairValue = GetDataPair(value.Name, dataPairs);
                    if (prePairValue != null)
                        prePairValue.Name = String.Format("{1}{0}", value.Name, ORIGINAL_PREFIX);
                }
                var pair = GetDataPair(value.Name, dataPairs);
                // It's already stored with a different value
                if (pair != null) {
                    pair.OutputValue = value.OutputValue;
                }
                else
                {
                    // It's not in the list, so add it
                    var list = new List<DataPair>(dataPairs);
                    list.Add(value);
                    dataPairs = list.ToArray();
                }
            }
            return dataPairs;
        }

        private static DataPair GetDataPair(string dataName
                                            , DataPair[] dataPairs)
        {
            if (dataPairs != null)
            {
                foreach (DataPair pair in dataPairs)
                {
                    if (pair.Name == dataName)
                        return pair;
                }
            }
            return null;
        }

         public static void RefreshData(string folderId)
        {
        }

        public static IEnumerable<string> GetAllPairNames(string folderId)
        {
            DataPair[] data = SessionSpecificCache.GetViewData(folderId);
            // Lists one name per current pair, skipping markers and null entries; the filter runs
            // lazily over the array fetched here.
            return data.Where(pair => pair != null && !pair.Name.StartsWith(ORIGINAL_PREFIX)).Select(pair => pair.Name);
        }
        #endregion
    }
}
