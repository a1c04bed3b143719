using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities;

namespace TorveNor.Design.Report.Matrix
{
    /// <summary>
    /// One dimension of a report matrix (a row or column axis level). It splits the rows it gets
    /// into data dimensions, and can add a total and a percentage entry after its own entries. The
    /// dimensions of an axis are linked parent to child in axis order.
    /// </summary>
    [DataContract]
    [Writable]
    public abstract class AbstractDimension : INotifyPropertyChanged
    {
        private static readonly Dictionary<string, Type> dimensionTypesByName = new Dictionary<string, Type>();

        [WritableValue]
        private string id = Guid.NewGuid().ToString();

        [WritableValue]
        protected string fieldName;

        [WritableValue]
        protected SortOrder sortMethod;

        [WritableValue]
        private string dimensionTypeName;

        [WritableValue]
        private string dimensionTitle;

        [WritableValue]
        private bool isHidden;

        [WritableValue]
        private bool totalDimension;

        [WritableValue]
        private string totalTitle = "Total";

        [WritableValue]
        private bool computePercentageDimension;

        [WritableValue]
        private PercentCalculationType percentCalculationType;

        [WritableValue]
        private string percentFormatString = "0.00%";

        private ReportFieldDataInfo[] reportFields;

        public event PropertyChangedEventHandler PropertyChanged;

        protected AbstractDimension()
        {
            this.TotalConfig = new DimensionTotalConfig(this);
            this.PercentConfig = new DimensionPercentConfig(this);
        }

        [PropertyHidden]
        public string Id
        {
            get { return this.id; }
            set { this.id = value; }
        }

        /// <summary>
        /// The name the dimension kind is listed and created under.
        /// </summary>
        [PropertyHidden]
        public string DimensionTypeName
        {
            get { return this.dimensionTypeName ?? StringUtils.SplitCamelCaseString(GetType().Name, false); }
            set { this.dimensionTypeName = value; }
        }

        [PropertyHidden]
        public string DimensionTitle
        {
            get { return this.dimensionTitle; }
            set
            {
                if (this.dimensionTitle != value)
                {
                    this.dimensionTitle = value;
                    OnPropertyChanged("DimensionTitle");
                }
            }
        }

        [PropertyHidden]
        public string FieldName
        {
            get { return this.fieldName; }
            set
            {
                if (this.fieldName != value)
                {
                    this.fieldName = value;
                    OnPropertyChanged("FieldName");
                }
            }
        }

        [PropertyHidden]
        public SortOrder SortMethod
        {
            get { return this.sortMethod; }
            set
            {
                if (this.sortMethod != value)
                {
                    this.sortMethod = value;
                    OnPropertyChanged("SortMethod");
                }
            }
        }

        /// <summary>
        /// Hidden dimensions are computed but their entries are not shown.
        /// </summary>
        [PropertyHidden]
        public bool IsHidden
        {
            get { return this.isHidden; }
            set
            {
                this.isHidden = value;
                OnPropertyChanged("IsHidden");
            }
        }

        /// <summary>
        /// Set by dimensions that pick their field with their own editor.
        /// </summary>
        [PropertyHidden]
        public bool HideFieldNameProperty { get; set; }

        [PropertyHidden]
        public bool TotalDimension
        {
            get { return this.totalDimension; }
            set
            {
                this.totalDimension = value;
                OnPropertyChanged("TotalDimension");
            }
        }

        [PropertyHidden]
        public string TotalTitle
        {
            get { return this.totalTitle; }
            set
            {
                this.totalTitle = value;
                OnPropertyChanged("TotalTitle");
            }
        }

        [PropertyHidden]
        public bool ComputePercentageDimension
        {
            get { return this.computePercentageDimension; }
            set
            {
                this.computePercentageDimension = value;
                OnPropertyChanged("ComputePercentageDimension");
            }
        }

        [PropertyHidden]
        public PercentCalculationType PercentCalculationType
        {
            get { return this.percentCalculationType; }
            set
            {
                this.percentCalculationType = value;
                OnPropertyChanged("PercentCalculationType");
            }
        }

        [PropertyHidden]
        public string PercentFormatString
        {
            get { return this.percentFormatString; }
            set
            {
                this.percentFormatString = value;
                OnPropertyChanged("PercentFormatString");
            }
        }

        /// <summary>
        /// The settings of the total entry, edited on their own.
        /// </summary>
        [PropertyHidden]
        public DimensionTotalConfig TotalConfig { get; private set; }

        /// <summary>
        /// The settings of the percentage entry, edited on their own.
        /// </summary>
        [PropertyHidden]
        public DimensionPercentConfig PercentConfig { get; private set; }

        /// <summary>
        /// The fields of the report, for the dimension's field choices; set before editing.
        /// </summary>
        [PropertyHidden]
        public ReportFieldDataInfo[] ReportFields
        {
            get { return this.reportFields; }
            set
            {
                this.reportFields = value;
                OnPropertyChanged("ReportFields");
            }
        }

