using TorveNor.Design.Report.Matrix;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TorveNor.Design.Report.Chart
{
    /// <summary>
	/// A helper class for chart providers. Turns data from a selectable data source into a key/value data
	/// source for XAML/chart data bindings. For use by default provider implementations.
	/// </summary>
	public class ChartSource
    {
        /// <summary>
        /// Holds one series name per distinct key seen while building Data. GetItem and GetItems
        /// return only series listed here.
        /// </summary>
        private List<string> series;
        /// <summary>
        /// This is never null after construction, because a null input is replaced by an empty
        /// array.
        /// </summary>
        private IntersectionData[] intersectionData;
        /// <summary>
        /// Only the dimension constructor sets this. Every other constructor leaves it false.
        /// </summary>
        private bool useRow = false;

        public ChartSource()
        {
            intersectionData = new IntersectionData[] { };
            series = new List<string>();
            // Data maps a dimension path to series name to items. The same path and series can
            // hold several items.
            Data = new Dictionary<PathInfo, Dictionary<string, List<AggregatedDataItem>>>();
        }

        /// <summary>
        /// A data source to generate the data model out of. This will set up the data source and preselection item
        /// </summary>
        /// <param name="intersectionData">The data to use</param>
        public ChartSource(IntersectionData[] intersectionData)
            : this()
        {

            // A null input becomes an empty array, and SetupNavigation then adds no data and no
            // series.
            this.intersectionData = intersectionData != null ? intersectionData : new IntersectionData[] { };
            SetupNavigation();
        }

        /// <summary>
        /// A data source to generate the data model out of. This will set up the data source and preselection item
        /// </summary>
        /// <param name="source">The data to use</param>
        public ChartSource(Output source)
            : this(source != null ? source.IntersectionData?.ToArray() : null)
        { }

        /// <summary>
        /// a data source to generate the data model out of
        /// </summary>
        /// <param name="intersectionData">The data to use</param>
        public ChartSource(IntersectionData[] intersectionData, string dimensionName, bool useRow, string dimensionId)
            : this()
        {           
            this.intersectionData = intersectionData != null ? intersectionData : new IntersectionData[] { };
            this.useRow = useRow;
            // True groups the cells by their row dimension, false groups them by their column
            // dimension.
            if(this.useRow)
            {
                SetupNavigationByDimension(dimensionName, dimensionId);
            }
            else
            {
                SetupNavigationByDimension(dimensionName, dimensionId, true);
            }
        }

        /// <summary>
        /// key/value data source generation
        /// </summary>
        public Dictionary<PathInfo, Dictionary<string, List<AggregatedDataItem>>> Data { get; private set; }

        /// <summary>
        /// Gets all values from the data provider that are preselected via the navigator with this path and all the requested series in this path.
        /// </summary>
        /// <param name="path">The navigation path into the data structures</param>
        /// <returns>A dynamic list in the form of a dictionary</returns>
        public Dictionary<string, List<AggregatedDataItem>> GetItem(IEnumerable<string> path)
        {
            // Exact match only. It returns the series stored at this very path. An empty or
            // unknown path gives an empty dictionary, even when root entries exist.
            var result = new Dictionary<string, List<AggregatedDataItem>>();

            // dictionary can't take null as a key, don't forget
            var p = new PathInfo(path);

            // A null path throws when the PathInfo copies it.
            if (!p.IsEmpty && Data.ContainsKey(p))
            {
                foreach (var kvp in Data[p])
                {
                    if (series.Contains(kvp.Key))
                    {
                        if (!result.ContainsKey(kvp.Key))
                            result.Add(kvp.Key, new List<AggregatedDataItem>());

                        result[kvp.Key].AddRange(kvp.Value);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Get all items from the chart source for the specified path and series
        /// </summary>
        /// <param name="path">The path to lookup</param>
        /// <returns>Dictionary keyed by series, data is the values of the aggregated items</returns>
        public Dictionary<string, List<AggregatedDataItem>> GetItems(IEnumerable<string> path)
        {
            return GetItems(path, series);
        }

        /// <summary>
        /// Get all items from the chart source for the specified path and series
        /// </summary>
        /// <param name="path">The path to lookup</param>
        /// <param name="series">The series to scope to</param>
        /// <returns>Dictionary keyed by series, data is the values of the aggregated items</returns>
        public Dictionary<string, List<AggregatedDataItem>> GetItems(IEnumerable<string> path, IEnumerable<string> series)
        {
            var result = new Dictionary<string, List<AggregatedDataItem>>();

            // find the first path that descends from this path in the data...
            var testPath = new PathInfo(path);
            // It collects entries at direct children of the path. Path ["Region"] matches
            // ["Region","West"] and ["Region","East"], but not ["Region"] itself or
            // ["Region","West","Seattle"].
            var childrenKeys = new List<PathInfo>();
            // An empty path is handled separately because IsChildOf with an empty parent only
            // matches empty keys. Stored keys always have at least one fragment.
            if (!testPath.IsEmpty)
            {
                childrenKeys.AddRange(Data.Keys.Where(item => item.IsChildOf(testPath)));
            }
            else
            {
                // handle empty path
                childrenKeys.AddRange(Data.Keys.Where(item => item.IsRoot));
            }

            foreach (var foundPath in childrenKeys)
            {
                foreach (var kvp in Data[foundPath])
                {
                    // Only series named in the series argument are copied. Items under the same
                    // series but at different child paths are merged into one list.
                    if (series.Contains(kvp.Key))
                    {
                        if (!result.ContainsKey(kvp.Key))
                            result.Add(kvp.Key, new List<AggregatedDataItem>());

                        result[kvp.Key].AddRange(kvp.Value);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The internal list of series for this ChartSource
        /// </summary>
        /// <returns>List of series names</returns>
        internal List<string> GetSeries()
        {
            return this.series;
        }

        /// <summary>
        /// If true the Row dimension is used on the ChildChart ; false - Column dimension
        /// </summary>
        internal bool UseRow
        {
            get { return this.useRow; }
        }

        /// <summary>
        /// Fills the structures in this object with the data provided in the constructor.
        /// This would be better off somewhere else, but as it currently is, it makes it easy to
        /// navigate this data from within the class
        /// </summary>
        private void SetupNavigation()
        {
            // Empty input leaves both Data and series empty.
            if (this.intersectionData.Length == 0)
            {
                // nothing to look at, so no point in doing anything
                return;
            }

            bool navigable = false;
            // Keyed by column name, which is also the series name. The value is the row dimension
            // that currently serves as the data point for that series.
            var dimensionFilters = new Dictionary<string, DataDimension>();
            // The result depends on the order of intersectionData. A non-selection row reuses the
            // last selection row seen for the same column, moved up one parent for each such row.
            foreach (var row in intersectionData)
            {
                var key = row.Column.Name;
                if (!dimensionFilters.ContainsKey(key))
                {
                    // The null placeholder registers the series name even when no item is ever
                    // added for it. As a result, series can list names that have no data.
                    dimensionFilters.Add(key, null);
                }

                if (row.Row.IsDataSelectionDimension)
                {
                    dimensionFilters[key] = row.Row;
                }
                else if (dimensionFilters[key] != null)
                {
                    dimensionFilters[key] = dimensionFilters[key].Parent;
                }

                // Once climbing passes the root, the entry is null and rows are skipped until the
                // next selection row for that column.
                if (dimensionFilters[key] != null)
                {
                    var p = BuildDataDimensionPath(dimensionFilters[key]);

                    // this is not good.... there should be a better way to find out if a dimension is selectable...
                    navigable = (dimensionFilters[key].Children != null) ? dimensionFilters[key].Children.Count > 0 : false;

                    // A missing computed value is stored as the default of its value type. The
                    // format comes from the column.
                    var di = new AggregatedDataItem(row, dimensionFilters[key].Name, row.ComputedValue.GetValueOrDefault(), row.Column.CellValueFormat, navigable);

                    if (!Data.ContainsKey(p))
                    {
                        Data.Add(p, new Dictionary<string, List<AggregatedDataItem>>());
                    }

                    if (!Data[p].ContainsKey(key))
                    {
                        Data[p].Add(key, new List<AggregatedDataItem>());
                    }

                    Data[p][key].Add(di);
                }
            }

            // Series keep the order in which each column name first appeared.
            series.AddRange(dimensionFilters.Keys);
        }

        /// <summary>
        /// Same grouping as SetupNavigation, but only cells whose chosen dimension has the given
        /// dimensionId are used.
        /// </summary>
        private void SetupNavigationByDimension(string dimensionName, string dimensionId, bool byColumn = false)
        {
            if (intersectionData.Length == 0)
            {
                // nothing to look at, so no point in doing anything
                return;
            }

            bool navigable = false;
            var dimensionFilters = new Dictionary<string, DataDimension>();
            foreach (IntersectionData cell in intersectionData)
            {
                // The default is the row dimension. byColumn switches to the column dimension.
                var dimension = byColumn ? cell.Column : cell.Row;
                if(dimension.DimensionId != dimensionId)
                {
                    continue;
                }
                // With a non-null dimensionName every matching cell falls into one series.
                // Otherwise the series are split by dimension name.
                string key = dimensionName ?? dimension.Name;
                if (!dimensionFilters.ContainsKey(key))
                {
                    dimensionFilters.Add(key, null);
                }
                if (dimension.IsDataSelectionDimension)
                {
                    dimensionFilters[key] = dimension;
                }
                else if (dimensionFilters[key] != null)
                {
                    // an empty row or column, has its parents as its sibblings...
                    // so move up our path and grab that puppy
                    dimensionFilters[key] = dimensionFilters[key].Parent;
                }
                if (dimensionFilters[key] != null)
                {
                    var p = BuildDataDimensionPath(dimensionFilters[key]);

                    // this is not good.... there should be a better way to find out if a dimension is selectable...
                    navigable = (dimensionFilters[key].Children != null) ? dimensionFilters[key].Children.Count > 0 : false;

                    // The format here comes from the chosen dimension, not from the column as in
                    // SetupNavigation.
                    var di = new AggregatedDataItem(cell, dimensionFilters[key].Name, cell.ComputedValue.GetValueOrDefault(), dimension.CellValueFormat, navigable);

                    if (!Data.ContainsKey(p))
                    {
                        Data.Add(p, new Dictionary<string, List<AggregatedDataItem>>());
                    }

                    if (!Data[p].ContainsKey(key))
                    {
                        Data[p].Add(key, new List<AggregatedDataItem>());
                    }

                    Data[p][key].Add(di);
                }
            }

            series.AddRange(dimensionFilters.Keys);
        }

        /// <summary>
        /// Builds the name path from the root down to the dimension. For example, "West" under
        /// "Region" gives ["Region","West"]. A null dimension gives an empty path.
        /// </summary>
        internal static PathInfo BuildDataDimensionPath(DataDimension dimension)
        {
            if (dimension == null) { return new PathInfo(); }
            var fragments = new List<string>();
            fragments.Add(dimension.Name);
            while (dimension.Parent != null)
            {
                fragments.Insert(0, dimension.Parent.Name);
                dimension = dimension.Parent;
            }

            return new PathInfo(fragments);
        }

        /// <summary>
        /// Helper class for chart data pathing, where IEnumerable cannot be used in a dictionarySource as a key
        /// </summary>
        public class PathInfo
        {
            public const char PATH_SEPARATOR = '\\';

            public PathInfo()
            {
                // Empty data set
                Fragments = new string[0];
            }

            public PathInfo(IEnumerable<string> fragments)
            {
                // The fragments are copied, so later changes to the source sequence do not change
                // a key already stored. A null sequence throws.
                Fragments = new List<string>(fragments).ToArray();
            }

            public string[] Fragments { get; private set; }

            public bool IsEmpty
            {
                get { return Fragments.Length == 0; }
            }

            public bool IsRoot
            {
                get { return Fragments.Length == 1; }
            }

            /// <summary>
            /// True only for a direct child, which has exactly one more fragment and an equal
            /// prefix. A/B is a child of A, but A/B/C is not. An empty parent matches only an empty
            /// path.
            /// </summary>
            public bool IsChildOf(PathInfo pathInfo)
            {
                if (pathInfo.IsEmpty)
                    return this.IsEmpty;

                if (pathInfo.Fragments.Length != Fragments.Length - 1)
                    return false;

                for (int i = 0; i < pathInfo.Fragments.Length; i++)
                {
                    if (Fragments[i] != pathInfo.Fragments[i])
                        return false;
                }

                return true;
            }

            /// <summary>
            /// XOR ignores order and cancels duplicates. ["A","B"] and ["B","A"] share a hash, and
            /// ["A","A"] hashes to 0. Equals still tells such paths apart. A null fragment throws.
            /// </summary>
            public override int GetHashCode()
            {
                int result = 0;

                foreach (var item in Fragments ?? new string[0])
                {
                    result ^= item.GetHashCode();
                }

                return result;
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (GetType() != obj.GetType())
                {
                    return false;
                }

                // Two paths are equal when their "/"-joined forms compare equal under
                // invariant-culture rules.
                return string.Compare(GetFullPath(), ((PathInfo)obj).GetFullPath(), StringComparison.InvariantCulture) == 0;
            }

            public override string ToString()
            {
                return GetFullPath();
            }

            #region private methods

            private string GetFullPath()
            {
                // Special case for concatenating a string array
                var _fragments = this.Fragments;
                // The constructors never leave Fragments null. This branch only guards the join.
                if (_fragments == null)
                {
                    _fragments = new string[0];
                }

                return String.Join("/", _fragments);
            }

            #endregion
        }
    }
}
