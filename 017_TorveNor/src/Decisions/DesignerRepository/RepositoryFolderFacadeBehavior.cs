/*
 * Gives facade folders, marked by a name suffix, a restricted behavior: only navigation actions
 * survive and a Resources page opens by default. Static helpers walk a slash-separated path
 * downward and find or create one facade subfolder per piece. A shared time-bound cache keyed by
 * parent id and piece backs these lookups, and per-parent locks guard creation. Other helpers walk
 * upward from a facade folder to the nearest branch folder, rebuild the path from suffix-stripped
 * names, and match resource folders directly under that branch.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace Decisions.DesignerRepository
{
    public class RepositoryFolderFacadeBehavior : DefaultFolderBehavior
    {
        /// <summary>
        /// Appended after a space to facade names and stripped before comparing, so "Docs [Source
        /// Folder]" matches the piece "Docs".
        /// </summary>
        internal const string FACADE_SUFIX = "[Source Folder]";

        /// <summary>
        /// Keeps only NavigateToFolderAction entries from the proposal; a null proposal yields an
        /// empty array.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> proposed = new List<BaseActionType>();

            if (proposedActions != null)
            {
                proposed.AddRange(proposedActions.OfType<NavigateToFolderAction>());
            }

            return proposed.ToArray();
        }

        public override bool CanChangeNameAndDescription()
        {
            return base.CanChangeNameAndDescription();
        }

        protected override string GetDefaultCacheConfigurationName()
        {
            return "Default.MemoryCache";
        }

        /// <summary>
        /// Guards only the check-and-add on facadeLocks, so two threads cannot store different lock
        /// objects for one parent id.
        /// </summary>
        static object lockGuard = new object();
        static ConcurrentDictionary<string, object> facadeLocks = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// For folderId "A" and path "x/y", piece "x" is looked up under key "A/x" and then found
        /// or created, and its id becomes the parent for "y". An empty path yields one empty piece.
        /// </summary>
        public static void EnsureFacadeFolder(string folderId, string path)
        {
            string[] pathPieces = path.Split('/');
            AbstractUserContext user = new SystemUserContext();
            string parentFolderId = folderId;

            foreach (string piece in pathPieces)
            {
                lock (lockGuard)
                {
                    if (!facadeLocks.ContainsKey(parentFolderId))
                        facadeLocks[parentFolderId] = new object();
                }
                // Holding the parent's lock across lookup and creation stops concurrent calls in
                // this process from creating the same child twice.
                lock (facadeLocks[parentFolderId])
                {
                    string cacheKey = parentFolderId + "/" + piece;
                    Folder selectedFolder = facadeFolderCache[cacheKey];

                    if (selectedFolder == null)
                    {
                        // A cache miss scans the children by stripped name; the result is cached
                        // even when null, and a null falls through to the exact-name lookup below.
                        selectedFolder = Folder.GetEntitiesInFolder<Folder>(parentFolderId).FirstOrDefault(f => f.EntityName != null && f.EntityName.Contains(FACADE_SUFIX) && f.EntityName.Replace(FACADE_SUFIX, "").TrimEnd() == piece.TrimEnd());
                        facadeFolderCache[cacheKey] = selectedFolder;
                    }

                    if (selectedFolder == null)
                    {
                        string folderName = piece + " " + FACADE_SUFIX;
                        Folder existingDB = FolderService.Instance.GetFolderByParentIDAndName(user, parentFolderId, folderName);
                        if (existingDB != null)
                        {
                            // If FolderName differs from the expected name, the entity name is
                            // rewritten and stored; both branches then descend into this folder.
                            if (!existingDB.FolderName.Equals(folderName))
                            {
                                existingDB.EntityName = folderName;
                                existingDB.Store();
                                parentFolderId = existingDB.FolderID;
                            }
                            else
                            {
                                parentFolderId = existingDB.FolderID;
                            }
                            facadeFolderCache[cacheKey] = FolderService.Instance.GetByID(user, parentFolderId);
                            continue; //already exists
                        }
                        // The new folder gets a sequential GUID as its id and this class as its
                        // behavior, then becomes the parent for the next piece.
                        parentFolderId = FolderService.Instance.CreateSubFolder(user, SequentialGuid.NewGuid().ToString(), folderName, typeof(RepositoryFolderFacadeBehavior).FullName, parentFolderId);
                        facadeFolderCache[cacheKey] = FolderService.Instance.GetByID(user, parentFolderId);
                    }
                    else
                    {
                        parentFolderId = selectedFolder.FolderID;
                    }
                }
            }
        }

        /// <summary>
        /// Creates one matching facade child only if none exists, without the cache or locks that
        /// EnsureFacadeFolder uses.
        /// </summary>
        public static void EnsureRootFacadeFolder(string folderId, string folderName)
        {
            if (Folder.GetEntitiesInFolder<Folder>(folderId).FirstOrDefault(f =>
                           f.EntityName != null && f.EntityName.Contains(FACADE_SUFIX) && f.EntityName.Replace(FACADE_SUFIX, "").TrimEnd() == folderName.TrimEnd()) == null)
            {
                AbstractUserContext user = new SystemUserContext();
                FolderService.Instance.CreateSubFolder(user, SequentialGuid.NewGuid().ToString(), string.Format("{0} {1}", folderName, FACADE_SUFIX), typeof(RepositoryFolderFacadeBehavior).FullName, folderId);
            }
        }

        public static bool HasResourceFolders(string folderId)
        {
            return !ArrayUtilities.IsEmpty(GetResourceFolders(folderId, false));
        }

        /// <summary>
        /// The folder's own stripped name must equal the resource folder's name, and its ancestors'
        /// path must equal ResourceFolderPath. For branch B holding "a [Source Folder]" holding "b
        /// [Source Folder]", checking b gives name "b" and path "a".
        /// </summary>
        public static bool IsResource(string folderId)
        {
            if (string.IsNullOrEmpty(folderId))
            {
                return false;
            }
            ORM<Folder> folderOrm = new ORM<Folder>();
            Folder copy = folderOrm.Fetch(folderId);
            if (copy == null)
                return false;
            string folderName = copy.EntityName.Replace(FACADE_SUFIX, "").TrimEnd(); ;

            // Starting at the parent keeps the folder's own name out of the path.
            copy = folderOrm.Fetch(copy.EntityFolderID);

            if (copy == null)
                return false;

            //get revision folder
            List<string> paths = new List<string>();
            while (copy != null)
            {
                if (copy.GetFolderBehavior() is BranchFolderBehavior)
                {
                    break;
                }

                paths.Add(copy.EntityName.Replace(FACADE_SUFIX, "").TrimEnd());
                copy = copy.GetFolder();
            }
            if (copy == null)
            {
                return false;
            }
            // Names were gathered from the leaf upward, so reversing puts the top piece first.
            paths.Reverse();
            string path = string.Join("/", paths.ToArray());

            // Deleted and NotCommitted resources never count as a match.
            return Folder.GetEntitiesInFolder<Folder>(copy.FolderID)
                .Where(possF => possF.GetFolderBehavior() is ResourceFolderBehavior && possF.ExtensionData is RepositoryResource)
                .Select(possF => possF.ExtensionData as RepositoryResource)
                .Any(res =>
                    res != null && res.CurrentResourceState != ResourceState.Deleted && res.CurrentResourceState != ResourceState.NotCommitted &&
                    res.GetEntity<Folder>().EntityName.TrimEnd() == folderName && res.ResourceFolderPath.TrimEnd() == path.TrimEnd());
        }

        /// <summary>
        /// The walk starts at folderId itself, so for b in the example above the path is "a/b", and
        /// the result is the resources stored inside that facade folder. An empty id or no branch
        /// ancestor gives an empty array.
        /// </summary>
        public static Folder[] GetResourceFolders(string folderId, bool includeDeleted = true)
        {
            if (string.IsNullOrEmpty(folderId))
            {
                return new Folder[] { };
            }
            ORM<Folder> folderOrm = new ORM<Folder>();
            Folder copy = folderOrm.Fetch(folderId);

            //get revision folder
            List<string> paths = new List<string>();
            while (copy != null)
            {
                if (copy.GetFolderBehavior() is BranchFolderBehavior)
                {
                    break;
                }
                paths.Add(copy.EntityName.Replace(FACADE_SUFIX, "").TrimEnd());
                copy = copy.GetFolder();
            }
            if (copy == null)
            {
                return new Folder[] { };
            }
            paths.Reverse();
            string path = string.Join("/", paths.ToArray());

            // && binds tighter than ||, so includeDeleted false excludes both Deleted and
            // NotCommitted states.
            return Folder.GetEntitiesInFolder<Folder>(copy.FolderID)
                .Where(possF =>
                    possF.GetFolderBehavior() is ResourceFolderBehavior && possF.ExtensionData is RepositoryResource &&
                    (possF.ExtensionData as RepositoryResource).ResourceFolderPath.TrimEnd() == path.TrimEnd() &&
                    (includeDeleted || (possF.ExtensionData as RepositoryResource).CurrentResourceState != ResourceState.Deleted && (possF.ExtensionData as RepositoryResource).CurrentResourceState != ResourceState.NotCommitted)).ToArray();
        }

        public override ViewPageData[] GetViewPages(Folder folder)
        {
            List<ViewPageData> pages = new List<ViewPageData>();
            pages.AddRange(base.GetViewPages(folder));

            pages.Add(new SilverlightPortalPage("Resources", 1, null, "69688563-2d2f-4547-8346-9380e3f90b99", new[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));

            return pages.ToArray();
        }

        /// <summary>
        /// Matches the page added in GetViewPages, making it the default.
        /// </summary>
        public override string GetDefaultPageName(Folder folder)
        {
            return "Resources";
        }

        /// <summary>
        /// Shared by every EnsureFacadeFolder call; as a static field it is initialized before any
        /// static method runs, even though it is declared last.
        /// </summary>
        private static TimeBoundCache<string, Folder> facadeFolderCache = new TimeBoundCache<string, Folder>(TimeSpan.FromMinutes(10), TimeSpan.FromMinutes(10));
    }
}
