/*
 * Extension helpers over sequences of DataDescription: merging by name, renaming duplicates,
 * per-item validation with duplicate-name detection, a comma-separated name list and a
 * full-equality check. FixDuplicatedNames is the only one that changes the items themselves,
 * through the setter it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Mapping
{
    public static class DataDescriptionExtenders
    {

        /// <summary>
        /// Keeps every source item, including duplicates among them, and skips null additions.
        /// Additions are checked only against source, not against each other, so two additions
        /// sharing a new name are both added.
        /// </summary>
        public static IEnumerable<DataDescription> AddNewOnly(this IEnumerable<DataDescription> source, IEnumerable<DataDescription> addition)
        {
            var list = new List<DataDescription>(source);

            foreach (var dd in addition)
            {
                if (dd != null && !source.Any(d => object.Equals(d.Name, dd.Name)))
                {
                    list.Add(dd);
                }
            }

            return list;
        }

        /// <summary>
        /// Gives every item a name no earlier item has: the first item with a name keeps it, a later
        /// one gets the lowest number appended that makes it unique (Name, Name1, Name2 ...). Items
        /// without a name are left as they are.
        /// </summary>
        public static IEnumerable<T> FixDuplicatedNames<T>(this IEnumerable<T> items, Func<T, string> getName, Action<T, string> setName)
        {
            var list = items.ToList();
            // usedNames starts with every existing name, so a generated name never collides with a
            // later item's original name. For A, A, A1, the second A becomes A2 and A1 keeps its
            // name.
            var usedNames = new HashSet<string>(list.Select(getName).Where(n => n != null));
            var seenNames = new HashSet<string>();
            foreach (var item in list)
            {
                string name = getName(item);
                if (name == null)
                    continue;
                if (seenNames.Add(name))
                    continue;
                int number = 1;
                while (usedNames.Contains(name + number))
                    number++;
                string newName = name + number;
                usedNames.Add(newName);
                seenNames.Add(newName);
                setName(item, newName);
            }
            return list;
        }

        public static IEnumerable<DataDescription> FixDuplicatedNames(this IEnumerable<DataDescription> inputData)
        {
            return inputData.FixDuplicatedNames((item) => item.Name, (item, newName) => { item.Name = newName; });
        }


        internal static IEnumerable<ValidationIssue> GetValidationForItem(this IEnumerable<DataDescription> dataDefs, DataDescription issueSource)
        {


            // Tags each of the item's own issues with the item's name as Source.
            var issues = issueSource.GetValidationIssues().ToList();
            foreach (var issue in issues)
            {
                issue.Source = issueSource.Name;
            }
            // The count includes the item itself, so more than one match means a duplicate; a null
            // or empty name is not reported here.
            if (dataDefs.Count(dd => dd.Name == issueSource.Name) > 1 && !string.IsNullOrEmpty(issueSource.Name))
            {
                issues.Add(new ValidationIssue(issueSource.Name, "Duplicated name '" + (issueSource.Name ?? "") + "'", "", BreakLevel.Fatal));
            }

            return issues;
        }

       /// <summary>
       /// Null entries contribute an empty slot between the separators.
       /// </summary>
       public static string ToDisplayText(this IEnumerable<DataDescription> dataDescriptions)
        {
            return string.Join( ", ",dataDescriptions.Select(input => input?.Name));
        }
        /// <summary>
        /// Null sequences count as empty, so null and an empty sequence are equal; the lengths must
        /// match before AreEqual compares the items with FullEqual.
        /// </summary>
        internal static bool AreEqualTo(this IEnumerable<DataDescription> dataDescriptions, IEnumerable<DataDescription> toDataDescriptions)
        {
            var source = (dataDescriptions?.ToArray() ?? Array.Empty<DataDescription>());
            var target = (toDataDescriptions?.ToArray() ?? Array.Empty<DataDescription>());

            return source.Length == target.Length && source.AreEqual(target, DataDescription.FullEqual);
        }
    }
}
