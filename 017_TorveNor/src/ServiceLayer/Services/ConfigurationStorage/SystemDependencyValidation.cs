/*
 * Keeps stored broken-dependency issue headers in step with one element registration. CheckIssues
 * asks DependencyImpact for newly broken and fixed ids, stores a header for each new broken
 * dependency and deletes the headers for fixed ones. After any store or delete,
 * SystemValidationIssues.Update is called. GetHeader finds an existing header in the entity cache
 * by dependency id and target id; RegisterIssues uses it to avoid duplicates, and GetIssue uses it
 * to read one issue.
 */
namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    using System;
    using System.Linq;

    using TorveNor.Data.ORMapper;
    using TorveNor.Design.Flow.Mapping;
    using TorveNor.ServiceLayer.Utilities.SystemValidation;

    internal static class SystemDependencyValidation
    {
        internal const string VALIDATION_ITEM_TYPE = "Broken Dependency";

        private static readonly ORM<SystemDependencyIssueHeader> IssueOrm = new ORM<SystemDependencyIssueHeader>();

        internal static void CheckIssues(
            ElementRegistration reg, 
            DataDescription[] inputData, 
            OutcomeScenarioData[] outcomes)
        {
            var brokenDeps = DependencyImpact.Calculate(reg, inputData, outcomes);

            // The null-conditional length check compares false for a null array, so null and empty
            // lists are both skipped.
            if (brokenDeps.BrokenIds?.Length > 0)
            {
                RegisterIssues(reg, brokenDeps.BrokenIds);
            }
            if (brokenDeps.FixedIssueIds?.Length > 0)
            {
                UnRegisterIssues(brokenDeps.FixedIssueIds);
            }
        }

        private static void RegisterIssues(ElementRegistration uses, string[] brokenDependencyIds)
        {
            if (brokenDependencyIds == null || !brokenDependencyIds.Any())
                return;

            var usedByIds = brokenDependencyIds;

            // A header is made only if the dependency id still fetches a registration and no
            // header yet exists for that dependency and target pair; each new header gets a fresh
            // GUID id.
            var issues = usedByIds
                .Where(d => ElementRegistrationUtils.Fetch(d, false, false) != null && GetHeader(d, uses.ComponentRegistrationId) == null)
                .Select(usedById => new SystemDependencyIssueHeader()
                                  {
                                      Id = Guid.NewGuid().ToString(),
                                      TargetId = uses.ComponentRegistrationId,
                                      DependencyId = usedById,
                                  })
                .ToList();

            // If every id was filtered out, nothing is stored and Update is skipped.
            if (issues.Any())
            {
                IssueOrm.Store(issues.ToArray());
                SystemValidationIssues.Update();
            }
        }

        /// <summary>
        /// Each id is deleted in turn, and Update runs once after all the deletes rather than once
        /// per id.
        /// </summary>
        internal static void UnRegisterIssues(params string[] issueIds)
        {
            if (issueIds == null || !issueIds.Any())
                return;

            foreach (var item in issueIds)
            {
                IssueOrm.Delete(item);
            }
            SystemValidationIssues.Update();
        }

        private static SystemDependencyIssueHeader GetHeader(string usedById, string usesId)
        {
            // Searches the cached headers, not the store; FirstOrDefault gives null when the pair
            // has no header.
            var results = EntityCache<SystemDependencyIssueHeader>.GetCache()
                .FindAll(header => header.DependencyId == usedById && header.TargetId == usesId);
            return results.FirstOrDefault();
        }

        internal static SystemValidationIssue GetIssue(string usedById, string usesId)
        {
            var header = GetHeader(usedById, usesId);
            // Returns null when no header exists for the pair.
            return header?.GetSystemValidationIssue();
        }
    }
}
