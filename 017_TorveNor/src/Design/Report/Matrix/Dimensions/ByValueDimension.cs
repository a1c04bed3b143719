/*
 * Matrix dimension that splits the rows it receives into one group per value of the chosen field.
 * The user picks the field by display name, and FieldDisplayName maps between that name and the
 * stored field name using ReportFields. ProcessDimension returns the entries in order: the value
 * groups sorted by SortMethod, then the empty group, then the total. When percents are requested,
 * each group's percent entry follows right after the group.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Report.Matrix.Dimensions
{
    /// <summary>
    /// Groups the rows by the value of one field: one entry per distinct value, named after the
    /// value, with rows whose field is empty under NullFieldName. A total and a percent entry
    /// follow when the dimension asks for them.
    /// </summary>
    [DataContract]
    public class ByValueDimension : AbstractDimension
    {
        /// <summary>
        /// Every constructor sets this as DimensionTypeName.
        /// </summary>
        public const string DefaultDimensionName = "By Value";

        private string nullFieldName = "Unspecified";

        public ByValueDimension()
        {
            this.DimensionTypeName = DefaultDimensionName;
        }

        /// <summary>
        /// Chains to the default constructor so the type name is set.
        /// </summary>
        public ByValueDimension(string fieldName, SortOrder sortMethod) : this()
        {
            this.fieldName = fieldName;
            this.sortMethod = sortMethod;
        }

        [DataMember]
        [SelectStringEditor("AvailableFields", SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(0, "Field", new string[] { "Edit" })]
        public string FieldDisplayName
        {
            get
            {
                // Falls back to the raw field name when ReportFields is null or holds no match.
                ReportFieldDataInfo fieldInfo = this.ReportFields?.FirstOrDefault(f => f.Name == this.FieldName);
                return fieldInfo != null ? fieldInfo.DefaultDisplayName : this.FieldName;
            }
            set
            {
                // Reverse lookup by display name. An unknown value is stored as the field name
                // itself, and the title always takes the value shown.
                ReportFieldDataInfo fieldInfo = this.ReportFields?.FirstOrDefault(f => f.DefaultDisplayName == value);
                this.FieldName = fieldInfo != null ? fieldInfo.Name : value;
                this.DimensionTitle = value;
            }
        }

        [DataMember]
        [PropertyClassification(1, "Empty Value Name", new string[] { "Edit" })]
        public string NullFieldName
        {
            get { return this.nullFieldName; }
            set
            {
                this.nullFieldName = value;
                OnPropertyChanged("NullFieldName");
            }
        }

        public override List<DataDimension> ProcessDimension(DataDimension dataParent, DataRow[] fromRows)
        {
            List<DataDimension> dims = new List<DataDimension>();
            DataRow[] rows = fromRows ?? new DataRow[0];
            // No field chosen gives no entries at all, not even a total.
            if (string.IsNullOrEmpty(this.FieldName))
                return dims;

            // Rows whose table lacks the field, or whose cell is null, share the null key and land
            // in one group.
            var groups = rows
                .GroupBy(r => r.Table.Columns.Contains(this.FieldName) && !r.IsNull(this.FieldName) ? r[this.FieldName] : null)
                .ToList();

            // Value groups are sorted by the raw value, so numbers and dates sort as themselves
            // rather than as text; the order is descending only when SortMethod asks for it.
            IEnumerable<IGrouping<object, DataRow>> ordered = groups.Where(g => g.Key != null);
            if (this.SortMethod == SortOrder.Descending)
                ordered = ordered.OrderByDescending(g => g.Key);
            else
                ordered = ordered.OrderBy(g => g.Key);

            foreach (IGrouping<object, DataRow> group in ordered)
            {
                string name = Convert.ToString(group.Key);
                dims.Add(new DataDimension(this.Id, name, group.ToArray(), dataParent, this, dataParent?.Calculator, DataDimensionType.DataSelection, null, IsHidden));
            }

            // The empty group, named NullFieldName, comes after the value groups whatever the sort
            // order.
            IGrouping<object, DataRow> empty = groups.FirstOrDefault(g => g.Key == null);
            if (empty != null)
                dims.Add(new DataDimension(this.Id, this.NullFieldName, empty.ToArray(), dataParent, this, dataParent?.Calculator, DataDimensionType.DataSelection, null, IsHidden));

            // The total covers all input rows, including the empty group, and has no dimension or
            // calculator of its own.
            if (TotalDimension)
                dims.Add(new DataDimension(this.Id, GetTotalFieldName(this.DimensionTitle ?? this.FieldName), rows, dataParent, null, null, DataDimensionType.Summary, null, IsHidden));

            if (ComputePercentageDimension)
            {
                // ToArray copies the selections first, because dims grows inside the loop. Each
                // percent entry goes right after its group, so groups B, A and an empty one with a
                // total give A, percent of A, B, percent of B, Unspecified, percent of
                // Unspecified, Total. The total is a Summary, so it gets no percent entry.
                foreach (DataDimension selection in dims.Where(d => d.DimensionType == DataDimensionType.DataSelection).ToArray())
                    dims.Insert(dims.IndexOf(selection) + 1, new DataDimension(this.Id, GetPercentFieldName(selection.Name), selection.Rows, dataParent, null, DimensionPercentCalculator.GetInstance(this.PercentCalculationType), DataDimensionType.Summary, this.PercentFormatString, IsHidden));
            }

            return dims;
        }
    }
}
