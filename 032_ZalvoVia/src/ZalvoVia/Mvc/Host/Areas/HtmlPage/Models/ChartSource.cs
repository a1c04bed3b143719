/*
 * Groups report intersection cells into chart series, each keyed by the path of a data-selection
 * dimension, and serves them back by path. Each constructor fills Data and the series list once,
 * through SetupNavigation or SetupNavigationByDimension, and nothing changes them afterwards.
 * SetupNavigation names each series after the cell's column and walks row dimensions.
 * SetupNavigationByDimension keeps only the cells of one dimension id and reads either the row or
 * the column side. GetItem returns the lists stored at exactly one path. GetItems merges the lists
 * of every direct child of a path, or of every root path when the path is empty. PathInfo is the
 * dictionary key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Report.Matrix;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
	public class ChartSource
	{
		private readonly List<string> series;

		/// <summary>
		/// Starts as an empty array, so the setup loops can read Length without a null check.
		/// </summary>
		private IntersectionData[] intersectionData = new IntersectionData[0];
		
		public ChartSource()
		{
			intersectionData = new IntersectionData[0];
			series = new List<string>();
			Data = new Dictionary<PathInfo, Dictionary<string, List<AggregatedDataItem>>>();
		}

		public ChartSource(IntersectionData[] intersectionData) : this()
		{
			// A null argument becomes an empty array, so SetupNavigation returns at once and both
			// Data and the series list stay empty.
			this.intersectionData = intersectionData ?? new IntersectionData[0];
			SetupNavigation();
		}

		/// <summary>
		/// A null Output, or one with no IntersectionData, reaches the array constructor as null
		/// and is handled there.
		/// </summary>
		public ChartSource(Output source) : this(source?.IntersectionData?.ToArray()) { }
		public ChartSource(IntersectionData[] intersectionData, string dimensionName, bool useRow, string dimensionId) : this()
		{
			this.intersectionData = intersectionData ?? new IntersectionData[0];
			this.useRow = useRow;
			// useRow true walks the row dimensions of each cell, and false walks the column
			// dimensions.
			if (this.useRow)
				SetupNavigationByDimension(dimensionName, dimensionId, false);
			else
				SetupNavigationByDimension(dimensionName, dimensionId, true);
		}

		private bool useRow;

		public Dictionary<PathInfo, Dictionary<string, List<AggregatedDataItem>>> Data { get; private set; }

		public Dictionary<string, List<AggregatedDataItem>> GetItem(IEnumerable<string> path)
		{
			var result = new Dictionary<string, List<AggregatedDataItem>>();

			var pathInfo = new PathInfo(path);
			if (!pathInfo.IsEmpty)
			{
				if (Data.ContainsKey(pathInfo))
				{
					foreach (var kvp in Data[pathInfo])
					{
						// Only names in the series list collected during setup are copied into the
						// result.
						if (!series.Contains(kvp.Key))
							continue;
						if (!result.ContainsKey(kvp.Key))
							result.Add(kvp.Key, new List<AggregatedDataItem>());
						result[kvp.Key].AddRange(kvp.Value);
					}
				}
			}
			return result;
		}

		public Dictionary<string, List<AggregatedDataItem>> GetItems(IEnumerable<string> path)
		{
			// Uses the series list gathered during setup as the filter.
			return GetItems(path, series);
		}
		
		public Dictionary<string, List<AggregatedDataItem>> GetItems(IEnumerable<string> path, IEnumerable<string> series)
		{
			var result = new Dictionary<string, List<AggregatedDataItem>>();
			var paths = new List<PathInfo>();

			var testPath = new PathInfo(path);
			if (!testPath.IsEmpty)
			{
				// IsChildOf matches only paths exactly one fragment longer with the same prefix.
				// For example, ["A"] selects ["A","B"] but not ["A"] or ["A","B","C"].
				paths.AddRange(Data.Keys.Where(item => item.IsChildOf(testPath)));

			}
			else
			{
				// With no path, the root level is every key that has exactly one fragment.
				paths.AddRange(Data.Keys.Where(item => item.IsRoot));
			}

			foreach (var item in paths)
			{
				foreach (var dataPair in Data[item])
				{
					// Keys in the series argument that Data does not hold are ignored, and lists
					// from several child paths are appended under the same series key.
					if (!series.Contains(dataPair.Key))
						continue;
					if (!result.ContainsKey(dataPair.Key))
						result.Add(dataPair.Key, new List<AggregatedDataItem>());
					result[dataPair.Key].AddRange(dataPair.Value);
				}
			}
			return result;
		}

		internal List<string> GetSeries()
		{
			// Returns the live list, not a copy.
			return series;
		}

		internal bool UseRow => useRow;

		private void SetupNavigation()
		{
			if (intersectionData.Length == 0)
				return;
			var HasChilds = false;
			// Maps each series name to the dimension its cells are currently attributed to. A
			// data-selection row replaces that dimension. Any other row moves it to its parent, so
			// a series that walks past the top of a hierarchy ends up null.
			var skipped = new Dictionary<string, DataDimension>();
			for (var rowIndex = 0; rowIndex < intersectionData.Length; rowIndex++)
			{
				var seriesName = intersectionData[rowIndex].Column.Name;
				if (!skipped.ContainsKey(seriesName))
					skipped.Add(seriesName, null);
				if (intersectionData[rowIndex].Row.IsDataSelectionDimension)
				{
					// node rows
					skipped[seriesName] = intersectionData[rowIndex].Row;
				}
				else
				{
					// A series that has not yet seen a data-selection row stays null, and its
					// cells are skipped.
					if (skipped[seriesName] != null)
					{
						skipped[seriesName] = skipped[seriesName].Parent;
					}
				}
				var currentDataDimension = skipped[seriesName];
				if (currentDataDimension == null)
					continue;

				var path = BuildDataDimensionPath(currentDataDimension);
				HasChilds = currentDataDimension.Children != null ? currentDataDimension.Children.Count > 0 : false;
				// A null ComputedValue is stored as the default value. HasChilds tells the item
				// whether its dimension has any children.
				var item = new AggregatedDataItem(intersectionData[rowIndex], currentDataDimension.Name, intersectionData[rowIndex].ComputedValue.GetValueOrDefault(), intersectionData[rowIndex].Column.CellValueFormat, HasChilds);
				if (!Data.ContainsKey(path))
					Data.Add(path, new Dictionary<string, List<AggregatedDataItem>>());
				if (!Data[path].ContainsKey(seriesName))
					Data[path].Add(seriesName, new List<AggregatedDataItem>());
				Data[path][seriesName].Add(item);


			}
			// Adds one entry per distinct series name, including series whose cells were all
			// skipped.
			series.AddRange(skipped.Keys);
		}

		private void SetupNavigationByDimension(string dimensionName, string dimensionId, bool byColumn)
		{
			if (intersectionData.Length == 0)
				return;
			var HasChilds = false;
			var skipped = new Dictionary<string, DataDimension>();
			for (var rowIndex = 0; rowIndex < intersectionData.Length; rowIndex++)
			{
				var row = byColumn ? intersectionData[rowIndex].Column : intersectionData[rowIndex].Row;
				// Cells whose row or column belongs to another dimension are dropped before they
				// can create a series.
				if (row.DimensionId != dimensionId)
				{
					continue;
				}
				// When dimensionName is given, every matching cell goes into that single series.
				// Otherwise each row or column name becomes its own series.
				var seriesName = dimensionName ?? row.Name;
				if (!skipped.ContainsKey(seriesName))
					skipped.Add(seriesName, null);
				if (row.IsDataSelectionDimension)
				{
					// node rows
					skipped[seriesName] = row;
				}
				else
				{
					if (skipped[seriesName] != null)
					{
						skipped[seriesName] = skipped[seriesName].Parent;
					}
				}
				var currentDataDimension = skipped[seriesName];
				if (currentDataDimension == null)
					continue;

				var path = BuildDataDimensionPath(currentDataDimension);
				HasChilds = currentDataDimension.Children != null ? currentDataDimension.Children.Count > 0 : false;
				var item = new AggregatedDataItem(intersectionData[rowIndex], currentDataDimension.Name, intersectionData[rowIndex].ComputedValue.GetValueOrDefault(), row.CellValueFormat, HasChilds);
				if (!Data.ContainsKey(path))
					Data.Add(path, new Dictionary<string, List<AggregatedDataItem>>());
				if (!Data[path].ContainsKey(seriesName))
					Data[path].Add(seriesName, new List<AggregatedDataItem>());
				Data[path][seriesName].Add(item);


			}
			series.AddRange(skipped.Keys);
		}

		/// <summary>
		/// Walks Parent links upward, inserting each name at the front so the path reads from root
		/// to leaf. For example, C under B under A gives ["A","B","C"]. A null dimension gives an
		/// empty path.
		/// </summary>
		private static PathInfo BuildDataDimensionPath(DataDimension dimension)
		{
			if (dimension == null)
				return new PathInfo();
			var path = new List<string>();
			path.Add(dimension.Name);
			while (dimension.Parent != null)
			{
				path.Insert(0, dimension.Parent.Name);
				dimension = dimension.Parent;
			}
			return new PathInfo(path);
		}

		public class PathInfo
		{
			public PathInfo()
			{
				Fragments = new string[0];
			}

			public PathInfo(IEnumerable<string> fragments)
			{
				// Copies the fragments into a new array, so the key does not depend on the
				// caller's collection.
				Fragments = new List<string>(fragments).ToArray();
			}

			public const char PATH_SEPARATOR = '\\';

			public string[] Fragments { get; private set; }

			public bool IsEmpty => Fragments.Length == 0;

			public bool IsRoot => Fragments.Length == 1;

			public bool IsChildOf(PathInfo pathInfo)
			{
				// An empty parent path counts only an empty path as its child.
				if (pathInfo.IsEmpty)
					return IsEmpty;
				if (pathInfo.Fragments.Length != Fragments.Length - 1)
					return false;
				for (int i = 0; i < pathInfo.Fragments.Length; i++)
				{
					if (Fragments[i] != pathInfo.Fragments[i])
						return false;
				}
				return true;
			}

			public override int GetHashCode()
			{
				// XOR ignores order, so ["A","B"] and ["B","A"] get the same hash, and Equals is
				// what tells them apart.
				int retVal = 0;
				foreach (var fragment in Fragments ?? new string[0])
				{
					retVal ^= fragment.GetHashCode();
				}
				return retVal;
			}

			public override bool Equals(object obj)
			{
				if (obj == null || GetType() != obj.GetType())
					return false;
				// Two paths are equal when their fragments, joined with "/", compare equal under
				// the invariant culture.
				return string.Compare(GetFullPath(), ((PathInfo)obj).GetFullPath(), StringComparison.InvariantCulture) == 0;
			}

			public override string ToString()
			{
				return GetFullPath();
			}

			private string GetFullPath()
			{
				return string.Join("/", Fragments ?? new string[0]);
			}

		}
	}
}
