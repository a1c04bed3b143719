/*
 * Keeps ControlDataModel objects per component id, inside a dictionary for each user session. The
 * dictionaries sit in one static TimeBoundCache keyed by the current user context's client event
 * session id, built with two one-day time spans. Store creates a session's dictionary the first
 * time it is needed. All three operations catch exceptions and report failure as false or null
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models {

	public class ControlDataCache
	{
		public ControlDataCache()
		{
		}

		private static TimeBoundCache<string, Dictionary<string, ControlDataModel>> ControlDataHolderDictionary
			= new TimeBoundCache<string, Dictionary<string, ControlDataModel>>(TimeSpan.FromDays(1), TimeSpan.FromDays(1));

		public static bool Store(string componentId, ControlDataModel controlDataModel)
		{
			try
			{
				var cacheItem = ControlDataHolderDictionary[GetSessionKey()];

				if (cacheItem == null)
				{
					// When the session has no dictionary yet, a new one is stored and then read
					// back from the cache.
					ControlDataHolderDictionary[GetSessionKey()] = new Dictionary<string, ControlDataModel>();
					cacheItem = ControlDataHolderDictionary[GetSessionKey()];
				}

				// Adding a null entry and then assigning it means a repeated componentId
				// overwrites the old model.
				if (!cacheItem.ContainsKey(componentId))
					cacheItem.Add(componentId, null);
				cacheItem[componentId] = controlDataModel;

				return true;
			}
			catch (Exception)
			{
				return false;
			}			
		}

		public static bool Remove(String componentId)
		{
			try
			{
				// Any exception while reading the session dictionary or removing from it returns
				// false.
				var cacheItem = ControlDataHolderDictionary[GetSessionKey()];
				if (cacheItem.ContainsKey(componentId))
				{
					ControlDataHolderDictionary[GetSessionKey()].Remove(componentId);
					return true;
				}
				return false;
			}
			catch (Exception)
			{
				return false;
			}			
		}

		public static ControlDataModel GetControlData(string componentId)
		{
			try
			{
				var cacheItem = ControlDataHolderDictionary[GetSessionKey()];
				// A missing session dictionary or component id returns null.
				if (cacheItem == null || !cacheItem.ContainsKey(componentId))
				{
					return null;
				}
				else if (cacheItem.ContainsKey(componentId))
				{
					return cacheItem[componentId];
				}				
				return null;
			}
			catch (Exception)
			{
				return null;
			}		
		}
		public static string GetSessionKey()
		{
			try
			{
				// If the current user context cannot be read, the key falls back to an empty
				// string, and every such caller shares that key.
				return UserContextHolder.GetCurrent().ClientEventSessionId;

			}
			catch (Exception)
			{
				return "";
			}			
		}
	}

	public class ControlDataModel
	{
		public object Model { get; set; }

		public string FolderId { get; set; }

		public DataPair[] RowSelectionParameters { get; set; }
	}
}