        [PropertyHidden]
        public AbstractDimension Parent { get; set; }

        [PropertyHidden]
        public AbstractDimension Child { get; set; }

        /// <summary>
        /// Display names of the fields the dimension can be built on.
        /// </summary>
        [PropertyHidden]
        public virtual string[] AvailableFields
        {
            get
            {
                if (this.ReportFields == null)
                    return new string[0];
                return this.ReportFields.OrderBy(f => f.DefaultDisplayName).Select(f => f.DefaultDisplayName).ToArray();
            }
        }

        /// <summary>
        /// Sets the dimension up on a field; without one the first available field is taken.
        /// Returns the dimension id.
        /// </summary>
        public virtual string Initialize(string fieldName)
        {
            if (fieldName == null && this.ReportFields != null)
            {
                string displayName = this.AvailableFields.FirstOrDefault();
                fieldName = this.ReportFields.FirstOrDefault(f => f.DefaultDisplayName == displayName)?.Name;
            }
            this.FieldName = fieldName;
            return this.Id;
        }

        /// <summary>
        /// Splits the rows into the entries of this dimension under the parent entry.
        /// </summary>
        public abstract List<DataDimension> ProcessDimension(DataDimension dataParent, DataRow[] fromRows);

        /// <summary>
        /// The fields the dimension reads from the rows, which the report must select.
        /// </summary>
        public virtual string[] GetResultSetFields()
        {
            return string.IsNullOrEmpty(this.fieldName) ? null : new string[] { this.fieldName };
        }

        /// <summary>
        /// Whether the summary count is computed where this dimension meets the other axis.
        /// </summary>
        public virtual bool CalculateSummary()
        {
            return !this.IsHidden;
        }

        #region Elements

        /// <summary>
        /// Adds a child element (for dimensions made of several elements); null when the dimension
        /// has no child elements.
        /// </summary>
        public virtual string AddChild(ReportFieldDataInfo[] availableFields)
        {
            return null;
        }

        public virtual bool ContainsElement(string elementId)
        {
            return false;
        }

        public virtual void RemoveElement(string elementId)
        {
        }

        public virtual object GetElementById(string elementId)
        {
            return this.Id == elementId ? this : null;
        }

        /// <summary>
        /// Moves a child element one place up or down; false when the dimension has no such element.
        /// </summary>
        protected virtual bool MoveChildElement(string elementId, bool up)
        {
            return false;
        }

        /// <summary>
        /// Moves the dimension with the id one place up or down its axis (the array is reordered in
        /// place and relinked), or else the child element with the id inside its dimension.
        /// </summary>
        public static bool MoveElement(AbstractDimension[] dimensions, string elementId, bool up)
        {
            if (dimensions == null)
                return false;

            int index = Array.FindIndex(dimensions, d => d != null && d.Id == elementId);
            if (index >= 0)
            {
                int target = up ? index - 1 : index + 1;
                if (target < 0 || target >= dimensions.Length)
                    return false;

                AbstractDimension moved = dimensions[index];
                dimensions[index] = dimensions[target];
                dimensions[target] = moved;
                for (int i = 0; i < dimensions.Length; i++)
                {
                    dimensions[i].Parent = i > 0 ? dimensions[i - 1] : null;
                    dimensions[i].Child = i < dimensions.Length - 1 ? dimensions[i + 1] : null;
                }
                return true;
            }

            return dimensions.Any(d => d != null && d.ContainsElement(elementId) && d.MoveChildElement(elementId, up));
        }

        #endregion

        /// <summary>
        /// The dimension type listed under the name, by its DimensionTypeName or its type name.
        /// </summary>
        public static Type GetTypeByDimensionTypeName(string dimensionTypeName)
        {
            if (string.IsNullOrEmpty(dimensionTypeName))
                return null;

            lock (dimensionTypesByName)
            {
                if (dimensionTypesByName.Count == 0)
                {
                    foreach (Type type in TypeUtilities.FindAllPublicTypes(typeof(AbstractDimension), true))
                    {
                        if (type.GetConstructor(Type.EmptyTypes) == null)
                            continue;
                        AbstractDimension dimension = (AbstractDimension)Activator.CreateInstance(type);
                        dimensionTypesByName[dimension.DimensionTypeName] = type;
                        dimensionTypesByName[type.Name] = type;
                    }
                }

                Type result;
                dimensionTypesByName.TryGetValue(dimensionTypeName, out result);
                return result;
            }
        }

        protected string GetTotalFieldName(string name)
        {
            return string.Format("{0} {1}", name, string.IsNullOrEmpty(this.TotalTitle) ? "Total" : this.TotalTitle);
        }

        protected string GetPercentFieldName(string name)
        {
            return string.Format("{0} %", name);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            return this.DimensionTitle ?? this.DimensionTypeName;
        }
    }
}
