/*
 * Holds the layout of a report matrix: ordered chains of row and column dimensions, the row and
 * column values the user has hidden, grand-total flags, intersection texts and templates, and the
 * row, column and intersection limits. Each setting is a data-contract member, and most setters
 * raise PropertyChanged. Whenever the row or column array is assigned, ProcessRows or ProcessCols
 * relinks every dimension's Parent and Child to its neighbours, so the chain always matches the
 * array order. The editing methods look up top-level dimensions by Id, searching columns before
 * rows. They build new arrays and assign them through the properties, so relinking and
 * notification happen as part of the same call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

using TorveNor.Data.ORMapper;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System.Xml.Serialization;
using System.Runtime.Serialization.Json;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Report.Matrix
{
    /// <summary>
    /// Serialized by data contract. DataContractSerializer runs no constructor or field
    /// initializer, so the limit defaults below hold only for instances created in code. A
    /// deserialized instance gets its values from the serialized members.
    /// </summary>
    [DataContract]
    public class MatrixDefinition : RemoteEditableObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Ordered from first to last chain level. Index i gets Parent i-1 and Child i+1 from
        /// ProcessRows. May be null; the getter then substitutes an empty array.
        /// </summary>
        private AbstractDimension[] rowDefinitions;
        private AbstractDimension[] colDefinitions;
        private bool outputBlankAsNull;
        private bool prioritizeRowFormatting;
        private bool grandTotalsRows;
        private bool grandTotalColumns;
        /// <summary>
        /// Each pair holds a dimension Id in Name and a displayed value in OutputValue, as IsHidden
        /// and HideDimension read them.
        /// </summary>
        private DataPair[] hiddenColumns;
        private DataPair[] hiddenRows;
        private bool showIntersectionData;
        private bool allowEditIntersectionData;
        /// <summary>
        /// Stored as null rather than empty; the setter normalizes empty input.
        /// </summary>
        private string intersectionText;
        private string intersectionSummaryText;

        private TableTemplate intersectionTemplate;
        private TableTemplate summaryTemplate;

        /// <summary>
        /// Limit settings, with defaults of limiting on, 10 items per intersection, 1000 items in
        /// total, and 100 rows and 100 columns.
        /// </summary>
        private bool limitItemsPerIntersection = true;
        private int maxIntersectionData = 10;
        private int maxTotalIntersectionData = 1000;
        private bool limitRowsAndColumns = true;
        private int maxRows = 100;
        private int maxColumns = 100;

        /// <summary>
        /// Leaves both dimension arrays null. The getters and ProcessRows/ProcessCols treat null as
        /// empty.
        /// </summary>
        public MatrixDefinition()
        {
        }

        /// <summary>
        /// Assigns the fields directly, bypassing the setters, so no PropertyChanged is raised. The
        /// explicit Process calls still link the chains.
        /// </summary>
        public MatrixDefinition(
            AbstractDimension[] rowDefinitions,
            AbstractDimension[] colDefinitions,
            bool outputBlankAsNull,
            bool prioritizeRowFormatting)
        {
            this.rowDefinitions = rowDefinitions;
            this.colDefinitions = colDefinitions;
            this.outputBlankAsNull = outputBlankAsNull;
            this.prioritizeRowFormatting = prioritizeRowFormatting;
            
            this.ProcessRows();
            this.ProcessCols();
        }

        /// <summary>
        /// Both flags default to true here.
        /// </summary>
        public MatrixDefinition(AbstractDimension[] rowDefinitions, AbstractDimension[] colDefinitions)
            : this(rowDefinitions, colDefinitions, true, true) { }

        [DataMember]
        public AbstractDimension[] RowDefinitions
        {
            // A null field yields a fresh empty array on every call, so changes to that array are
            // not kept.
            get { return this.rowDefinitions ?? new AbstractDimension[0]; }
            set 
            { 
                // Relinks and notifies even when the same array is assigned again.
                this.rowDefinitions = value;
                this.ProcessRows();

                this.OnPropertyChanged("RowDefinitions");
            }
        }
        [DataMember]
        public AbstractDimension[] ColDefinitions
        {
            get { return this.colDefinitions ?? new AbstractDimension[0]; }
            set 
            { 
                this.colDefinitions = value;
                this.ProcessCols();

                this.OnPropertyChanged("ColDefinitions");
            }
        }
        [DataMember]
        public DataPair[] HiddenRows
        {
            get { return this.hiddenRows ?? new DataPair[0]; }
            // Unlike most settings, the hidden lists raise no PropertyChanged when replaced.
            set { this.hiddenRows = value; }
        }
        [DataMember]
        public DataPair[] HiddenColumns
        {
            get { return this.hiddenColumns ?? new DataPair[0]; }
            set { this.hiddenColumns = value; }
        }

        [DataMember]
        public bool OutputBlankAsNull
        {
            get { return this.outputBlankAsNull; }
            set 
            {
                this.outputBlankAsNull = value;
                this.OnPropertyChanged("OutputBlankAsNull");
            }
        }

        [DataMember]
        public bool PrioritizeRowFormatting
        {
            get { return this.prioritizeRowFormatting; }
            set
            {
                // Notifies only on a real change, so re-assigning the current value stays silent.
                if(this.prioritizeRowFormatting != value)
                {
                    this.prioritizeRowFormatting = value;
                    this.OnPropertyChanged("PrioritizeRowFormatting");
                }
            }
        }

        [DataMember]
        public bool GrandTotalRows
        {
            get { return this.grandTotalsRows; }
            set
            {
                if(this.grandTotalsRows != value)
                {
                    this.grandTotalsRows = value;
                    this.OnPropertyChanged("GrandTotalRows");
                }
            }
        }
        [DataMember]
        public bool GrandTotalColumns
        {
            get { return this.grandTotalColumns; }
            set
            {
                if(this.grandTotalColumns != value)
                {
                    this.grandTotalColumns = value;
                    this.OnPropertyChanged("GrandTotalColumns");
                }
            }
        }
        [DataMember]
        public bool ShowIntersectionData
        {
            get { return this.showIntersectionData; }
            set
            {
                if (this.showIntersectionData != value)
                {
                    this.showIntersectionData = value;
                    this.OnPropertyChanged("ShowIntersectionData");
                }
            }
        }
        [DataMember]
        public bool LimitItemsPerIntersection
        {
            get { return this.limitItemsPerIntersection; }
            set
            {
                this.limitItemsPerIntersection = value;
                this.OnPropertyChanged("LimitItemsPerIntersection");
            }
        }
        [DataMember]
        public int MaxIntersectionData
        {
            get { return this.maxIntersectionData; }
            set
            {
                if (this.maxIntersectionData != value)
                {
                    this.maxIntersectionData = value;
                    this.OnPropertyChanged("MaxIntersectionData");
                }
            }
        }
        [DataMember]
        public int MaxTotalIntersectionData
        {
            get { return this.maxTotalIntersectionData; }
            set
            {
                if (this.maxTotalIntersectionData != value)
                {
                    this.maxTotalIntersectionData = value;
                    this.OnPropertyChanged("MaxTotalIntersectionData");
                }
            }
        }
        [DataMember]
        public bool AllowEditIntersectionData
        {
            get { return this.allowEditIntersectionData; }
            set
            {
                if (this.allowEditIntersectionData != value)
                {
                    this.allowEditIntersectionData = value;
                    this.OnPropertyChanged("AllowEditIntersectionData");
                }
            }
        }
        [DataMember]
        public string IntersectionText
        {
            get { return this.intersectionText; }
            set
            {
                if(this.intersectionText != value)
                {
                    // Empty input is stored as null. For example, setting "" while the field is
                    // null passes the inequality test, stores null and still raises
                    // PropertyChanged.
                    if(MergeDataUtility.IsEmpty(value))
                    {
                        this.intersectionText = null;
                    }
                    else
                    {
                        this.intersectionText = value;
                    }
                    this.OnPropertyChanged("IntersectionText");
                }
            }
        }
        [DataMember]
        public string IntersectionSummaryText
        {
            get { return this.intersectionSummaryText; }
            set
            {
                if(this.intersectionSummaryText != value)
                {
                    // Same empty-to-null normalization as IntersectionText.
                    if(MergeDataUtility.IsEmpty(value))
                    {
                        this.intersectionSummaryText = null;
                    }
                    else
                    {
                        this.intersectionSummaryText = value;
                    }
                    this.OnPropertyChanged("IntersectionSummaryText");
                }
            }
        }

        [DataMember]
        public TableTemplate IntersectionTemplate 
        {
            get { return this.intersectionTemplate; }
            set
            {
                // Notifies on every assignment, with no equality check.
                this.intersectionTemplate = value;
                this.OnPropertyChanged("IntersectionTemplate");
            }
        }

        [DataMember]
        public TableTemplate SummaryTemplate
        {
            get { return this.summaryTemplate; }

            set
            {
                this.summaryTemplate = value;
                this.OnPropertyChanged("SummaryTemplate");
            }
        }

        [DataMember]
        public bool LimitRowsAndColumns
        {
            get { return this.limitRowsAndColumns; }
            set
            {
                this.limitRowsAndColumns = value;
                this.OnPropertyChanged("LimitRowsAndColumns");
            }
        }
        [DataMember]
        public int MaxRows
        {
            get { return this.maxRows; }
            set
            {
                if (this.maxRows != value)
                {
                    this.maxRows = value;
                    this.OnPropertyChanged("MaxRows");
                }
            }
        }
        [DataMember]
        public int MaxColumns
        {
            get { return this.maxColumns; }
            set
            {
                if (this.maxColumns != value)
                {
                    this.maxColumns = value;
                    this.OnPropertyChanged("MaxColumns");
                }
            }
        }

        /// <summary>
        /// Delegates to each top-level dimension's own lookup, columns first, and returns the first
        /// non-null result. Returns null when no dimension knows the id.
        /// </summary>
        public object GetElementById(string id)
        {
            object result = null;

            foreach(AbstractDimension def in this.ColDefinitions.Union(this.RowDefinitions))
            {
                result = def.GetElementById(id);
                
                if(result != null)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Rows and columns are checked together, so a pair in either list hides the value on both
        /// axes. OutputValue is compared through its string form, and pairs with a null OutputValue
        /// never match.
        /// </summary>
        public bool IsHidden(string dimensionId, string name)
        {
            foreach(var item in this.HiddenRows.Union(this.HiddenColumns))
            {
                if(item.Name == dimensionId && item.OutputValue != null && item.OutputValue.ToString() == name)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Works on a copy and then reassigns the whole array. A pair already present with the same
        /// Id and value is not added again, so hiding ("d1", "East") twice leaves one entry.
        /// </summary>
        public void HideDimension(string dimensionId, string dimensionName, bool isRow)
        {
            DataPair[] pairs = isRow ? this.HiddenRows : this.HiddenColumns;

            List<DataPair> data = new List<DataPair>(pairs);
            if (pairs.FirstOrDefault(item => dimensionId == item.Name && dimensionName == item.OutputValue.ToString()) == null)
            {
                data.Add
                (
                    new DataPair
                    {
                        Name = dimensionId,
                        OutputValue = dimensionName
                    }
                );
            }

            if (isRow)
            {
                this.HiddenRows = data.ToArray();
            }
            else
            {
                this.HiddenColumns = data.ToArray();
            }
        }
        /// <summary>
        /// Removes at most the first matching pair. When nothing matches, the list is reassigned
        /// unchanged.
        /// </summary>
        public void ShowDimension(string dimensionId, string dimensionName, bool isRow)
        {
            DataPair[] pairs = isRow ? this.HiddenRows : this.HiddenColumns;

            List<DataPair> data = new List<DataPair>(pairs);
            DataPair pairToRemove = pairs.FirstOrDefault(item => dimensionId == item.Name && dimensionName == item.OutputValue.ToString());
            if(pairToRemove != null)
            {
                data.Remove(pairToRemove);
            }

            if (isRow)
            {
                this.HiddenRows = data.ToArray();
            }
            else
            {
                this.HiddenColumns = data.ToArray();
            }
        }

        /// <returns>true if dimension exists</returns>
        public bool SetDimensionPercentage(string dimensionId, bool enable)
        {
            // Matches only top-level dimensions by Id, columns before rows, and stops at the first
            // match.
            AbstractDimension d = null;
            foreach (AbstractDimension dim in this.ColDefinitions.Union(this.RowDefinitions))
            {
                if (dim.Id != dimensionId)
                {
                    continue;
                }
                d = dim;
                break;
            }

            if (d != null)
            {
                d.ComputePercentageDimension = enable;
                return true;
            }
            return false;
        }
        /// <returns>true if dimension exists</returns>
        public bool SetDimensionTotal(string dimensionId, bool enable)
        {
            // Same lookup as SetDimensionPercentage; only the flag that is set differs.
            AbstractDimension d = null;
            foreach (AbstractDimension dim in this.ColDefinitions.Union(this.RowDefinitions))
            {
                if (dim.Id != dimensionId)
                {
                    continue;
                }
                d = dim;
                break;
            }
            
            if (d != null)
            {
                d.TotalDimension = enable;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Finds the top-level dimension with parentId and lets it create the child. Returns the
        /// new id, or null when no dimension has that Id or when AddChild returns null.
        /// </summary>
        public string AddChildElement(string parentId, ReportFieldDataInfo[] availableFields)
        {
            string id = null;

            AbstractDimension parent = null;
            foreach (AbstractDimension parentDim in this.ColDefinitions.Union(this.RowDefinitions))
            {
                if (parentDim.Id != parentId)
                {
                    continue;
                }
                parent = parentDim;
                break;
            }

            if (parent != null)
            {
                id = parent.AddChild(availableFields);
            }
            return id;
        }

        public string AddRowDimension(string type, ReportFieldDataInfo[] availableFields)
        {
            return this.AddRowDimension(type, null, availableFields);
        }
        /// <summary>
        /// Appends through the property so ProcessRows links the new dimension to the chain. For
        /// example, rows [A, B] plus C become [A, B, C], with B.Child = C and C.Parent = B. Returns
        /// null and adds nothing when the type cannot be built.
        /// </summary>
        public string AddRowDimension(
            string type,
            string field,
            ReportFieldDataInfo[] availableFields)
        {
            string id = null;
            AbstractDimension dim = this.BuildDimension(type, field, availableFields);

            if (dim != null)
            {
                id = dim.Id;
                this.RowDefinitions = this.RowDefinitions.Concat(new[] { dim }).ToArray();
            }
            return id;
        }

        public string AddColumnDimension(string type, ReportFieldDataInfo[] availableFields)
        {
            return this.AddColumnDimension(type, null, availableFields);
        }
        /// <summary>
        /// Column counterpart of AddRowDimension; the new dimension becomes the Child of the last
        /// column dimension.
        /// </summary>
        public string AddColumnDimension(
            string type,
            string field,
            ReportFieldDataInfo[] availableFields)
        {
            string id = null;
            AbstractDimension dim = this.BuildDimension(type, field, availableFields);

            if (dim != null)
            {
                id = dim.Id;
                this.ColDefinitions = this.ColDefinitions.Concat(new[] { dim }).ToArray();
            }
            return id;
        }

        /// <summary>
        /// Creates the dimension and then calls Initialize with field, which is null when the call
        /// comes from the two-argument Add overloads.
        /// </summary>
        public AbstractDimension BuildDimension(
            string type,
            string field,
            ReportFieldDataInfo[] availableFields)
        {
            AbstractDimension d = this.BuildDimension(type, availableFields);
            if (d != null)
            {
                d.Initialize(field);
            }
            return d;
        }
        /// <summary>
        /// Resolves the type first through the dimension-type registry and then by full type name.
        /// It then creates the instance with the parameterless constructor. A type that is not an
        /// AbstractDimension yields null through the as cast. Either way, null means callers add
        /// nothing. The available fields are attached before Initialize runs.
        /// </summary>
        private AbstractDimension BuildDimension(
            string type, 
            ReportFieldDataInfo[] availableFields)
        {
            AbstractDimension d = null;

            Type dimType = AbstractDimension.GetTypeByDimensionTypeName(type);

            if (dimType == null)
            {
                dimType = TypeUtilities.FindTypeByFullName(type, true);
            }

            if (dimType != null)
            {
                d = Activator.CreateInstance(dimType) as AbstractDimension;
                if (d != null)
                {
                    d.ReportFields = availableFields;
                }
            }
            return d;
        }

        /// <summary>
        /// Tries the row chain first. The columns are tried only when the row move reports failure.
        /// </summary>
        public bool MoveElement(string elementId, bool up)
        {
            if (AbstractDimension.MoveElement(this.RowDefinitions, elementId, up))
            {
                return true;
            }
            return AbstractDimension.MoveElement(this.ColDefinitions, elementId, up);
        }

        /// <summary>
        /// Rows are searched before columns, and the method stops at the first successful removal.
        /// </summary>
        public bool RemoveElement(string elementId)
        {
            if (this.RemoveRowElement(elementId))
            {
                return true;
            }
            return this.RemoveColumnElement(elementId);
        }
        /// <summary>
        /// Stops at the first top-level dimension that either is the element or contains it. A
        /// contained element is removed inside that dimension. A matching dimension is removed from
        /// the array afterwards, outside the loop.
        /// </summary>
        private bool RemoveRowElement(string elementId)
        {
            bool found = false;

            AbstractDimension goalDimension = null;
            foreach (AbstractDimension d in this.RowDefinitions)
            {
                if (d.Id == elementId)
                {
                    goalDimension = d;
                    break;
                }
                else if (d.ContainsElement(elementId))
                {
                    d.RemoveElement(elementId);
                    found = true;
                    break;
                }
            }

            if (!found && goalDimension != null)
            {
                // Rebuilding and assigning the array runs ProcessRows, so the neighbours of the
                // removed dimension are linked to each other.
                List<AbstractDimension> rowDims = new List<AbstractDimension>(this.RowDefinitions);
                rowDims.Remove(goalDimension);
                this.RowDefinitions = rowDims.ToArray();

                found = true;
            }

            if (found)
            {
                // Turns row grand totals off once no row dimension is left. For example, removing
                // A from rows [A] empties the array, and GrandTotalRows goes from true to false. A
                // flag that is off stays off.
                this.GrandTotalRows = this.GrandTotalRows && !ArrayUtilities.IsEmpty(this.RowDefinitions);
            }
            return found;
        }
        /// <summary>
        /// Same search and removal rules as RemoveRowElement, applied to the column chain.
        /// </summary>
        private bool RemoveColumnElement(string elementId)
        {
            bool found = false;
            AbstractDimension goalDimension = null;
            foreach (AbstractDimension d in this.ColDefinitions)
            {
                if (d.Id == elementId)
                {
                    goalDimension = d;
                    break;
                }
                else if (d.ContainsElement(elementId))
                {
                    d.RemoveElement(elementId);
                    found = true;
                    break;
                }
            }

            if (!found && goalDimension != null)
            {
                List<AbstractDimension> colDims = new List<AbstractDimension>(this.ColDefinitions);
                colDims.Remove(goalDimension);
                this.ColDefinitions = colDims.ToArray();

                found = true;
            }

            if (found)
            {
                // Column grand totals are cleared only when the column array becomes empty.
                this.GrandTotalColumns = this.GrandTotalColumns && !ArrayUtilities.IsEmpty(this.ColDefinitions);
            }
            return found;
        }



        /// <summary>
        /// Clears both links first so that no stale Parent or Child survives a removal or reorder.
        /// For [A, B, C] this gives A(Parent null, Child B), B(A, C) and C(B, null).
        /// </summary>
        private void ProcessRows()
        {
            int index = 0;
            foreach (var def in this.rowDefinitions ?? new AbstractDimension[0])
            {
                def.Parent = null;
                def.Child = null;
                if (index != 0)
                {
                    def.Parent = this.rowDefinitions[index - 1];
                }
                if (this.rowDefinitions.Length > index + 1)
                {
                    def.Child = this.rowDefinitions[index + 1];
                }

                index++;
            }
        }
        /// <summary>
        /// Same linking as ProcessRows over the column array.
        /// </summary>
        private void ProcessCols()
        {
            int index = 0;
            foreach (var def in this.colDefinitions ?? new AbstractDimension[0])
            {
                def.Parent = null;
                def.Child = null;
                if (index != 0)
                {
                    def.Parent = this.colDefinitions[index - 1];
                }
                if (this.colDefinitions.Length > index + 1)
                {
                    def.Child = this.colDefinitions[index + 1];
                }
                index++;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised only when a handler is attached. Callers pass the public property name as a
        /// literal string.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Gathers result-set fields from the row dimensions and then the column dimensions,
        /// skipping null results. Distinct drops repeated names, so a field used on both axes
        /// appears once.
        /// </summary>
        public string[] GetAllFields()
        {
            List<string> result = new List<string>();
            if (this.RowDefinitions != null)
            {
                foreach (AbstractDimension def in this.RowDefinitions)
                {
                    if (def.GetResultSetFields() != null)
                    {
                        result.AddRange(def.GetResultSetFields());
                    }
                }
            }
            if (this.ColDefinitions != null)
            {
                foreach (AbstractDimension def in this.ColDefinitions)
                {
                    if (def.GetResultSetFields() != null)
                    {
                        result.AddRange(def.GetResultSetFields());
                    }
                }
            }

            return result.Distinct().ToArray();
        }
    }

}
