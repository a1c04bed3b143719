using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Report.Matrix;

namespace NorbeTix.UI.Controls.Charting
{
    /// <summary>
    /// Implements a chart source that holds all the data and provides navigation through the current data item
    /// which is generally the fast forward data.
    /// </summary>
    public class ChartSource
    {
        #region Constants

        /// <summary>
        /// Path key for chart data: the dimension names from the top ancestor down to the dimension
        /// itself, compared by joined text so equal paths built separately share a dictionary
        /// entry.
        /// </summary>
        private class PathInfo
        {
            public const char PATH_SEPARATOR = '\\';
            public string[] Fragments { get; private set; }
            /// <summary>
            /// An empty path is what BuildDataDimensionPath returns for a null dimension; GetItem
            /// treats it as "no item".
            /// </summary>
            public bool IsEmpty
            {
                get
                {
                    return Fragments.Length == 0;
                }
            }

            /// <summary>
            /// A single fragment means a top-level dimension with no parent, which GetItems returns
            /// for an empty query path.
            /// </summary>
            public bool IsRoot
            {
                get
                {
                    return Fragments.Length == 1;
                }
            }


            public PathInfo()
            {
                Fragments = new string[0];
            }

            public PathInfo(IEnumerable<string> fragments)
            {
                // Copies the sequence so later changes to the caller's collection cannot alter a
                // path already used as a dictionary key.
                Fragments = (new List<string>(fragments)).ToArray();
            }

            /// <summary>
            /// Determines if this path is a child of the parent.
            /// </summary>
            /// <param name="pathInfo"></param>
            /// <returns></returns>
            public bool IsChildOf(PathInfo pathInfo)
            {
                // Against an empty parent only an empty path counts as a child; top-level paths
                // are not children of the empty path, so GetItems checks IsRoot for that case
                // instead.
                if (pathInfo.IsEmpty)
                    return IsEmpty;

                // Only direct children match: the path must be exactly one fragment longer, so
                // grandchildren are excluded.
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
            /// XOR of the fragment hashes ignores order, so "A\B" and "B\A" collide; Equals still
            /// tells them apart. A null fragment would throw here.
            /// </summary>
            public override int GetHashCode()
            {
                int result = 0;
                foreach (string fragment in Fragments ?? new string[0])
                {
                    result = result ^ fragment.GetHashCode();
                }
                return result;
            }

            public override bool Equals(object obj)
            {
                if (obj == null || GetType() != obj.GetType())
                    return false;

                // Equality joins with "/" rather than PATH_SEPARATOR, so a name that itself
                // contains "/" can make two different paths compare equal, e.g. ["A/B"] and
                // ["A","B"].
                return 0 == String.Compare(GetFullPath(), ((PathInfo)obj).GetFullPath(), StringComparison.InvariantCulture);
            }

            public override string ToString()
            {
                return GetFullPath();
            }

            private string GetFullPath()
            {
                return String.Join("/", Fragments ?? new string[0]);
            }
        }

        #endregion

        #region Fields
        private List<string> series;
        /// <summary>
        /// Path -&gt; series name -&gt; items; one path can hold items for several series, and a
        /// series can hold several items at one path.
        /// </summary>
        private Dictionary<PathInfo, Dictionary<string, List<AggregatedDataItem>>> data;
        // ReSharper disable once FieldCanBeMadeReadOnly.Local
        private IntersectionData[] intersectionData;
        private bool useRow;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor required for setting up authoring experience.
        /// </summary>
        public ChartSource()
        {
            intersectionData = new IntersectionData[0];
            series = new List<string>();
            data = new Dictionary<PathInfo, Dictionary<string, List<AggregatedDataItem>>>();
        }


        public ChartSource(IntersectionData[] intersectionData) : this()
        {
            // A null array becomes empty so SetupNavigation returns early and every lookup yields
            // an empty result.
            this.intersectionData = intersectionData ?? new IntersectionData[0];
            SetupNavigation();
        }

