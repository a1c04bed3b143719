/*
 * Serves DataDescription arrays for merge-data paths, fetched from a subclass through
 * GetDataDescriptions. LoadData filters and sorts each fetched array once, under a lock, and
 * caches it per path until ClearCache is called. GetLabel takes the display name from the given
 * description or, failing that, looks the path up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.SL;
using TorveNor.Utilities;

namespace NorbeTix.UI.Controls.RichText
{
	public abstract class AbstractDataDescriptionsLoader : IMergeDataLoader
	{
		private object lockObj = new object();
		private Dictionary<string, DataDescription[]> dataCache = new Dictionary<string, DataDescription[]>();

		public abstract bool IsLoadingAsync { get; }
		public abstract DataDescription[] GetDataDescriptions(string path);

		public string[] AllowedTypes { get; set; }
		public bool RestrictTypes { get; set; }

		public DataDescription[] LoadData(string path)
		{
			if (SilverDispatcher.IsOnUIThread)
				throw new InvalidOperationException("This method can't be called on the UI thread.");

			// A null path is cached under the empty-string key, the one used for the root.
			if (path == null)
				path = String.Empty; // Points to the root.

			lock (lockObj)
			{
				var result = new DataDescription[] { };

				if (path != null)
				{
					if (!dataCache.TryGetValue(path, out result))
					{
						// A null result is stored as an empty array, so that path is not fetched
						// again until ClearCache.
						result = GetDataDescriptions(path) ?? new DataDescription[] { };
						if (!result.IsEmpty())
							result = SortAndRestrictData(result, String.IsNullOrEmpty(path));

						dataCache[path] = result;
					}
				}

				return result;
			}
		}

		private DataDescription[] SortAndRestrictData(DataDescription[] dataDescriptions, bool isRoot)
		{
			if (dataDescriptions == null)
				throw new ArgumentNullException("dataDescriptions");

			if(RestrictTypes)
				dataDescriptions = dataDescriptions.Where((DataDescription def) => IsTypeAllowed(def.Type.GetNativeType().FullName, def.IsList)).ToArray();

			// Root entries are ordered by DisplayName, falling back to Name; deeper levels are
			// ordered by SortIndex. Entries marked IsHiddenForMerge are dropped at every level.
			if(isRoot)
				return dataDescriptions.Where(dd => !dd.IsHiddenForMerge).OrderBy(dd => dd.DisplayName ?? dd.Name).ToArray();
			else
				return dataDescriptions.Where(dd => !dd.IsHiddenForMerge).OrderBy(dd => dd.SortIndex).ToArray();
		}

		public virtual string GetLabel(string path, DataDescription dataDesc)
		{
			if (SilverDispatcher.IsOnUIThread)
				throw new InvalidOperationException("This method can't be called on the UI thread.");

			if (dataDesc != null)
				return dataDesc.DisplayName;

			string result = null;
			var desc = TryToFindDataDescriptionByPath(path);
			if(desc != null && !String.IsNullOrWhiteSpace(desc.DisplayName))
				result = desc.DisplayName;

			return result;
		}

		private DataDescription TryToFindDataDescriptionByPath(string path)
		{
			DataDescription result = null;
			string categoryPath;
			string field;
			// A path that splits into a category and a field is searched within that category; any
			// other path is searched by name at the root. These lookups call GetDataDescriptions
			// directly, not through the cache.
			if (TorveNor.Design.Text.TextMergeVariableTreeHelper.TryToGetCategoryAndField(path, out categoryPath, out field))
			{
				var categoryDDs = GetDataDescriptions(categoryPath);
				if (!categoryDDs.IsEmpty())
					result = categoryDDs.FirstOrDefault(dd => dd.Name == field && !dd.IsHiddenForMerge);
			}
			else
			{
				var defaultDDs = GetDataDescriptions(String.Empty);
				if (!defaultDDs.IsEmpty())
					result = defaultDDs.FirstOrDefault((DataDescription dd) => dd.Name == path && !dd.IsHiddenForMerge);
			}

			return result;
		}

		protected bool IsTypeAllowed(string typeName, bool isList = false)
		{
			// With no restriction, or an empty AllowedTypes, every type passes; a list type is
			// matched with [] appended to its name.
			if (!RestrictTypes || AllowedTypes.IsEmpty())
				return true;

			if (isList)
			{
				var arrayType = typeName + "[]";
				return AllowedTypes.Contains(arrayType);
			}
			else 
				return AllowedTypes.Contains(typeName);
		}

		public void ClearCache()
		{
			this.dataCache.Clear();
		}

		public AbstractDataDescriptionsLoader Clone()
		{
			// The concrete type needs a public parameterless constructor. The copy shares the same
			// AllowedTypes array and starts with an empty cache.
			var result = Activator.CreateInstance(this.GetType()) as AbstractDataDescriptionsLoader;
			if (result != null)
			{
				result.RestrictTypes = this.RestrictTypes;
				result.AllowedTypes = this.AllowedTypes;
				return result;
			}

			return null;
		}
	}
}
