using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Utilities
{
	/// <summary>
	/// Contains routines to deal with pages order etc.
	/// </summary>
	internal static class ViewPagesHelper
	{
		private static readonly DynamicORM orm = new DynamicORM();
		private static readonly Log log = new Log("Service Layer");

		/// <summary>
		/// Lets page data and web page references share one order sequence within a folder.
		/// </summary>
		private interface IViewPage
		{
			void SetOrder(int order);
			void Store();
			int GetOrder();
		}

		private class SilverLightPage : IViewPage
		{
			private readonly PageData page;
			private readonly ORM<PageData> orm = new ORM<PageData>();
			public SilverLightPage(PageData page)
			{
				if (page == null) throw new ArgumentNullException("page");
				this.page = page;
			}

			public void SetOrder(int order) { page.Order = order; }
			public void Store() { orm.Store(page); }
			public int GetOrder()
			{
				return page.Order;
			}
		}

		private class WebPage : IViewPage
		{
			private readonly WebPageReference page;
			private readonly ORM<WebPageReference> orm = new ORM<WebPageReference>();
			public WebPage(WebPageReference page)
			{
				if (page == null) throw new ArgumentNullException("page");
				this.page = page;
			}

			public void SetOrder(int order) { page.Order = order; }
			public void Store() { orm.Store(page); }
			public int GetOrder()
			{
				return page.Order;
			}
		}

		/// <summary>
		/// Moves up SL page by swapping its order with the nearest page (SL or web) in the same folder that has a greater order.
		/// </summary>
		/// <param name="page"></param>
		public static void MoveSLPageUp(PageData page)
		{
            // The moved page itself is excluded, so only other pages can be swap partners.
            List<IViewPage> pages = GetPages(page.EntityFolderID, page.PageDataID);
            var pagesArray = pages.ToArray();
            // Ascending sort, so the first page above the current order is the nearest one. For
            // example, with orders 1, 3 and 5 and the page at 3, it swaps with 5.
            Array.Sort(pagesArray, (x, y) => x.GetOrder().CompareTo(y.GetOrder()));
			foreach (IViewPage page2 in pagesArray)
			{
				// If no page has a greater order, nothing changes and nothing is stored.
				if (page2.GetOrder() > page.Order)
				{
					// swapping orders and done
					int oldOrder = page2.GetOrder();
					page2.SetOrder(page.Order);
					page.Order = oldOrder;

					log.Debug("swaping pages orders");

					page2.Store();
					orm.Store(page);

					break;
				}
			}
		}

		/// <summary>
		/// Moves down SL page by swapping its order with the nearest page (SL or web) in the same folder that has a smaller order.
		/// </summary>
		/// <param name="page"></param>
		public static void MoveSLPageDown(PageData page)
		{
            List<IViewPage> pages = GetPages(page.EntityFolderID,page.PageDataID);
            var pagesArray = pages.ToArray();
            // Descending sort, so the first page below the current order is the nearest one.
            Array.Sort(pagesArray, (x, y) => y.GetOrder().CompareTo(x.GetOrder()));
			foreach (IViewPage page2 in pagesArray)
			{
				if (page2.GetOrder() < page.Order)
				{
					// swapping orders and done
					int oldOrder = page2.GetOrder();
					page2.SetOrder(page.Order);
					page.Order = oldOrder;

					log.Debug("swaping pages orders");

					page2.Store();
					orm.Store(page);

					break;
				}
			}
		}

		/// <summary>
		/// Moves up web page by swapping its order with the nearest page in the same folder that has a greater order.
		/// </summary>
		/// <param name="page"></param>
		public static void MoveWebPageUp(WebPageReference page)
		{
            List<IViewPage> pages = GetPages(page.EntityFolderID,page.WebPageID);
            var pagesArray = pages.ToArray();
            Array.Sort(pagesArray, (x, y) => x.GetOrder().CompareTo(y.GetOrder()));
			foreach (IViewPage page2 in pagesArray)
			{
				if (page2.GetOrder() > page.Order)
				{
					// swapping orders and done
					int oldOrder = page2.GetOrder();
					page2.SetOrder(page.Order);
					page.Order = oldOrder;

					log.Debug("swaping pages orders");

					page2.Store();
					orm.Store(page);

					break;
				}
			}
		}

		/// <summary>
		/// Moves down web page by swapping its order with the nearest page in the same folder that has a smaller order.
		/// </summary>
		/// <param name="page"></param>
		public static void MoveWebPageDown(WebPageReference page)
		{
            List<IViewPage> pages = GetPages(page.EntityFolderID,page.WebPageID);
            var pagesArray = pages.ToArray();
            Array.Sort(pagesArray, (x, y) => y.GetOrder().CompareTo(x.GetOrder()));
			foreach (IViewPage page2 in pagesArray)
			{
				if (page2.GetOrder() < page.Order)
				{
					// swapping orders and done
					int oldOrder = page2.GetOrder();
					page2.SetOrder(page.Order);
					page.Order = oldOrder;

					log.Debug("swaping pages orders");

					page2.Store();
					orm.Store(page);

					break;
				}
			}
		}

		public static void InsertSilverLightPage(PageData page)
		{
			if (page == null) throw new ArgumentNullException("page");
			// A page must belong to a folder, because ordering is scoped per folder.
			if (page.EntityFolderID == null) throw new ArgumentException("page is not in a folder. EntityFolderID is null.", "page");
			
			List<IViewPage> pages = GetPages(page.EntityFolderID, page.PageDataID);

			foreach (IViewPage page2 in pages)
			{
				// Shifting everything at or after the new order by one frees that slot. For
				// example, inserting at 2 among 1, 2 and 3 turns them into 1, 3 and 4.
				if (page2.GetOrder() == page.Order)
				{
					log.Debug("a page with order {0} already exists. Shifting pages.", page.Order);
					// shift rest pages and sames order to the right
					ShiftRight(pages, page.Order);
				}
			}

			// store new page
			orm.Store(page);
		}

		public static void InsertWebPage(WebPageReference page)
		{
			if (page == null) throw new ArgumentNullException("page");
			if (page.EntityFolderID == null) throw new ArgumentException("page is not in a folder. EntityFolderID is null.", "page");

			List<IViewPage> pages = GetPages(page.EntityFolderID, page.WebPageID);

			foreach (IViewPage page2 in pages)
			{
				if (page2.GetOrder() == page.Order)
				{
					log.Debug("a page with order {0} already exists. Shifting pages.", page.Order);
					// shift rest pages and sames order to the right
					ShiftRight(pages, page.Order);
				}
			}

			// store new page
			orm.Store(page);
		}

		/// <summary>
		/// Returns the next page order (max page order + 1)
		/// </summary>
		/// <param name="folderId"></param>
		/// <returns></returns>
		public static int GetNextPageOrder(string folderId)
		{
			// Starting at -1 gives 0 for an empty folder.
			int max = -1;
			foreach (PageData page in (PageData[])orm.Fetch(typeof(PageData), new WhereCondition[] { new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderId) { FieldConverter = new KeyFieldConverter() } }, false, false))
			{
				if (page.Order > max) max = page.Order;
			}
			foreach (WebPageReference page in (WebPageReference[])orm.Fetch(typeof(WebPageReference), new WhereCondition[] { new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderId) { FieldConverter = new KeyFieldConverter() } }, false, false))
			{
				if (page.Order > max) max = page.Order;
			}
			return max + 1;
		}
		/// <summary>
		/// Returns the min page order
		/// </summary>
		/// <param name="folderId"></param>
		/// <returns></returns>
		public static int GetMinPageOrder(string folderId)
		{
			// Returns Int32.MaxValue when the folder has no pages.
			int min = Int32.MaxValue;
			foreach (IViewPage page in GetPages(folderId, null))
			{
				if (page.GetOrder() < min) min = page.GetOrder();
			}

			return min;
		}

		private static void ShiftRight(List<IViewPage> pages, int position)
		{
			foreach (IViewPage page in pages)
			{
				// Each shifted page is stored immediately, one write per page.
				if (page.GetOrder() >= position)
				{
					page.SetOrder(page.GetOrder() + 1);
					page.Store();
				}
			}
		}

		/// <summary>
		/// exceptId leaves one page out by id; passing null keeps every page unless an id is null.
		/// </summary>
		private static List<IViewPage> GetPages(string folderId, string exceptId)
		{
			if (folderId == null) throw new ArgumentNullException("folderId");
			List<IViewPage> ret = new List<IViewPage>();
            log.Debug(string.Format("looking for PageData entities in folder '{0}'", folderId));

			foreach (PageData page in (PageData[])orm.Fetch(typeof(PageData), new WhereCondition[] { new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderId) { FieldConverter = new KeyFieldConverter() } }, false, false))
			{
				if (page.PageDataID == exceptId)
				{
					continue;
				}

				ret.Add(new SilverLightPage(page));
			}

            log.Debug(string.Format("looking for WebPageReference entities in folder '{0}'", folderId));     
			foreach (WebPageReference page in (WebPageReference[])orm.Fetch(typeof(WebPageReference), new WhereCondition[] { new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderId) { FieldConverter = new KeyFieldConverter() } }, false, false))
			{
				if (page.WebPageID == exceptId)
				{
					continue;
				}

				ret.Add(new WebPage(page));
			}

			// Pages of both kinds are merged into one list in ascending order.
			ret.Sort(ComparePages);

			return ret;
		}

		private static int ComparePages(IViewPage x, IViewPage y)
		{
			return x.GetOrder().CompareTo(y.GetOrder());
		} 
	}
}
