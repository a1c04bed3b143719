/*
 * Reads and replaces the stored usage links of element registrations. StoreFromUsageData turns
 * collected usage records into stored links for one element, keeping only targets that have a
 * stored entity header. It then hands them to StoreUsages, which deletes all existing links of
 * that element before storing the new set.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design
{
    internal static class ElementUsageStorage
    {
        private static readonly ORM<ElementRegistrationUsage> UsageOrm = new ORM<ElementRegistrationUsage>();
        private static object lockObject = new object();

        /// <summary>
        /// Matches on both the using and the used id, so the result is the set of links between one
        /// pair of elements.
        /// </summary>
        internal static ElementRegistrationUsage[] GetElementUsages(string usedById, string usesId)
        {
            return UsageOrm.Fetch(
                    new WhereCondition[]
                    {
                        new FieldWhereCondition(ORMHelper.GetSafeFieldName("used_by_id"), QueryMatchType.Equals, usedById),
                        new FieldWhereCondition(ORMHelper.GetSafeFieldName("uses_id"), QueryMatchType.Equals, usesId)
                    },
                    false,
                    false)
                .ToArray();
        }

        internal static ElementRegistrationUsage[] GetElementUsagesFor(string usedById)
        {
            return UsageOrm.Fetch(
                    new WhereCondition[]
                    {
                        new FieldWhereCondition("used_by_id", QueryMatchType.Equals, usedById),
                    },
                    false,
                    false);
        }

        internal static void StoreFromUsageData(string elementRegistrationId, ElementUsageData[] elementRegistrationUsages)
        {
            // The lock keeps concurrent saves through this method from interleaving their delete
            // and store passes.
            lock (lockObject)
            {
                var element = ElementRegistrationUtils.Fetch(elementRegistrationId, false, false);
                // An unknown element leaves its existing links untouched.
                if (element == null)
                {
                    return;
                }

                var storableUsages = new List<ElementRegistrationUsage>();
                var headerOrm = new ORM<EntityHeaderData>();
                foreach (var elementUsage in elementRegistrationUsages)
                {
                    // Records with a null or empty target id are dropped before any lookup.
                    if (!string.IsNullOrEmpty(elementUsage.ToEntityId))
                    {
                        // ensure exists before storing (only stored element registrations are actually valid)
                        // we only want to store dependencies on assets that exist - external assets normally need the usage data passed in from the other stored assets
                        var elementRegistrationHeader = headerOrm.Fetch(elementUsage.ToEntityId, false, false);
                        if (elementRegistrationHeader != null)
                        {
                            storableUsages.Add(new ElementRegistrationUsage(element, elementRegistrationHeader, elementUsage.Role));
                        }
                    }
                }

                // The array replaces the old links even when empty, so an element whose targets
                // were all dropped ends with no stored links.
                StoreUsages(elementRegistrationId, storableUsages.ToArray());
            }

        }

        internal static void StoreUsages(string elementRegistrationId, ElementRegistrationUsage[] storableUsages)
        {
            // Deletion comes first so the stored set matches the new one exactly; storing first
            // would leave old links beside new ones.
            Array.ForEach(GetElementUsagesFor(elementRegistrationId), delegate(ElementRegistrationUsage usage)
                {
                    usage.Delete();
                });

            // A null array is treated as empty, leaving the element with no links.
            foreach (var elementUsage in storableUsages ?? Array.Empty<ElementRegistrationUsage>())
            {
                elementUsage.Store();
            }
        }

        static public void RemoveUsageById(string elementRegistrationUsageId)
        {
            UsageOrm.Delete(elementRegistrationUsageId);
        }
    }
}
