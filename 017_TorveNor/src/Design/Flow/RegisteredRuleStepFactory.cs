/*
 * Builds a toolbox tree from configuration-storage folders under a root folder and offers the
 * registered rule steps whose single input matches the anchor data. Browsing walks paths of folder
 * display names. GetSubFolders asks the service for a folder's children and records each child
 * path with its folder id in a shared cache. GetStepsInformation and CreateStep accept only paths
 * already in that cache, so a path must be reached by browsing or by a search first. Folders are
 * kept only if they, or some folder beneath them, hold a compatible step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Utilities;
using TorveNor.Utilities.Extensions;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow
{
    public class RegisteredRuleStepFactory : IRuleStepFactory, ISearchableRuleStepFactory
    {
        /// <summary>
        /// All browsing and searching starts from this folder.
        /// </summary>
        private string rootFolderId;
        /// <summary>
        /// Maps a display-name path to its folder id, with keys compared case-insensitively by
        /// StringArrayComparer. GetSubFoldersFromService and EnsureNode fill it, and nothing here
        /// clears it.
        /// </summary>
        private Dictionary<string[], string> cachedFolderIds;

        public RegisteredRuleStepFactory(string rootFolderId)
        {
            this.rootFolderId = rootFolderId;
            cachedFolderIds = new Dictionary<string[], string>(new StringArrayComparer());
        }        

        public string[] GetRootCategories(string ruleId, DataDescription anchorData, string folderId)
        {
            // Root categories are the sub-categories of the empty path, which GetSubFolders
            // resolves against rootFolderId.
            return GetSubCategories(new string[0], ruleId, anchorData, folderId);
        }

        public string[] GetSubCategories(string[] nodes, string ruleId, DataDescription anchorData, string folderId)
        {
            nodes = nodes ?? new string[0];
            // Only the display names (First) are returned, while the folder ids (Second) stay in
            // the cache.
            return (this.GetSubFolders(nodes, folderId, anchorData) ?? new Storage<string, string>[0]).Select(p => p.First).ToArray();
        }

        public FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string ruleId, DataDescription anchorData, string folderId)
        {
            // The empty root path and any uncached path have no step list.
            if (nodes == null || nodes.Length == 0 || !this.cachedFolderIds.ContainsKey(nodes))
                return new FlowStepToolboxInformation[0];

            // A registration qualifies only if it has exactly one input, that input's type is
            // compatible with the anchor type, and its IsList flag equals the anchor's. Each entry
            // carries the browsed path and the registration id that CreateStep later loads.
            return (ConfigurationStorageService.Instance.FindConfigurationsInFolder(
                UserContextHolder.GetCurrent(),
                cachedFolderIds[nodes],
                ElementType.RuleStep) ?? new ElementRegistration[0])
                .Where(r => r != null && r.InputData != null && r.InputData.Length == 1 && r.InputData[0].Type != null
                            && AreCompatible(r.InputData[0].Type, anchorData.Type) && r.InputData[0].IsList == anchorData.IsList)
                .Select(r => new FlowStepToolboxInformation(r.Name, nodes, r.ComponentRegistrationId))
                .ToArray();
        }

        /// <summary>
        /// Decides whether a step's input type can accept the anchor's type; an exception anywhere
        /// in the check yields false.
        /// </summary>
        internal static bool AreCompatible(DecisionsType testee, DecisionsType anchor)
        {
            try
            {
                // A bool anchor matches only a bool testee, and this test runs before the numeric
                // rule below.
                if (anchor is QuameVex && ((QuameVex)anchor).ToNativeType() == typeof(bool))
                {
                    return testee is QuameVex && ((QuameVex)testee).ToNativeType() == typeof(bool);
                }
                else if (anchor is QuameVex && testee is QuameVex)
                {
                    var anchorType = ((QuameVex)anchor).ToNativeType();
                    var testeeType = ((QuameVex)testee).ToNativeType();

                    if (anchorType == null || testeeType == null)
                    {
                        return false;
                    }

                    if (anchorType == testeeType)
                    {
                        return true;
                    }
                    else if (anchorType.IsNumeric() && testeeType.IsNumeric())
                    {
                        return true;
                    }

                    // Otherwise the anchor's native type must be assignable from the testee's, so
                    // a testee type derived from the anchor type passes.
                    return anchorType.IsAssignableFrom(testeeType);
                }

                // Pairs that are not both QuameVex are decided by SelveNo.IsAssignableFrom.
                return SelveNo.IsAssignableFrom(testee, anchor);
            }
            catch
            {
                return false;
            }
        }

        public IRuleStep CreateStep(string[] nodes, DataDescription anchorData, string stepId)
        {
            // The path must already be cached; stepId is then loaded as a configuration element
            // and instantiated as an IRuleStep.
            if (nodes == null || nodes.Length == 0 || !this.cachedFolderIds.ContainsKey(nodes))
                return null;
            var element = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), stepId, false);
            if (element == null)
                return null;
            var step = element.CreateObject<IRuleStep>();
            if (step != null)
            {
                // The anchor description is assigned as passed, not cloned as the list factories
                // do.
                step.AnchorData = anchorData;
            }
            return step;
        }

        protected void AddCachedPath(string[] path, string folderId)
        {
            this.cachedFolderIds[path] = folderId;
        }

        /// <summary>
        /// Resolves a folder id for the path: the root for an empty path, the cached id for a known
        /// path, and no folders for an unknown path. It then fetches the children and keeps only
        /// those HasElements reports as non-empty.
        /// </summary>
        protected Storage<string, string>[] GetSubFolders(string[] path, string currentFolderId, DataDescription anchorData)
        {
            Storage<string, string>[] folders;
            if (path == null || path.Length == 0)
            {
                folders = this.GetSubFoldersFromService(path, this.rootFolderId, anchorData);
            }
            else if (!this.cachedFolderIds.ContainsKey(path))
            {
                folders = new Storage<string, string>[0];
            }
            else
            {
                folders = this.GetSubFoldersFromService(path, this.cachedFolderIds[path], anchorData);
            }

            // Each child is tested with its full path, which GetSubFoldersFromService has already
            // cached, so GetStepsInformation inside HasElements can find it.
            return (folders ?? new Storage<string,string>[0]).Where(i => this.HasElements(path.Concat(new[] { i.First }).ToArray(), i.Second, anchorData)).ToArray();
        }

        /// <summary>
        /// Returns true if the folder holds a compatible step directly; otherwise it recurses into
        /// subfolders, so a whole subtree may be queried before one folder is kept.
        /// </summary>
        private bool HasElements(string[] folderPath, string folderId, DataDescription anchorData)
        {
            FlowStepToolboxInformation[] information = this.GetStepsInformation(folderPath, string.Empty, anchorData, string.Empty);
            if (information != null && information.Length != 0)
                return true;
            Storage<string, string>[] folders = this.GetSubFolders(folderPath, folderId, anchorData);
            return folders != null && folders.Length != 0 && folders.Any(s => this.HasElements(((folderPath ?? new string[0])).Concat(new[] { s.First }).ToArray(), s.Second, anchorData));
        }

        /// <summary>
        /// Turns child folders into (display name, folder id) pairs and caches each child's
        /// extended path before returning the pairs.
        /// </summary>
        protected Storage<string, string>[] GetSubFoldersFromService(string[] path, string folderId, DataDescription anchorData)
        {
            var folders = (ConfigurationStorageService.Instance.FindSubFoldersWithConfigurations(
                UserContextHolder.GetCurrent(),
                folderId,
                ElementType.RuleStep) ?? new Folder[0])
                .Select(f => new Storage<string, string>(f.EntityName, f.FolderID));

            foreach (Storage<string, string> f in folders)
            {
                this.AddCachedPath(path.Concat(new[] { f.First }).ToArray(), f.Second);
            }

            return folders.ToArray();
        }

        public FlowStepToolboxInformation[] SearchStepsInformation(string ruleId, DataDescription anchorData, string folderId, string searchString)
        {
            // Matches registrations that are rule steps, that lie in the root folder or any folder
            // below it, and that match the search text, with all three filters applied together.
            IntersectFilter filter = new IntersectFilter();
            filter.FilterList = new BaseElementRegistrationFilter[]
            {
                new ParentFolderFilter(this.rootFolderId)
                {
                    TypeOfSearch = FolderSearchType.FolderAndSubFolders
                },
                new ElementTypeFilter(ElementType.RuleStep),
                new TextFilter(searchString)
            };

            var elements = (ConfigurationStorageService.Instance.SearchConfigurationsByQuery(
                UserContextHolder.GetCurrent(),
                filter) ?? new ElementRegistration[0]);

            // Uses the same single-input compatibility test as GetStepsInformation. The node path
            // comes from EnsureNode, so a result can later be passed to CreateStep.
            return elements.Where(r => r != null && r.InputData != null && r.InputData.Length == 1 && r.InputData[0].Type != null
                                        && AreCompatible(r.InputData[0].Type, anchorData.Type) && r.InputData[0].IsList == anchorData.IsList)
                            .Select(r => new FlowStepToolboxInformation(r.Name, this.EnsureNode(r), r.ComponentRegistrationId))
                            .ToArray();
        }

        /// <summary>
        /// Rebuilds the display-name path from below the root down to the registration's folder and
        /// caches every prefix of it.
        /// </summary>
        private string[] EnsureNode(ElementRegistration registration)
        {
            var folder = EntityServiceHelper.GetByID<Folder>(FolderService.Instance, UserContextHolder.GetCurrent(), registration.EntityFolderID, true);

            // Example: if the parents come back as [B, A, Root], TakeWhile gives [B, A] and
            // Reverse gives [A, B]. Appending folder C makes [A, B, C], and the loop caches [A],
            // [A, B] and [A, B, C].
            var parents = (FolderService.Instance.GetParentFolders(UserContextHolder.GetCurrent(), registration.EntityFolderID) ?? new ParentFolderData[0])
                .TakeWhile(d => d.FolderId != this.rootFolderId)
                .Reverse()
                .Concat(new[] { new ParentFolderData(folder, true) })
                .ToArray();

            for (int i = 0; i < parents.Length; i++)
            {
                this.AddCachedPath(parents.Take(i + 1).Select(d => d.FolderDisplayName).ToArray(), parents[i].FolderId);
            }

            return parents.Select(d => d.FolderDisplayName).ToArray();
        }

        /// <summary>
        /// Lets string-array paths serve as dictionary keys by comparing them element by element,
        /// ignoring case under the invariant culture.
        /// </summary>
        private sealed class StringArrayComparer : IEqualityComparer<string[]>
        {
            public bool Equals(string[] x, string[] y)
            {
                if (x == null && y == null)
                    return true;
                if (x == null || y == null || x.Length != y.Length)
                    return false;
                for (int i = 0; i < x.Length; i++)
                {
                    if (!string.Equals(x[i], y[i], StringComparison.InvariantCultureIgnoreCase))
                        return false;
                }
                return true;
            }

            public int GetHashCode(string[] array)
            {
                if (array == null || array.Length == 0)
                    return 0;
                int hash = 0;
                for (int i = 0; i < array.Length; i++)
                {
                    // Element hashes are XORed, so reordered paths collide, but Equals still tells
                    // them apart. Null or empty elements add nothing to the hash.
                    hash ^= string.IsNullOrEmpty(array[i]) ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(array[i]);
                }
                return hash;
            }
        }
    }
}