        public ChartSource(Output source)
            : this(source != null ? source.IntersectionData?.ToArray() : null)
        {
        }
        /// <summary>
        /// This constructor allows a chart to be set up with a specific dimension
        /// as the source for data, as opposed to the selection dimension.
        /// </summary>
        /// <param name="intersectionData"></param>
        /// <param name="dimensionName"></param>
        /// <param name="useRow"></param>
        /// <param name="dimensionId"></param>
        public ChartSource(IntersectionData[] intersectionData, string dimensionName, bool useRow, string dimensionId)
            : this()
        {
            this.intersectionData = intersectionData ?? new IntersectionData[0];
            this.useRow = useRow;
            // A row-based chart reads the dimension from each cell's row and otherwise from its
            // column; the boolean passed is byColumn, the inverse of useRow.
            if (this.useRow)
                this.SetupNavigationByDimension(dimensionName, dimensionId, false);
            else
                this.SetupNavigationByDimension(dimensionName, dimensionId, true);
        }
        #endregion

        #region Properties and Methods

        /// <summary>
        /// Gets a single data item at the specified path or an empty list.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public Dictionary<string, List<AggregatedDataItem>> GetItem(IEnumerable<string> path)
        {
            var result = new Dictionary<string, List<AggregatedDataItem>>();
            var pathInfo = new PathInfo(path);

            if (!pathInfo.IsEmpty)
            {
                // Only series recorded during setup are returned, so stale keys in the data never
                // leak into the result.
                if (data.ContainsKey(pathInfo))
                {
                    foreach (KeyValuePair<string, List<AggregatedDataItem>> pair in data[pathInfo])
                    {
                        if (!series.Contains(pair.Key))
                            continue;

                        if (!result.ContainsKey(pair.Key))
                            result.Add(pair.Key, new List<AggregatedDataItem>());

                        result[pair.Key].AddRange(pair.Value);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the matching path along with any child paths using the specified dimensions collectively.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public Dictionary<string, List<AggregatedDataItem>> GetItems(IEnumerable<string> path)
        {
            return GetItems(path, series);
        }
        
        /// <summary>
        /// Gets the matching path along with any child paths using the specified dimensions collectively.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="series"></param>
        /// <returns></returns>
        public Dictionary<string, List<AggregatedDataItem>> GetItems(IEnumerable<string> path, IEnumerable<string> series)
        {
            var result = new Dictionary<string, List<AggregatedDataItem>>();
            var items = new List<PathInfo>();
            var testPath = new PathInfo(path);

            // An empty path asks for the top level; otherwise only the direct children of the path
            // are gathered, not the path's own items.
            if (!testPath.IsEmpty)
                items.AddRange(data.Keys.Where((item) => item.IsChildOf(testPath)));
            else  // Empty root
                items.AddRange(data.Keys.Where(item => item.IsRoot));

            foreach (PathInfo item in items)
            {
                foreach (KeyValuePair<string, List<AggregatedDataItem>> pair in data[item])
                {
                    // The caller's series list filters the result; a name not present in the data
                    // simply contributes nothing.
                    if (!series.Contains(pair.Key))
                        continue;

                    if (!result.ContainsKey(pair.Key))
                        result.Add(pair.Key, new List<AggregatedDataItem>());

                    result[pair.Key].AddRange(pair.Value);
                }
            }

            return result;
        }


        internal List<string> GetSeries()
        {
            return series;
        }
        internal bool UseRow
        {
            get
            {
                return useRow;
            }
        }
        #endregion

        #region Utilities

        /// <summary>
        /// Used the intersection dimension setup to build the chart data source.
        /// Each chart source is assumed to originate from a single column.
        /// We only care to collect values for the single series of rows.
        /// </summary>
        private void SetupNavigation()
        {
            if (intersectionData.Length == 0)
                return;

            var hasChildren = false;

            // Maps the column dimension name to its last row dimension.
            var dimensions = new Dictionary<string, DataDimension>();

            // Depends on cells arriving in row order: a selection row sets the current dimension,
            // and each following non-selection row steps up one parent, so the same cell data is
            // attributed to successively higher levels.
            foreach (IntersectionData item in intersectionData)
            {
                // For now, we organize the chart source by column to make it easier to access charts with a single series.
                string seriesName = item.Column.Name;
                if (!dimensions.ContainsKey(seriesName))
                    dimensions.Add(seriesName, null);

                if (item.Row.IsDataSelectionDimension)
                {
                    dimensions[seriesName] = item.Row;
                }
                else if (dimensions[seriesName] != null)
                {
                    // Stepping past the top ancestor leaves null, and the cells after that are
                    // skipped until the next selection row for this series.
                    dimensions[seriesName] = dimensions[seriesName].Parent;
                }

                DataDimension stub = dimensions[seriesName];
                if (stub == null) continue;

                PathInfo path = BuildDataDimensionPath(stub);
                // Child information drives whether the item can be drilled into, which
                // CountersChart uses for its Go to/Browse menu.
                hasChildren = stub.Children != null ? stub.Children.Count > 0 : false;
                // Cells with no computed value are charted as 0 rather than dropped.
                var dataItem = new AggregatedDataItem(item, stub.Name, (double?)item.ComputedValue ?? 0.0d, item.Column.CellValueFormat, hasChildren);

                if (!data.ContainsKey(path))
                    data.Add(path, new Dictionary<string, List<AggregatedDataItem>>());

                if (!data[path].ContainsKey(seriesName))
                    data[path].Add(seriesName, new List<AggregatedDataItem>());

                data[path][seriesName].Add(dataItem);
            }

            // Series order follows first appearance of each column name in the cell data.
            series.AddRange(dimensions.Keys);
        }

        /// <summary>
        /// This method gets the chart source started off from a specific dimension.
        /// </summary>
        /// <param name="dimensionName"></param>
        /// <param name="dimensionId"></param>
        /// <param name="byColumn"></param>
        private void SetupNavigationByDimension(string dimensionName, string dimensionId, bool byColumn)
        {
            if (intersectionData.Length == 0)
                return;

            var hasChildren = false;

            // Maps the column dimension name to its last row dimension.
            var dimensions = new Dictionary<string, DataDimension>();

            foreach (IntersectionData item in intersectionData)
            {
                DataDimension stub;
                if (byColumn)
                    stub = item.Column;
                else
                    stub = item.Row;              
                // Cells whose chosen dimension is a different dimension id are ignored entirely.
                if (stub.DimensionId != dimensionId)
                    continue;

                // With a given dimensionName all matching cells fall into one series; with null
                // each distinct dimension name becomes its own series.
                string seriesName = dimensionName ?? stub.Name;
                if (!dimensions.ContainsKey(seriesName))
                    dimensions.Add(seriesName, null);

                if (stub.IsDataSelectionDimension)
                {
                    dimensions[seriesName] = stub;
                }
                else if (dimensions[seriesName] != null)
                {
                    dimensions[seriesName] = dimensions[seriesName].Parent;
                }
                DataDimension currentStub = dimensions[seriesName];
                
                if (currentStub == null)
                    continue;

                PathInfo path = BuildDataDimensionPath(currentStub);
                hasChildren = currentStub.Children != null ? currentStub.Children.Count > 0 : false;
                // The value format comes from the dimension on the chosen axis, not always from
                // the column as in SetupNavigation.
                var dataItem = new AggregatedDataItem(item, currentStub.Name, (double?)item.ComputedValue ?? 0.0d, stub.CellValueFormat, hasChildren);

                if (!data.ContainsKey(path))
                    data.Add(path, new Dictionary<string, List<AggregatedDataItem>>());

                if (!data[path].ContainsKey(seriesName))
                    data[path].Add(seriesName, new List<AggregatedDataItem>());

                data[path][seriesName].Add(dataItem);
            }

            series.AddRange(dimensions.Keys);
        }

        private static PathInfo BuildDataDimensionPath(DataDimension dimension)
        {
            if (dimension == null)
                return new PathInfo();

            var items = new List<string>();
                
            items.Add(dimension.Name);

            // Walks up to the root, inserting at the front so fragments run root-first; e.g. Year
            // > Quarter > Month gives [Year, Quarter, Month].
            while (dimension.Parent != null)
            {
                items.Insert(0, dimension.Parent.Name);
                dimension = dimension.Parent;
            }

            return new PathInfo(items);
        }

        #endregion
    }
}
