/*
 * Reads page folders through the ORM, answers questions about the page tree, and drives
 * publishing. A page is a folder with the content behavior type and attached ContentData. A site
 * is a content folder whose parent id is missing or whose parent is not a content folder. GetPage,
 * GetParentPage and GetSubPages load and filter folders, and the publish helpers build on them:
 * unpublishing walks down breadth-first through published sub-pages, and publishing walks up
 * through parent pages. Each lookup creates its own ORM reader and fetches without deleted records
 * or checksum runs.
 */
using System;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.CMS.Content
{
	class PageWithPath
	{
		public string PageId { get; set; }
		public string OldSitePath { get; set;}
	}

	internal static class Helper
	{
		/// <summary>
		/// Determines if the specified page folder is a site. A site is the root page of a tree. 
		/// </summary>
		/// <param name="f">The Folder object representing the folder</param>
		/// <returns></returns>
		public static bool IsSite(Services.Folder.Folder f)
		{
			if (f == null)
				throw new System.ArgumentNullException("f");

			// Folders of any other behavior are never sites, so no parent lookup happens.
			if (f.FolderBehaviorType != typeof(ContentFolderBehavior).FullName)
				return false;

			// A content folder with no parent id is the root of its tree and so a site.
			if (f.EntityFolderID == null)
				return true;

			ORM<Services.Folder.Folder> reader = new ORM<Services.Folder.Folder>();
			var parentFolder = reader.Fetch(f.EntityFolderID, includeDeleted: false, runChecksum: false);

			// A parent id that matches no live record is an error, not a root; the fetch excludes
			// deleted folders, so a deleted parent also ends here.
			if (parentFolder == null)
				throw new FolderNotFoundException(String.Format("parent folder '{0}' was not found", f.EntityFolderID)) { FolderID = f.EntityFolderID };

			// A content folder placed directly under a non-content folder starts its own site.
			return parentFolder.FolderBehaviorType != typeof(ContentFolderBehavior).FullName;
		}

		/// <summary>
		/// Loads a folder by id and insists it is a page. It throws on an empty id, on a missing or
		/// deleted folder, on another behavior type, or on absent ContentData, so callers get
		/// either a usable page or an exception.
		/// </summary>
		public static Services.Folder.Folder GetPage(string pageId)
		{
			if (string.IsNullOrEmpty(pageId))
				throw new System.ArgumentException("pageId cannot be null nor empty", "pageId");

			ORM<Services.Folder.Folder> reader = new ORM<Services.Folder.Folder>();
			Services.Folder.Folder result = reader.Fetch(pageId, includeDeleted: false, runChecksum: false);
			if (result == null)
				throw new FolderNotFoundException(String.Format("folder '{0}' was not found", pageId)) { FolderID = pageId };

			if (result.FolderBehaviorType != typeof(ContentFolderBehavior).FullName)
				throw new Exception(string.Format("folder '{0}' is not a page", result.FolderID));

			if (result.GetExtensionData<ContentData>() == null)
				throw new Exception(string.Format("page '{0}' has no data associated with it", result.FolderID));

			return result;
		}

		/// <summary>
		/// Unlike GetPage, this returns false for non-pages, but it still throws on null or on an
		/// empty FolderID.
		/// </summary>
		public static bool IsPage(
			Services.Folder.Folder pageFolder)
		{
			if (pageFolder == null)
				throw new ArgumentNullException("pageFolder");

			if (string.IsNullOrEmpty(pageFolder.FolderID))
				throw new Exception("FolderID cannot be null nor empty");

			if (pageFolder.FolderBehaviorType != typeof(ContentFolderBehavior).FullName)
				return false;

			if (pageFolder.GetExtensionData<ContentData>() == null)
				return false;

			return true;
		}

		public static Services.Folder.Folder[] GetSubPages(
			Services.Folder.Folder pageFolder)
		{
			if (pageFolder == null)
				throw new ArgumentNullException("pageFolder");
			
			var result = new System.Collections.Generic.List<Services.Folder.Folder>();

			// Only direct children are checked; deeper pages are reached when callers such as
			// UnPublishPageAndSubPages call this again on each child.
			foreach (var folder in pageFolder.GetSubFolder())
			{
				if (IsPage(folder))
					result.Add(folder);
			}

			return result.ToArray();
		}

		public static Services.Folder.Folder GetParentPage(Services.Folder.Folder pageFolder)
		{
			if (pageFolder == null)
				throw new System.ArgumentNullException("pageFolder");

			if ( pageFolder.EntityFolderID == null )
				return null;

			ORM<Services.Folder.Folder> reader = new ORM<Services.Folder.Folder>();
			var parentFolder = reader.Fetch(pageFolder.EntityFolderID, includeDeleted: false, runChecksum: false);
			if (parentFolder == null)
				throw new FolderNotFoundException(String.Format("folder '{0}' was not found", pageFolder.EntityFolderID));

			// A parent that exists but is not a page, such as the folder above a site root, ends
			// the page chain with null rather than an error.
			if (!IsPage(parentFolder))
				return null;

			return parentFolder;
		}

		public static bool IsPublished(Services.Folder.Folder pageFolder)
		{
			if (pageFolder == null)
				throw new System.ArgumentNullException("pageFolder");

			if (!IsPage(pageFolder))
				throw new Exception(String.Format("folder '{0}' is not a page", pageFolder.FolderID));

			// IsPage above has already confirmed the ContentData is present, so this read does not
			// meet a null.
			return (pageFolder.GetExtensionData<ContentData>() as ContentData).IsPublished;
		}

		public static void UnPublishPageAndSubPages(string pageId)
		{
			var folder = GetPage(pageId);
			UnPublishPageAndSubPages(folder);
		}

		public static void UnPublishPageAndSubPages(Services.Folder.Folder pageFolder)
		{
			if (pageFolder == null)
				throw new System.ArgumentNullException("pageFolder");
			Log log = new Log("CMS");

			var queue = new System.Collections.Generic.Queue<Services.Folder.Folder>();
			// An unpublished starting page is never queued, so nothing beneath it is visited.
			if (IsPublished(pageFolder))
				queue.Enqueue(pageFolder);

			while (queue.Count > 0)
			{
				var folder = queue.Dequeue();
				if (IsPage(pageFolder))
				{
					log.LogDebug(null, "unpublishing page '{0}'", folder.FolderID);
					// Removes the published output named by the page's SitePath from the
					// publishing directory.
					ContentPublisher.DeletePublishedPage(
						((ContentData)folder.GetExtensionData<ContentData>()).SitePath,
						ContentService.GetPublishingDirectory());
				}

				// Only published sub-pages are queued, so an unpublished sub-page stops the
				// descent into its branch.
				foreach (var subFolder in GetSubPages(folder))
				{
					if (IsPublished(subFolder))
						queue.Enqueue(subFolder);
				}
			} 
		}

		public static void PublishPageAndParents(string pageId)
		{
			var folder = GetPage(pageId);
			PublishPageAndParents(folder);
		}

		public static void PublishPageAndParents(Services.Folder.Folder pageFolder)
		{
			if (pageFolder == null)
				throw new System.ArgumentNullException("pageFolder");
			Log log = new Log("CMS");

			var folder = pageFolder;
			// The do loop always publishes the starting page, even if it is already published. For
			// page C under B under A with only A published, C and B are published and the loop
			// stops on reaching A.
			do
			{
				// if parent page is already deployed, skip it and it's parents as well.
				if ( folder != pageFolder && IsPublished(folder) )
				{
					folder = null;
				}
				else
				{
					log.LogDebug(null, "publishing page '{0}'", folder.FolderID);
					ContentPublisher.PublishPage(folder.FolderID, ContentService.GetPublishingDirectory());
					// Becomes null when there is no parent page, which ends the loop at the site
					// root.
					folder = GetParentPage(folder);
				}
			} while (folder != null);
		}
	}
}
