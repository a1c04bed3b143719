/*
 * Caches tagging-service answers in static fields: browseable tag lists per entity type, whether
 * the user can create tags, and a hint text. Lookups return cached values and call
 * SilverServices.TaggingService only on a miss. ClearTagCaches empties the tag-list cache.
 * AddBrowsableTagsToCache appends a newly created tag to every cached list, so later lookups
 * include it without calling the service again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace NorbeTix.UI.Controls
{
    public static class TagsHelper
    {
        public const string TAGS_NOTIFICATION_BUS = "TagsNotificationBus";
        public const string TAGS_EVENT_ID = "TAGS_EVENT_ID";

        private static Dictionary<string, string[]> browseableTagsForEntityTypeCache = new Dictionary<string, string[]>();
        private static bool? canUserCreateTags = null;
        private static string hintText = null;
        private static object lockObject = new object();
        private static readonly object browseableTagsCacheLock = new object();
        /// <summary>
        /// Tags already appended by AddBrowsableTagsToCache; a tag in this list is skipped on later
        /// calls.
        /// </summary>
        private static List<string> recentlyAddedTagsInCache = new List<string>();

        public static String[] GetBrowseableTagsForEntity(String entityTypeName)
        {
            // A null type name is never stored, so each such call goes to the service.
            if (entityTypeName != null && browseableTagsForEntityTypeCache.ContainsKey(entityTypeName))
                return browseableTagsForEntityTypeCache[entityTypeName];

            lock (browseableTagsCacheLock)
            {
                String[] result = SilverServices.TaggingService.GetBrowseableTagsForEntity(SilverServices.Context, entityTypeName);

                // Only non-null keys can be stored; the fresh result is returned from inside
                // the lock, so a concurrent clear cannot make the lookup fail.
                if (entityTypeName != null)
                    browseableTagsForEntityTypeCache[entityTypeName] = result;
                return result;
            }
        }

        public static void ClearTagCaches()
        {
            lock (browseableTagsCacheLock)
            {
                browseableTagsForEntityTypeCache.Clear();
            }
        }

        public static void AddBrowsableTagsToCache(string tagName)
        {
            if (browseableTagsForEntityTypeCache != null &&
                (!recentlyAddedTagsInCache.Contains(tagName)))
            {
                lock (browseableTagsCacheLock)
                {
                    // Builds a new dictionary and swaps it in at the end, rather than changing
                    // arrays in place. Entries whose cached array is null are not copied, so the
                    // next lookup for those types calls the service again.
                    Dictionary<string, string[]> tempCache = new Dictionary<string, string[]>();

                    recentlyAddedTagsInCache.Add(tagName);

                    foreach (var item in browseableTagsForEntityTypeCache)
                    {
                        if (browseableTagsForEntityTypeCache[item.Key] != null)
                        {
                            List<string> listOfTags = browseableTagsForEntityTypeCache[item.Key].ToList();

                            // Example: with a cached ["a","b"] and tag "c", the entry becomes
                            // ["a","b","c"]; adding "a" leaves it unchanged. A null tag matches
                            // nothing in the Any test and is appended.
                            if (!listOfTags.Any(s => tagName != null && s.Equals(tagName)))
                                listOfTags.Add(tagName);
                            tempCache.Add(item.Key, listOfTags.ToArray());
                        }
                    }

                    browseableTagsForEntityTypeCache = tempCache;
                }
            }
        }

        public static bool CheckUserCanCreateTags()
        {
            // Double-checked under lockObject: once a value is stored, the service is not asked
            // again for the lifetime of the static field.
            if (!canUserCreateTags.HasValue)
            {
                lock (lockObject)
                {
                    if (!canUserCreateTags.HasValue)
                    {
                        canUserCreateTags = SilverServices.TaggingService.CheckUserCanCreateTags(SilverServices.Context);

                    }
                }
            }

            return canUserCreateTags.Value;
        }

        public static string GetHintText()
        {
            // A null or empty hint does not count as cached, so each call fetches again until the
            // service returns a non-empty string.
            if (string.IsNullOrEmpty(hintText))
            {
                lock (lockObject)
                {
                    hintText = SilverServices.TaggingService.GetHintText(SilverServices.Context);
                }
            }

            return hintText;
        }
    }
}
