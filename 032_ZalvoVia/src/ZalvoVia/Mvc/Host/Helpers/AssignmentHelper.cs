/*
 * Builds lists of assignment names with their assignees for a folder, for the current user from
 * UserContextHolder. GetAssignments picks the source: when isCurrent is true it asks
 * AssignmentService for the folder's assignments in the given state; otherwise it takes the
 * folder's entity summaries from FolderService and keeps only the Assignment entries. Either way,
 * each item becomes an AssignmentResult holding the entity name and its comma-separated assignee
 * list split into an array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace ZalvoVia.Mvc.Host.Helpers {
    /// <summary>
    /// Pairs an entity name with its assignees; Assignments stays null when the source had no
    /// assignee text.
    /// </summary>
    public class AssignmentResult {
        private string name;
        private string[] assignments;

        public string Name {
            get { return name; }
            set { name = value; }
        }

        public string[] Assignments {
            get { return assignments; }
            set { assignments = value; }
        }
    }

    public static class AssignmentHelper {
        /// <summary>
        /// stateName is only used on the isCurrent path.
        /// </summary>
        public static List<AssignmentResult> GetAssignments(bool isCurrent, string folderId, string stateName) {
            if (isCurrent) {
                return GetCurrentAssignments(AssignmentService.Instance.GetAssignmentsInFolderByAssignmentState(UserContextHolder.GetCurrent(), folderId, stateName));
            }
            return GetAllAssignments(FolderService.Instance.GetFolderEntitySummaries(UserContextHolder.GetCurrent(), folderId));
        }

        /// <summary>
        /// The assignments found in a state by the assignment service.
        /// </summary>
        public static List<AssignmentResult> GetCurrentAssignments(Assignment[] assignments) {
            List<AssignmentResult> finalResults = new List<AssignmentResult>();
            // A null array is treated as empty, so the caller gets an empty list rather than an
            // exception.
            foreach (var assignment in assignments ?? new Assignment[0]) {
                AssignmentResult result = new AssignmentResult();
                result.Name = assignment.EntityName;
                // Trim removes only outer whitespace and RemoveEmptyEntries drops blanks, so "
                // a,,b " becomes ["a","b"], while "a, b" keeps the space as ["a"," b"].
                result.Assignments = assignment.AllAssignments != null ? assignment.AllAssignments.Trim().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries) : null;
                finalResults.Add(result);
            }
            return finalResults;
        }

        /// <summary>
        /// The Assignment entries among a folder's entity summaries.
        /// </summary>
        public static List<AssignmentResult> GetAllAssignments(FolderEntitySummaryData[] entities) {
            List<AssignmentResult> finalResults = new List<AssignmentResult>();
            if (entities != null) {
                // Entries are matched by comparing full type names, so other entity kinds in the
                // folder are ignored.
                FolderEntitySummaryData[] relevantEntries = entities.Where(f => f.EntityFullTypeName == typeof(Assignment).FullName).ToArray();
                if (relevantEntries.Length > 0) {
                    foreach (var entry in relevantEntries) {
                        // Entries with no EntityData, or whose OutputValue is not an Assignment,
                        // are skipped silently.
                        Assignment assignment = entry.EntityData == null ? null : entry.EntityData.OutputValue as Assignment;
                        if (assignment != null) {
                            AssignmentResult result = new AssignmentResult();
                            result.Name = assignment.EntityName;
                            // Unlike GetCurrentAssignments this split neither trims nor removes
                            // empties, so "a,,b" yields ["a","","b"].
                            result.Assignments = !String.IsNullOrEmpty(entry.AssignedTo) ? entry.AssignedTo.Split(new[] {','}) : null;
                            finalResults.Add(result);
                        }
                    }
                }
            }
            return finalResults;
        }

    }
}
