/*
 * Makes Razor look for mobile variants of views first on mobile or tablet devices. For those
 * devices ExpandViewLocations puts a .Mobile.cshtml copy of each location ahead of the unchanged
 * list, so the normal view stays the fallback. PopulateValues records the device kind that this
 * choice depends on.
 */
using RalroRel.Helpers;
using RalroRel.Utilities;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Razor;
using System.Collections.Generic;
using System.Linq;

namespace RalroRel.ViewsExtender
{
	public class MobileViewExtender : IViewLocationExpander
	{
		private readonly IHttpContextAccessor contextAccessor;
		private readonly ContextHolder contextHolder;
		private const string ValueKey = "MobileView";
		private readonly DeviceUtilities deviceUtilities;
		public MobileViewExtender(IHttpContextAccessor contextAccessor, ContextHolder contextHolder, DeviceUtilities deviceUtilities)
		{
			this.contextAccessor = contextAccessor;
			this.contextHolder = contextHolder;
			this.deviceUtilities = deviceUtilities;
		}
		public IEnumerable<string> ExpandViewLocations(ViewLocationExpanderContext context, IEnumerable<string> viewLocations)
		{
			// Only the accessor is checked for null; the device test itself goes through
			// deviceUtilities.
			if (contextAccessor != null)
			{
				if (deviceUtilities.IsMobileOrMobileTablet())
				{
					var viewLocationslst = viewLocations.ToList();
					var MobileVieewLocationsLst = new List<string>();
					var viewLocationsMobileList = new List<string>();
					foreach (var location in viewLocationslst)
					{
						// E.g. "/Views/{1}/{0}.cshtml" becomes "/Views/{1}/{0}.Mobile.cshtml"; a
						// location without "{0}.cshtml" is copied unchanged and so appears twice.
						MobileVieewLocationsLst.Add(location.Replace("{0}.cshtml", "{0}.Mobile.cshtml"));
					}
					viewLocationsMobileList.AddRange(MobileVieewLocationsLst);
					viewLocationsMobileList.AddRange(viewLocationslst);
					return viewLocationsMobileList.AsEnumerable();
				}
			}
			return viewLocations;
		}

		public void PopulateValues(ViewLocationExpanderContext context)
		{
			// Copying the device kind into the expander values makes view lookups cache separately
			// for each value.
			context.Values[ValueKey] = deviceUtilities.IsMobileOrMobileTablet().ToString();
		}
	}
}
