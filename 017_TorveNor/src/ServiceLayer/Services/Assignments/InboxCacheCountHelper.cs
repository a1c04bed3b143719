/*
 * Keeps each account's current assignment count in a time-bound cache keyed by account ID. A read
 * that misses the cache asks AssignmentService for the count and stores it, so later reads within
 * the cache lifetime reuse that number. ClearInboxCountCache calls the cache's ClearCacheItem so
 * later reads go back to the service.
 */
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow;
using System;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    [ShapeImageAndColorProvider(null, "essentials|users.svg")]
    [AutoRegisterMethodsOnClass(true, "System", "Assignment")]
    public static class InboxCacheCountHelper
    {

        private static TimeBoundCache<String, InboxCountCache> COUNT_CACHE = new TimeBoundCache<string, InboxCountCache>(
            TimeSpan.FromMinutes(10),
            TimeSpan.FromMinutes(10));

        public static Int32 GetMyAssignmentCount()
        {
            try
            {
                // Any exception, including one from resolving the current user or account, yields
                // 0 instead of propagating.
                return GetCountForAccountId(UserContextHolder.GetCurrent().GetAccount().AccountID);
            }
            catch
            {
                return 0;
            }
        }

        public static void ClearInboxCountCache()
        {
            COUNT_CACHE.ClearCacheItem();
        }

        internal static Int32 GetCountForAccountId(String accountId)
        {
            var cache = COUNT_CACHE[accountId];

            // A cached count is returned as is until the cache drops it, so it can lag behind
            // changes made in between.
            if (cache == null)
            {
                cache = COUNT_CACHE[accountId] = GetInboxCountCacheFor(accountId);
            }

            return cache.Count;
        }

        private static InboxCountCache GetInboxCountCacheFor(String accountId)
        {
            // Counts with the current user's context even when the requested account is someone
            // else's.
            var count = AssignmentService.Instance.GetCurrentAssignmentCountByAccountId(UserContextHolder.GetCurrent(), accountId);
            return new InboxCountCache(accountId, count);
        }
    }

    public class InboxCountCache
    {
        public InboxCountCache() { }

        public InboxCountCache(String accountId, Int32 count)
        {
            AccountId = accountId;
            Count = count;
        }

        public String AccountId { get; set; }
        public Int32 Count { get; set; }
        public Boolean Critical { get; set; }
    }

}
