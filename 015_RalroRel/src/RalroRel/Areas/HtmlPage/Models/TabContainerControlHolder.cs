/*
 * Keeps a static cache of per-tab panel data for tab container components, keyed by a
 * comma-separated string of instance, component, configuration bus and page context ids.
 * GetPanelData looks up one panel by id; when the key has no entry, RefreshCache finds the
 * component in the page model, builds a typed component model for it by reflection, converts its
 * tab children to panel data and stores them. Store appends to an existing list rather than
 * replacing it, so a clean rebuild needs Remove first. The cache is built with two five-minute
 * time spans.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Forms;
using RalroRel.Models;
using RalroRel.Overrides;
using TorveNor;
using Welnotec.Designers.Forms.Containers;
using System.Reflection;

namespace RalroRel.Areas.HtmlPage.Models
{
	public static class TabContainerControlHolder
	{
		/// <summary>
		/// Key is in the form of InstanceID,ComponentID,ConfigurationBusID,PageContextID
		/// </summary>
		private static readonly TimeBoundCache<string,List<TabContainerControlPanelData>> TabContainerControlDataDictionary = new TimeBoundCache<string, List<TabContainerControlPanelData>>(TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(5));
		
		/// <summary>
		/// A null list returns false and caches nothing; an empty list still creates an entry for
		/// the key.
		/// </summary>
		public static bool Store(string key, List<TabContainerControlPanelData> tabContainerControlPanelDatas)
		{
			if (tabContainerControlPanelDatas == null) return false;
			// A null read marks an absent key, so the first store creates the list; later stores
			// add to it, so storing the same panels twice leaves duplicates.
			if (TabContainerControlDataDictionary[key]== null)
			{
				TabContainerControlDataDictionary[key] = new List<TabContainerControlPanelData>();
			}
			TabContainerControlDataDictionary[key].AddRange(tabContainerControlPanelDatas);
			return true;
		}

		/// <summary>
		/// Recreates the tab container based on ComponentId and InstanceId
		/// </summary>
		/// <param name="key">Key is in the form of InstanceID,ComponentID,ConfigurationBusID,PageContextID</param>
		public static void RefreshCache(string key,string folderid, SilverlightPageViewModel model)
		{
			// Key parsing needs at least four comma-separated parts; with fewer, ComponentId stays
			// null, no component id matches, and the exception below is thrown.
			Key k = new Key(key);
			model.PageContextId = k.PageContextId;
			// Searches what GetChildrenAndSelf returns for model.Root for the first component
			// whose id text equals the key's component id.
			SilverFormComponentBase printCopy = NorbeTix.UI.Forms.FormComponentExtenders.GetChildrenAndSelf<SilverFormComponentBase>(model.Root).FirstOrDefault(s=>s.ComponentId.ToString()==k.ComponentId);
			if(printCopy == null)
			{
				throw new Exception("Componet not found by id " + k.ComponentId);
			}
			// Closes the generic model over the found component's runtime type and looks for a
			// constructor taking that type plus a plain SilverlightComponentModel; when none
			// exists modelType is null and nothing is stored.
			ConstructorInfo modelType = typeof(TypedSilverlightComponentModel<>)
                        .MakeGenericType(printCopy.GetType())
                        .GetConstructor(new[] { printCopy.GetType(), typeof(SilverlightComponentModel) });
			SilverlightComponentModel componentModel = new SilverlightComponentModel(printCopy, null);
	        componentModel.PageModel = model;
	        if (modelType != null)
	        {
		        // The cast succeeds only when the component's runtime type is SilverTabContainer,
		        // since generic class types are not covariant; any other type throws
		        // InvalidCastException.
		        TypedSilverlightComponentModel<SilverTabContainer> typedComponentModel =
			        (TypedSilverlightComponentModel<SilverTabContainer>)modelType.Invoke(new object[] {printCopy, componentModel});
		        // ToList takes the snapshot at this point, and the panels are appended to whatever
		        // is already cached under the key.
		        Store(key, typedComponentModel.ToPanelData().ToList());
	        }

		}

		/// <summary>
		/// Converts each panel to TabContainerControlPanelData 
		/// </summary>
		/// <param name="model"></param>
		/// <param name="predicate"></param>
		/// <returns></returns>
		public static IEnumerable<TabContainerControlPanelData> ToPanelData(this TypedSilverlightComponentModel<SilverTabContainer> model,
            Func<SilverTabChildInfo,bool> predicate = null)
		{
			// A null predicate keeps every tab child; each kept child becomes one panel data entry
			// tied back to the container model.
			predicate = predicate ?? (info => true);
                    // The query is lazy and runs only when enumerated, so children added to the
                    // container before enumeration are included.
                    return model.TypedComponent.Children.Where(predicate)
			    .Select(s => new TabContainerControlPanelData(model, s));
		}
		/// <summary>
		/// Removes the cached data for the key
		/// </summary>
		/// <param name="key"></param>
		/// <returns>true or false</returns>
		public static bool Remove(string key)
		{
			// A true result only means the cache's Remove did not throw, not that an entry
			// existed; any exception is swallowed and reported as false.
			try
			{
				TabContainerControlDataDictionary.Remove(key);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
		/// <summary>
		/// Gets the tab container panel data
		/// </summary>
		/// <param name="key">Key is in the form of InstanceID,ComponentID,ConfigurationBusID,PageContextID</param>
		/// <param name="panelId">panelId of the tab control</param>
		/// <returns></returns>
		public static TabContainerControlPanelData GetPanelData(string key,string panelId,string folderid,SilverlightPageViewModel model)
		{
			// Blank key or panel id is rejected before the cache is touched.
			if (string.IsNullOrWhiteSpace(key))
			{
				throw new ArgumentNullException("key");
			}
			if (string.IsNullOrWhiteSpace(panelId))
			{
				throw new ArgumentNullException("panelId");
			}
			// A missing entry triggers a rebuild from the page model, which throws if the
			// component is not found there.
			if (TabContainerControlDataDictionary[key]==null)
			{
				RefreshCache(key,folderid,model);
			}
			// Example: for panel id "tabs_content_container_panel3" the match is the child whose
			// TabId is 3; no match returns null.
			return TabContainerControlDataDictionary[key].FirstOrDefault(t=>t.TabPanelId == panelId);
		}

		/// <summary>
		/// The argument is used as the whole cache key; blank input, a missing entry or any
		/// exception all yield null.
		/// </summary>
		public static List<TabContainerControlPanelData> GetData(string componentId)
		{
			try
			{
				if (string.IsNullOrWhiteSpace(componentId)) return null;
				if (TabContainerControlDataDictionary[componentId]== null) return null;
				return TabContainerControlDataDictionary[componentId];
			}
			catch (Exception)
			{
				return null;
			}
		}

		

		/// <summary>
		/// Parses or builds the four-part cache key; ToString writes the parts in the same order,
		/// so new Key("a","b","c","d").ToString() gives "a,b,c,d".
		/// </summary>
		public class Key
		{
			private const char SEPRATOR = ',';
			public Key(string key)
			{
				// Blank input leaves all four properties null.
				if (string.IsNullOrWhiteSpace(key)) return;
				string[] splits = key.Split(SEPRATOR);
				// Fewer than four parts leaves every property null; parts after the fourth are
				// ignored, and an id containing a comma shifts the later parts.
				if (splits.Length > 3)
				{
					InstanceId = splits[0];
					ComponentId = splits[1];
					ConfigurationBusId = splits[2];
                    PageContextId = splits[3];
                }
			}
			public Key(string instanceId,string componentId,string configurationBusId, string pagecontextid)
			{
				InstanceId = instanceId;
				ComponentId = componentId;
				ConfigurationBusId = configurationBusId;
                PageContextId = pagecontextid;
			}
			public string ConfigurationBusId { get; set; }
			public string ComponentId { get; set; }
			public string InstanceId { get; set; }
            public string PageContextId { get; set; }

			public override string ToString()
			{
				return $"{InstanceId}{SEPRATOR}{ComponentId}{SEPRATOR}{ConfigurationBusId}{SEPRATOR}{PageContextId}";
			}
		}
	}


	public class TabContainerControlPanelData
	{
		public const string PANEL_ID_PREFIX = "tabs_content_container_panel";

		public TabContainerControlPanelData(SilverlightComponentModel  parentModel, SilverTabChildInfo component)
		{
			ParentModel = parentModel;
			Component = component;
			// The panel id is the prefix followed directly by the tab id, so TabId 2 gives
			// "tabs_content_container_panel2"; GetPanelData matches on this value.
			TabPanelId = $"{PANEL_ID_PREFIX}{Component.TabId}" ;
		}
		public string TabPanelId { get; set; }
		public SilverTabChildInfo Component { get; set; }
		public SilverlightComponentModel ParentModel { get; set; }
		
	}
}
