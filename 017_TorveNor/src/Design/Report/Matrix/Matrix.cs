/*
 * Builds a report pivot matrix from data rows and models it for display. Output takes a
 * MatrixDefinition, expands the first row and column definitions into trees of DataDimension,
 * moves hidden dimensions into HiddenRows and HiddenColumns, then pairs every leaf row with every
 * leaf column. Each pairing becomes an IntersectionData holding the shared data rows and a
 * computed value, and IntersectionHash indexes those results by row and then column for
 * GetIntersection and GetValue. HeaderInfo subclasses form a header tree whose nodes link to their
 * siblings through Next and Previous, with helpers that push position and size changes along it.
 * CellInfo wraps one IntersectionData with a formatted caption, and the holder and getter classes
 * bundle intersection data or lookup keys.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.Drawing;
using Decisions.Models;
using Newtonsoft.Json;

namespace TorveNor.Design.Report.Matrix
{
    /// <summary>
    /// A node in a row or column header tree. Index is its position among its parent's children and
    /// Level is its depth, where a root stays at 0 and AddRow or AddColumn set each child to its
    /// parent's Level plus one.
    /// </summary>
    public class HeaderInfo
    {

        public int Index { get; set; }
        public int Level { get; set; }

        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        public double MinWidth { get; set; }
        public double MinHeight { get; set; }
        public bool ShowRemoveControl { get; set; }
        public DataDimension Dimension { get; set; }
        public MatrixInfo Owner { get; set; }
        public HeaderInfo Parent { get; set; }
        public HeaderInfo Next { get; set; }
        public HeaderInfo Previous { get; set; }
        public List<HeaderInfo> Children { get; protected set; }
        public bool IsHidden { get; set; }

        public HeaderInfo()
        {
            // Both lists are created here, so Children and Cells are never null after construction
            // and HasChildren can read Count directly.
            Children = new List<HeaderInfo>();
            Cells = new List<CellInfo>();
            //not all header types have cells, 
            Level = 0;
        }
        public bool IsCellCollapser { get; set; }
        public bool HasChildren { get { return Children.Count > 0; } }
        /// <summary>
        /// True only with two or more children, so a header with a single child has children but
        /// cannot be collapsed.
        /// </summary>
        public bool IsCollapsable { get { return Children.Count > 1; } }

        private bool isCollapsed = false;
        public bool IsCollapsed
        {
            get { return this.isCollapsed; }
            protected set
            {
                if (this.isCollapsed != value)
                {
                    this.isCollapsed = value;
                }
            }
        }


        private bool hasCollapsedChildren = false;
        public bool HasCollapsedChildern
        {
            get { return this.hasCollapsedChildren; }
            protected set
            {
                if (this.hasCollapsedChildren != value)
                {
                    this.hasCollapsedChildren = value;
                }
            }
        }

        public List<CellInfo> Cells { get; protected set; }
        public string Caption { get; set; }
        public int Id { get; set; }

        /// <summary>
        /// Moves every later sibling reached through the Next chain, together with each sibling's
        /// whole subtree, but leaves this node in place. Example: for siblings A, B and C,
        /// A.UpdateNext(10, 0) adds 10 to the X of B, C and all their descendants.
        /// </summary>
        internal void UpdateNext(double offsetX, double offsetY)
        {
            var next = this.Next;
            while (next != null)
            {
                next.UpdatePosition(offsetX, offsetY);
                next = next.Next;
            }
        }

        /// <summary>
        /// Adds the offset to this node and recursively to every descendant, so a subtree moves as
        /// one block.
        /// </summary>
        internal void UpdatePosition(double offsetX, double offsetY)
        {
            this.X += offsetX;
            this.Y += offsetY;

            foreach (var item in Children)
            {
                item.UpdatePosition(offsetX, offsetY);
            }
        }

        /// <summary>
        /// Treats the offsets as growth in size. Every ancestor up to the root has its Width and
        /// Height enlarged, and its later siblings are shifted by the same amounts. Example: a
        /// child that widens by 20 calls UpdateParent(20, 0), so its parent gains 20 in width and
        /// the parent's following siblings move right by 20, and the same repeats at the
        /// grandparent.
        /// </summary>
        internal void UpdateParent(double offsetX, double offsetY)
        {
            var parent = this.Parent;
            while (parent != null)
            {
                parent.Width += offsetX;
                parent.Height += offsetY;
                parent.UpdateNext(offsetX, offsetY);
                parent = parent.Parent;
            }
        }
    }

    public class CellInfo
    {
        /// <summary>
        /// Invoked by the IsCollapsed setter after the new value is stored.
        /// </summary>
        public Action CellToggleAction;

        #region props
        public HeaderInfo OwningColumn { get; set; }
        public HeaderInfo OwningRow { get; set; }
        public NorbeTix.UI.Controls.Matrix.MatrixCellSizeMode ItemSizeMode { get; set; }
        public IntersectionData IntersectionData { get; set; }

        public double Width { get; set; }
        public double Height { get; set; }

        public double ItemWidth { get; set; }
        public double ItemHeight { get; set; }


        /// <summary>
        /// Null when no IntersectionData is attached; DataRowCount below returns 0 in the same
        /// case.
        /// </summary>
        public decimal? Value
        {
            get
            {
                if (this.IntersectionData == null)
                    return null;
                return this.IntersectionData.ComputedValue;
            }
        }

        public string ValueFormat { get; set; }

        public long DataRowCount
        {
            get
            {
                if (this.IntersectionData == null)
                    return 0;
                return this.IntersectionData.DataRowCount;
            }
        }

        public Brush BorderBrush { get; set; }
        public DataDimensionType DimensionType { get; set; }

        /// <summary>
        /// ColumnIndex and RowIndex are -1 when the cell has no owning header.
        /// </summary>
        public int ColumnIndex { get { return (this.OwningColumn == null ? -1 : this.OwningColumn.Index); } }
        public int RowIndex { get { return (this.OwningRow == null ? -1 : this.OwningRow.Index); } }

        public string Caption { get; set; }
        #endregion

        private bool isCollapsed = false;
        public bool IsCollapsed
        {
            get { return this.isCollapsed; }
            // Unlike HeaderInfo, this setter has no change check, so every assignment, even of the
            // current value, runs CellToggleAction.
            set
            {
                this.isCollapsed = value;
                if (this.CellToggleAction != null)
                    this.CellToggleAction();
            }
        }

        public CellInfo()
        {

        }

        /// <summary>
        /// The caption is computed only here, because UpdateCaption is private, so a later change
        /// to IntersectionData or ValueFormat does not refresh Caption.
        /// </summary>
        public CellInfo(IntersectionData intersection, string valueFormat)
            : this()
        {
            this.IntersectionData = intersection;
            this.ValueFormat = valueFormat;

            this.UpdateCaption();
        }

        public IEnumerable<IntersectionDisplayData> DisplayData
        {
            get
            {
                if (this.IntersectionData != null && this.IntersectionData.DisplayData != null)
                    return this.IntersectionData.DisplayData;
                // Returns an empty array rather than null, so callers can enumerate without
                // checking.
                return new IntersectionDisplayData[0];
            }
        }

        /// <summary>
        /// Leaves Caption unset when there is no value. A blank format is replaced by "{0}" and
        /// written back to ValueFormat. Example: ValueFormat "{0:N2}" with a value of 1234.5 gives
        /// "1,234.50" under an en-US culture, since String.Format uses the current culture.
        /// </summary>
        private void UpdateCaption()
        {
            if (Value == null)
                return;

            if (String.IsNullOrWhiteSpace(this.ValueFormat))
                ValueFormat = "{0}";

            this.Caption = String.Format(this.ValueFormat, this.Value);
        }
    }

    public class RowHeaderInfo : HeaderInfo
    {
        /// <summary>
        /// Attaches the row as the last child. Its Index is the child count before the add, its
        /// Level is one deeper than this header, and it is linked both ways with the previous last
        /// child. Example: adding a third row gives it Index 2, sets its Previous to Children[1],
        /// and sets Children[1].Next to the new row. The returned value is the new Index.
        /// </summary>
        public int AddRow(RowHeaderInfo row)
        {
            row.Parent = this;
            row.Level = this.Level + 1;
            int index = row.Index = this.Children.Count;
            Children.Add(row);

            if (index > 0)
            {
                row.Previous = this.Children[index-1];
                this.Children[index-1].Next = row;
            }

            return index;
        }
    }

    public class ColumnHeaderInfo : HeaderInfo
    {
        public ColumnHeaderInfo()
        {
        }

        /// <summary>
        /// Mirrors AddRow for columns: it sets Parent, Level and Index, then links the column with
        /// the previous last child.
        /// </summary>
        public int AddColumn(ColumnHeaderInfo column)
        {
            column.Parent = this;
            column.Level = this.Level + 1;
            int index = column.Index = this.Children.Count;
            this.Children.Add(column);

            if (index > 0)
            {
                column.Previous = this.Children[index-1];
                this.Children[index-1].Next = column;
            }

            return index;
        }
    }

    public class CellView : IMeasureCell
    {
        string textBlock;
        //IMeasureCell
        void IMeasureCell.Measure(Size availableSize)
        {
        }
        Size IMeasureCell.DesiredSize { get; set; }

        /// <summary>
        /// Copies the cell's Caption into textBlock only when textBlock already holds a non-null
        /// value.
        /// </summary>
        public void SetCellData(CellInfo cellInfo)
        {
            if (this.textBlock == null)
                return;

            this.textBlock = cellInfo.Caption;
        }
    }

    #region row column intersection model

    /// <summary>
    /// With IsReference false, Json.NET writes this holder as a plain object without $id and $ref
    /// reference tracking.
    /// </summary>
    [JsonObject(IsReference = false)]
    public class IntersectionDataHolder
    {
        public string CellId { get; set; }
        public IntersectionData IntersectionData { get; set; }
        public IntersectionDataParentType IntersectionDataParentType { get; set; }
    }

    /// <summary>
    /// Bundles the report context id, cell id and parent type used to identify one intersection.
    /// All three are set by the constructor, and the properties stay settable afterward.
    /// </summary>
    public class IntersectionDataHolderGetter
    {
        public string ReportContextId { get; set; }
        public string IntersectCellId { get; set; }
        public IntersectionDataParentType IntersectionDataParentType { get; set; }
        
        public IntersectionDataHolderGetter(string reportContextId, string intersectCellId, IntersectionDataParentType intersectionDataParentType)
        {
            ReportContextId = reportContextId;
            IntersectCellId = intersectCellId;
            IntersectionDataParentType = intersectionDataParentType;
        }
    }

    public class ChartIntersectionDataHolderGetter : IntersectionDataHolderGetter
    {
        public ChartArrayModel ChartArrayModel { get; set; }
    
        /// <summary>
        /// Fixes the parent type to Chart and also carries the chart's array model.
        /// </summary>
        public ChartIntersectionDataHolderGetter(string reportContextId, string intersectCellId, ChartArrayModel chartArrayModel) : base(reportContextId, intersectCellId, IntersectionDataParentType.Chart)
        {
            ChartArrayModel = chartArrayModel;
        }
    }

    #endregion
    [DataContract]
    public class Output
    {
        /// <summary>
        /// Top-level row and column dimension trees after filtering. They stay null when the
        /// constructor returns early or the parameterless constructor is used.
        /// </summary>
        private ICollection<DataDimension> rows;
        private ICollection<DataDimension> cols;

        public Output()
        {
            // Both lists start empty, so FilterDimensions can append excluded dimensions to them
            // directly.
            this.HiddenRows = new List<DataDimension>();
            this.HiddenColumns = new List<DataDimension>();
        }
        public Output(MatrixDefinition definition, DataRow[] data, long? maximumIntersections = null) : this()
        {
            // With the non-short-circuit | both null checks are evaluated. A null array on either
            // axis, or empty arrays on both, returns before rows, cols and intersections are
            // built, and Error is not set.
            if (definition.ColDefinitions == null | definition.RowDefinitions == null)
                return;
            if (definition.ColDefinitions.Length == 0 && definition.RowDefinitions.Length == 0)
                return;

            // Only the first definition of each array is passed to BuildDimensions. An empty axis
            // falls back to an AllDimension, so a matrix defined on one axis still has a dimension
            // on the other.
            var rowDef = definition.RowDefinitions.Length > 0 ? definition.RowDefinitions[0] : new Dimensions.AllDimension();
            var colDef = definition.ColDefinitions.Length > 0 ? definition.ColDefinitions[0] : new Dimensions.AllDimension();

            //What is the top dimension; add it so it has parents and such filled out.
            this.rows = BuildDimensions(rowDef, data, definition.GrandTotalRows);
            this.cols = BuildDimensions(colDef, data, definition.GrandTotalColumns);

            // Filtering runs before ComputeMatrix, so hidden dimensions never produce
            // intersections.
            this.FilterDimensions(definition);

            ComputeMatrix(maximumIntersections);
        }

        /// <summary>
        /// ProcessDimension is called with a null parent to produce the top level. When
        /// hasGrandTotal is set, a Summary dimension named "Total" is appended, holding the rows of
        /// every top-level DataSelection dimension joined into one array. Example: top-level A with
        /// rows r1 and r2 plus B with row r3 gives a Total with r1, r2 and r3.
        /// </summary>
        public static ICollection<DataDimension> BuildDimensions(AbstractDimension topDimension, DataRow[] data, bool hasGrandTotal)
        {
            //What is the top dimension; add it so it has parents and such filled out.
            var topLevel = topDimension.ProcessDimension(null, data);

            if (hasGrandTotal)
            {
                var totalRows = new List<DataRow>();

                foreach (var item in topLevel.Where(r => r.DimensionType == DataDimensionType.DataSelection))
                    totalRows.AddRange(item.Rows);

                topLevel.Add(new DataDimension(null, "Total", totalRows.ToArray(), null, null, null, DataDimensionType.Summary, null));
            }

            return topLevel;
        }

        private void FilterDimensions(MatrixDefinition definition)
        {
            this.rows = FilterDimensions(definition, this.rows, this.HiddenRows);
            this.cols = FilterDimensions(definition, this.cols, this.HiddenColumns);
        }
        
        /// <summary>
        /// Walks the tree recursively and replaces each visible parent's Children with the filtered
        /// list, so the input tree is changed in place. A hidden dimension is added to excluded and
        /// its subtree is not visited. A visible parent whose children are all filtered out is
        /// dropped from the result without being added to excluded. Example: if Region has children
        /// East and West and both are hidden, both go to excluded and Region disappears from the
        /// result.
        /// </summary>
        public static List<DataDimension> FilterDimensions(MatrixDefinition definition, System.Collections.Generic.IEnumerable<DataDimension> dimensions, List<DataDimension> excluded)
        {
            List<DataDimension> final = new List<DataDimension>();

            foreach (var dim in dimensions)
            {
                if (definition.IsHidden(dim.DimensionId, dim.Name) == false)
                {
                    if (dim.Children != null && dim.Children.Count > 0)
                    {
                        dim.Children = FilterDimensions(definition, dim.Children, excluded);
                        if (dim.Children.Count > 0)
                            final.Add(dim);
                    }
                    else
                    {
                        final.Add(dim);
                    }
                }
                else
                {
                    excluded.Add(dim);
                }
            }

            return final;
        }

        /// <summary>
        /// Runs the same row-major pairing as ComputeMatrix but computes no values. Because it is
        /// an iterator, the per-row sets are built and consumed only as the caller enumerates, and
        /// each new enumeration starts again from fresh sets.
        /// </summary>
        public static IEnumerable<IntersectionData> BuildIntersections(IList<DataDimension> finalRows, IList<DataDimension> finalColumns)
        {
            var lastRowsSet = new List<HashSet<DataRow>>();
            var lastColumnsSet = new List<HashSet<DataRow>>();

            foreach (var item in finalRows)
                lastRowsSet.Add(new HashSet<DataRow>(item.Rows));
            foreach (var item in finalColumns)
                lastColumnsSet.Add(new HashSet<DataRow>(item.Rows));

            for (int rowIndex = 0; rowIndex < finalRows.Count; rowIndex++)
            {
                var rowDimension = finalRows[rowIndex];
                var rowSet = lastRowsSet[rowIndex];

                for (int colIndex = 0; colIndex < finalColumns.Count; colIndex++)
                {
                    var colDimension = finalColumns[colIndex];
                    var colSet = lastColumnsSet[colIndex];

                    HashSet<DataRow> intersect;

                    // Summary cells intersect the dimensions' full Rows arrays rather than the
                    // consumed row set, so they still see rows already taken by detail columns.
                    // Both branches produce the same rows; the length check only chooses which
                    // array is streamed and which is hashed by Intersect.
                    if (colDimension.DimensionType == DataDimensionType.Summary ||
                        rowDimension.DimensionType == DataDimensionType.Summary)
                    {
                        //Handles some cases where we want summary to use row and column set because doing the intersection both ways doesnt work out (detail / data opposite)
                        if (colDimension.Rows.Length <= rowDimension.Rows.Length)
                            intersect = new HashSet<DataRow>(rowDimension.Rows.Intersect(colDimension.Rows));
                        else
                            intersect = new HashSet<DataRow>(colDimension.Rows.Intersect(rowDimension.Rows));
                    }
                    else
                    {
                        intersect = ComputeIntersection(rowSet, colSet);

                        //If this is a detail column, and all parents are detail columns as well, then remove those intersecting rows from being part of other interections
                        //in other words, once a detail row has been used once, don't use it again. if they are all summaries, then leave it in.
                        var isFirstLevelDetail = true;
                        // Walks from the column up through its ancestors; the column counts as
                        // first-level detail only if every ancestor is a DataSelection.
                        var parent = colDimension;
                        while (parent != null)
                        {
                            if (parent.DimensionType != DataDimensionType.DataSelection)
                            {
                                isFirstLevelDetail = false;
                                break;
                            }
                            parent = parent.Parent;
                        }
                        // Removing the matched rows from rowSet means later columns in the same
                        // row cannot claim them. Example: with a row set of r1, r2 and r3, a
                        // first-level detail column that takes r1 and r2 leaves only r3 for the
                        // columns after it.
                        if (isFirstLevelDetail)
                            rowSet.ExceptWith(intersect);
                    }

                    var result = new IntersectionData(rowDimension, colDimension, intersect.ToArray());
                    yield return result;
                }
            }
        }

        /// <summary>
        /// Flattens both trees to their leaf dimensions, enforces the optional size limit, then
        /// fills intersectionData in row-major order with one entry for every pair of leaf row and
        /// leaf column.
        /// </summary>
        private void ComputeMatrix(long? maximumIntersections)
        {
            //defines matrix
            var leafColDimensions = new List<DataDimension>();
            foreach (var col in this.cols)
                leafColDimensions.AddRange(col.GetFinalDescendants());

            var leafRowDimensions = new List<DataDimension>();
            foreach (var row in this.rows)
                leafRowDimensions.AddRange(row.GetFinalDescendants());

            if (maximumIntersections.HasValue)
            {
                // Example: 300 leaf rows by 400 leaf columns give 120000 cells. With a maximum of
                // 100000, Error is set and no intersections are produced.
                long size = leafColDimensions.Count * leafRowDimensions.Count;
                if (size > maximumIntersections)
                {
                    this.Error = "Defined matrix exceeds the maximum allowed size.";
                    return;
                }
            }

            // Each leaf gets its own new set, so the ExceptWith below trims these copies and not
            // the dimensions' Rows arrays.
            var lastRowsSet = new List<HashSet<DataRow>>();
            var lastColumnsSet = new List<HashSet<DataRow>>();

            foreach (var item in leafRowDimensions)
                lastRowsSet.Add(new HashSet<DataRow>(item.Rows));
            foreach (var item in leafColDimensions)
                lastColumnsSet.Add(new HashSet<DataRow>(item.Rows));

            //start iterating cells
            //row first
            for (int rowIndex = 0; rowIndex < leafRowDimensions.Count; rowIndex++)
            {
                var rowDimension = leafRowDimensions[rowIndex];
                var rowSet = lastRowsSet[rowIndex];

                //then column
                for (int colIndex = 0; colIndex < leafColDimensions.Count; colIndex++)
                {
                    var colDimension = leafColDimensions[colIndex];
                    var colSet = lastColumnsSet[colIndex];

                    HashSet<DataRow> intersect;

                    if (colDimension.DimensionType == DataDimensionType.Summary ||
                        rowDimension.DimensionType == DataDimensionType.Summary)
                    {
                        //Handles some cases where we want summary to use row and column set because doing the intersection both ways doesnt work out (detail / data opposite)
                        if (colDimension.Rows.Length <= rowDimension.Rows.Length)
                            intersect=new HashSet<DataRow>(rowDimension.Rows.Intersect(colDimension.Rows));
                        else
                            intersect=new HashSet<DataRow>(colDimension.Rows.Intersect(rowDimension.Rows));
                    }
                    else
                    {
                        //The intersection....
                        intersect = ComputeIntersection(rowSet, colSet);

                        //If this is a detail column, and all parents are detail columns as well, then remove those intersecting rows from being part of other interections
                        //in other words, once a detail row has been used once, don't use it again. if they are all summaries, then leave it in.
                        var isFirstLevelDetail = true;
                        var parent = colDimension;
                        while (parent != null)
                        {
                            if (parent.DimensionType != DataDimensionType.DataSelection)
                            {
                                isFirstLevelDetail = false;
                                break;
                            }
                            parent = parent.Parent;
                        }
                        if (isFirstLevelDetail)
                            rowSet.ExceptWith(intersect);
                    }

                    //turn into array for consistency
                    var intersectData = intersect.ToArray();

                    //calculate value items
                    decimal? value = null;
                    // An empty intersection keeps a null value; the calculator is never called for
                    // it.
                    if (intersect.Count > 0)
                    {
                        // Because | binds tighter than ||, the only case skipped is when both
                        // dimensions are Summary and both have a calculator, and such cells keep a
                        // null value.
                        if (colDimension.Calculator == null | rowDimension.Calculator == null ||
                            colDimension.DimensionType != DataDimensionType.Summary || rowDimension.DimensionType != DataDimensionType.Summary)
                        {
                            ICalculator calc;
                            DataDimension col;
                            DataDimension row;

                            // The column's calculator is used when it has one and either the row
                            // is not a Summary or the column is a Summary, or when the row is a
                            // Summary without a calculator. Otherwise the row's calculator is used
                            // and the roles are swapped, with rowDimension passed as the column
                            // argument. Example: a Summary row with a calculator against a plain
                            // column that also has a calculator selects the row's calculator.
                            if ((colDimension.Calculator != null && (rowDimension.DimensionType != DataDimensionType.Summary || colDimension.DimensionType == DataDimensionType.Summary)) ||
                                 (rowDimension.DimensionType == DataDimensionType.Summary && rowDimension.Calculator == null))
                            {
                                calc = colDimension.Calculator;
                                col = colDimension;
                                row = rowDimension;
                            }
                            else
                            {
                                calc = rowDimension.Calculator;
                                col = rowDimension;
                                row = colDimension;
                            }

                            // With no calculator the value is the number of intersecting rows, so
                            // 7 shared rows give 7. A calculator also receives this Output.
                            if (calc == null)
                                value = intersect.Count;
                            else
                                value = calc.Calculate(intersectData, col, row, this);
                        }
                    }

                    var result = new IntersectionData(rowDimension, colDimension, value, intersectData);
                    this.intersectionData.Add(result);
                }
            }
        }

        /// <summary>
        /// Iterates the smaller set and probes the larger one, so a 3-row set against a 1000-row
        /// set costs 3 lookups.
        /// </summary>
        private static HashSet<DataRow> ComputeIntersection(HashSet<DataRow> first, HashSet<DataRow> second)
        {
            //The intersection is built off of the item with the smallest number of rows
            var intersect = new HashSet<DataRow>();
            if (first.Count <= second.Count)
            {
                foreach (var row in first)
                {
                    if (second.Contains(row))
                        intersect.Add(row);
                }
            }
            else
            {
                foreach (var row in second)
                {
                    if (first.Contains(row))
                        intersect.Add(row);
                }
            }
            return intersect;
        }

        #region new stuff
        private List<IntersectionData> intersectionData = new List<IntersectionData>();


        [DataMember]
        public string Error { get; set; }

        [DataMember]
        public System.Collections.Generic.IList<DataDimension> Rows
        {
            // The getter returns a read-only copy of the list, so callers cannot add or remove
            // top-level dimensions, although the dimension objects themselves are shared. The
            // setter stores the given list as is.
            get { return this.rows == null ? null : new List<DataDimension>(this.rows).AsReadOnly(); }
            set { this.rows = value; }
        }
        [DataMember]
        public System.Collections.Generic.IList<DataDimension> Columns
        {
            get { return this.cols == null ? null : new List<DataDimension>(this.cols).AsReadOnly(); }
            set { this.cols = value; }
        }

        /// <summary>
        /// Unlike Rows and Columns, this returns and stores the live list without copying.
        /// </summary>
        [DataMember]
        public List<IntersectionData> IntersectionData
        {
            get
            {
                return this.intersectionData;
            }
            set
            {
                this.intersectionData = value;
            }
        }

        [DataMember]
        public List<DataDimension> HiddenRows { get; set; }
        [DataMember]
        public List<DataDimension> HiddenColumns { get; set; }

        [DataMember]
        public bool ShowIntersectionData { get; set; }
        
        [DataMember]
        public IntersectionTemplate.TableTemplate IntersectionTemplate { get; set; }
        
        [DataMember]
        public IntersectionTemplate.TableTemplate SummaryTemplate { get; set; }
        
        [DataMember]
        public bool DataLimitExceed { get; set; }

        /// <summary>
        /// Performs a linear search and returns the first dimension whose Name matches. It throws a
        /// LoggedException when no dimension matches.
        /// </summary>
        public DataDimension GetDimensionByName(ICollection<DataDimension> list, string name)
        {
            foreach (var r in list)
            {
                if (r.Name == name)
                    return r;
            }
            throw new LoggedException("could not find dimension named " + name);
        }

        /// <summary>
        /// Follows the path of names down from the top-level rows and returns the names of the
        /// children at the end of the path. An empty path returns the top-level row names. Example:
        /// the path East, Q1 returns the names of Q1's children under East.
        /// </summary>
        public string[] GetSubRows(string[] above)
        {
            ICollection<DataDimension> children = this.rows;

            foreach (var a in above)
                children = this.GetDimensionByName(children, a).Children;

            var strs = new List<string>();

            foreach (var d in children)
                strs.Add(d.Name);

            return strs.ToArray();
        }
        /// <summary>
        /// Same walk as GetSubRows, over the column tree.
        /// </summary>
        public string[] GetSubColumns(string[] above)
        {
            ICollection<DataDimension> children = this.cols;

            foreach (var a in above)
                children = this.GetDimensionByName(children, a).Children;

            var strs = new List<string>();

            foreach (var d in children)
                strs.Add(d.Name);

            return strs.ToArray();
        }

        /// <summary>
        /// Example: row A, B and column X give "A&gt;B||X".
        /// </summary>
        public string GetIntersectionName(string[] row, string[] column)
        {
            return String.Join(">", row) + "||" + String.Join(">", column);
        }

        /// <summary>
        /// Returns null both when the pair has no intersection and when its stored value is null.
        /// </summary>
        public decimal? GetValue(DataDimension row, DataDimension column)
        {
            var data = this.GetIntersection(row, column);
            if (data == null)
                return null;

            return data.ComputedValue;
        }

        /// <summary>
        /// Looks up by the row dimension first and then by the column dimension, with both used as
        /// dictionary keys.
        /// </summary>
        public IntersectionData GetIntersection(DataDimension row, DataDimension column)
        {
            Dictionary<DataDimension, IntersectionData> innerDict;
            if (this.IntersectionHash.TryGetValue(row, out innerDict) == false)
                return null;

            IntersectionData intersect;
            if (innerDict.TryGetValue(column, out intersect) == false)
                return null;

            return intersect;
        }

        private Dictionary<DataDimension, Dictionary<DataDimension, IntersectionData>> intersectionHash;

        /// <summary>
        /// Built on first access from intersectionData and cached afterward, so it reflects that
        /// list as it was at first access. If a row and column pair appears twice, the later entry
        /// overwrites the earlier one.
        /// </summary>
        public Dictionary<DataDimension, Dictionary<DataDimension, IntersectionData>> IntersectionHash
        {
            get
            {
                if (intersectionHash == null)
                {
                    intersectionHash = new Dictionary<DataDimension, Dictionary<DataDimension, IntersectionData>>();
                    foreach (var intersect in this.intersectionData)
                    {
                        Dictionary<DataDimension, IntersectionData> innerDict;
                        if (intersectionHash.TryGetValue(intersect.Row, out innerDict) == false)
                        {
                            innerDict = new Dictionary<DataDimension, IntersectionData>();
                            intersectionHash[intersect.Row] = innerDict;
                        }

                        innerDict[intersect.Column] = intersect;
                    }
                }

                return intersectionHash;
            }
        }
        #endregion
    }
}
